/*
 * Stores a point in spherical form (radius, polar angle from +Y, azimuth from +Z toward +X) and
 * converts it implicitly to and from Unity's Vector3. Arithmetic works per component rather than
 * on Cartesian points, and nearly every result passes through calcable, which zeroes NaN angles
 * and wraps both angles into [0, 2π). GetDirection converts back to Cartesian to find a tangent
 * direction at a given point.
 */
using System;
using UnityEngine;

[Serializable]
public struct Vector3Polar
{
    public float r;
    public float theta;
    public float phi;

    public Vector3Polar(float r, float theta, float phi)
    {
        this.r = r;
        this.theta = theta;
        this.phi = phi;
    }

    public Vector3Polar normalized
    {
        get
        {
            return new Vector3Polar(1f, theta, phi).calcable;
        }
    }

    public Vector3Polar calcable
    {
        get
        {
            // r is left as is, so negative radii survive; for wrapping, a theta of −π/2 becomes
            // 3π/2.
            return new Vector3Polar(r, Mod(float.IsNaN(theta) ? 0.0f : theta, 2 * Mathf.PI), Mod(float.IsNaN(phi) ? 0.0f : phi, 2 * Mathf.PI));
        }
    }

    public Vector3Polar mirrored
    {
        get
        {
            return new Vector3Polar(-r, theta, phi).calcable;
        }
    }

    public static Vector3Polar unit
    {
        get
        {
            return new Vector3Polar(1f, 0f, 0f);
        }
    }

    public Vector3 GetDirection(Vector3Polar position)
    {
        // a is the chord between the unit points before and after this offset is added to
        // position.
        Vector3 a = (Vector3)(position + this).normalized - (Vector3)position.normalized;
        Vector3 b = Vector3.Cross((Vector3)position, a);
        // The double cross product equals a·|p|² − p(p·a), the part of a perpendicular to
        // position; if a is zero or parallel to position this is zero, and normalized then returns
        // the zero vector.
        Vector3 vector = Vector3.Cross((Vector3)position, b) * -1f;
        return vector.normalized;
    }

    public Vector3Polar ScaleRadius(float s)
    {
        return new Vector3Polar(s * r, theta, phi).calcable;
    }

    private static float Mod(float f, float mod)
    {
        while (f >= mod)
            f -= mod;
        while (f < 0.0f)
            f += mod;
        return f;
    }

    public override string ToString()
    {
        // The angles print in degrees.
        return string.Format("({0:0.0}, {1:0.0}°, {2:0.0}°)", r, Mathf.Rad2Deg * theta, Mathf.Rad2Deg * phi);
    }

    public override bool Equals(object obj)
    {
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public static implicit operator Vector3(Vector3Polar polar)
    {
        return new Vector3(polar.r * Mathf.Sin(polar.theta) * Mathf.Sin(polar.phi), polar.r * Mathf.Cos(polar.theta), polar.r * Mathf.Sin(polar.theta) * Mathf.Cos(polar.phi));
    }

    public static implicit operator Vector3Polar(Vector3 vec)
    {
        float magnitude = vec.magnitude;
        // A zero vector gives 0/0 here, so theta is NaN until calcable sets it to 0.
        float theta = Mathf.Acos(vec.y / magnitude);
        float phi = Mathf.Atan2(vec.x, vec.z);
        return new Vector3Polar(magnitude, theta, phi).calcable;
    }

    public static Vector3Polar operator +(Vector3Polar v1, Vector3Polar v2)
    {
        return new Vector3Polar(v1.r + v2.r, v1.theta + v2.theta, v1.phi + v2.phi).calcable;
    }

    public static Vector3Polar operator -(Vector3Polar v1, Vector3Polar v2)
    {
        // Multiplying by −1 negates r and wraps the negated angles, so a phi of 0.5 becomes 2π −
        // 0.5.
        return v1 + -1f * v2;
    }

    public static Vector3Polar operator *(float s, Vector3Polar v)
    {
        return new Vector3Polar(s * v.r, s * v.theta, s * v.phi).calcable;
    }

    public static Vector3Polar operator *(Vector3Polar v, float s)
    {
        return s * v;
    }

    public static Vector3Polar operator /(Vector3Polar v, float s)
    {
        return v * (1f / s);
    }

    public static bool operator ==(Vector3Polar v1, Vector3Polar v2)
    {
        // Stored floats are compared exactly, so an angle of 0 and one of 2π differ unless both
        // passed through calcable.
        return v1.r == v2.r && v1.theta == v2.theta && v1.phi == v2.phi;
    }

    public static bool operator !=(Vector3Polar v1, Vector3Polar v2)
    {
        return !(v1 == v2);
    }
}
