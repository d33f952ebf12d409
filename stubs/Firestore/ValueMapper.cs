// Stand-in for the Google.Cloud.Firestore value conversion: objects <-> JSON fields, and Firestore value ordering.
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Google.Cloud.Firestore;

internal static class ValueMapper
{
    private sealed record Member(string Name, Type Type, bool IsId, Func<object, object> Get, Action<object, object> Set);

    private static readonly ConcurrentDictionary<Type, List<Member>> Members = new();
    private static readonly Regex TimestampShape =
        new(@"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}(\.\d{1,7})?(Z|[+-]\d{2}:\d{2})$", RegexOptions.CultureInvariant);

    // ---------- timestamps ----------
    internal static string FormatTimestamp(DateTime dt)
    {
        // Firestore needs UTC; the app marks its times Utc. Local is converted, Unspecified taken as UTC.
        dt = dt.Kind == DateTimeKind.Local ? dt.ToUniversalTime() : DateTime.SpecifyKind(dt, DateTimeKind.Utc);
        dt = new DateTime(dt.Ticks - dt.Ticks % 10, DateTimeKind.Utc); // Firestore keeps microseconds
        return dt.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFF'Z'", CultureInfo.InvariantCulture);
    }

    internal static bool TryTimestamp(JsonNode n, out DateTime utc)
    {
        utc = default;
        return n is JsonValue v && v.GetValueKind() == JsonValueKind.String && TimestampShape.IsMatch(v.GetValue<string>())
            && ParseTs(v.GetValue<string>(), out utc);
    }

