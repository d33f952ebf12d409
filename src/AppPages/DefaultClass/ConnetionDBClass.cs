/*
 * Bridges the app's local SQLite store and a Firestore database. It reads app settings and
 * samples, checks logins, caches credentials and the user record locally, and moves waiting-room
 * samples of four kinds (soil, TAC, forage monitoring, waste organic) in both directions. Most
 * public methods follow one pattern: take an optional FirestoreDb, open one through the shared
 * DBConnection when none is passed, go on only if TestConnection succeeds, and on an exception log
 * it through ErrorClass and return null or false instead of throwing. Logins pass through
 * CheckLogin or CheckIfCredentialExists to CheckAccountType, which stores the account type in
 * Preferences and, for non-sampler accounts, refreshes the local sampler list.
 */
using ZentaRa.AppPages.DefaultClass.Adapter;
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.DefaultClass.User;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.FinalModel;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using Google.Cloud.Firestore;
using SQLite;

namespace ZentaRa.AppPages.DefaultClass
{
    public class ConnetionDBClass
    {
        /// <summary>
        /// Supplies the collection and field names used in the queries below; one instance is
        /// shared by all methods of this object.
        /// </summary>
        DBDefinition dBDefinition = new DBDefinition();

        /// <summary>
        /// Provides the FirestoreDb handles and the reachability check that guards each remote call
        /// here.
        /// </summary>
        DBConnection dBConnection = new DBConnection();

        /// <summary>
        /// Returns the first document of the app information collection converted to
        /// AppInformationModel.
        /// </summary>
        public async Task<AppInformationModel> GetAppInformation(FirestoreDb databaseFS = null)
        {
            // Callers that already hold a connection can pass it to skip opening another; the same
            // pattern repeats in the other methods.
            if (databaseFS == null)
            {
                databaseFS = await dBConnection.GetDBConnection();
            }

            // Stays null when the collection is empty, when the connection test fails and when the
            // read throws, so a null result covers all three cases alike.
            AppInformationModel appInformation = null;

            if (await dBConnection.TestConnection(databaseFS))
            {
                try
                {
                    QuerySnapshot snap = await databaseFS.Collection(dBDefinition.AppInformation).GetSnapshotAsync();
                    if (snap.Count > 0)
                    {
                        // Only the first document of the snapshot is used; any further documents
                        // in the collection are ignored.
                        DocumentSnapshot document = snap.Documents.ToList().First();
                        appInformation = document.ConvertTo<AppInformationModel>();
                    }
                }
                catch (Exception e)
                {
                    ErrorClass errorClass = new ErrorClass();
                    errorClass.PublicErrorInDB(e.ToString());
                }
            }
            return appInformation;
        }

        /// <summary>
        /// Returns every document in the given collection whose Sent_Date falls within the whole
        /// calendar days from start to end, both days included.
        /// </summary>
        public async Task<QuerySnapshot> GetSamplesForAdminSearching(string collectionName, DateTime start, DateTime end, FirestoreDb databaseFS = null)
        {
            if (databaseFS == null)
            {
                databaseFS = await dBConnection.GetDBConnection();
            }

            // Stays null when the connection test fails or the query throws; a range with no
            // matches gives an empty snapshot, not null.
            QuerySnapshot m_Snapshot = null;

            if (await dBConnection.TestConnection(databaseFS))
            {
                // The time of day is dropped and the values are relabelled as UTC without shifting
                // the clock, because the Firestore client accepts only UTC DateTime values. For a
                // start at 15:30 on day D and an end at 09:00 on day E, the filter becomes
                // Sent_Date >= D 00:00 and Sent_Date < (E+1) 00:00, so all of day E is included.
                DateTime startDate = DateTime.SpecifyKind(new DateTime(start.Year, start.Month, start.Day), DateTimeKind.Utc);
                DateTime endDate = DateTime.SpecifyKind(new DateTime(end.Year, end.Month, end.Day).AddDays(1), DateTimeKind.Utc);
                try
                {
                    m_Snapshot = await databaseFS.Collection(collectionName)
                        .WhereGreaterThanOrEqualTo(dBDefinition.Sent_Date, startDate).WhereLessThan(dBDefinition.Sent_Date, endDate)
                        .GetSnapshotAsync();
                }
                catch (Exception e)
                {
                    ErrorClass errorClass = new ErrorClass();
                    errorClass.PublicErrorInDB(e.ToString());
                }
            }
            return m_Snapshot;
        }

        /// <summary>
        /// Searches the four sent collections when SentWait is true, or the four waiting-room
        /// collections when it is false. Returns the name of the first collection that holds a
        /// document whose Reference equals refer.
        /// </summary>
        public async Task<string> CheckIfSampleExistsInDB(string refer, FirestoreDb databaseFS = null, bool SentWait = true)
        {
            if (databaseFS == null)
            {
                databaseFS = await dBConnection.GetDBConnection();
            }

            // With no connection no collection is searched and the result is null, the same as
            // when the reference is not found.
            if (await dBConnection.TestConnection(databaseFS))
            {

                string[] collectionName = SentWait ? new[]
                    {
                        dBDefinition.SoilCollection,
                        dBDefinition.TACCollection,
                        dBDefinition.ForageMonitoringCollection,
                        dBDefinition.WasteOrganicCollection,
                    } : new[]
                    {
                        dBDefinition.WaitingSoilCollection,
                        dBDefinition.WaitingTACCollection,
                        dBDefinition.WaitingForageMonitoringCollection,
                        dBDefinition.WaitingWasteOrganicCollection,
                    };

                // Stops at the first hit, so when the same reference exists in several collections
                // only the earliest one in the array is reported.
                for (int i = 0; i < collectionName.Length; i++)
                {
                    if (await CheckIfExist(collectionName[i], refer, databaseFS))
                    {
                        return collectionName[i];
                    }

                }

            }
            return null;
        }

