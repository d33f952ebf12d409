// Stand-in for the Google.Cloud.Firestore Query / QuerySnapshot / DocumentSnapshot: filters and sorts the JSON document files in memory.
using System.Collections;
using System.Text.Json.Nodes;

namespace Google.Cloud.Firestore;

/// <summary>
/// Unlike the library's Query, this one has no WhereLessThanOrEqualTo, WhereNotEqualTo, WhereNotIn,
/// Limit or cursor methods.
/// </summary>
public class Query
{
    private enum Op { Eq, In, Gt, Ge, Lt, Le, ArrayContains }
    private sealed record Filter(string Field, Op Op, JsonNode Value, List<JsonNode> Values);

    internal FirestoreDb Db { get; }
    internal string CollectionName { get; }
    private readonly List<Filter> _filters = new();
    private readonly List<string> _orderBy = new();

    internal Query(FirestoreDb db, string collection) { Db = db; CollectionName = collection; }

    private Query With(Filter filter = null, string order = null)
    {
        var q = new Query(Db, CollectionName);
        q._filters.AddRange(_filters);
        q._orderBy.AddRange(_orderBy);
        if (filter != null) q._filters.Add(filter);
        if (order != null) q._orderBy.Add(order);
        return q;
    }

    private Query Where(string field, Op op, object value) => With(new Filter(field, op, ValueMapper.ToQueryValue(value), null));
    public Query WhereEqualTo(string fieldPath, object value) => Where(fieldPath, Op.Eq, value);
    public Query WhereGreaterThan(string fieldPath, object value) => Where(fieldPath, Op.Gt, value);
    public Query WhereGreaterThanOrEqualTo(string fieldPath, object value) => Where(fieldPath, Op.Ge, value);
    public Query WhereLessThan(string fieldPath, object value) => Where(fieldPath, Op.Lt, value);
    public Query WhereArrayContains(string fieldPath, object value) => Where(fieldPath, Op.ArrayContains, value);
    public Query WhereIn(string fieldPath, IEnumerable values)
    {
        var list = (values ?? throw new ArgumentNullException(nameof(values))).Cast<object>().Select(ValueMapper.ToQueryValue).ToList();
        // Same limits as the Firestore server.
        if (list.Count == 0 || list.Count > 30) throw new ArgumentException("'IN' filters need 1 to 30 values.", nameof(values));
        return With(new Filter(fieldPath, Op.In, null, list));
    }
    public Query OrderBy(string fieldPath) => With(order: fieldPath);

    /// <summary>
    /// The token is ignored here, while the library's call can be cancelled, and the documents are
    /// read from files under the lock rather than fetched from a server.
    /// </summary>
    public Task<QuerySnapshot> GetSnapshotAsync(CancellationToken cancellationToken = default)
    {
        List<(string Id, JsonObject Data)> all;
        lock (FirestoreDb.Gate) all = Db.ReadAll(CollectionName);
        // Firestore orders by the explicit OrderBy fields, else by the first inequality field, then by document id;
        // documents lacking an ordering field are left out.
        var keys = _orderBy.Count > 0 ? _orderBy
            : _filters.Where(f => f.Op is Op.Gt or Op.Ge or Op.Lt or Op.Le).Select(f => f.Field).Take(1).ToList();
        var docs = all.Where(d => _filters.All(f => Matches(f, ValueMapper.GetField(d.Data, f.Field, out var v), v))
                                  && keys.All(k => ValueMapper.GetField(d.Data, k, out _)))
            .ToList();
        docs.Sort((a, b) =>
        {
            foreach (string k in keys)
            {
                ValueMapper.GetField(a.Data, k, out var va);
                ValueMapper.GetField(b.Data, k, out var vb);
                int c = ValueMapper.Compare(va, vb);
                if (c != 0) return c;
            }
            return string.CompareOrdinal(a.Id, b.Id);
        });
        var snaps = docs.Select(d => new DocumentSnapshot(new DocumentReference(Db, CollectionName, d.Id), d.Data)).ToList();
        return Task.FromResult(new QuerySnapshot(snaps));
    }

    private static bool Matches(Filter f, bool present, JsonNode v)
    {
        if (!present) return false;
        switch (f.Op)
        {
            case Op.Eq: return ValueMapper.Compare(v, f.Value) == 0;
            case Op.In: return f.Values.Any(x => ValueMapper.Compare(v, x) == 0);
            case Op.ArrayContains: return v is JsonArray arr && arr.Any(x => ValueMapper.Compare(x, f.Value) == 0);
        }
        // Range filters only match values of the same type (numbers with numbers, timestamps with timestamps, ...).
        if (ValueMapper.Rank(v) != ValueMapper.Rank(f.Value) || f.Value == null) return false;
        int c = ValueMapper.Compare(v, f.Value);
        return f.Op switch { Op.Gt => c > 0, Op.Ge => c >= 0, Op.Lt => c < 0, _ => c <= 0 };
    }
}

/// <summary>
/// Unlike the library's QuerySnapshot, this one has no Query, ReadTime or Changes members.
/// </summary>
public sealed class QuerySnapshot : IReadOnlyList<DocumentSnapshot>
{
    public IReadOnlyList<DocumentSnapshot> Documents { get; }
    internal QuerySnapshot(IReadOnlyList<DocumentSnapshot> documents) => Documents = documents;
    public int Count => Documents.Count;
    public DocumentSnapshot this[int index] => Documents[index];
    public IEnumerator<DocumentSnapshot> GetEnumerator() => Documents.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>
/// Unlike the library's snapshot, this one offers no GetValue, ContainsField, ToDictionary,
/// CreateTime or UpdateTime.
/// </summary>
public sealed class DocumentSnapshot
{
    private readonly JsonObject _data;
    internal DocumentSnapshot(DocumentReference reference, JsonObject data) { Reference = reference; _data = data; }

    public DocumentReference Reference { get; }
    public string Id => Reference.Id;
    public bool Exists => _data != null;

    /// <summary>Maps the fields onto T's [FirestoreProperty] members and fills [FirestoreDocumentId]; default(T) if the document does not exist.</summary>
    public T ConvertTo<T>() => Exists ? (T)ValueMapper.FromNode(_data, typeof(T), Reference) : default;
}
