/*
 * Builds a Firestore client from a credentials file shipped in the app package, and checks whether
 * the database can be reached. GetDBConnection copies the file into the app data directory, points
 * the GOOGLE_APPLICATION_CREDENTIALS environment variable at that copy and creates the client; on
 * any exception it logs through ErrorClass and returns null. TestConnection first resets a stored
 * connection flag to false, and sets it to true only after a read of the user collection succeeds.
 */
using Google.Cloud.Firestore;
using Microsoft.Maui.Storage;

namespace ZentaRa.AppPages.DefaultClass.DBConn
{
    public class DBConnection
    {
        public async Task<FirestoreDb> GetDBConnection()
        {
            try
            {
                // The copy is made only when the file is missing from the data directory, so later
                // calls reuse it and never refresh it from the package.
                string fileName = "private_key.json";
                // Is better copy the file for security reason
                if (!File.Exists(Path.Combine(FileSystem.AppDataDirectory, fileName)))
                {
                    using Stream inputStream = await FileSystem.Current.OpenAppPackageFileAsync(fileName);
                    using (var memoryStream = new MemoryStream())
                    {
                        inputStream.CopyTo(memoryStream);
                        var fileBytes = memoryStream.ToArray();
                        File.WriteAllBytes(Path.Combine(FileSystem.AppDataDirectory, fileName), fileBytes);
                    }
                }

                FileInfo file = new(Path.Combine(FileSystem.AppDataDirectory, fileName));
                // FirestoreDb.Create with only a project id looks up credentials through this
                // variable, so it must be set before Create runs. The variable applies to the
                // whole process.
                Environment.SetEnvironmentVariable("GOOGLE_APPLICATION_CREDENTIALS", file.FullName);

                return FirestoreDb.Create(AppConstants.ProjectId);
            }
            catch (Exception ex)
            {
                ErrorClass err = new();
                err.PublicErrorInDB(ex.ToString());
            }
            // Reached only after a caught exception. A caller that passes this null on to
            // TestConnection gets false: the null client throws inside that method's try block.
            return null;
        }

        public async Task<bool> TestConnection(FirestoreDb databaseFS = null)
        {

            ApplicationCurrentProprietiesClass acpc = new();
            // Cleared before any check, so an offline or failed test never leaves an earlier true
            // in place.
            Preferences.Set(acpc.CheckConnection, false);

            DevelopmentClass dev = new();
            if (dev.CheckIfPhoneIsOnline())
            {
                if (databaseFS == null)
                {
                    databaseFS = await GetDBConnection();
                }

                DBDefinition dbDefinition = new();
                try
                {
                    Query citiesQuery = databaseFS.Collection(dbDefinition.UserCollection);
                    QuerySnapshot citiesQuerySnapshot = await citiesQuery.GetSnapshotAsync();

                    // Any returned snapshot counts as success, even one with no documents.
                    if (citiesQuerySnapshot != null)
                    {
                        Preferences.Set(acpc.CheckConnection, true);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    ErrorClass err = new();
                    err.PublicErrorInDB(ex.ToString());
                }
            }
            return false;
        }
    }
}
