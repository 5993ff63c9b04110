// Stands in for Easy Save 2 (ES2): paths "file?tag=T&encrypt=..&password=..". One JSON file per file name in
// Application.persistentDataPath, holding a value per tag (without a tag the value is the whole file).
// The encrypt and password options are accepted and not applied.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class ES2
{
    static readonly JsonSerializer json = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new Vector3Converter() } });

    public static void Save<T>(T value, string path)
    {
        var (file, tag) = Parse(path);
        JToken token = JToken.FromObject(value, json);
        if (tag != null)
        {
            JObject all = File.Exists(file) ? (JObject)Read(file) : new JObject();
            all[tag] = token;
            token = all;
        }
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, token.ToString(Formatting.Indented));
    }

    public static T Load<T>(string path)
    {
        var (file, tag) = Parse(path);
        JToken token = Read(file);
        if (tag != null) token = token[tag] ?? throw new KeyNotFoundException("ES2: no tag \"" + tag + "\" in " + file);
        return token.ToObject<T>(json);
    }

    public static List<T> LoadList<T>(string path) { return Load<List<T>>(path); }

    public static bool Exists(string path)
    {
        var (file, tag) = Parse(path);
        return File.Exists(file) && (tag == null || Read(file)[tag] != null);
    }

    static JToken Read(string file) // strings stay strings (no date parsing)
    {
        using (JsonTextReader reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None })
            return JToken.ReadFrom(reader);
    }

    static (string file, string tag) Parse(string path)
    {
        string[] parts = path.Split('?');
        string tag = null;
        if (parts.Length > 1)
            foreach (string option in parts[1].Split('&'))
                if (option.StartsWith("tag=")) tag = option.Substring(4);
        return (Path.Combine(Application.persistentDataPath, parts[0]), tag);
    }

    // A Vector3 is saved as its x, y and z only.
    class Vector3Converter : JsonConverter<Vector3>
    {
        public override void WriteJson(JsonWriter writer, Vector3 v, JsonSerializer serializer)
        {
            serializer.Serialize(writer, new { v.x, v.y, v.z });
        }

        public override Vector3 ReadJson(JsonReader reader, Type type, Vector3 existing, bool hasExisting, JsonSerializer serializer)
        {
            JObject o = JObject.Load(reader);
            return new Vector3((float)o["x"], (float)o["y"], (float)o["z"]);
        }
    }
}
