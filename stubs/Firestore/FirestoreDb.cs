// Stand-in for the Google.Cloud.Firestore client: documents kept as JSON files.
//
// Store layout: <store>/<projectId>/<collection>/<documentId>.json, one plain JSON object per document
// (field name -> value). <store> is the environment variable FIRESTORE_STORE_DIR, read at each
// FirestoreDb.Create call; default: <LocalApplicationData>/firestore-store. GOOGLE_APPLICATION_CREDENTIALS is ignored.
// Values: strings, numbers, true/false, null, arrays, nested objects, and timestamps.
// Timestamps are ISO-8601 strings with a time and a zone: "2026-01-31T00:00:00Z" (fraction optional,
// e.g. "2026-01-31T10:15:30.123456Z"; an offset like "+01:00" is also accepted). Written timestamps are UTC "Z" strings,
// microsecond precision. A string of exactly that shape is a timestamp: it reads back into DateTime (Kind=Utc)
// properties and compares chronologically in queries (e.g. against DateTime arguments). Any other string is a string.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Google.Cloud.Firestore;

public sealed class FirestoreDb
{
    internal static readonly object Gate = new();
    internal string Root { get; }

    private FirestoreDb(string root) => Root = root;

    public static FirestoreDb Create(string projectId = null)
    {
        if (string.IsNullOrWhiteSpace(projectId)) throw new ArgumentException("A project id is required.", nameof(projectId));
        string store = Environment.GetEnvironmentVariable("FIRESTORE_STORE_DIR");
        if (string.IsNullOrEmpty(store))
            store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "firestore-store");
        return new FirestoreDb(Path.Combine(store, projectId));
    }

    public CollectionReference Collection(string path)
    {
        CheckSegment(path, "collection id");
        return new CollectionReference(this, path);
    }

    internal static void CheckSegment(string s, string what)
    {
        if (string.IsNullOrEmpty(s) || s.Contains('/') || s == "." || s == "..")
            throw new ArgumentException($"Invalid {what}: '{s}'.");
    }

    internal string FilePath(string collection, string id) => Path.Combine(Root, collection, id + ".json");

    // Callers hold Gate.
    internal JsonObject Read(string collection, string id)
    {
        string file = FilePath(collection, id);
        return File.Exists(file) ? Parse(file) : null;
    }

    internal List<(string Id, JsonObject Data)> ReadAll(string collection)
    {
        string dir = Path.Combine(Root, collection);
        if (!Directory.Exists(dir)) return new();
        return Directory.GetFiles(dir, "*.json").Where(f => f.EndsWith(".json"))
            .Select(f => (Path.GetFileNameWithoutExtension(f), Parse(f))).ToList();
    }

    internal void Write(string collection, string id, JsonObject data)
    {
        string file = FilePath(collection, id);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        string tmp = file + "." + Guid.NewGuid().ToString("N") + ".tmp";
        File.WriteAllText(tmp, data.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        File.Move(tmp, file, overwrite: true);
    }

    internal void Delete(string collection, string id)
    {
        string file = FilePath(collection, id);
        if (File.Exists(file)) File.Delete(file);
    }

    private static JsonObject Parse(string file)
    {
        try { return JsonNode.Parse(File.ReadAllText(file)) as JsonObject ?? throw new InvalidDataException("not a JSON object"); }
        catch (Exception e) when (e is JsonException || e is InvalidDataException)
        { throw new InvalidDataException($"Firestore stand-in: bad document file {file}: {e.Message}", e); }
    }
}
