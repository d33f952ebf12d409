/*
 * Reports runtime errors to the Firestore error collection along with the user's name, device
 * model and app versions, and falls back to a local SQLite table when the connection test fails.
 * PutAllErrorInDB later drains that table, sending each stored error with the same extra details
 * and removing it from the phone once it has been added. Failures while uploading the queue go
 * back through PublicErrorInDB, which queues them again if the connection is down.
 */
using Google.Cloud.Firestore;
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.DefaultClass.Develop;
using ZentaRa.AppPages.DefaultClass.User;
using ZentaRa.AppPages.Forms.FormsPages;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using SQLite;
using Timer = System.Timers.Timer;

namespace ZentaRa.AppPages.DefaultClass
{
    public class ErrorClass
    {
        /// <summary>
        /// Prints the error first, so it shows even when neither store can be written. The user's
        /// name is looked up only when a user code exists; otherwise "Not registered" is sent.
        /// </summary>
        public async void PublicErrorInDB(string error)
        {
            Console.WriteLine(error);
            var dbConnection = new DBConnection();
            var databaseFS = await dbConnection.GetDBConnection();
            if (await dbConnection.TestConnection(databaseFS))
            {
                var getUserInfo = new GetUserInfo();
                var code = await getUserInfo.GetUserCode();
                var nameUser = "Not registered";
                if (!string.IsNullOrEmpty(code))
                {
                    nameUser = await getUserInfo.GetUserName(code);
                }
                try
                {
                    var dbDefinition = new DBDefinition();
                    var collection = databaseFS.Collection(dbDefinition.ErrorCollection);
                    var updateCheck = new UpdateCheck();
                    await collection.AddAsync(new
                    {
                        Error = error,
                        Date = DateTime.UtcNow,
                        User = nameUser,
                        Device = $"{DeviceInfo.Model}; {DeviceInfo.VersionString}",
                        AppVersion = updateCheck.VersionNumber.ToString(),
                        SoftwareVersion = $"VersionString: {AppInfo.Current.VersionString}; BuildString: {AppInfo.Current.BuildString}"
                    });
                }
                catch (Exception e)
                {
                    // This failure is only printed, not passed back to PublicErrorInDB, so a
                    // failing upload does not call itself again.
                    Console.WriteLine(e);
                }
            }
            else
            {
                
                // Offline errors wait in SQLite with only their text and UTC date, and
                // PutAllErrorInDB fills in the user, device and versions when it uploads them.
                InsertErrorInSQLite(error);
            }
        }

        private void InsertErrorInSQLite(string error)
        {
            var e_r = new ErrorModelClass()
            {
                Error = error,
                Date = DateTime.UtcNow
            };
            var sqliteDBClass = new SQLiteDBClass();
            var db = sqliteDBClass.QueryConfigWaitingRoom();
            sqliteDBClass.InsertData(db, e_r);
        }

        public async void PutAllErrorInDB()
        {
            
            var dbConnection = new DBConnection();
            var dbDefinition = new DBDefinition();
            var databaseFS = await dbConnection.GetDBConnection();
            if (await dbConnection.TestConnection(databaseFS))
            {
                var getUserInfo = new GetUserInfo();
                var code = await getUserInfo.GetUserCode();

                var name = await getUserInfo.GetUserName(code);
                try
                {
                    var collection = databaseFS.Collection(dbDefinition.ErrorCollection);
                    var sqliteDBClass = new SQLiteDBClass();
                    var db = sqliteDBClass.QueryConfigWaitingRoom();
                    var errorList = await db.Table<ErrorModelClass>().ToListAsync();
                    if (errorList.Count > 0)
                    {
                        var updateCheck = new UpdateCheck();
                        foreach (var item in errorList)
                        {
                            item.User = name;
                            // Firestore accepts only UTC DateTime values, so the stored date is
                            // labelled as UTC before upload.
                            item.Date = DateTime.SpecifyKind(item.Date, DateTimeKind.Utc);
                            item.Device = $"Model: {DeviceInfo.Model}, VersionString: {DeviceInfo.VersionString}";
                            item.AppVersion = updateCheck.VersionNumber.ToString();
                            item.SoftwareVersion = $"VersionString: {AppInfo.Current.VersionString}, BuildString: {AppInfo.Current.BuildString}";
                            // Each row is deleted right after its own upload, so an exception
                            // midway leaves only the unsent rows queued.
                            await collection.AddAsync(item);
                            sqliteDBClass.DeleteData(db, item);
                        }
                    }
                }
                catch (Exception e)
                {
                    // This report goes through PublicErrorInDB, which stores it in SQLite if the
                    // connection has dropped.
                    PublicErrorInDB(e.ToString());
                }
            }
        }
    }
}
