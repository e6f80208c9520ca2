// Replacement of the JSONObject library's JSONTemplates: engine types to and from JSON. The game's
// own conversions (Vector3Polar) are the other part of this partial class, in src/JSONTemplates.cs.
using UnityEngine;

public static partial class JSONTemplates
{
    public static JSONObject FromVector3(Vector3 v)
    {
        JSONObject j = JSONObject.obj;
        j["x"] = v.x;
        j["y"] = v.y;
        j["z"] = v.z;
        return j;
    }

    public static Vector3 ToVector3(JSONObject j)
    {
        return new Vector3(j["x"].f, j["y"].f, j["z"].f);
    }

    public static JSONObject FromQuaternion(Quaternion q)
    {
        JSONObject j = JSONObject.obj;
        j["x"] = q.x;
        j["y"] = q.y;
        j["z"] = q.z;
        j["w"] = q.w;
        return j;
    }

    public static Quaternion ToQuaternion(JSONObject j)
    {
        return new Quaternion(j["x"].f, j["y"].f, j["z"].f, j["w"].f);
    }
}