    private static bool ParseTs(string s, out DateTime utc)
    {
        bool ok = DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dto);
        utc = ok ? dto.UtcDateTime : default;
        return ok;
    }

    // ---------- object -> JSON ----------
    internal static JsonObject ToDocument(object data) =>
        ToNode(data) as JsonObject ?? throw new ArgumentException("Document data must be an object with fields.", nameof(data));

    internal static JsonNode ToQueryValue(object value)
    {
        var n = ToNode(value);
        return n == null ? null : JsonNode.Parse(n.ToJsonString());
    }

    internal static JsonNode ToNode(object v)
    {
        switch (v)
        {
            case null: return null;
            case JsonNode n: return n.DeepClone();
            case string s: return JsonValue.Create(s);
            case bool b: return JsonValue.Create(b);
            case char c: return JsonValue.Create(c.ToString());
            case Enum e: return JsonValue.Create(Convert.ToInt64(e));
            case DateTime dt: return JsonValue.Create(FormatTimestamp(dt));
            case DateTimeOffset dto: return JsonValue.Create(FormatTimestamp(dto.UtcDateTime));
            case float or double or decimal: return JsonValue.Create(Convert.ToDouble(v, CultureInfo.InvariantCulture));
            case sbyte or byte or short or ushort or int or uint or long: return JsonValue.Create(Convert.ToInt64(v));
            case ulong ul: return JsonValue.Create(ul);
            case IDictionary dict:
                var o = new JsonObject();
                foreach (DictionaryEntry kv in dict) o[kv.Key.ToString()] = ToNode(kv.Value);
                return o;
            // A byte[] falls through to here and becomes an array of numbers, unlike the real
            // client, which stores byte arrays as a Firestore bytes value.
            case IEnumerable list:
                var a = new JsonArray();
                foreach (var item in list) a.Add(ToNode(item));
                return a;
        }
        var obj = new JsonObject();
        foreach (var m in MembersOf(v.GetType()).Where(m => !m.IsId)) obj[m.Name] = ToNode(m.Get(v));
        return obj;
    }

    private static List<Member> MembersOf(Type t) => Members.GetOrAdd(t, type =>
    {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        if (type.IsDefined(typeof(FirestoreDataAttribute)))
        {
            var list = new List<Member>();
            foreach (var p in type.GetProperties(flags))
            {
                bool isId = p.IsDefined(typeof(FirestoreDocumentIdAttribute));
                var attr = p.GetCustomAttribute<FirestorePropertyAttribute>();
                if (attr != null || isId)
                    list.Add(new Member(attr?.Name ?? p.Name, p.PropertyType, isId, p.GetValue, p.CanWrite ? p.SetValue : null));
            }
            foreach (var f in type.GetFields(flags))
            {
                bool isId = f.IsDefined(typeof(FirestoreDocumentIdAttribute));
                var attr = f.GetCustomAttribute<FirestorePropertyAttribute>();
                if (attr != null || isId) list.Add(new Member(attr?.Name ?? f.Name, f.FieldType, isId, f.GetValue, f.SetValue));
            }
            return list;
        }
        if (type.IsDefined(typeof(CompilerGeneratedAttribute)) && type.Name.Contains("AnonymousType"))
            return type.GetProperties().Select(p => new Member(p.Name, p.PropertyType, false, p.GetValue, null)).ToList();
        // Like the real client: plain classes must carry [FirestoreData].
        throw new ArgumentException($"Unable to create converter for type {type.FullName}: it has no [FirestoreData] attribute.");
    });

    // ---------- JSON -> object ----------
    internal static object FromNode(JsonNode n, Type t, DocumentReference docRef = null)
    {
        if (t == typeof(object)) return Plain(n);
        var under = Nullable.GetUnderlyingType(t);
        if (n == null) return t.IsValueType && under == null ? Activator.CreateInstance(t) : null;
        t = under ?? t;
        JsonValueKind kind = n.GetValueKind();
        object Fail() => throw new ArgumentException($"Firestore stand-in: cannot convert JSON {kind} value {n.ToJsonString()} to {t}.");

        if (t == typeof(string)) return kind == JsonValueKind.String ? n.GetValue<string>() : Fail();
        if (t == typeof(bool)) return kind is JsonValueKind.True or JsonValueKind.False ? n.GetValue<bool>() : Fail();
        if (t == typeof(DateTime) || t == typeof(DateTimeOffset))
        {
            if (!TryTimestamp(n, out var utc)) return Fail();
            return t == typeof(DateTime) ? (object)utc : new DateTimeOffset(utc);
        }
        if (t.IsEnum)
            return kind == JsonValueKind.Number ? Enum.ToObject(t, n.GetValue<long>())
                 : kind == JsonValueKind.String ? Enum.Parse(t, n.GetValue<string>()) : Fail();
        if (t.IsPrimitive || t == typeof(decimal))
        {
            if (kind != JsonValueKind.Number) return Fail();
            var el = n.GetValue<JsonElement>();
            object num = el.TryGetInt64(out long l) ? l : el.GetDouble();
            return Convert.ChangeType(num, t, CultureInfo.InvariantCulture);
        }
        if (t.IsArray)
        {
            if (n is not JsonArray arr) return Fail();
            var result = Array.CreateInstance(t.GetElementType(), arr.Count);
            for (int i = 0; i < arr.Count; i++) result.SetValue(FromNode(arr[i], t.GetElementType()), i);
            return result;
        }
        if (t.IsGenericType)
        {
            var args = t.GetGenericArguments();
            var dictType = typeof(Dictionary<,>).MakeGenericType(typeof(string), args[^1]);
            if (args.Length == 2 && args[0] == typeof(string) && t.IsAssignableFrom(dictType))
            {
                if (n is not JsonObject o) return Fail();
                var d = (IDictionary)Activator.CreateInstance(dictType);
                foreach (var kv in o) d[kv.Key] = FromNode(kv.Value, args[1]);
                return d;
            }
            var listType = typeof(List<>).MakeGenericType(args[0]);
            if (args.Length == 1 && t.IsAssignableFrom(listType))
            {
                if (n is not JsonArray arr) return Fail();
                var l = (IList)Activator.CreateInstance(listType);
                foreach (var item in arr) l.Add(FromNode(item, args[0]));
                return l;
            }
        }
        if (n is not JsonObject fields) return Fail();
        var members = MembersOf(t);
        object target = Activator.CreateInstance(t, nonPublic: true);
        foreach (var m in members)
        {
            if (m.Set == null) continue;
            if (m.IsId)
            {
                if (docRef != null) m.Set(target, m.Type == typeof(DocumentReference) ? docRef : docRef.Id);
            }
            else if (fields.TryGetPropertyValue(m.Name, out var value)) m.Set(target, FromNode(value, m.Type));
        }
        return target;
    }

    private static object Plain(JsonNode n)
    {
        switch (n)
        {
            case null: return null;
            case JsonArray a: return a.Select(Plain).ToList();
            case JsonObject o: return o.ToDictionary(kv => kv.Key, kv => Plain(kv.Value));
        }
        var el = n.GetValue<JsonElement>();
        return el.ValueKind switch
        {
            JsonValueKind.String => el.GetString(),
            JsonValueKind.Number => el.TryGetInt64(out long l) ? l : el.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => null,
        };
    }

    // ---------- field lookup and ordering ----------
    internal static bool GetField(JsonObject data, string path, out JsonNode value)
    {
        value = null;
        JsonNode cur = data;
        foreach (string p in path.Split('.'))
            if (cur is not JsonObject o || !o.TryGetPropertyValue(p, out cur)) return false;
        value = cur;
        return true;
    }

    // Firestore type order: null < boolean < number < timestamp < string < array < map.
    internal static int Rank(JsonNode n) => n switch
    {
        null => 0,
        JsonArray => 6,
        JsonObject => 7,
        _ => n.GetValueKind() switch
        {
            JsonValueKind.True or JsonValueKind.False => 1,
            JsonValueKind.Number => 2,
            JsonValueKind.String => TryTimestamp(n, out _) ? 3 : 4,
            _ => 0,
        },
    };

    internal static int Compare(JsonNode a, JsonNode b)
    {
        int ra = Rank(a), rb = Rank(b);
        if (ra != rb) return ra.CompareTo(rb);
        switch (ra)
        {
            case 0: return 0;
            case 1: return a.GetValue<bool>().CompareTo(b.GetValue<bool>());
            case 2: return a.GetValue<double>().CompareTo(b.GetValue<double>());
            case 3: TryTimestamp(a, out var ta); TryTimestamp(b, out var tb); return ta.CompareTo(tb);
            // Strings are compared here by UTF-16 code units, unlike Firestore, which orders them
            // by their UTF-8 bytes; the two orders differ when a character above U+FFFF meets one
            // from U+E000 to U+FFFF.
            case 4: return string.CompareOrdinal(a.GetValue<string>(), b.GetValue<string>());
            case 6:
                var (x, y) = ((JsonArray)a, (JsonArray)b);
                for (int i = 0; i < Math.Min(x.Count, y.Count); i++)
                {
                    int c = Compare(x[i], y[i]);
                    if (c != 0) return c;
                }
                return x.Count.CompareTo(y.Count);
            // Maps are ordered here by their serialized JSON text, unlike Firestore, which
            // compares maps key by key in sorted key order and then by value.
            default: return JsonNode.DeepEquals(a, b) ? 0 : string.CompareOrdinal(a.ToJsonString(), b.ToJsonString());
        }
    }
}
