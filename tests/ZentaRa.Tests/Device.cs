/*
 * Gives each test its own phone: a temp root whose data folder and store folder are set in
 * XDG_DATA_HOME and FIRESTORE_STORE_DIR, with store documents kept as JSON files at
 * store/zentara/<collection>/<id>.json. A test builds a Device, seeded with app versions and two
 * users unless seed is false, and may Put more documents. It then calls Start or Login, drives the
 * app with Do, Find and TapText, and reads results back through Documents and Rows. The
 * environment variables and StandIn state are process-wide, which is why the assembly attribute
 * turns off test parallelization.
 */
using System.Text.Json;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ZentaRa.Host;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZentaRa.Tests;

/// <summary>A fresh phone for one test: its own data folder and Firestore store, seeded as the README shows.</summary>
public sealed class Device : IDisposable
{
    /// <summary>
    /// A unique folder per Device; Dispose deletes it and everything under it.
    /// </summary>
    public readonly string Root = Directory.CreateTempSubdirectory("zentara-").FullName;
    public readonly StandInLoop Loop = new();
    public App App;

    /// <summary>
    /// StandIn state is reset even when seed is false, so messages, picked files and offline mode
    /// from an earlier test never carry over.
    /// </summary>
    public Device(bool seed = true)
    {
        Directory.CreateDirectory(Path.Combine(Root, "data"));
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
        Environment.SetEnvironmentVariable("FIRESTORE_STORE_DIR", Path.Combine(Root, "store"));
        StandIn.Offline = false;
        StandIn.PickedFile = null;
        StandIn.Shown.Clear();
        StandIn.Opened.Clear();
        // By default every alert is answered with true.
        StandIn.AlertResponder = (title, message, accept, cancel) => true;
        if (!seed) return;
        // Midnight UTC of the current day in ISO form, written as each credential's
        // LastTimePasswordChanged.
        string today = DateTime.UtcNow.ToString("yyyy-MM-dd") + "T00:00:00Z";
        Put("AppInformation", "versions", new { AndroidMinVersion = 1000, IPhoneMinVersion = 1000, Version = 1100 });
        // User and credential documents point at each other by id; only the first user has
        // User_Can_Load set.
        Put("UserCollection", "u-rossi", new { User_Document = "c-rossi", User_Can_Load = "c-rossi", Devices = "" });
        Put("UserCollection", "u-bianchi", new { User_Document = "c-bianchi", User_Can_Load = "", Devices = "" });
        Put("CredentialCollection", "c-rossi", new { Code = "R01", User_DocumentId = "u-rossi", Image = "", Account_Type = "sampler", Name = "Mario", Surname = "Rossi", Email = "mario.rossi@example.it", Password = "Campioni2026", IsLogin = false, IsAdminLogin = false, LastTimePasswordChanged = today });
        Put("CredentialCollection", "c-bianchi", new { Code = "A01", User_DocumentId = "u-bianchi", Image = "", Account_Type = "admin", Name = "Anna", Surname = "Bianchi", Email = "anna.bianchi@example.it", Password = "Gestione2026", IsLogin = false, IsAdminLogin = false, LastTimePasswordChanged = today });
    }

    public string Store(string collection) => Path.Combine(Root, "store", "zentara", collection);

    /// <summary>
    /// File.WriteAllText overwrites an existing id, which tests use to change a cloud document
    /// between starts.
    /// </summary>
    public void Put(string collection, string id, object document)
    {
        Directory.CreateDirectory(Store(collection));
        File.WriteAllText(Path.Combine(Store(collection), id + ".json"), JsonSerializer.Serialize(document));
    }

    /// <summary>
    /// A collection never written gives an empty list; file order is whatever GetFiles returns, so
    /// callers sort or use Single.
    /// </summary>
    public List<JsonElement> Documents(string collection) => !Directory.Exists(Store(collection)) ? new() :
        Directory.GetFiles(Store(collection), "*.json").Select(f => JsonDocument.Parse(File.ReadAllText(f)).RootElement).ToList();

    /// <summary>
    /// Can be called again on the same Device to start the app anew over the same folders.
    /// </summary>
    public Page Start()
    {
        App = Phone.Start(Loop);
        return Page;
    }

    public Page Page => Application.Current.VisiblePage;

    /// <summary>Runs a user's action on the app's loop and lets what it starts settle.</summary>
    public Page Do(Action action)
    {
        Loop.Run(action);
        return Page;
    }

    public T Find<T>(string name) => Page.FindByName<T>(name);

    /// <summary>
    /// Fails at once unless Start lands on LoginPage; the first Button in the page tree is taken as
    /// the login button.
    /// </summary>
    public Page Login(string email, string password)
    {
        Assert.IsType<ZentaRa.AppPages.Login.LoginPage>(Start());
        return Do(() =>
        {
            Find<Entry>("txtEmail").Text = email;
            Find<Entry>("txtPassword").Text = password;
            Page.Descendants().OfType<Button>().First().SendClicked();
        });
    }

    public void Dispose()
    {
        // Only IOException is swallowed, so a file still held open leaves the folder behind
        // instead of failing the test.
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }

    /// <summary>The rows of one table of the phone's SQLite file.</summary>
    public List<T> Rows<T>() where T : new()
    {
        // Always opens Root/data, the folder set in the constructor, even after NewPhone has moved
        // XDG_DATA_HOME.
        using var db = new SQLite.SQLiteConnection(Path.Combine(Root, "data", "InternalDB.db3"));
        // A table the app has not created yet gives an empty list.
        return db.GetTableInfo(typeof(T).Name).Count == 0 ? new() : db.Table<T>().ToList();
    }

    /// <summary>Taps the innermost view with a tap recognizer that shows a label with this text.</summary>
    public Page TapText(string text) => Do(() => Page.Descendants().OfType<View>()
        .Last(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && v.Descendants().OfType<Label>().Any(l => l.Text == text)).SendTap());

    /// <summary>Moves the test to another phone on the same Firestore store: a fresh data folder (SQLite file, preferences).</summary>
    public void NewPhone() =>
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Root, "data-" + Guid.NewGuid().ToString("N"))).FullName);
}
