/*
 * Keeps an object on or above a planet through a polar position relative to the planet's centre.
 * Each frame it applies radial velocity and the planet's pull, stops at the planet radius, turns
 * the object by the angle moved across the surface, and places it at the planet position plus the
 * polar offset. Move shifts the position sideways at a fixed radius, and ReCalcRotation sets the
 * rotation outright. Save writes this object's state and each savable child under its creation
 * key; Load rebuilds those children through SavingSystem, then runs Start and Update again.
 */
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class GravitationalObject : MonoBehaviour, ISavable
{
    public const float MIN_DIR_DISTANCE = 0.001f;
    public const float MIN_JUMP_VELOCITY = 0.001f;
    public Planet GravityCenter;
    public Vector3Polar position;
    public float GravVelo;
    public bool Motionless;

    /// <summary>
    /// Position at the previous placement; the change from it drives the turning step, so setting
    /// position directly without updating this gives one turn for the whole jump.
    /// </summary>
    private Vector3Polar lastPosition;

    // Init
    private void Start()
    {
        lastPosition = position;
        ScanForPlanet();
    }

    // Update
    private void Update()
    {
        Tools.Measure(InternalUpdate);
    }

    public void ScanForPlanet()
    {
        // Picks the nearest Planet-tagged object by centre distance. With none, GravityCenter is
        // null and InternalUpdate and Move do nothing.
        var planets = GameObject.FindGameObjectsWithTag("Planet")
            .OrderBy(o => (o.transform.position - transform.position).magnitude)
            .Select(o => o.GetComponent<Planet>());

        GravityCenter = planets.FirstOrDefault();
    }

    private void InternalUpdate()
    {
        if (GravityCenter != null)
        {
            // Radial motion runs only in play mode and for non-motionless objects; otherwise the
            // object is still placed from position.
            if (!Motionless && Application.isPlaying) {
                position.r += GravVelo * Time.deltaTime;

                // Landing clamps the radius to the surface and zeroes velocity, which is the state
                // IsOnGround tests.
                if (position.r < GravityCenter.Radius)
                {
                    position.r = GravityCenter.Radius;
                    GravVelo = 0;
                }

                // The pull is added after the move, so it takes effect from the next frame.
                GravVelo += GravityCenter.CalcForcePolar(this).r * Time.deltaTime;
            }

            // Rotation changes only when the direction from the centre changes, so purely radial
            // motion keeps the orientation.
            if (position.normalized != lastPosition.normalized)
            {
                var dir = position - lastPosition;
                var targetPosition = (Vector3)position;
                var targetDirection = dir.GetDirection(position);

                // The axis is perpendicular to the travel direction and the radial vector, and the
                // angle is the one between old and new positions seen from the centre, so the
                // object turns with the curved surface; pre-multiplying applies it in world space.
                var rotationAxis = Vector3.Cross(targetDirection, position);
                var angle = Vector3.Angle((Vector3)lastPosition, targetPosition);
                var targetRotation = Quaternion.AngleAxis(-angle, rotationAxis);

                transform.rotation = targetRotation * transform.rotation;
            }

            transform.position = GravityCenter.transform.position + (Vector3)position;
            lastPosition = position;
        }
    }

    public void ReCalcRotation()
    {
        // lastPosition is set to position first, so Update places the object without applying a
        // turning step. The rotation is then set outright from theta and phi.
        lastPosition = position;
        Update();

        transform.rotation = Quaternion.LookRotation(
            Quaternion.AngleAxis(position.phi * Mathf.Rad2Deg, Vector3.up) * Quaternion.AngleAxis(position.theta * Mathf.Rad2Deg, Vector3.right) * Vector3.forward, 
            (Vector3)position
        );

        lastPosition = position;
    }

    public void Move(Vector3 v)
    {
        if (GravityCenter != null)
        {
            var pos2 = (Vector3Polar)((Vector3)position + v);
            // The offset is added in Cartesian space, then the result is normalised and rescaled
            // to the old radius, so moving never changes altitude.
            position = pos2.normalized.ScaleRadius(position.r);
        }
    }

    public bool IsOnGround
    {
        get
        {
            if (GravityCenter != null)
            {
                // Works because InternalUpdate clamps r up to Radius, so a grounded object sits at
                // exactly that value.
                return position.r <= GravityCenter.Radius;
            }
            else
            {
                return false;
            }
        }
    }

    public JSONObject Save(SavingSystem system)
    {
        JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
        obj["pos"] = JSONTemplates.FromVector3Polar(position);
        obj["rot"] = JSONTemplates.FromQuaternion(transform.localRotation);
        obj["mot"] = new JSONObject(Motionless);
        obj["grav"] = new JSONObject(GravVelo);
        obj["lastPos"] = JSONTemplates.FromVector3Polar(lastPosition);
        obj["name"] = JSONObject.StringObject(gameObject.name);
        obj["tag"] = gameObject.tag;

        JSONObject objs = JSONObject.arr;

        // Only direct children are saved, each as a type and data pair; children without an
        // ISavable are skipped.
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            var sav = Tools.GetISavable(child);

            if (sav != null)
            {
                JSONObject childObj = JSONObject.obj;
                childObj["type"] = JSONObject.StringObject(sav.CreationKey);
                childObj["data"] = sav.Save(system);
                objs.Add(childObj);
            }
        }

        obj["objs"] = objs;

        return obj;
    }

    public void Load(JSONObject data, SavingSystem system)
    {
        position = JSONTemplates.ToVector3Polar(data["pos"]);
        transform.localRotation = JSONTemplates.ToQuaternion(data["rot"]);
        Motionless = data["mot"].b;
        GravVelo = data["grav"].f;
        lastPosition = JSONTemplates.ToVector3Polar(data["lastPos"]);
        gameObject.name = data["name"].str;
        gameObject.tag = (string)data["tag"];

        JSONObject objs = data["objs"];

        for (int i = 0; i < objs.Count; i++)
        {
            JSONObject obj = objs[i];
            var type = obj["type"].str;
            // SavingSystem builds each child from its key with this object passed in, and the new
            // child then loads its own data.
            var sav = system.CreateObject(type, this);
            sav.Load(obj["data"], system);
        }

        // Start sets lastPosition to position, replacing the loaded value, and rescans for the
        // nearest planet; Update then places the object.
        Start();
        Update();
    }

    public string CreationKey
    {
        get
        {
            return "_GRAV";
        }
    }
}
