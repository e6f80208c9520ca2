/*
 * Spherical gravity source whose transform scale follows Radius and whose pull is full inside
 * InnerForceRadius and fades linearly to zero at OuterForceRadius. In the editor, it claims every
 * GravitationalObject within its outer radius by setting itself as their gravity center; during
 * play, that assignment is left alone. Its four parameters are saved and loaded as r, ifr, ofr and
 * acc.
 */
using System.Linq;

using UnityEngine;

[ExecuteInEditMode]
public class Planet : MonoBehaviour, ISavable
{
    public float Radius = 50;
    public float InnerForceRadius = 75;
    public float OuterForceRadius = 100;

    public float GravityAcceleration = 9.81f;

    private void Start()
    {
    }

    private void Update()
    {
        Tools.Measure(InternalUpdate);
    }

    private void InternalUpdate()
    {
        // Scale is the diameter, so a Radius of 50 gives a scale of 100.
        transform.localScale = new Vector3( Radius, Radius, Radius ) * 2;

        if ( !Application.isPlaying )
        {
            var objs = FindObjectsOfType<GravitationalObject>().Where(delegate(GravitationalObject o)
            {
                return (o.transform.position - transform.position).magnitude < OuterForceRadius;
            });

            foreach ( var obj in objs )
            {
                obj.GravityCenter = this;
            }
        }
    }

    public Vector3 CalcForce( GravitationalObject obj )
    {
        // Points from the object toward the planet centre.
        Vector3 normalToGrav = ( transform.position - obj.transform.position ).normalized;

        float force = CalcRawForce( obj );

        return normalToGrav * force;
    }

    private float CalcRawForce( GravitationalObject obj )
    {
        float dist = ( obj.transform.position - transform.position ).magnitude;
        // With the defaults (75, 100, 9.81), a distance of 90 gives (100 - 90) / 25 * 9.81 ≈ 3.92;
        // at 100 it is 0, and beyond that the next line forces 0.
        float force = dist < InnerForceRadius ? GravityAcceleration : ( OuterForceRadius - dist ) / ( OuterForceRadius - InnerForceRadius ) * GravityAcceleration;
        force = dist > OuterForceRadius ? 0 : force;

        return force;
    }

    public Vector3Polar CalcForcePolar(GravitationalObject obj)
    {
        float rawForce = CalcRawForce(obj);

        return obj.position.normalized.mirrored.ScaleRadius(rawForce);
    }

    public JSONObject Save( SavingSystem system )
    {
        JSONObject data = JSONObject.obj;
        data["r"] = new JSONObject( Radius );
        data["ifr"] = new JSONObject( InnerForceRadius );
        data["ofr"] = new JSONObject( OuterForceRadius );
        data["acc"] = new JSONObject( GravityAcceleration );

        return data;
    }

    public void Load( JSONObject data, SavingSystem system )
    {
        Radius = data["r"].f;
        InnerForceRadius = data["ifr"].f;
        OuterForceRadius = data["ofr"].f;
        GravityAcceleration = data["acc"].f;
    }

    public string CreationKey
    {
        get { return "_PLANET"; }
    }
}
