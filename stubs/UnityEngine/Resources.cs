// Stand-in for Unity's Resources and JsonUtility.
// Resources answers from what the host registered (FrameLoop.RegisterResource(path, asset)); for a TextAsset or a Texture2D
// it also reads the file <FrameLoop.ResourcesFolder>/<path>.<any extension>. JsonUtility hands on to Newtonsoft.Json,
// with Unity's rules: public fields and [SerializeField] private fields, no properties, no dictionaries' special casing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, List<Object>> s_Assets = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);
        internal static string s_Folder;

        static string Norm(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        internal static void Register(string path, Object asset)
        {
            path = Norm(path);
            if (!s_Assets.TryGetValue(path, out var list)) s_Assets[path] = list = new List<Object>();
            if (string.IsNullOrEmpty(asset.name)) asset.name = Path.GetFileName(path);
            list.Add(asset);
        }

        static Object FromFolder(string path, Type type)
        {
            if (string.IsNullOrEmpty(s_Folder) || !Directory.Exists(s_Folder)) return null;
            var full = Path.Combine(s_Folder, path);
            var dir = Path.GetDirectoryName(full);
            if (dir == null || !Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault(f => !f.EndsWith(".meta"));
            if (file == null) return null;
            return FileAsset(file, type);
        }
        static Object FileAsset(string file, Type type)
        {
            if (type.IsAssignableFrom(typeof(TextAsset)) && (type != typeof(Object) || !IsImage(file)))
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            if (type.IsAssignableFrom(typeof(Texture2D)) && IsImage(file))
            {
                var t = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(file) };
                t.LoadImage(File.ReadAllBytes(file));
                return t;
            }
            return null;
        }
        static bool IsImage(string f) { var e = Path.GetExtension(f).ToLowerInvariant(); return e == ".png" || e == ".jpg" || e == ".jpeg"; }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            if (s_Assets.TryGetValue(path, out var list))
            {
                var hit = list.FirstOrDefault(a => a != null && systemTypeInstance.IsInstanceOfType(a));
                if (hit == null && systemTypeInstance != typeof(GameObject))
                    hit = list.OfType<GameObject>().Select(g => (Object)g.GetComponent(systemTypeInstance)).FirstOrDefault(c => c != null);
                if (hit != null) return hit;
            }
            return FromFolder(path, systemTypeInstance);
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            var result = new List<Object>();
            foreach (var kv in s_Assets)
            {
                if (!(path.Length == 0 || kv.Key.Equals(path, StringComparison.OrdinalIgnoreCase) || kv.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase))) continue;
                foreach (var a in kv.Value)
                {
                    if (systemTypeInstance.IsInstanceOfType(a)) result.Add(a);
                    else if (a is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance)) { var c = g.GetComponent(systemTypeInstance); if (c != null) result.Add(c); }
                }
            }
            if (!string.IsNullOrEmpty(s_Folder))
            {
                var dir = Path.Combine(s_Folder, path);
                if (Directory.Exists(dir))
                    foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        var rel = Norm(Path.ChangeExtension(Path.GetRelativePath(s_Folder, f), null));
                        if (s_Assets.ContainsKey(rel)) continue;
                        var a = FileAsset(f, systemTypeInstance);
                        if (a != null) result.Add(a);
                    }
            }
            return result.ToArray();
        }

        public static T GetBuiltinResource<T>(string path) where T : Object => (T)GetBuiltinResource(typeof(T), path);
        public static Object GetBuiltinResource(Type type, string path)
        {
            var hit = Load(path, type);
            if (hit != null) return hit;
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileNameWithoutExtension(path);
            return o;
        }
    }

    public static class JsonUtility
    {
        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                var chain = new List<Type>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject)
                     && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) chain.Insert(0, t);
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(SerializeReference), false)) members.Add(f);
                    }
                return members;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true; p.Writable = true;
                var f = (FieldInfo)member;
                var ft = f.FieldType;
                // Unity writes UnityEngine.Object references as instance ids; here they are left out.
                if (typeof(Object).IsAssignableFrom(ft)) p.Ignored = true;
                if (ft.IsGenericType && ft.GetGenericTypeDefinition() != typeof(List<>)) p.Ignored = true; // Unity skips dictionaries and other generic collections
                if (ft.IsClass && ft != typeof(string) && !ft.IsArray && !(ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) && !typeof(Object).IsAssignableFrom(ft) && !ft.IsSerializable)
                    p.Ignored = true; // Unity skips fields of non-[Serializable] classes
                return p;
            }
            protected override JsonContract CreateContract(Type objectType)
            {
                var c = base.CreateContract(objectType);
                if (c is JsonObjectContract oc) oc.DefaultCreator = () => Activator.CreateInstance(objectType, true);
                return c;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Include,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = { new UnityStructConverter() },
        };
        static readonly JsonSerializer s_Serializer = JsonSerializer.Create(s_Settings);

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            if (obj.GetType().IsPrimitive || obj is string) return "{}";
            var jo = JObject.FromObject(obj, s_Serializer);
            ReplaceNulls(jo, obj.GetType());
            return jo.ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        // Unity writes a null string as "" and a null serializable object as its default.
        static void ReplaceNulls(JObject jo, Type t)
        {
            foreach (var prop in jo.Properties().ToList())
            {
                var f = FindField(t, prop.Name);
                if (f == null) continue;
                if (prop.Value.Type == JTokenType.Null)
                {
                    if (f.FieldType == typeof(string)) prop.Value = "";
                    else if (f.FieldType.IsArray || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))) prop.Value = new JArray();
                    else if (f.FieldType.IsClass && f.FieldType.GetConstructor(Type.EmptyTypes) != null && !f.IsDefined(typeof(SerializeReference), false))
                    {
                        var o = JObject.FromObject(Activator.CreateInstance(f.FieldType), s_Serializer);
                        ReplaceNulls(o, f.FieldType);
                        prop.Value = o;
                    }
                }
                else if (prop.Value is JObject child) ReplaceNulls(child, f.FieldType);
            }
        }
        static FieldInfo FindField(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using (var reader = new JsonTextReader(new StringReader(json)))
                s_Serializer.Populate(reader, objectToOverwrite);
        }

        /// <summary>Vector/Quaternion/Color/Rect structs written as Unity writes them ({"x":..,"y":..}).</summary>
        sealed class UnityStructConverter : JsonConverter
        {
            static readonly Type[] s_Types = { typeof(Vector2), typeof(Vector3), typeof(Vector4), typeof(Quaternion), typeof(Color), typeof(Color32), typeof(Vector2Int), typeof(Vector3Int) };
            public override bool CanConvert(Type objectType) => Array.IndexOf(s_Types, objectType) >= 0;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                foreach (var f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    writer.WritePropertyName(f.Name);
                    writer.WriteValue(f.GetValue(value));
                }
                writer.WriteEndObject();
            }
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return Activator.CreateInstance(objectType);
                var jo = JObject.Load(reader);
                object v = Activator.CreateInstance(objectType);
                foreach (var f in objectType.GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (jo.TryGetValue(f.Name, out var tok)) f.SetValue(v, tok.ToObject(f.FieldType));
                return v;
            }
        }
    }
}
