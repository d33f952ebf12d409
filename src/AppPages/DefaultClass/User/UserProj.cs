/*
 * Reads the logged-in user's data from the local SQLite credential and user tables and writes
 * device, image and password changes to Firestore. The readers pick the first credential row whose
 * IsLogin is true; most catch errors, log them and return null. The writers use the FirestoreDb
 * they are given, or open one through DBConnection, then check TestConnection and that the target
 * document exists before updating a single field. SaveUserImage then mirrors the change into
 * SQLite.
 */
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.ModelClass;
using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.DefaultClass.User
{
    public class GetUserInfo
    {
        /// <summary>
        /// Returns the first row flagged IsLogin, or null if none. Unlike the other readers it has
        /// no try/catch, so database errors reach the caller.
        /// </summary>
        public async Task<CredentialClass> GetCredential()
        {
            var sqliteDBClass = new SQLiteDBClass();
            var t = await sqliteDBClass.QueryConfigWaitingRoom().Table<CredentialClass>().Where(c => c.IsLogin == true).ToListAsync();
            if (t.Count > 0)
            {
                return t.First();
            }
            return null;
        }
        public async Task<string> GetUserCode()
        {
            try
            {
                var sqliteDBClass = new SQLiteDBClass();
                var t = await sqliteDBClass.QueryConfigWaitingRoom().Table<CredentialClass>().Where(c => c.IsLogin == true).ToListAsync();
                if (t.Count > 0)
                {
                    return t.First().Code;
                }
            }
            catch (Exception e)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// The flag picks which ID to return: true gives the credential document's DocumentId,
        /// false the User_DocumentId; both are trimmed. It counts matching rows before FirstAsync
        /// because FirstAsync throws on an empty result. Null means no logged-in row or an error.
        /// </summary>
        public async Task<string> GetUserDocument(bool wantCredentialDocument = true)
        {
            try
            {
                var sqliteDBClass = new SQLiteDBClass();
                var db = sqliteDBClass.QueryConfigWaitingRoom();
                var query = db.Table<CredentialClass>();

                if (await query.Where(x => x.IsLogin == true).CountAsync() > 0)
                {
                    var t = await query.Where(c => c.IsLogin == true).FirstAsync();
                    if (wantCredentialDocument)
                    {
                        return t.DocumentId.Trim();
                    }
                    else
                    {
                        return t.User_DocumentId.Trim();
                    }
                }
            }
            catch (Exception e)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Returns "Name Surname" for the first credential with the given code, or null if none
        /// matches; the loop always exits on its first item.
        /// </summary>
        public async Task<string> GetUserName(string usercode)
        {
            try
            {
                var sqliteDBClass = new SQLiteDBClass();
                var db = sqliteDBClass.QueryConfigWaitingRoom();
                var query = db.Table<CredentialClass>();

                var lst = new List<CredentialClass>();
                lst = await query.Where(c => c.Code == usercode).ToListAsync();
                if (lst.Count > 0)
                {
                    foreach (CredentialClass item in lst)
                    {
                        return item.Name + " " + item.Surname;
                    }
                }
            }
            catch (Exception e)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Ensures the UserDBClass table exists, then splits User_Can_Load of the first row for the
        /// given user document. Split receives Separetor as a char array, so each character of it
        /// separates on its own; a multi-character separator can therefore produce empty entries.
        /// Null is returned when no row matches or an error occurs.
        /// </summary>
        public async Task<string[]> GetWhoCanSee(string userDocument)
        {
            try
            {
                var sqliteDBClass = new SQLiteDBClass();
                var db = sqliteDBClass.QueryConfigWaitingRoom();
                await db.CreateTableAsync<UserDBClass>();
                var query = db.Table<UserDBClass>();
                var lst = new List<UserDBClass>();
                lst = await query.Where(c => c.User_Document == userDocument).ToListAsync();
                if (lst.Count > 0)
                {
                    foreach (UserDBClass item in lst)
                    {
                        var def = new DefaultDefinitionClass();

                        return item.User_Can_Load.Split(def.Separetor.ToCharArray());
                    }
                }
            }
            catch (Exception e)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(e.ToString());
            }

            return null;
        }
    }
    public class SetUserInfo
    {
        /// <summary>
        /// Appends this device's model and OS version to the user's Devices field unless the given
        /// device string already contains them. For device "A" and information "X1" the stored
        /// value is "A" + Separetor + "X1"; an empty device yields a value starting with the
        /// separator. Being async void, callers cannot await it and nothing is written when the
        /// connection test fails.
        /// </summary>
        public async void SetUserDevice(string device, string documentName, FirestoreDb databaseFS = null)
        {
            var conn = new DBConnection();
            if (databaseFS == null)
            {
                databaseFS = await conn.GetDBConnection();
            }
            if (await conn.TestConnection(databaseFS))
            {
                string information = string.Empty;
                var model = Microsoft.Maui.Devices.DeviceInfo.Model;
                if (!string.IsNullOrEmpty(model))
                {
                    // Model and version are concatenated with no separator between them; the
                    // Contains check below compares against this same combined form.
                    information += model;
                }
                var version = Microsoft.Maui.Devices.DeviceInfo.VersionString;
                if (!string.IsNullOrEmpty(version))
                {
                    information += version;
                }
                bool set = false;
                if (!string.IsNullOrEmpty(device))
                {
                    if (!device.Contains(information))
                    {
                        set = true;
                    }
                }
                else
                {
                    set = true;
                }
                if (set)
                {
                    var def = new DefaultDefinitionClass();
                    var device_information = device + def.Separetor + information;

                    var dbDefinition = new DBDefinition();

                    try
                    {
                        var docref = databaseFS.Collection(dbDefinition.UserCollection).Document(documentName);
                        var snapshot = await docref.GetSnapshotAsync();
                        // Only an existing user document is updated; a missing one is left alone
                        // and nothing is created.
                        if (snapshot.Exists)
                        {
                            await docref.UpdateAsync(dbDefinition.Devices, device_information);
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorClass errorClass = new ErrorClass();
                        errorClass.PublicErrorInDB(e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when the credential has an image and a document ID and the connection test
        /// succeeds. Firestore is updated first; the local SQLite row is updated only after that
        /// succeeds, so an exception there leaves both copies unchanged.
        /// </summary>
        public async void SaveUserImage(CredentialClass credentialClass, FirestoreDb databaseFS = null)
        {
            var conn = new DBConnection();
            if (databaseFS == null)
            {
                databaseFS = await conn.GetDBConnection();
            }
            if (!string.IsNullOrEmpty(credentialClass.Image))
            {
                if (await conn.TestConnection(databaseFS) && !string.IsNullOrEmpty(credentialClass.DocumentId))
                {
                    try
                    {
                        var dbDefinition = new DBDefinition();

                        var docref = databaseFS.Collection(dbDefinition.CredentialCollection).Document(credentialClass.DocumentId);
                        var snapshot = await docref.GetSnapshotAsync();
                        if (snapshot.Exists)
                        {
                            await docref.UpdateAsync(dbDefinition.Image, credentialClass.Image);

                            var sqlite = new SQLiteDBClass();
                            var db = sqlite.QueryConfigWaitingRoom();
                            // UpdateData blocks until the local row is updated and logs its own
                            // errors, so a local failure does not undo the Firestore change.
                            sqlite.UpdateData(db, credentialClass);
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorClass errorClass = new ErrorClass();
                        errorClass.PublicErrorInDB(e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Writes the given password string as is to the credential document's Password field.
        /// Returns true only when the document exists and the update completes; a failed connection
        /// test, an empty document ID, a missing document or an exception all give false.
        /// </summary>
        public async Task<bool> SetNewPassword(string password, string document, FirestoreDb databaseFS = null)
        {
            var conn = new DBConnection();
            if (databaseFS == null)
            {
                databaseFS = await conn.GetDBConnection();
            }
            if (await conn.TestConnection(databaseFS) && !string.IsNullOrEmpty(document))
            {
                try
                {
                    var dbDefinition = new DBDefinition();

                    var docref = databaseFS.Collection(dbDefinition.CredentialCollection).Document(document);
                    var snapshot = await docref.GetSnapshotAsync();
                    if (snapshot.Exists)
                    {
                        await docref.UpdateAsync(dbDefinition.Password, password);

                        return true;
                    }
                }
                catch (Exception e)
                {
                    ErrorClass errorClass = new ErrorClass();
                    errorClass.PublicErrorInDB(e.ToString());
                }
            }

            return false;
        }
    }
}
