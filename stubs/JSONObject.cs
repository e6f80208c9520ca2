// Replacement of the JSONObject library that the game's scripts call: a JSON tree built, read and
// printed through the members they use. Parsing goes through System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    /// <summary>A string's value, unescaped.</summary>
    public string str;
    public float f;
    public bool b;

    public JSONObject(Type t) { type = t; }
    public JSONObject(bool value) { type = Type.BOOL; b = value; }
    public JSONObject(float value) { type = Type.NUMBER; f = value; }

    /// <summary>Parses JSON text.</summary>
    public JSONObject(string json)
    {
        using (var doc = JsonDocument.Parse(json)) Read(doc.RootElement);
    }

    private JSONObject(JsonElement e) { Read(e); }

    private void Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (var p in e.EnumerateObject())
                {
                    keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                list.AddRange(e.EnumerateArray().Select(v => new JSONObject(v)));
                break;
            case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
            case JsonValueKind.Number: type = Type.NUMBER; f = e.GetSingle(); break;
            case JsonValueKind.True: case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
            default: type = Type.NULL; break;
        }
    }

    public static JSONObject obj { get { return new JSONObject(Type.OBJECT); } }
    public static JSONObject arr { get { return new JSONObject(Type.ARRAY); } }

    public static JSONObject StringObject(string value) { return new JSONObject(Type.STRING) { str = value }; }

    public int Count { get { return list.Count; } }

    public void Add(JSONObject value) { list.Add(value); }

    public JSONObject this[int index] { get { return list[index]; } }

    /// <summary>The field's value, or null when there is none; setting replaces or adds it.</summary>
    public JSONObject this[string key]
    {
        get
        {
            int i = keys.IndexOf(key);
            return i < 0 ? null : list[i];
        }
        set
        {
            int i = keys.IndexOf(key);
            if (i >= 0) list[i] = value;
            else
            {
                type = Type.OBJECT;
                keys.Add(key);
                list.Add(value);
            }
        }
    }

    /// <summary>Strings are unescaped as they are parsed and escaped as they are printed, so there
    /// is nothing left here to unescape.</summary>
    public void UnescapeString() { }

    public string Print(bool pretty = false)
    {
        var sb = new StringBuilder();
        Print(sb, pretty, 0);
        return sb.ToString();
    }

    private void Print(StringBuilder sb, bool pretty, int depth)
    {
        string newLine = pretty ? "\n" + new string('\t', depth + 1) : "";
        switch (type)
        {
            case Type.STRING: sb.Append(JsonSerializer.Serialize(str)); break;
            case Type.NUMBER: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
            case Type.BOOL: sb.Append(b ? "true" : "false"); break;
            case Type.NULL: sb.Append("null"); break;
            default:
                bool isObject = type == Type.OBJECT;
                sb.Append(isObject ? '{' : '[');
                for (int i = 0; i < list.Count; i++)
                {
                    sb.Append(i > 0 ? "," : "").Append(newLine);
                    if (isObject) sb.Append(JsonSerializer.Serialize(keys[i])).Append(pretty ? ": " : ":");
                    list[i].Print(sb, pretty, depth + 1);
                }
                if (pretty && list.Count > 0) sb.Append('\n').Append('\t', depth);
                sb.Append(isObject ? '}' : ']');
                break;
        }
    }

    public override string ToString() { return Print(); }

    public static implicit operator JSONObject(string value) { return StringObject(value); }
    public static implicit operator JSONObject(float value) { return new JSONObject(value); }

    public static implicit operator JSONObject(Color c)
    {
        JSONObject j = obj;
        j["r"] = c.r;
        j["g"] = c.g;
        j["b"] = c.b;
        j["a"] = c.a;
        return j;
    }

    public static explicit operator string(JSONObject j) { return j.str; }
    public static explicit operator float(JSONObject j) { return j.f; }
    public static explicit operator Color(JSONObject j) { return new Color(j["r"].f, j["g"].f, j["b"].f, j["a"].f); }
}
