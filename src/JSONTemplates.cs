using UnityEngine;

/// <summary>
/// The game's own part of JSONTemplates: Vector3Polar to and from JSON.
/// </summary>
public static partial class JSONTemplates
{
    public static JSONObject FromVector3Polar(Vector3Polar v)
    {
        JSONObject j = JSONObject.obj;
        j["r"] = v.r;
        j["theta"] = v.theta;
        j["phi"] = v.phi;
        return j;
    }

    public static Vector3Polar ToVector3Polar(JSONObject j)
    {
        return new Vector3Polar(j["r"].f, j["theta"].f, j["phi"].f);
    }
}
