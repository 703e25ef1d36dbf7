// Stand-in for the Firestore SDK's value model: what the local store keeps (null, bool, long, double, string, Timestamp,
// byte[], DocumentReference, List<object>, Dictionary<string, object>), how written values become that, how they are
// compared and ordered in queries, read back as other types, and kept as JSON on disk.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Firebase.Firestore
{
    internal static class Values
    {
        private const string TimestampKey = "__timestamp__";
        private const string ReferenceKey = "__reference__";
        private const string BytesKey = "__bytes__";

        /// <summary>A written value in the store's form. FieldValue sentinels stay as they are when allowed.</summary>
        public static object ToStored(object value, bool allowSentinels)
        {
            switch (value)
            {
                case null: return null;
                case string s: return s;
                case bool b: return b;
                case long l: return l;
                case double d: return d;
                case Timestamp t: return t;
                case byte[] bytes: return bytes.ToArray();
                case DocumentReference r: return r;
                case FieldValue f:
                    if (!allowSentinels)
                    {
                        throw new ArgumentException("FieldValue sentinels can't be used inside arrays.");
                    }
                    return f;
                case int _:
                case short _:
                case sbyte _:
                case byte _:
                case ushort _:
                case uint _:
                case ulong _:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case float f:
                    return (double)f;
                case decimal m:
                    return (double)m;
                case Enum e:
                    return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                case DateTime dt:
                    return Timestamp.FromDateTime(dt);
                case DateTimeOffset dto:
                    return Timestamp.FromDateTimeOffset(dto);
                case IDictionary map:
                    var dict = new Dictionary<string, object>();
                    foreach (DictionaryEntry entry in map)
                    {
                        dict[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToStored(entry.Value, allowSentinels);
                    }
                    return dict;
                case IEnumerable list:
                    return list.Cast<object>().Select(item => ToStored(item, false)).ToList();
            }

            Type type = value.GetType();
            if (type.GetCustomAttribute<FirestoreDataAttribute>() != null)
            {
                var dict = new Dictionary<string, object>();
                foreach ((MemberInfo member, string name) in MappedMembers(type))
                {
                    object memberValue = member is PropertyInfo p ? p.GetValue(value) : ((FieldInfo)member).GetValue(value);
                    dict[name] = ToStored(memberValue, allowSentinels);
                }
                return dict;
            }
            throw new ArgumentException($"Unsupported type for a Firestore value: {type}");
        }

        /// <summary>A copy of a stored value that the caller may change freely.</summary>
        public static object Copy(object value)
        {
            switch (value)
            {
                case Dictionary<string, object> dict:
                    return CopyMap(dict);
                case List<object> list:
                    return list.Select(Copy).ToList();
                case byte[] bytes:
                    return bytes.ToArray();
                default:
                    return value;
            }
        }

        public static Dictionary<string, object> CopyMap(Dictionary<string, object> map)
        {
            return map.ToDictionary(kv => kv.Key, kv => Copy(kv.Value));
        }

        /// <summary>The value at a dotted field path, or false when a segment is missing.</summary>
        public static bool TryGetPath(Dictionary<string, object> data, string fieldPath, out object value)
        {
            value = null;
            if (data == null)
            {
                return false;
            }
            object current = data;
            foreach (string segment in fieldPath.Split('.'))
            {
                if (!(current is Dictionary<string, object> map) || !map.TryGetValue(segment, out current))
                {
                    return false;
                }
            }
            value = current;
            return true;
        }

        /// <summary>Sets a value (a sentinel is applied) at a dotted field path, making the maps on the way.</summary>
        public static void SetPath(Dictionary<string, object> data, string fieldPath, object value)
        {
            string[] segments = fieldPath.Split('.');
            Dictionary<string, object> map = data;
            for (int i = 0; i < segments.Length - 1; i++)
            {
                if (!map.TryGetValue(segments[i], out object next) || !(next is Dictionary<string, object> nextMap))
                {
                    if (value is FieldValue f && f.SentinelKind == FieldValue.Kind.Delete)
                    {
                        return;
                    }
                    nextMap = new Dictionary<string, object>();
                    map[segments[i]] = nextMap;
                }
                map = nextMap;
            }
            Apply(map, segments[segments.Length - 1], value);
        }

        /// <summary>Writes one field of a map: a plain value replaces it, a sentinel works on the old value.</summary>
        public static void Apply(Dictionary<string, object> map, string key, object value)
        {
            if (!(value is FieldValue sentinel))
            {
                map[key] = ResolveNested(value);
                return;
            }
            map.TryGetValue(key, out object old);
            switch (sentinel.SentinelKind)
            {
                case FieldValue.Kind.Delete:
                    map.Remove(key);
                    break;
                case FieldValue.Kind.Increment:
                    if (old is long oldLong && sentinel.Operand is long addLong)
                    {
                        map[key] = unchecked(oldLong + addLong);
                    }
                    else if (old is long || old is double)
                    {
                        map[key] = Convert.ToDouble(old, CultureInfo.InvariantCulture) + Convert.ToDouble(sentinel.Operand, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        map[key] = sentinel.Operand;
                    }
                    break;
            }
        }

        /// <summary>Merges a map into another: maps merge field by field, other values replace.</summary>
        public static void Merge(Dictionary<string, object> target, Dictionary<string, object> source)
        {
            foreach (KeyValuePair<string, object> kv in source)
            {
                if (kv.Value is Dictionary<string, object> sourceMap && target.TryGetValue(kv.Key, out object old) && old is Dictionary<string, object> targetMap)
                {
                    Merge(targetMap, sourceMap);
                }
                else
                {
                    Apply(target, kv.Key, kv.Value is Dictionary<string, object> map ? MergeIntoEmpty(map) : kv.Value);
                }
            }
        }

        private static Dictionary<string, object> MergeIntoEmpty(Dictionary<string, object> map)
        {
            var result = new Dictionary<string, object>();
            Merge(result, map);
            return result;
        }

        /// <summary>A value written without merge: sentinels nested in maps are applied against nothing.</summary>
        private static object ResolveNested(object value)
        {
            return value is Dictionary<string, object> map ? MergeIntoEmpty(map) : value;
        }

        private static int TypeOrder(object value)
        {
            switch (value)
            {
                case null: return 0;
                case bool _: return 1;
                case long _:
                case double _: return 2;
                case Timestamp _: return 3;
                case string _: return 4;
                case byte[] _: return 5;
                case DocumentReference _: return 6;
                case List<object> _: return 8;
                default: return 9;
            }
        }

        /// <summary>Firestore's order of values: by type first (null, bool, number, time, string, bytes, reference, array, map).</summary>
        public static int Compare(object a, object b)
        {
            int byType = TypeOrder(a).CompareTo(TypeOrder(b));
            if (byType != 0)
            {
                return byType;
            }
            switch (a)
            {
                case null: return 0;
                case bool ba: return ba.CompareTo((bool)b);
                case long la when b is long lb: return la.CompareTo(lb);
                case long _:
                case double _:
                    return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
                case Timestamp ta: return ta.CompareTo((Timestamp)b);
                case string sa: return string.CompareOrdinal(sa, (string)b);
                case byte[] xa:
                    return CompareSequences(xa.Cast<object>().Select(x => (object)(long)(byte)x).ToList(), ((byte[])b).Select(x => (object)(long)x).ToList());
                case DocumentReference ra: return string.CompareOrdinal(ra.Path, ((DocumentReference)b).Path);
                case List<object> la2: return CompareSequences(la2, (List<object>)b);
                case Dictionary<string, object> ma:
                    var mb = (Dictionary<string, object>)b;
                    var ka = ma.Keys.OrderBy(k => k, StringComparer.Ordinal).ToList();
                    var kb = mb.Keys.OrderBy(k => k, StringComparer.Ordinal).ToList();
                    for (int i = 0; i < Math.Min(ka.Count, kb.Count); i++)
                    {
                        int c = string.CompareOrdinal(ka[i], kb[i]);
                        if (c == 0)
                        {
                            c = Compare(ma[ka[i]], mb[kb[i]]);
                        }
                        if (c != 0)
                        {
                            return c;
                        }
                    }
                    return ka.Count.CompareTo(kb.Count);
            }
            return 0;
        }

        private static int CompareSequences(List<object> a, List<object> b)
        {
            for (int i = 0; i < Math.Min(a.Count, b.Count); i++)
            {
                int c = Compare(a[i], b[i]);
                if (c != 0)
                {
                    return c;
                }
            }
            return a.Count.CompareTo(b.Count);
        }

        public static bool SameTypeClass(object a, object b)
        {
            return TypeOrder(a) == TypeOrder(b);
        }

        /// <summary>A stored value read as T (numbers, enums, times, lists, maps and [FirestoreData] classes convert).</summary>
        public static object ConvertTo(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
            {
                return Copy(value);
            }
            if (target.IsEnum)
            {
                return value is string name ? Enum.Parse(target, name) : Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (value is Timestamp t)
            {
                if (target == typeof(DateTime)) return t.ToDateTime();
                if (target == typeof(DateTimeOffset)) return t.ToDateTimeOffset();
            }
            if (value is List<object> list)
            {
                if (target.IsArray)
                {
                    Type element = target.GetElementType();
                    Array array = Array.CreateInstance(element, list.Count);
                    for (int i = 0; i < list.Count; i++)
                    {
                        array.SetValue(ConvertTo(list[i], element), i);
                    }
                    return array;
                }
                if (target.IsGenericType && typeof(IList).IsAssignableFrom(target))
                {
                    Type element = target.GetGenericArguments()[0];
                    var result = (IList)Activator.CreateInstance(target);
                    foreach (object item in list)
                    {
                        result.Add(ConvertTo(item, element));
                    }
                    return result;
                }
            }
            if (value is Dictionary<string, object> map)
            {
                if (target.IsGenericType && typeof(IDictionary).IsAssignableFrom(target))
                {
                    Type valueType = target.GetGenericArguments()[1];
                    var result = (IDictionary)Activator.CreateInstance(target);
                    foreach (KeyValuePair<string, object> kv in map)
                    {
                        result[kv.Key] = ConvertTo(kv.Value, valueType);
                    }
                    return result;
                }
                if (target.GetCustomAttribute<FirestoreDataAttribute>() != null)
                {
                    object result = Activator.CreateInstance(target, true);
                    foreach ((MemberInfo member, string name) in MappedMembers(target))
                    {
                        if (!map.TryGetValue(name, out object memberValue))
                        {
                            continue;
                        }
                        if (member is PropertyInfo p)
                        {
                            p.SetValue(result, ConvertTo(memberValue, p.PropertyType));
                        }
                        else
                        {
                            ((FieldInfo)member).SetValue(result, ConvertTo(memberValue, ((FieldInfo)member).FieldType));
                        }
                    }
                    return result;
                }
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
            {
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            throw new ArgumentException($"Can't convert a {value.GetType()} to {type}.");
        }

        private static IEnumerable<(MemberInfo, string)> MappedMembers(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (MemberInfo member in type.GetProperties(flags).Cast<MemberInfo>().Concat(type.GetFields(flags)))
            {
                var attribute = member.GetCustomAttribute<FirestorePropertyAttribute>();
                if (attribute != null)
                {
                    yield return (member, attribute.Name ?? member.Name);
                }
            }
        }

        public static JToken ToJson(object value)
        {
            switch (value)
            {
                case null: return JValue.CreateNull();
                case Timestamp t: return new JObject { [TimestampKey] = t.ToString() };
                case DocumentReference r: return new JObject { [ReferenceKey] = r.Path };
                case byte[] bytes: return new JObject { [BytesKey] = Convert.ToBase64String(bytes) };
                case List<object> list: return new JArray(list.Select(ToJson));
                case Dictionary<string, object> map:
                    var obj = new JObject();
                    foreach (KeyValuePair<string, object> kv in map)
                    {
                        obj[kv.Key] = ToJson(kv.Value);
                    }
                    return obj;
                default: return new JValue(value);
            }
        }

        public static object FromJson(JToken token, FirebaseFirestore firestore)
        {
            switch (token.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Boolean: return token.Value<bool>();
                case JTokenType.Integer: return token.Value<long>();
                case JTokenType.Float: return token.Value<double>();
                case JTokenType.Date: return Timestamp.FromDateTime(token.Value<DateTime>());
                case JTokenType.Array: return token.Select(item => FromJson(item, firestore)).ToList();
                case JTokenType.Object:
                    var obj = (JObject)token;
                    if (obj.Count == 1 && obj[TimestampKey] != null)
                    {
                        return Timestamp.FromDateTimeOffset(DateTimeOffset.Parse((string)obj[TimestampKey], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal));
                    }
                    if (obj.Count == 1 && obj[ReferenceKey] != null)
                    {
                        return firestore.Document((string)obj[ReferenceKey]);
                    }
                    if (obj.Count == 1 && obj[BytesKey] != null)
                    {
                        return Convert.FromBase64String((string)obj[BytesKey]);
                    }
                    return obj.Properties().ToDictionary(p => p.Name, p => FromJson(p.Value, firestore));
                default:
                    return token.ToString();
            }
        }
    }
}