        /// <summary>
        /// Reports whether any document in the collection has the given Reference. The connection
        /// is not tested here and must be non-null. A query error is logged and read as false, so a
        /// failure looks the same as absence.
        /// </summary>
        public async Task<bool> CheckIfExist(string collection, string refer, FirestoreDb databaseFS)
        {

            try
            {
                QuerySnapshot snapCollection = await databaseFS.Collection(collection).WhereEqualTo(dBDefinition.Reference, refer).GetSnapshotAsync();
                if (snapCollection.Count > 0)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(e.ToString());
            }


            return false;
        }

        /// <summary>
        /// Returns the snapshot of documents whose Reference equals refer, which may be empty. Null
        /// means the connection test failed or the query threw, so callers must check for null
        /// before reading Count.
        /// </summary>
        public async Task<QuerySnapshot> GetValueDB(string collectioName, string refer, FirestoreDb databaseFS = null)
        {
            if (databaseFS == null)
            {
                databaseFS = await dBConnection.GetDBConnection();
            }

            if (await dBConnection.TestConnection(databaseFS))
            {
                try
                {
                    return await databaseFS.Collection(collectioName).WhereEqualTo(dBDefinition.Reference, refer).GetSnapshotAsync();
                }
                catch (Exception e)
                {
                    ErrorClass errorClass = new ErrorClass();
                    errorClass.PublicErrorInDB(e.ToString());
                }
            }
            return null;
        }


        #region Login / Credentials

