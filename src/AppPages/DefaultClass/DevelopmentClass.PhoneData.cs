/*
 * Manages the sample data kept in the phone's SQLite store. It can wipe every waiting-room,
 * collected-sample and company table, mark one sample as deleted and push that state to the
 * matching Firestore waiting collection, track a loading progress value as time-stamped rows,
 * build sampler picker strings, and seed draft normal soil rows from the form. CheckForDeleteData
 * updates the remote document first and hands the success flag to DeleteData, which then either
 * removes the local rows or keeps them flagged with the delete status. The loading value is
 * appended as rows after CreateLoadingValue clears them, and GetLoadingValue reads the newest by
 * date. Several methods catch their failures and report them through ErrorClass.PublicErrorInDB
 * instead of throwing.
 */
using System.Linq;
using Google.Cloud.Firestore;
using ClosedXML.Excel;
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.DefaultClass.Develop;
using ZentaRa.AppPages.DefaultClass.User;
using ZentaRa.AppPages.Forms.FormsPages;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using Newtonsoft.Json;
using SQLite;
using Font = Microsoft.Maui.Graphics.Font;
using SamplesCollectionClass = ZentaRa.AppPages.ModelClass.SamplesCollectionClass;

namespace ZentaRa.AppPages.DefaultClass;

public partial class DevelopmentClass
    {
        #region DELETE ALL SAMPLES STORED IN PHONE

        /// <summary>
        /// Delete all the samples stored in phone
        /// </summary>
        public async void DeleteAllSamplesStoredInPhone(
            bool deleteAlsoAdmin = false)
        {
            // Tables are cleared one after another, so an exception while reading a table stops
            // the remaining steps and the error is reported rather than thrown.
            try
            {
                var sqliteDBClass = new SQLiteDBClass();
                // Every table below is read and cleared through this one connection from
                // QueryConfigWaitingRoom.
                var db = sqliteDBClass.QueryConfigWaitingRoom();

                // Each table is read in full and its rows are removed one by one through
                // DeleteData; an empty table simply skips its loop.
                var waitingList = await db.Table<WaitingRoomClass>().ToListAsync();
                foreach (var wr in waitingList)
                {
                    sqliteDBClass.DeleteData(db, wr);
                }

                var soilWaitingList = await db.Table<NormalSoilWRClass>().ToListAsync();
                foreach (var s in soilWaitingList)
                {
                    sqliteDBClass.DeleteData(db, s);
                }

                var tacWaitingList = await db.Table<TACWRClass>().ToListAsync();
                foreach (var t in tacWaitingList)
                {
                    sqliteDBClass.DeleteData(db, t); 
                }

                var forageWaitingList = await db.Table<ForageWRClass>().ToListAsync();
                foreach (var f in forageWaitingList)
                {
                    sqliteDBClass.DeleteData(db, f); 
                }

                var wasteWaitingList = await db.Table<WasteOrganicWRClass>().ToListAsync();
                foreach (var w in wasteWaitingList)
                {
                    sqliteDBClass.DeleteData(db, w);
                }

                // The waiting-room tables are followed by the collected-sample tables and then the
                // company tables, so all rows in these tables are removed.
                var soilDBList = await db.Table<SoilGeneralDBClass>().ToListAsync();
                foreach (var sDB in soilDBList)
                {
                    sqliteDBClass.DeleteData(db, sDB);
                }

                var solDBList = await db.Table<SamplesCollectionClass.SoilDBClass>().ToListAsync();
                foreach (var solDB in solDBList)
                {
                    sqliteDBClass.DeleteData(db, solDB);
                }

                var forageDBList = await db.Table<SamplesCollectionClass.ForageMonitoringClass>().ToListAsync();
                foreach (var fDB in forageDBList)
                {
                    sqliteDBClass.DeleteData(db, fDB);
                }

                var tacDBList = await db.Table<SamplesCollectionClass.TACDBClass>().ToListAsync();
                foreach (var tDB in tacDBList)
                {
                    sqliteDBClass.DeleteData(db, tDB);
                }

                var wasteDBList = await db.Table<SamplesCollectionClass.WasteOrganicDBClass>().ToListAsync();
                foreach (var wDB in wasteDBList)
                {
                    sqliteDBClass.DeleteData(db, wDB);
                }

                var companyClassList = await db.Table<CompanyClass>().ToListAsync();
                foreach (var cc in companyClassList)
                {
                    sqliteDBClass.DeleteData(db, cc);
                }

                var companyShareClass = await db.Table<CompanyShareClass>().ToListAsync();
                foreach (var ccs in companyShareClass)
                {
                    sqliteDBClass.DeleteData(db, ccs);
                }
            }
            catch (Exception e)
            {
                var error = new ErrorClass();
                error.PublicErrorInDB(e.ToString());
            }
        }

        #endregion
        /// <summary>
        /// Marks one sample of the given type as deleted and carries that state to both Firestore
        /// and the phone. type picks the branch and must match the runtime class of oClass,
        /// otherwise the cast throws and the method returns false. A type that matches no branch
        /// returns true without touching anything. waiting is used only by the soil branch, where
        /// it saves a lookup; the other branches always search the waiting room again.
        /// </summary>
        public async Task<bool> CheckForDeleteData(string type, object oClass, WaitingRoomClass waiting = null)
        {
            new ConnetionDBClass();
            try
            {
                var db_operation = new DBOperation();
                var dbDefinition = new DBDefinition();
                var developmentClass = new DevelopmentClass();
                var dd = new DefaultDefinitionClass();

                var sqliteDBClass = new SQLiteDBClass();
                var db = sqliteDBClass.QueryConfigWaitingRoom();

                var wr = waiting;
                var ifUpdate = false;
                // Each branch runs the same steps with its own class and Firestore collection: set
                // the delete status, stamp the dates, confirm a waiting-room row exists, update
                // the first remote document whose ID_SamplePlusSampler matches, then pass the
                // outcome to DeleteData.
                if (type == dd.Soil)
                {
                    var s = (NormalSoilWRClass) oClass;
                    s.Status = dd.Status_Delete;
                    // SpecifyKind only sets the Kind flag to Utc and leaves the clock value as
                    // read. The Firestore .NET client accepts only UTC DateTime values, so both
                    // dates are labelled before the update.
                    s.LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);
                    s.Samples_Date = DateTime.SpecifyKind(s.Samples_Date, DateTimeKind.Utc);
                    if (wr == null)
                    {
                       wr = await developmentClass.CheckIfSampleAlreadyExistInWaitingRoom(db, s.ID_SamplePlusSampler);
                
                    }
                    
                    // Without a waiting-room row the remote update is skipped, ifUpdate stays
                    // false and DeleteData settles the sample locally.
                    if (wr != null)
                    {
                         var doc = await db_operation.GetCollectionUsingWhere(dbDefinition.WaitingSoilCollection, dbDefinition.ID_SamplePlusSampler, s.ID_SamplePlusSampler);
                         if (doc != null)
                        { 
                            if(doc.Count > 0)
                            {
                                // Only the first matching document is updated, and ifUpdate takes
                                // whatever UpdateDataInDB reports.
                                if (!string.IsNullOrEmpty(doc.First().Id))
                                {
                                    ifUpdate = await db_operation.UpdateDataInDB(s, dbDefinition.WaitingSoilCollection, doc.First().Id);
                                }
                            }
                        }
                    }
                    
                    // If the remote update succeeded, DeleteData removes the local rows; otherwise
                    // it keeps them marked with the delete status.
                    await DeleteData(s, s.ID_SamplePlusSampler, ifUpdate, db, sqliteDBClass);
                }
                else if (type == dd.TAC)
                {
                    var s = (TACWRClass) oClass;
                    s.Status = dd.Status_Delete;
                    s.LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);
                    s.Samples_Date = DateTime.SpecifyKind(s.Samples_Date, DateTimeKind.Utc);
                    wr = await developmentClass.CheckIfSampleAlreadyExistInWaitingRoom(db, s.ID_SamplePlusSampler);
                    if (wr != null)
                    {
                        var doc = await db_operation.GetCollectionUsingWhere(dbDefinition.WaitingTACCollection, dbDefinition.ID_SamplePlusSampler, s.ID_SamplePlusSampler);
                        if (doc != null)
                        { 
                            if(doc.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(doc.First().Id))
                                {
                                    ifUpdate = await db_operation.UpdateDataInDB(s, dbDefinition.WaitingTACCollection, doc.First().Id);
                                }
                            }
                        }
                    }
                    
                    await DeleteData(s, s.ID_SamplePlusSampler, ifUpdate, db, sqliteDBClass);
                }
                else if (type == dd.ForageMonitoring)
                {
                    var s = (ForageWRClass) oClass;
                    s.Status = dd.Status_Delete;
                    s.LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);
                    s.Samples_Date = DateTime.SpecifyKind(s.Samples_Date, DateTimeKind.Utc);
                    wr = await developmentClass.CheckIfSampleAlreadyExistInWaitingRoom(db, s.ID_SamplePlusSampler);
                    if (wr != null)
                    {
                        var doc = await db_operation.GetCollectionUsingWhere(dbDefinition.WaitingForageMonitoringCollection, dbDefinition.ID_SamplePlusSampler, s.ID_SamplePlusSampler);
                        if (doc != null)
                        { 
                            if(doc.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(doc.First().Id))
                                {
                                    ifUpdate = await db_operation.UpdateDataInDB(s, dbDefinition.WaitingForageMonitoringCollection, doc.First().Id);
                                }
                            }
                        }
                    }
                    
                    await DeleteData(s, s.ID_SamplePlusSampler, ifUpdate, db, sqliteDBClass);
                }
                else if (type == dd.WasteOrganic)
                {

                    var s = (WasteOrganicWRClass)oClass;
                    s.Status = dd.Status_Delete;
                    s.LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);
                    s.Samples_Date = DateTime.SpecifyKind(s.Samples_Date, DateTimeKind.Utc);
                    wr = await developmentClass.CheckIfSampleAlreadyExistInWaitingRoom(db, s.ID_SamplePlusSampler);
                    if (wr != null)
                    {
                        var doc = await db_operation.GetCollectionUsingWhere(dbDefinition.WaitingWasteOrganicCollection, dbDefinition.ID_SamplePlusSampler, s.ID_SamplePlusSampler);
                        if (doc != null)
                        {
                            if (doc.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(doc.First().Id))
                                {
                                    ifUpdate = await db_operation.UpdateDataInDB(s, dbDefinition.WaitingWasteOrganicCollection, doc.First().Id);
                                }
                            }
                        }
                    }
                    
                    await DeleteData(s, s.ID_SamplePlusSampler, ifUpdate, db, sqliteDBClass);
                }
                // Returns true even when no branch matched or the remote update was skipped or
                // failed; only an exception gives false.
                return true;
            }
            catch (Exception e)
            {
                var error = new ErrorClass();
                error.PublicErrorInDB(e.ToString());
                return false;
            }
        }
        

        /// <summary>
        /// Settles the local rows after CheckForDeleteData. If a waiting-room row has Id_Sample
        /// equal to ID_SamplePlusSampler and ifDeleteInDB is true, the remote update succeeded, so
        /// both that row and the sample row are deleted. If ifDeleteInDB is false, both rows are
        /// updated instead, so the deletion stays recorded on the phone. With no waiting-room row,
        /// the sample row is simply deleted.
        /// </summary>
        private async Task DeleteData(object oClass, string ID_SamplePlusSampler, bool ifDeleteInDB, SQLiteAsyncConnection db, SQLiteDBClass sqliteDBClass)
        {
            try
            {
                var wrList = await db.Table<WaitingRoomClass>()
                    .Where(c => c.Id_Sample == ID_SamplePlusSampler).ToListAsync();
                if (wrList.Count > 0)
                {
                    // If several rows share the id, only the first match is handled.
                    var wr = wrList.First();

                    if (ifDeleteInDB)
                    {
                        sqliteDBClass.DeleteData(db, wr);
                        sqliteDBClass.DeleteData(db, oClass);
                    }
                    else
                    {
                        var dd = new DefaultDefinitionClass();
                        wr.Status = dd.Status_Delete;
                        wr.LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);
                        sqliteDBClass.UpdateData(db, wr);
                        // oClass already carries Status_Delete from CheckForDeleteData, so this
                        // update persists it.
                        sqliteDBClass.UpdateData(db, oClass);
                    }
                }
                else
                {
                    sqliteDBClass.DeleteData(db, oClass);
                }
            }
            catch (Exception e)
            {
                var error = new ErrorClass();
                error.PublicErrorInDB(e.ToString());
            }
        }
        
        /// <summary>
        /// Resets progress tracking by removing every stored LoadingModel row and inserting one row
        /// with value 0 stamped now. GetLoadingValue then reads 0 until SetLoadingValue adds a
        /// newer row.
        /// </summary>
        public async void CreateLoadingValue()
        {
            var sqliteDBClass = new SQLiteDBClass();
            var db = sqliteDBClass.QueryConfigWaitingRoom();

            var loadingsOld = await db.Table<LoadingModel>().ToListAsync();
            if (loadingsOld.Count > 0)
            {
                foreach (var l in loadingsOld)
                {
                    sqliteDBClass.DeleteData(db, l);
                }
            }
            
            var loading = new LoadingModel()
            {
                Loading_Value = 0,
                Loading_Date = DateTime.Now
            };
            sqliteDBClass.InsertData(db, loading);
        }

        /// <summary>
        /// Appends a new row rather than editing one, and GetLoadingValue picks it up by sorting on
        /// Loading_Date, newest first. Example: rows 0, then 40, then 75 stored in that order read
        /// back as 75.
        /// </summary>
        public void SetLoadingValue(double value)
        {
            try
            {
                var sqliteDBClass = new SQLiteDBClass();
                var db = sqliteDBClass.QueryConfigWaitingRoom();

                var loading = new LoadingModel()
                {
                    Loading_Value = value,
                    Loading_Date = DateTime.Now
                };
                sqliteDBClass.InsertData(db, loading);
            }
            catch (Exception e)
            {
                
                var error = new ErrorClass();
                error.PublicErrorInDB(e.ToString());
            }
        }

        public async Task<double> GetLoadingValue()
        {
            try
            {
                var sqliteDBClass = new SQLiteDBClass();
                var db = sqliteDBClass.QueryConfigWaitingRoom();
                // FirstAsync throws when the table has no rows, which lands in the catch.
                var lastValue = await db.Table<LoadingModel>().OrderByDescending(x => x.Loading_Date).FirstAsync();
                return lastValue.Loading_Value;
            }
            catch (Exception e)
            {
                var error = new ErrorClass();
                error.PublicErrorInDB(e.ToString());
                // Any failure, including an empty table, reports the error and returns 100.
                return 100;
            }
        }
        /// <summary>
        /// Builds picker entries of sampler document, code and name joined by Separetor, from
        /// companies that have both a sampler document and a code. When no list is passed, the
        /// whole CompanyClass table is read. DistinctBy keeps the first company per
        /// Sampler_Document, so three companies where two share a document yield two entries,
        /// ordered by Sampler_Name. Returns null after reporting any error.
        /// </summary>
        public async Task<string[]> GetDistinctSamplers(List<CompanyClass> companyList = null)
        {
            try
            {
                if (companyList == null)
                {
                    var sqliteDBClass = new SQLiteDBClass();
                    companyList = await sqliteDBClass.QueryConfigWaitingRoom().Table<CompanyClass>().ToListAsync();
                    
                }

                // The array is sized with the same filter and DistinctBy as the loop below, so the
                // counts match and every slot is filled.
                var samplers =
                    new string[companyList.Where(x => !string.IsNullOrEmpty(x.Sampler_Document) &&
                                                      !string.IsNullOrEmpty(x.Sampler_Code)).DistinctBy(x => x.Sampler_Document)
                        .Count()];
                var i = 0;
                var dd = new DefaultDefinitionClass();
                foreach (var c in companyList.Where(x => !string.IsNullOrEmpty(x.Sampler_Document) &&
                                                         !string.IsNullOrEmpty(x.Sampler_Code)).DistinctBy(x => x.Sampler_Document).OrderBy(c=>c.Sampler_Name))
                {
                    samplers[i] = c.Sampler_Document + dd.Separetor + c.Sampler_Code + dd.Separetor + c.Sampler_Name;
                    i++;
                }

                return samplers;
            }
            catch (Exception e)
            {
                var error = new ErrorClass();
                error.PublicErrorInDB(e.ToString());
                return null;
            }
        }

        public async Task<string[]> GetDistinctSamplersFromCredentials()
        {
            var sqliteDBClass = new SQLiteDBClass();
            // Only non-admin credentials are used. Entries keep table order, one per row, and join
            // document, code and "Surname Name" with Separetor.
            var list = await sqliteDBClass.QueryConfigWaitingRoom().Table<CredentialClass>()
                .Where(x => x.IsAdminLogin == false).ToListAsync();
            var samplers = new string[list.Count];
            var dd = new DefaultDefinitionClass();
            var i = 0;
            foreach (var c in list)
            {
                samplers[i] = c.DocumentId + dd.Separetor + c.Code + dd.Separetor + c.Surname + " " + c.Name;
                i++;
            }

            return samplers;
        }

        /// <summary>
        /// Returns null when credentials is null. Credentials with a null Code are skipped, and the
        /// rest are sorted by Surname then Name and formatted as "Surname Name (Code)". An empty
        /// Code string is still included, since only null is filtered.
        /// </summary>
        public string[] GetSamplersArr(List<CredentialClass> credentials)
        {
            string[] samplers = null;
            if (credentials != null)
            {
                samplers = new string[credentials.Where(x => x.Code != null).Count()];
                var i = 0;
                foreach (var c in credentials.Where(x => x.Code != null).OrderBy(x => x.Surname).ThenBy(x => x.Name))
                {
                    samplers[i] = $"{c.Surname} {c.Name} ({c.Code})";
                    i++;
                }
            }
            return samplers;
        }
        /// <summary>
        /// Replaces the draft normal soil rows with nSamples rows built from the current form data,
        /// numbered from 1. Rows with IsInWaitingRoom set are kept and all others are deleted
        /// first. When result is given, it must hold at least nSamples segments split by Separetor,
        /// each splitting by SeparetorTwo into field name, latitude and longitude in that order.
        /// Fewer segments or parts throw an index error, which this method does not catch.
        /// </summary>
        public async Task<bool> SetListNormalSoil(int nSamples, NormailSoilFormPage normailSoilFormPage, string result = "")
        {
            var ddClass = new DefaultDefinitionClass();
            var sqliteDBClass = new SQLiteDBClass();
            var db = sqliteDBClass.QueryConfigWaitingRoom();
            var listOfOldNormalSoil = await db.Table<NormalSoilWRClass>().ToListAsync();

            foreach (var nswrc in listOfOldNormalSoil.Where(nswrc => !nswrc.IsInWaitingRoom))
            {
                sqliteDBClass.DeleteData(db, nswrc);
            }

            var i = 0;
            while (i < nSamples)
            {
                var soil = await normailSoilFormPage.GetFormData();
                if (!string.IsNullOrEmpty(result))
                {
                    // Sample i takes the i-th segment; for example, with nSamples 2 the first row
                    // reads segment 0 and the second reads segment 1.
                    var rsplit = result.Split(ddClass.Separetor)[i].Split(ddClass.SeparetorTwo);

                    soil.Field_Name = rsplit[0];
                    soil.Latitude = rsplit[1];
                    soil.Longitude = rsplit[2];
                }

                soil.NumberInList = i + 1;
                sqliteDBClass.InsertData(db, soil);
                i++;
            }

            // Returns true once the loop finishes; failures surface as exceptions.
            return true;
        }
    }
