// Stand-in for the Google.Cloud.Firestore collection/document references: reads and writes the JSON document files.
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Google.Cloud.Firestore;

/// <summary>
/// This stub's WriteResult is empty, unlike the real client's, which carries the server's
/// UpdateTime.
/// </summary>
public sealed class WriteResult { }

public sealed class CollectionReference : Query
{
    internal CollectionReference(FirestoreDb db, string name) : base(db, name) { }

    public DocumentReference Document(string path)
    {
        FirestoreDb.CheckSegment(path, "document id");
        return new DocumentReference(Db, CollectionName, path);
    }

    /// <summary>
    /// The cancellation token is ignored and the returned task is already complete, unlike the real
    /// client, which sends the write over the network and can be cancelled.
    /// </summary>
    public Task<DocumentReference> AddAsync(object documentData, CancellationToken cancellationToken = default)
    {
        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        var data = ValueMapper.ToDocument(documentData);
        lock (FirestoreDb.Gate)
        {
            string id;
            do id = new string(Enumerable.Range(0, 20).Select(_ => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
            while (File.Exists(Db.FilePath(CollectionName, id)));
            Db.Write(CollectionName, id, data);
            return Task.FromResult(new DocumentReference(Db, CollectionName, id));
        }
    }
}

public sealed class DocumentReference
{
    private readonly FirestoreDb _db;
    private readonly string _collection;
    public string Id { get; }

    internal DocumentReference(FirestoreDb db, string collection, string id) { _db = db; _collection = collection; Id = id; }

    public Task<DocumentSnapshot> GetSnapshotAsync(CancellationToken cancellationToken = default)
    {
        lock (FirestoreDb.Gate) return Task.FromResult(new DocumentSnapshot(this, _db.Read(_collection, Id)));
    }

    /// <summary>Full overwrite (creates the document if missing).</summary>
    public Task<WriteResult> SetAsync(object documentData, CancellationToken cancellationToken = default)
    {
        var data = ValueMapper.ToDocument(documentData);
        lock (FirestoreDb.Gate) _db.Write(_collection, Id, data);
        return Task.FromResult(new WriteResult());
    }

    public Task<WriteResult> UpdateAsync(string field, object value, CancellationToken cancellationToken = default) =>
        UpdateAsync(new Dictionary<string, object> { [field] = value }, cancellationToken);

    /// <summary>Sets the given fields (dotted names reach into nested maps); fails if the document does not exist.</summary>
    public Task<WriteResult> UpdateAsync(IDictionary<string, object> updates, CancellationToken cancellationToken = default)
    {
        if (updates == null || updates.Count == 0) throw new ArgumentException("At least one field must be updated.", nameof(updates));
        var values = updates.ToDictionary(kv => kv.Key, kv => ValueMapper.ToNode(kv.Value));
        lock (FirestoreDb.Gate)
        {
            // A missing document gives InvalidOperationException in this stub, unlike the real
            // client, which throws an RpcException with status NotFound.
            var data = _db.Read(_collection, Id)
                ?? throw new InvalidOperationException($"NOT_FOUND: No document to update: {_collection}/{Id}");
            foreach (var (path, value) in values)
            {
                string[] parts = path.Split('.');
                JsonObject target = data;
                foreach (string p in parts[..^1])
                {
                    if (target[p] is not JsonObject next) target[p] = next = new JsonObject();
                    target = next;
                }
                target[parts[^1]] = value;
            }
            _db.Write(_collection, Id, data);
        }
        return Task.FromResult(new WriteResult());
    }

    public Task<WriteResult> DeleteAsync(CancellationToken cancellationToken = default)
    {
        lock (FirestoreDb.Gate) _db.Delete(_collection, Id);
        return Task.FromResult(new WriteResult());
    }
}