        /// <summary>
        /// Checks a locally remembered login against Firestore again. It loads the local credential
        /// rows marked as logged in as sampler or as admin, looks up the remote credential with the
        /// same email and compares passwords.
        /// </summary>
        public async Task<bool> CheckIfCredentialExists(FirestoreDb databaseFS = null)
        {
            if (databaseFS == null)
            {
                databaseFS = await dBConnection.GetDBConnection();
            }

            if (await dBConnection.TestConnection(databaseFS))
            {
                // The waiting-room SQLite connection also holds the credential rows.
                SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
                SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();

                AsyncTableQuery<CredentialClass> query = db.Table<CredentialClass>();

                List<CredentialClass> credentials = new List<CredentialClass>();

                // Rows are matched on either flag, because GetLoginInformation sets IsLogin for
                // samplers and IsAdminLogin for all other account types.
                credentials = await query.Where(c => c.IsLogin == true || c.IsAdminLogin == true).ToListAsync();
                if (credentials.Count > 0)
                {
                    CredentialClass credentialModel = new CredentialClass();

                    // After this loop credentialModel holds the last row returned; with several
                    // flagged rows only that one is checked.
                    foreach (CredentialClass credentialDB in credentials)
                    {
                        credentialModel = credentialDB;
                    }

                    try
                    {
                        // The locally stored email is used as it is, without the lower-casing that
                        // CheckLogin applies before its query.
                        QuerySnapshot m_Snapshot = await databaseFS.Collection(dBDefinition.CredentialCollection).WhereEqualTo(dBDefinition.Email, credentialModel.Email).GetSnapshotAsync();
                        // A null snapshot returns true here. A non-null snapshot with no documents
                        // skips the loop and ends in the final false.
                        if (m_Snapshot != null)
                        {
                            List<DocumentSnapshot> documents = m_Snapshot.Documents.ToList();
                            // The result depends on the first document only: a matching password
                            // applies the account type and returns true, and any other password
                            // returns false without looking at later documents.
                            foreach (DocumentSnapshot document in documents)
                            {
                                CredentialClass credentialDBClass = document.ConvertTo<CredentialClass>();
                                if (credentialDBClass.Password == credentialModel.Password)
                                {
                                    CheckAccountType(credentialDBClass);
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorClass errorClass = new ErrorClass();
                        errorClass.PublicErrorInDB(e.ToString());
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks typed credentials against Firestore and, on a match, records the login locally
        /// through GetLoginInformation and returns its result. The email is lower-cased before the
        /// query, so stored emails must be lower-case to be found. The password must match exactly,
        /// case included.
        /// </summary>
        public async Task<bool> CheckLogin(string emailC, string passwordC, FirestoreDb databaseFS = null)
        {

            if (databaseFS == null)
            {
                databaseFS = await dBConnection.GetDBConnection();
            }

            if (await dBConnection.TestConnection(databaseFS))
            {
                try
                {
                    // A null emailC throws here inside the try block; the exception is logged and
                    // the method returns false.
                    QuerySnapshot m_Snapshot = await databaseFS.Collection(dBDefinition.CredentialCollection).WhereEqualTo(dBDefinition.Email, emailC.ToLower()).GetSnapshotAsync();
                    if (m_Snapshot != null)
                    {
                        // Several credential documents may share an email; the first one whose
                        // password matches is used.
                        foreach (DocumentSnapshot document in m_Snapshot.Documents)
                        {
                            CredentialClass credentialDBClass = document.ConvertTo<CredentialClass>();
                            if (credentialDBClass.Password == passwordC)
                            {
                                return await GetLoginInformation(credentialDBClass);
                            }
                        }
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

        /// <summary>
        /// Makes the given credential the current local login. It clears IsLogin on every local
        /// row, applies the account type, sets the sampler or admin flag on this credential and
        /// inserts or merges it into the local table by DocumentId. Returns true once it completes.
        /// </summary>
        public async Task<bool> GetLoginInformation(CredentialClass credentialClass)
        {
            SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
            SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();

            // Clearing first leaves at most this credential marked IsLogin after the update;
            // IsAdminLogin on other rows is not touched.
            await SetLoginToFalse(db, sqliteDBClass);
            CheckAccountType(credentialClass);

            ApplicationCurrentProprietiesClass applicationCurrentProprieties = new ApplicationCurrentProprietiesClass();
            // Any account type other than the sampler value is treated as admin here, an empty or
            // unknown type included.
            if (credentialClass.Account_Type == applicationCurrentProprieties.AT_Sampler)
            {
                credentialClass.IsLogin = true;
                credentialClass.IsAdminLogin = false;
            }
            else
            {
                // Preferences keeps the admin flag across app restarts. A sampler login does not
                // set it back to false, so an earlier admin value stays.
                Preferences.Set(applicationCurrentProprieties.IfAdminLogin, true);
                credentialClass.IsAdminLogin = true;
                credentialClass.IsLogin = false;
            }

            // The lookup by DocumentId decides between update and insert, so one remote credential
            // maps to a single local row.
            List<CredentialClass> credentialListDB = await db.Table<CredentialClass>().Where(c => c.DocumentId == credentialClass.DocumentId).ToListAsync();
            if (credentialListDB.Count > 0)
            {
                CredentialClass credentialDB = credentialListDB.First();

                CredentialAdapter credentialAdapter = new CredentialAdapter();
                // The adapter merges the fresh remote values into the existing local row, and that
                // row is what gets written back.
                credentialDB = credentialAdapter.ConvertCredentialInCredential(credentialDB, credentialClass);

                sqliteDBClass.UpdateData(db, credentialDB);
            }
            else
            {
                sqliteDBClass.InsertData(db, credentialClass);
            }
            return true;
        }

        /// <summary>
        /// Clears IsLogin on every local credential row, whatever its IsAdminLogin value, and
        /// writes each row back through UpdateData.
        /// </summary>
        public async Task SetLoginToFalse(SQLiteAsyncConnection db, SQLiteDBClass sqliteDBClass)
        {
            List<CredentialClass> personSQLList = await db.Table<CredentialClass>().ToListAsync();

            foreach (CredentialClass person in personSQLList)
            {
                person.IsLogin = false;
                sqliteDBClass.UpdateData(db, person);
            }
        }

        /// <summary>
        /// Clears IsAdminLogin on every local credential row that has it set. Because it is async
        /// void, callers cannot await it, and it may still be running when they continue.
        /// </summary>
        public async void SetAdmimLoginToFalse()
        {
            SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
            SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();


            List<CredentialClass> personSQLList = await db.Table<CredentialClass>().Where(x => x.IsAdminLogin == true).ToListAsync();

            foreach (CredentialClass person in personSQLList)
            {
                person.IsAdminLogin = false;
                sqliteDBClass.UpdateData(db, person);
            }
        }

        /// <summary>
        /// Stores the account type in Preferences for the rest of the app to read. For any type
        /// other than sampler it starts GetAllSamplers, which returns void, so this method does not
        /// wait for the refresh.
        /// </summary>
        public void CheckAccountType(CredentialClass credentialDBModel)
        {
            ApplicationCurrentProprietiesClass applicationCurrentProprieties = new ApplicationCurrentProprietiesClass();

            Preferences.Set(applicationCurrentProprieties.Account_Type, credentialDBModel.Account_Type);

            if (credentialDBModel.Account_Type != applicationCurrentProprieties.AT_Sampler)
            {
                GetAllSamplers();
            }
        }

        #endregion

        #region User

        /// <summary>
        /// Fetches the user document whose id is the trimmed credentialUserDocumentId, makes it the
        /// only user row in the local table, registers its devices through SetUserInfo and returns
        /// it. Returns null for a null or empty id, a missing document, a failed connection test or
        /// an error.
        /// </summary>
        public async Task<UserDBClass> GetUserInformation(string credentialUserDocumentId, FirestoreDb databaseFS = null)
        {
            if (databaseFS == null)
            {
                databaseFS = await dBConnection.GetDBConnection();
            }

            if (!string.IsNullOrEmpty(credentialUserDocumentId))
            {
                if (await dBConnection.TestConnection(databaseFS))
                {
                    try
                    {
                        // Trimming stops surrounding whitespace in the stored id from causing a
                        // lookup miss.
                        DocumentSnapshot snapshot = await databaseFS.Collection(dBDefinition.UserCollection).Document(credentialUserDocumentId.Trim()).GetSnapshotAsync();
                        if (snapshot.Exists)
                        {

                            UserDBClass userModel = snapshot.ConvertTo<UserDBClass>();

                            SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
                            SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();

                            AsyncTableQuery<UserDBClass> query = db.Table<UserDBClass>();

                            // These deletions run before the insert-or-update below, and the query
                            // excludes the fetched user's id, so the user being loaded is never
                            // among the deleted rows.
                            List<UserDBClass> personSQLList = await query.Where(x => x.DocumentId != userModel.DocumentId).ToListAsync();

                            //Checa se tem outro usuario e exclui
                            foreach (UserDBClass person in personSQLList)
                            {
                                sqliteDBClass.DeleteData(db, person);
                            }

                            // An existing row is overwritten with the remote copy as a whole, not
                            // merged through an adapter as credentials are in GetLoginInformation.
                            List<UserDBClass> userListDB = await query.Where(c => c.DocumentId == userModel.DocumentId).ToListAsync();
                            if (userListDB.Count > 0)
                            {
                                UserDBClass userDB = userListDB.First();
                                sqliteDBClass.UpdateData(db, userModel);
                            }
                            else
                            {
                                sqliteDBClass.InsertData(db, userModel);
                            }

                            SetUserInfo userInfo = new SetUserInfo();
                            // Receives the device list and document id from this snapshot,
                            // together with the same connection.
                            userInfo.SetUserDevice(userModel.Devices, snapshot.Id, databaseFS);

                            return userModel;
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorClass errorClass = new ErrorClass();
                        errorClass.PublicErrorInDB(e.ToString());
                    }
                }
            }
            return null;
        }
        #endregion

        #region Samplers / Users

        /// <summary>
        /// Refreshes the local sampler credentials from Firestore. When the remote list is
        /// non-empty, local rows logged in neither as sampler nor as admin are deleted and every
        /// remote sampler is inserted. A null or empty remote list leaves the local table
        /// unchanged.
        /// </summary>
        public async void GetAllSamplers()
        {
            List<CredentialClass> samplerList = await GetAllSamplersFromDB();

            if (samplerList != null && samplerList.Count > 0)
            {
                SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
                SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();

                AsyncTableQuery<CredentialClass> query = db.Table<CredentialClass>();

                List<CredentialClass> credentialSQLList = new List<CredentialClass>();

                // Only rows with IsLogin false are candidates, and the check below also spares
                // admin rows, so the current sampler or admin login survives the refresh.
                credentialSQLList = await query.Where(c => c.IsLogin == false).ToListAsync();
                
                foreach (CredentialClass credentialClassDB in credentialSQLList)
                {
                    if (!credentialClassDB.IsAdminLogin)
                    {
                        sqliteDBClass.DeleteData(db, credentialClassDB);
                    }
                }

                // The rows inserted here come from GetAllSamplersFromDB with IsLogin cleared, so a
                // refresh never marks anyone as logged in.
                foreach (CredentialClass credential in samplerList)
                {
                    sqliteDBClass.InsertData(db, credential);
                }
            }
        }

        /// <summary>
        /// Reads every credential whose Account_Type equals the sampler value, clears IsLogin on
        /// each copy and returns them sorted by Name. Returns null on a failed connection test, a
        /// null snapshot or an error; no matches gives an empty list.
        /// </summary>
        public async Task<List<CredentialClass>> GetAllSamplersFromDB()
        {
            FirestoreDb databaseFS = await dBConnection.GetDBConnection();

            if (await dBConnection.TestConnection(databaseFS))
            {
                ApplicationCurrentProprietiesClass applicationCurrentProprieties = new ApplicationCurrentProprietiesClass();
                try
                {
                    DBOperation dBOperation = new DBOperation();
                    QuerySnapshot m_Snapshot = await dBOperation.GetCollectionUsingWhere(dBDefinition.CredentialCollection, dBDefinition.Account_Type, applicationCurrentProprieties.AT_Sampler, null);
                    if (m_Snapshot != null)
                    {
                        List<DocumentSnapshot> documents = m_Snapshot.Documents.ToList();
                        List<CredentialClass> credentialDBList = new List<CredentialClass>();
                        foreach (DocumentSnapshot document in documents)
                        {
                            CredentialClass credentialDBClass = document.ConvertTo<CredentialClass>();
                            // Each copy is marked as not logged in before it can reach the local
                            // table.
                            credentialDBClass.IsLogin = false;
                            credentialDBList.Add(credentialDBClass);
                        }

                        // OrderBy is stable, so samplers with the same Name keep the order in
                        // which Firestore returned them.
                        return credentialDBList.OrderBy(c => c.Name).ToList();
                    }
                }
                catch (Exception e)
                {
                    ErrorClass errorClass = new ErrorClass();
                    errorClass.PublicErrorInDB(e.ToString());
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the whole user collection with no filter and no sorting. Null means no connection,
        /// a null snapshot or an error; an empty collection gives an empty list.
        /// </summary>
        public async Task<List<UserDBClass>> GetAllUsersFromDB()
        {
            FirestoreDb databaseFS = await dBConnection.GetDBConnection();

            if (await dBConnection.TestConnection(databaseFS))
            {
                ApplicationCurrentProprietiesClass applicationCurrentProprieties = new ApplicationCurrentProprietiesClass();
                try
                {
                    QuerySnapshot m_Snapshot = await databaseFS.Collection(dBDefinition.UserCollection).GetSnapshotAsync();
                    if (m_Snapshot != null)
                    {
                        List<DocumentSnapshot> documents = m_Snapshot.Documents.ToList();
                        List<UserDBClass> userDBList = new List<UserDBClass>();
                        foreach (DocumentSnapshot document in documents)
                        {
                            UserDBClass userDBClass = document.ConvertTo<UserDBClass>();
                            userDBList.Add(userDBClass);
                        }

                        return userDBList.ToList();
                    }
                }
                catch (Exception e)
                {
                    ErrorClass errorClass = new ErrorClass();
                    errorClass.PublicErrorInDB(e.ToString());
                }
            }

            return null;
        }
        #endregion

        #region WaitingRoom
        /// <summary>
        /// Uploads every local waiting-room sample of the four kinds to its Firestore waiting
        /// collection, one kind after another, and reports progress as 0, 25, 50, 75 and 100. An
        /// exception stops the remaining kinds, but progress is still set to 100 at the end, as it
        /// is when the connection test fails.
        /// </summary>
        public async Task SetAllWaitingSamples()
        {
            DevelopmentClass developmentClass = new DevelopmentClass();
            // Progress is reset before any connection is opened, so the indicator starts at 0 even
            // when nothing is uploaded.
            developmentClass.SetLoadingValue(0);

            DefaultDefinitionClass ddClass = new DefaultDefinitionClass();


            SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
            SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();

            FirestoreDb databaseFS = await dBConnection.GetDBConnection();

            if (await dBConnection.TestConnection(databaseFS))
            {
                try
                {

                    AsyncTableQuery<NormalSoilWRClass> getNormalSoilQuery = db.Table<NormalSoilWRClass>();
                    foreach (NormalSoilWRClass item in await getNormalSoilQuery.Where(c => c.IsInWaitingRoom == true).ToListAsync())
                    {
                        if (item.IsInWaitingRoom)
                        {
                            // SpecifyKind only relabels the stored clock value as UTC without
                            // shifting it, which the Firestore client needs before it will write a
                            // DateTime. Both fields are set before the object is passed on.
                            item.Samples_Date = DateTime.SpecifyKind(item.Samples_Date, DateTimeKind.Utc);
                            item.LastModify = DateTime.SpecifyKind(item.LastModify, DateTimeKind.Utc);
                            // Each upload is awaited in turn, so samples go up in the order the
                            // local query returns them, and an exception that escapes stops the
                            // rest.
                            await SetAllWaitingSamplesInDB(item, dBDefinition.WaitingSoilCollection, item.ID_SamplePlusSampler, databaseFS);

                        }
                        else
                        {
                            sqliteDBClass.DeleteData(db, item);
                        }
                    }
                    // Each progress step marks the end of a whole kind, not of a single sample.
                    developmentClass.SetLoadingValue(25);

                    AsyncTableQuery<TACWRClass> getTACQuery = db.Table<TACWRClass>();
                    foreach (TACWRClass item in await getTACQuery.Where(c => c.IsInWaitingRoom == true).ToListAsync())
                    {
                        if (item.IsInWaitingRoom)
                        {
                            // Same UTC relabelling as for soil; each kind goes to its own waiting
                            // collection, matched by ID_SamplePlusSampler.
                            item.Samples_Date = DateTime.SpecifyKind(item.Samples_Date, DateTimeKind.Utc);
                            item.LastModify = DateTime.SpecifyKind(item.LastModify, DateTimeKind.Utc);
                            await SetAllWaitingSamplesInDB(item, dBDefinition.WaitingTACCollection, item.ID_SamplePlusSampler, databaseFS);
                        }
                        else
                        {
                            sqliteDBClass.DeleteData(db, item);
                        }
                    }
                    developmentClass.SetLoadingValue(50);

                    AsyncTableQuery<ForageWRClass> getForageQuery = db.Table<ForageWRClass>();
                    foreach (ForageWRClass item in await getForageQuery.Where(c => c.IsInWaitingRoom == true).ToListAsync())
                    {
                        if (item.IsInWaitingRoom)
                        {
                            // Forage samples get the same UTC relabelling before upload to the
                            // forage waiting collection.
                            item.Samples_Date = DateTime.SpecifyKind(item.Samples_Date, DateTimeKind.Utc);
                            item.LastModify = DateTime.SpecifyKind(item.LastModify, DateTimeKind.Utc);
                            await SetAllWaitingSamplesInDB(item, dBDefinition.WaitingForageMonitoringCollection, item.ID_SamplePlusSampler, databaseFS);
                        }
                        else
                        {
                            sqliteDBClass.DeleteData(db, item);
                        }
                    }
                    developmentClass.SetLoadingValue(75);

                    AsyncTableQuery<WasteOrganicWRClass> wasteOrganicQuery = db.Table<WasteOrganicWRClass>();
                    foreach (WasteOrganicWRClass item in await wasteOrganicQuery.Where(c => c.IsInWaitingRoom == true).ToListAsync())
                    {
                        if (item.IsInWaitingRoom)
                        {
                            // Waste organic samples get the same UTC relabelling before upload to
                            // their waiting collection.
                            item.Samples_Date = DateTime.SpecifyKind(item.Samples_Date, DateTimeKind.Utc);
                            item.LastModify = DateTime.SpecifyKind(item.LastModify, DateTimeKind.Utc);
                            await SetAllWaitingSamplesInDB(item, dBDefinition.WaitingWasteOrganicCollection, item.ID_SamplePlusSampler, databaseFS);
                        }
                        else
                        {
                            sqliteDBClass.DeleteData(db, item);
                        }
                    }
                    developmentClass.SetLoadingValue(100);

                }
                catch (Exception e)
                {
                    ErrorClass errorClass = new ErrorClass();
                    errorClass.PublicErrorInDB(e.ToString());
                }
            }

            developmentClass.SetLoadingValue(100);
        }

        /// <summary>
        /// Writes one waiting-room sample to Firestore. It looks up a document with the same
        /// ID_SamplePlusSampler. If one exists, it overwrites the remote copy only when the local
        /// LastModify is later; if none exists, it creates a new document and stores its id back in
        /// the local row.
        /// </summary>
        public async Task SetAllWaitingSamplesInDB(object item, string collectionName, string id_SamplePlusSampler, FirestoreDb databaseFS = null)
        {
            if (databaseFS == null)
            {
                databaseFS = await dBConnection.GetDBConnection();

            }

            DBOperation dBOperation = new DBOperation();

            DBDefinition dBDefinition = new DBDefinition();

            // The lookup uses the sample's combined id, not DocumentId, so a local row that has no
            // stored DocumentId can still be matched.
            QuerySnapshot querySnapshot = await dBOperation
                .GetCollectionUsingWhere(collectionName, dBDefinition.ID_SamplePlusSampler, id_SamplePlusSampler, databaseFS);

            bool success = false;

            // Only the first matching document is considered; duplicates with the same id are
            // deleted later by GetAllWaitingSamplesFromDB when it pulls.
            if (querySnapshot != null && querySnapshot.Count > 0)
            {
                //Pegar documentId e fazer as modificações


                DocumentSnapshot ds = querySnapshot.First();
                try
                {
                    // A local LastModify of 10:05 against a remote 10:00 overwrites the remote
                    // document; an equal or older local time leaves it as it is. DateTime
                    // comparison looks only at ticks and ignores Kind.
                    switch (item)
                    {
                        case NormalSoilWRClass normalsoilwr:
                            NormalSoilWRClass normalSoilWRClass_Reference = ds.ConvertTo<NormalSoilWRClass>();
                            if (normalsoilwr.LastModify > normalSoilWRClass_Reference.LastModify && ds.Reference != null)
                                await ds.Reference.SetAsync(normalsoilwr);
                            break;

                        case TACWRClass tacwr:
                            TACWRClass tacwr_Reference = ds.ConvertTo<TACWRClass>();
                            if (tacwr.LastModify > tacwr_Reference.LastModify && ds.Reference != null)
                                await ds.Reference.SetAsync(tacwr);
                            break;
                        case ForageWRClass forageMonitoringWR:
                            ForageWRClass forageMonitoring_Reference = ds.ConvertTo<ForageWRClass>();
                            if (forageMonitoringWR.LastModify > forageMonitoring_Reference.LastModify && ds.Reference != null)
                                await ds.Reference.SetAsync(forageMonitoringWR);
                            break;
                        case WasteOrganicWRClass wasteOrganicWR:
                            WasteOrganicWRClass wasteOrganic_Reference = ds.ConvertTo<WasteOrganicWRClass>();
                            if (wasteOrganicWR.LastModify > wasteOrganic_Reference.LastModify && ds.Reference != null)
                                await ds.Reference.SetAsync(wasteOrganicWR);
                            break;
                    }
                    // Reached whether or not the remote copy was overwritten, and also when item
                    // is none of the four types, so an existing document blocks a second insert.
                    success = true;
                }
                catch (Exception e)
                {
                    ErrorClass errorClass = new ErrorClass();
                    errorClass.PublicErrorInDB(e.ToString());
                }
            }

            // Also runs when the lookup returned null or the update threw, so an exception during
            // the update leads to a new insert.
            if (!success)
            {
                // The id of the new document is written into the local row, linking the row to its
                // remote copy.
                string documentInsertId = await dBOperation.SetDataToDB(item, collectionName, databaseFS);

                SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
                SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();
                // An item that is none of the four types is still inserted remotely but gets no
                // local update.
                switch (item)
                {
                    case NormalSoilWRClass normalsoilwr:
                        normalsoilwr.DocumentId = documentInsertId;
                        sqliteDBClass.UpdateData(db, normalsoilwr);
                        break;
                    case TACWRClass tacwr:
                        tacwr.DocumentId = documentInsertId;
                        sqliteDBClass.UpdateData(db, tacwr);
                        break;
                    case ForageWRClass forageMonitoringWR:
                        forageMonitoringWR.DocumentId = documentInsertId;
                        sqliteDBClass.UpdateData(db, forageMonitoringWR);
                        break;
                    case WasteOrganicWRClass wasteOrganicWR:
                        wasteOrganicWR.DocumentId = documentInsertId;
                        sqliteDBClass.UpdateData(db, wasteOrganicWR);
                        break;
                }
            }
        }

        /// <summary>
        /// Pulls the four Firestore waiting collections into the local waiting room, one kind after
        /// another, reporting progress in quarter steps. For each kind, documents are kept by first
        /// appearance of ID_SamplePlusSampler. The first one is passed to
        /// DevelopmentClass.InizializeWaitingRoom with the local connection, and any later document
        /// with the same id is deleted from Firestore.
        /// </summary>
        public async Task GetAllWaitingSamplesFromDB(FirestoreDb databaseFS = null)
        {
            DefaultDefinitionClass ddClass = new DefaultDefinitionClass();

            DevelopmentClass developmentClass = new DevelopmentClass();
            developmentClass.SetLoadingValue(0);

            if (databaseFS == null)
            {
                databaseFS = await dBConnection.GetDBConnection();

            }

            if (await dBConnection.TestConnection(databaseFS))
            {
                DBOperation dBOperation = new DBOperation();

                SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
                SQLiteAsyncConnection db = sqliteDBClass.QueryConfigWaitingRoom();

                try
                {
                    QuerySnapshot m_Snapshot = await dBOperation.GetCollection(dBDefinition.WaitingSoilCollection, databaseFS, null);
                    if (m_Snapshot != null && m_Snapshot.Count > 0)
                    {
                        List<string> idsamples = new List<string>();
                        List<DocumentSnapshot> documents = m_Snapshot.Documents.ToList();
                        foreach (DocumentSnapshot document in documents)
                        {
                            NormalSoilWRClass normalSoilWRClass = document.ConvertTo<NormalSoilWRClass>();
                            // With documents whose ids arrive as A, B, A, both A and B are loaded
                            // and the second A is deleted by its DocumentId. Which copy survives
                            // depends only on the snapshot's order, not on LastModify.
                            if (idsamples.Contains(normalSoilWRClass.ID_SamplePlusSampler))
                            {
                                await dBOperation.DeleteInDB(dBDefinition.WaitingSoilCollection, normalSoilWRClass.DocumentId);
                            }
                            else
                            {
                                idsamples.Add(normalSoilWRClass.ID_SamplePlusSampler);
                                await developmentClass.InizializeWaitingRoom(ddClass.Soil, normalSoilWRClass.ID_SamplePlusSampler, normalSoilWRClass, db);
                            }
                        }
                    }
                    developmentClass.SetLoadingValue(25);

                    // The snapshot variable is reused, but each kind has its own id list, so equal
                    // ids in different kinds are not treated as duplicates.
                    m_Snapshot = await dBOperation.GetCollection(dBDefinition.WaitingTACCollection, databaseFS, null);
                    if (m_Snapshot != null && m_Snapshot.Count > 0)
                    {
                        List<string> idsamples = new List<string>();
                        List<DocumentSnapshot> documents = m_Snapshot.Documents.ToList();
                        foreach (DocumentSnapshot document in documents)
                        {

                            TACWRClass tacWRClass = document.ConvertTo<TACWRClass>();
                            if (idsamples.Contains(tacWRClass.ID_SamplePlusSampler))
                            {
                                await dBOperation.DeleteInDB(dBDefinition.WaitingTACCollection, tacWRClass.DocumentId);
                            }
                            else
                            {
                                idsamples.Add(tacWRClass.ID_SamplePlusSampler);
                                await developmentClass.InizializeWaitingRoom(ddClass.TAC, tacWRClass.ID_SamplePlusSampler, tacWRClass, db);
                            }
                        }
                    }
                    developmentClass.SetLoadingValue(50);

                    m_Snapshot = await dBOperation.GetCollection(dBDefinition.WaitingForageMonitoringCollection, databaseFS, null);
                    if (m_Snapshot != null && m_Snapshot.Count > 0)
                    {
                        List<string> idsamples = new List<string>();
                        List<DocumentSnapshot> documents = m_Snapshot.Documents.ToList();
                        foreach (DocumentSnapshot document in documents)
                        {
                            ForageWRClass forageMonitoringWRClass = document.ConvertTo<ForageWRClass>();
                            if (idsamples.Contains(forageMonitoringWRClass.ID_SamplePlusSampler))
                            {
                                await dBOperation.DeleteInDB(dBDefinition.WaitingForageMonitoringCollection, forageMonitoringWRClass.DocumentId);
                            }
                            else
                            {
                                idsamples.Add(forageMonitoringWRClass.ID_SamplePlusSampler);
                                await developmentClass.InizializeWaitingRoom(ddClass.ForageMonitoring, forageMonitoringWRClass.ID_SamplePlusSampler, forageMonitoringWRClass, db);
                            }
                        }
                    }
                    developmentClass.SetLoadingValue(75);

                    m_Snapshot = await dBOperation.GetCollection(dBDefinition.WaitingWasteOrganicCollection, databaseFS, null);
                    if (m_Snapshot != null && m_Snapshot.Count > 0)
                    {
                        List<string> idsamples = new List<string>();
                        List<DocumentSnapshot> documents = m_Snapshot.Documents.ToList();
                        foreach (DocumentSnapshot document in documents)
                        {
                            WasteOrganicWRClass wasteOrganicWRClass = document.ConvertTo<WasteOrganicWRClass>();
                            if (idsamples.Contains(wasteOrganicWRClass.ID_SamplePlusSampler))
                            {
                                await dBOperation.DeleteInDB(dBDefinition.WaitingWasteOrganicCollection, wasteOrganicWRClass.DocumentId);
                            }
                            else
                            {
                                idsamples.Add(wasteOrganicWRClass.ID_SamplePlusSampler);
                                await developmentClass.InizializeWaitingRoom(ddClass.WasteOrganic, wasteOrganicWRClass.ID_SamplePlusSampler, wasteOrganicWRClass, db);
                            }
                        }
                    }
                    developmentClass.SetLoadingValue(100);
                }
                catch (Exception e)
                {
                    ErrorClass errorClass = new ErrorClass();
                    errorClass.PublicErrorInDB(e.ToString());
                }
            }

            // Set again after the try block so the indicator reaches 100 after an error or a
            // failed connection test too.
            developmentClass.SetLoadingValue(100);
        }
        #endregion

        /// <summary>
        /// Lists the company shares addressed to the current user. The user document id comes from
        /// GetUserInfo, and shares whose Sampler_Document_Share equals it are converted with a
        /// credential list. Returns null when there is no connection, no user id or an error.
        /// </summary>
        public async Task<List<CompanyShareClass>> GetCompanySharedWithMe(List<CredentialClass> credentials = null)
        {
            FirestoreDb databaseFS = await dBConnection.GetDBConnection();

            if (await dBConnection.TestConnection(databaseFS))
            {

                GetUserInfo userInfo = new GetUserInfo();
                string userDocumentId = await userInfo.GetUserDocument(true);

                if (!string.IsNullOrEmpty(userDocumentId))
                {

                    try
                    {
                        QuerySnapshot m_Snapshot = await databaseFS.Collection(dBDefinition.CompanyShareCollection).WhereEqualTo(dBDefinition.Sampler_Document_Share, userDocumentId).GetSnapshotAsync();
                        if (m_Snapshot != null)
                        {
                            // Passing credentials in saves a second fetch when the caller already
                            // holds the sampler list; otherwise it is loaded through
                            // DevelopmentAdminClass.
                            if (credentials == null)
                            {
                                DevelopmentAdminClass developmentAdminClass = new DevelopmentAdminClass();
                                credentials = await developmentAdminClass.GetSamplersList();
                            }
                            CompanyShareAdapt companyShareAdapt = new CompanyShareAdapt();

                            List<CompanyShareClass> returnList = new List<CompanyShareClass>();

                            List<DocumentSnapshot> documents = m_Snapshot.Documents.ToList();
                            foreach (DocumentSnapshot document in documents)
                            {
                                // The adapter gets the credential list along with each share
                                // document when it builds the CompanyShareClass.
                                CompanyShareClass companyShareClass = companyShareAdapt.ConvertDocumentToCompanyShareClass(document.ConvertTo<CompanyShareModel>(), credentials);
                                returnList.Add(companyShareClass);
                            }

                            return returnList;
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorClass errorClass = new ErrorClass();
                        errorClass.PublicErrorInDB(e.ToString());
                    }

                }
            }

            return null;
        }

        /// <summary>
        /// Lists the shares whose DocumentId_Share equals documentPath, converting each with the
        /// given credentials. Returns null when there is no connection or an error, and an empty
        /// list when nothing matches. The path and each resulting DocumentId are written to the
        /// console.
        /// </summary>
        public async Task<List<CompanyShareClass>> GetCompanyShared(string documentPath, List<CredentialClass> credentials)
        {
            FirestoreDb databaseFS = await dBConnection.GetDBConnection();

            if (await dBConnection.TestConnection(databaseFS))
            {
                try
                {
                    Console.WriteLine("documentPath: "+ documentPath);
                    QuerySnapshot m_Snapshot = await databaseFS.Collection(dBDefinition.CompanyShareCollection).WhereEqualTo(dBDefinition.DocumentId_Share, documentPath).GetSnapshotAsync();
                    if (m_Snapshot != null)
                    {
                        CompanyShareAdapt companyShareAdapt = new CompanyShareAdapt();

                        List<CompanyShareClass> returnList = new List<CompanyShareClass>();

                        List<DocumentSnapshot> documents = m_Snapshot.Documents.ToList();

                        foreach (DocumentSnapshot document in documents)
                        {
                            CompanyShareClass shareClass = companyShareAdapt.ConvertDocumentToCompanyShareClass(document.ConvertTo<CompanyShareModel>(), credentials);
                            Console.WriteLine("shareClass.DocumentId: "+shareClass.DocumentId);

                            returnList.Add(shareClass);
                        }

                        return returnList;
                    }
                }
                catch (Exception e)
                {
                    ErrorClass errorClass = new ErrorClass();
                    errorClass.PublicErrorInDB(e.ToString());
                }

            }
            return null;
        }


    }
}
