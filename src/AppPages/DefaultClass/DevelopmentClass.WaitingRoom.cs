/*
 * Reconciles locally stored field samples with a per-sample "waiting room" index row, and prepares
 * samples for sending. It handles four sample kinds (Soil, TAC, ForageMonitoring, WasteOrganic),
 * and each kind has its own SQLite table and remote collection. InizializeWaitingRoom compares an
 * incoming sample with its newest index row by LastModify. The newer side wins, and the result is
 * either written locally, pushed to the remote collection, or deleted on both sides.
 * GetSampleFromWR and CheckIfSampleAlreadyExistInWaitingRoom map between index rows and sample
 * rows by matching Id_Sample against ID_SamplePlusSampler. SentInWaitingRoom and
 * CheckIfSampleIsReadyToSent flag a sample for sending and list the required fields it still
 * lacks.
 */
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using Newtonsoft.Json.Linq;
using SQLite;
using System.Drawing;
using ZXing;
using Color = Microsoft.Maui.Graphics.Color;

namespace ZentaRa.AppPages.DefaultClass
{
    public partial class DevelopmentClass
    {
        /// <summary>
        /// Merges one incoming sample (oClass, whose runtime type must match type) with the index
        /// rows whose Id_Sample equals IDSPS, using the SQLite connection passed in. The outcome
        /// depends on which LastModify is later. If the incoming sample is newer, the local rows
        /// are overwritten or deleted. If the stored row is newer, its state is pushed to the
        /// remote collection. If no index row exists, both rows are inserted. Returns nothing; any
        /// exception is logged and swallowed, so callers cannot tell success from failure.
        /// </summary>
        public async Task InizializeWaitingRoom(string type,string IDSPS,object oClass,SQLiteAsyncConnection db)
        {
            try
            {
                // Helper objects are created fresh on every call; nothing here keeps state between
                // calls.
                DefaultDefinitionClass defaultDefClass = new DefaultDefinitionClass();
                DBDefinition dbDef = new DBDefinition();
                DBOperation dbOp = new DBOperation();
                ConverterClass converterClass = new ConverterClass();
                SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
                DevelopmentClass devClass = new DevelopmentClass();

                // Sorted newest first, so wrc.First() in every branch below is the most recently
                // modified index row for this sample.
                List<WaitingRoomClass> wrc = await db.Table<WaitingRoomClass>().Where(c => c.Id_Sample == IDSPS).OrderByDescending(c => c.LastModify).ToListAsync();

                // Each sample kind follows the same steps with its own class, table and remote
                // collection; a type that matches none of the four kinds leaves the database
                // untouched.
                if (type == defaultDefClass.Soil)
                {
                    // The cast throws InvalidCastException if oClass is not a NormalSoilWRClass;
                    // the outer catch logs it and the method ends without changes.
                    NormalSoilWRClass nswrc = (NormalSoilWRClass)oClass;
                    if (wrc.Count > 0)
                    {
                        // Duplicate index rows for one sample are collapsed: only the newest
                        // survives, and every older row is deleted.
                        if (wrc.Count > 1)
                        {
                            // Index 0 of this list is the newest row, which is kept; with three
                            // rows, the ones at index 1 and 2 are deleted.
                            List<WaitingRoomClass> wrCheckcList = wrc.OrderByDescending(x => { return x.LastModify; }).ToList();

                            int i = 0;
                            foreach (WaitingRoomClass w in wrCheckcList)
                            {
                                if (i > 0)
                                {
                                    // Only the database rows are removed; the in-memory wrc list
                                    // still holds them, but only wrc.First() is used afterwards.
                                    sqliteDBClass.DeleteData(db, w);
                                }
                                i++;
                            }
                        }

                        // wrC is the surviving newest index row that the incoming sample is
                        // compared against.
                        WaitingRoomClass wrC = wrc.First();

                        // A strictly later incoming timestamp wins. If both LastModify values are
                        // equal, neither branch runs and nothing is changed.
                        if (nswrc.LastModify > wrC.LastModify)
                        {
                            // The incoming sample is marked deleted and is newer, so both the
                            // index row and the local sample row are removed.
                            if (nswrc.Status == defaultDefClass.Status_Delete)
                            {
                                sqliteDBClass.DeleteData(db, wrC);
                                sqliteDBClass.DeleteData(db, nswrc);
                            }
                            else
                            {
                                // Builds the replacement index row. Descriptive fields come from
                                // the incoming soil sample. DocumentId, Id, Id_Sample, Sample_Type
                                // and Status are kept from the stored row, so the update lands on
                                // the same record and keeps its status.
                                WaitingRoomClass temp_wrc = new WaitingRoomClass()
                                {
                                    LastModify = nswrc.LastModify,
                                    Contact_Code = nswrc.Contact_Code,
                                    Contact_Name = nswrc.Contact_Name,
                                    DocumentId = wrC.DocumentId,
                                    Id = wrC.Id,
                                    Id_Sample = wrC.Id_Sample,
                                    Name = nswrc.Field_Name,
                                    Reference = nswrc.Reference,
                                    Sampler_Code = nswrc.Sampler_Code,
                                    Sample_Type= wrC.Sample_Type,
                                    Status = wrC.Status,
                                };

                                // Loads the locally stored soil sample only to copy its Id onto
                                // the incoming one, so UpdateData writes the incoming values under
                                // the stored sample's Id.
                                object temp = await this.GetSampleFromWR(db, wrC);
                                NormalSoilWRClass tempDT = (NormalSoilWRClass)temp;
                                nswrc.Id = tempDT.Id;
                                sqliteDBClass.UpdateData(db, temp_wrc);
                                sqliteDBClass.UpdateData(db, nswrc);
                            }
                        }
                        else if (wrC.LastModify > nswrc.LastModify)
                        {
                            // The stored row is marked deleted. Only its Status is written to the
                            // remote soil document identified by the incoming DocumentId, and then
                            // both local rows are removed.
                            if (wrC.Status == defaultDefClass.Status_Delete)
                            {
                                await dbOp.UpdateParameterInDB(dbDef.WaitingSoilCollection, nswrc.DocumentId, new Dictionary<string, object> { { dbDef.Status, wrC.Status } });
                                sqliteDBClass.DeleteData(db, wrC);
                                sqliteDBClass.DeleteData(db, nswrc);
                            }
                            else
                            {
                                // Without a DocumentId there is no remote document to address, so
                                // the newer local state is not pushed.
                                if (!string.IsNullOrEmpty(nswrc.DocumentId))
                                {
                                    // Sends the locally stored soil sample (the one linked to
                                    // wrC), not the incoming object, as the full replacement for
                                    // the remote document.
                                    object data = await this.GetSampleFromWR(db, wrC);
                                    NormalSoilWRClass fromdb = (NormalSoilWRClass)data;
                                    // SpecifyKind only relabels the DateTime as UTC without
                                    // shifting the clock value: 10:00 with Unspecified kind stays
                                    // 10:00 but becomes Utc, so the remote write treats it as UTC.
                                    fromdb.Samples_Date = DateTime.SpecifyKind(
                                        fromdb.Samples_Date, DateTimeKind.Utc);
                                    fromdb.LastModify = DateTime.SpecifyKind(
                                        fromdb.LastModify, DateTimeKind.Utc);
                                    await dbOp.UpdateDataInDB(
                                        fromdb,
                                        dbDef.WaitingSoilCollection,
                                        nswrc.DocumentId);
                                }
                            }
                        }
                    }
                    else
                    {
                        // No index row exists for this sample. A sample already marked deleted is
                        // not stored at all; otherwise the sample row and an index row derived
                        // from it are both inserted.
                        if (nswrc.Status != defaultDefClass.Status_Delete)
                        {
                            sqliteDBClass.InsertData(db, nswrc);
                            sqliteDBClass.InsertData(db,
                                converterClass.ConvertIntoWaitingRoom(
                                    defaultDefClass.Soil, nswrc));
                        }
                    }
                }
                else if (type == defaultDefClass.TAC)
                {
                    // TAC samples use the same merge as soil, but the index row is rebuilt
                    // entirely by the converter instead of field by field.
                    TACWRClass tacwrc = (TACWRClass)oClass;

                    //Controllo se nella RDA è già presente il campione
                    if (wrc.Count > 0)
                    {
                        if (wrc.Count > 1)
                        {
                            List<WaitingRoomClass> wrCheckcList = wrc.OrderByDescending(x => { return x.LastModify; }).ToList();

                            int i = 0;
                            foreach (WaitingRoomClass w in wrCheckcList)
                            {
                                if (i > 0)
                                {
                                    sqliteDBClass.DeleteData(db, w);
                                }
                                i++;
                            }
                        }

                        WaitingRoomClass wrC = wrc.First();
                        //controllo se la data di modifica di savedsample è maggiore di quella di editsamples
                        if (tacwrc.LastModify > wrC.LastModify)
                        {
                            //controllo se stato del campione è delete
                            if (tacwrc.Status == defaultDefClass.Status_Delete)
                            {
                                sqliteDBClass.DeleteData(db, wrC);
                                sqliteDBClass.DeleteData(db, tacwrc);

                            }
                            //se no vado ad aggiornare le proprietà del sample in editsample
                            else
                            {
                                wrC.LastModify = tacwrc.LastModify;
                                // The converter builds a complete new index row from the incoming
                                // TAC sample. Copying the Id of the stored newest row makes
                                // UpdateData overwrite that row rather than describe a different
                                // one.
                                wrC = converterClass.ConvertIntoWaitingRoom(defaultDefClass.TAC, tacwrc);
                                wrC.Id = wrc.First().Id;

                                sqliteDBClass.UpdateData(db, wrC);
                                // The incoming TAC sample is written as is, under whatever Id it
                                // already carries.
                                sqliteDBClass.UpdateData(db, tacwrc);
                            }
                        }
                        else if (wrC.LastModify > tacwrc.LastModify)
                        {
                            if (wrC.Status == defaultDefClass.Status_Delete)
                            {
                                // The deleted status from the newer local index row is pushed to
                                // the remote TAC collection before both local rows are dropped.
                                await dbOp.UpdateParameterInDB(dbDef.WaitingTACCollection, tacwrc.DocumentId, new Dictionary<string, object> { { dbDef.Status, wrC.Status } });
                                sqliteDBClass.DeleteData(db, wrC);
                                sqliteDBClass.DeleteData(db, tacwrc);
                            }
                            else
                            {
                                // The push targets the remote document named by the incoming
                                // sample's DocumentId; an empty or null id skips it.
                                if (!string.IsNullOrEmpty(tacwrc.DocumentId))
                                {
                                    // Reads the local TAC sample linked to wrC; that stored copy
                                    // is what gets written remotely.
                                    object data = await this.GetSampleFromWR(db, wrC);
                                    TACWRClass fromdb = (TACWRClass)data;
                                    fromdb.Samples_Date = DateTime.SpecifyKind(
                                        fromdb.Samples_Date, DateTimeKind.Utc);
                                    fromdb.LastModify = DateTime.SpecifyKind(
                                        fromdb.LastModify, DateTimeKind.Utc);
                                    await dbOp.UpdateDataInDB(
                                        fromdb,
                                        dbDef.WaitingTACCollection,
                                        tacwrc.DocumentId);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no index row, a non-deleted TAC sample is inserted together with a
                        // converter-built index row.
                        if (tacwrc.Status != defaultDefClass.Status_Delete)
                        {
                            sqliteDBClass.InsertData(db, tacwrc);
                            sqliteDBClass.InsertData(db,
                                converterClass.ConvertIntoWaitingRoom(
                                    defaultDefClass.TAC, tacwrc));
                        }
                    }
                }
                else if (type == defaultDefClass.ForageMonitoring)
                {
                    // Forage monitoring samples follow the same merge, against the forage
                    // monitoring remote collection.
                    ForageWRClass foragewrc = (ForageWRClass)oClass;

                    //Controllo se nella RDA è già presente il campione
                    if (wrc.Count > 0)
                    {
                        if (wrc.Count > 1)
                        {
                            List<WaitingRoomClass> wrCheckcList = wrc.OrderByDescending(x => { return x.LastModify; }).ToList();

                            int i = 0;
                            foreach (WaitingRoomClass w in wrCheckcList)
                            {
                                if (i > 0)
                                {
                                    sqliteDBClass.DeleteData(db, w);
                                }
                                i++;
                            }
                        }

                        WaitingRoomClass wrC = wrc.First();
                        //controllo se la data di modifica di savedsample è maggiore di quella di editsamples
                        if (foragewrc.LastModify > wrC.LastModify)
                        {
                            //controllo se stato del campione è delete
                            if (foragewrc.Status == defaultDefClass.Status_Delete)
                            {
                                sqliteDBClass.DeleteData(db, wrC);
                                sqliteDBClass.DeleteData(db, foragewrc);
                            }
                            //se no vado ad aggiornare le proprietà del sample in editsample
                            else
                            {
                                wrC.LastModify = foragewrc.LastModify;
                                // The rebuilt index row takes the stored row's Id so the update
                                // overwrites the existing index entry.
                                wrC = converterClass.ConvertIntoWaitingRoom(defaultDefClass.ForageMonitoring, foragewrc);
                                wrC.Id = wrc.First().Id;
                                sqliteDBClass.UpdateData(db, wrC);
                                sqliteDBClass.UpdateData(db, foragewrc);
                            }
                        }
                        else if (wrC.LastModify > foragewrc.LastModify)
                        {
                            if (wrC.Status == defaultDefClass.Status_Delete)
                            {
                                // The stored row's deleted status is mirrored to the remote forage
                                // document, then both local rows are removed.
                                await dbOp.UpdateParameterInDB(dbDef.WaitingForageMonitoringCollection, foragewrc.DocumentId, new Dictionary<string, object> { { dbDef.Status, wrC.Status } });
                                sqliteDBClass.DeleteData(db, wrC);
                                sqliteDBClass.DeleteData(db, foragewrc);
                            }
                            else
                            {
                                // Only a sample that already has a remote DocumentId gets the
                                // newer local copy pushed.
                                if (!string.IsNullOrEmpty(foragewrc.DocumentId))
                                {
                                    object data = await this.GetSampleFromWR(db, wrC);
                                    ForageWRClass fromdb = (ForageWRClass)data;
                                    fromdb.Samples_Date = DateTime.SpecifyKind(
                                        fromdb.Samples_Date, DateTimeKind.Utc);
                                    fromdb.LastModify = DateTime.SpecifyKind(
                                        fromdb.LastModify, DateTimeKind.Utc);
                                    await dbOp.UpdateDataInDB(
                                        fromdb,
                                        dbDef.WaitingForageMonitoringCollection,
                                        foragewrc.DocumentId);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A brand-new, non-deleted forage sample gets both its sample row and its
                        // index row inserted.
                        if (foragewrc.Status != defaultDefClass.Status_Delete)
                        {
                            sqliteDBClass.InsertData(db, foragewrc);
                            sqliteDBClass.InsertData(db,
                                converterClass.ConvertIntoWaitingRoom(
                                    defaultDefClass.ForageMonitoring,
                                    foragewrc));
                        }
                    }
                }
                else if (type == defaultDefClass.WasteOrganic)
                {
                    // Organic waste samples follow the same merge, against the organic waste
                    // remote collection.
                    WasteOrganicWRClass wastewrc = (WasteOrganicWRClass)oClass;

                    //Controllo se nella RDA è già presente il campione
                    if (wrc.Count > 0)
                    {
                        if (wrc.Count > 1)
                        {
                            List<WaitingRoomClass> wrCheckcList = wrc.OrderByDescending(x => { return x.LastModify; }).ToList();

                            int i = 0;
                            foreach (WaitingRoomClass w in wrCheckcList)
                            {
                                if (i > 0)
                                {
                                    sqliteDBClass.DeleteData(db, w);
                                }
                                i++;
                            }
                        }

                        WaitingRoomClass wrC = wrc.First();
                        //controllo se la data di modifica di savedsample è maggiore di quella di editsamples
                        if (wastewrc.LastModify > wrC.LastModify)
                        {
                            //controllo se stato del campione è delete
                            if (wastewrc.Status == defaultDefClass.Status_Delete)
                            {
                                sqliteDBClass.DeleteData(db, wrC);
                                sqliteDBClass.DeleteData(db, wastewrc);
                            }
                            //se no vado ad aggiornare le proprietà del sample in editsample
                            else
                            {
                                wrC.LastModify = wastewrc.LastModify;
                                // The converter output replaces the index row; reusing the
                                // existing Id keeps the update on the same record.
                                wrC = converterClass.ConvertIntoWaitingRoom(defaultDefClass.WasteOrganic, wastewrc);
                                wrC.Id = wrc.First().Id;
                                sqliteDBClass.UpdateData(db, wrC);
                                sqliteDBClass.UpdateData(db, wastewrc);
                            }
                        }
                        else if (wrC.LastModify > wastewrc.LastModify)
                        {
                            if (wrC.Status == defaultDefClass.Status_Delete)
                            {
                                // The deleted status from the newer local row is written to the
                                // remote waste document before the local rows are dropped.
                                await dbOp.UpdateParameterInDB(dbDef.WaitingWasteOrganicCollection, wastewrc.DocumentId, new Dictionary<string, object> { { dbDef.Status, wrC.Status } });
                                sqliteDBClass.DeleteData(db, wrC);
                                sqliteDBClass.DeleteData(db, wastewrc);
                            }
                            else
                            {
                                // The push of the stored waste sample happens only when the
                                // incoming copy names a remote document.
                                if (!string.IsNullOrEmpty(wastewrc.DocumentId))
                                {
                                    object data = await this.GetSampleFromWR(db, wrC);
                                    WasteOrganicWRClass fromdb = (WasteOrganicWRClass)data;
                                    fromdb.Samples_Date = DateTime.SpecifyKind(
                                        fromdb.Samples_Date, DateTimeKind.Utc);
                                    fromdb.LastModify = DateTime.SpecifyKind(
                                        fromdb.LastModify, DateTimeKind.Utc);
                                    await dbOp.UpdateDataInDB(
                                        fromdb,
                                        dbDef.WaitingWasteOrganicCollection,
                                        wastewrc.DocumentId);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A new, non-deleted waste sample is inserted along with its index row.
                        if (wastewrc.Status != defaultDefClass.Status_Delete)
                        {
                            sqliteDBClass.InsertData(db, wastewrc);
                            sqliteDBClass.InsertData(db,
                                converterClass.ConvertIntoWaitingRoom(
                                    defaultDefClass.WasteOrganic,
                                    wastewrc));
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Every failure in the merge ends here: it is logged through ErrorClass and the
                // method returns normally.
                ErrorClass eClass = new ErrorClass();
                eClass.PublicErrorInDB(exp.ToString());
            }
        }

        /// <summary>
        /// Metodo per recuperare campione da salasample dato il campione presente nella room
        /// </summary>
        /// <param name="db"></param>
        /// <param name="wrcSelected"></param>
        /// <returns></returns>
        public async Task<object> GetSampleFromWR(SQLiteAsyncConnection db,WaitingRoomClass wrcSelected)
        {
            try
            {
                SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
                DefaultDefinitionClass defClass = new DefaultDefinitionClass();
                // Sample_Type on the index row selects which table to search. The index row's
                // Id_Sample is matched against ID_SamplePlusSampler in that table.
                if(wrcSelected.Sample_Type == defClass.Soil)
                {
                    var querySoil = db.Table<NormalSoilWRClass>();
                    // Counting first avoids FirstAsync, which throws when no row matches; with a
                    // count of 0 the method returns null instead.
                    int count = await querySoil.Where(c => c.ID_SamplePlusSampler == wrcSelected.Id_Sample).CountAsync();
                    if (count > 0)
                    {
                        // If several sample rows share the id, the first one the query yields is
                        // returned.
                        NormalSoilWRClass nswrc = await querySoil.Where(c => c.ID_SamplePlusSampler == wrcSelected.Id_Sample).FirstAsync();
                        return nswrc;
                    }
                    else
                    {
                        return null;
                    }
                }
                else if(wrcSelected.Sample_Type == defClass.TAC)
                {
                    var queryTAC = db.Table<TACWRClass>();
                    int count = await queryTAC.Where(c => c.ID_SamplePlusSampler == wrcSelected.Id_Sample).CountAsync();
                    if (count > 0)
                    {
                        TACWRClass tacwrc = await queryTAC.Where(c => c.ID_SamplePlusSampler == wrcSelected.Id_Sample).FirstAsync();
                        return tacwrc;
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (wrcSelected.Sample_Type == defClass.ForageMonitoring)
                {
                    var queryForage = db.Table<ForageWRClass>();
                    int count = await queryForage.Where(c => c.ID_SamplePlusSampler == wrcSelected.Id_Sample).CountAsync();
                    if (count > 0)
                    {
                        ForageWRClass foragewrc = await queryForage.Where(c => c.ID_SamplePlusSampler == wrcSelected.Id_Sample).FirstAsync();
                        return foragewrc;
                    }
                    else
                    {
                        return null;
                    }
                }
                else if(wrcSelected.Sample_Type == defClass.WasteOrganic)
                {
                    var queryWaste = db.Table<WasteOrganicWRClass>();
                    int count = await queryWaste.Where(c => c.ID_SamplePlusSampler == wrcSelected.Id_Sample).CountAsync();
                    if (count > 0)
                    {
                        WasteOrganicWRClass wastewrc = await queryWaste.Where(c => c.ID_SamplePlusSampler == wrcSelected.Id_Sample).FirstAsync();
                        return wastewrc;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // An index row whose Sample_Type matches none of the four kinds yields null,
                    // the same result as "not found".
                    return null;
                }
            }
            catch(Exception exp)
            {
                // Exceptions are logged and also turned into null, so callers see the same result
                // as a missing sample.
                ErrorClass eClass= new ErrorClass();
                eClass.PublicErrorInDB(exp.ToString());
                return null;
            }
        }

        /// <summary>
        /// Marks a sample as being in the waiting room and ensures it has an index row. When the
        /// remote database is reachable, it also publishes the sample to the collection for its
        /// kind. The sample's ID_SamplePlusSampler is used both as the index key and as the remote
        /// document id. Errors are logged and swallowed.
        /// </summary>
        public async Task SentInWaitingRoom(string type, object oClass, SQLiteAsyncConnection db)
        {
            // The connection helper is created outside the try block, so a failure in its
            // constructor is not caught by the handler below.
            ConnetionDBClass conn = new ConnetionDBClass();
            try
            {
                DefaultDefinitionClass defaultDefClass = new DefaultDefinitionClass();
                ConverterClass converterClass = new ConverterClass();
                SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
                DevelopmentClass devClass = new DevelopmentClass();

                DBDefinition dbDef = new DBDefinition();
                DBConnection dbConn = new DBConnection();

                // Connectivity is tested once, before any local writes. Local storage happens
                // regardless, and the result only decides whether the remote publish runs.
                bool connection = await dbConn.TestConnection();

                WaitingRoomClass wrc = null;

                if (type == defaultDefClass.Soil)
                {
                    NormalSoilWRClass nSoilWRClass = (NormalSoilWRClass)oClass;

                    // The flag is set before the local UpdateData so the stored sample row records
                    // that it is in the waiting room.
                    nSoilWRClass.IsInWaitingRoom = true;
                    // An existing index row is reused unchanged; a new one is inserted only when
                    // none exists, which avoids duplicate index rows for a sample sent twice.
                    wrc = await this.CheckIfSampleAlreadyExistInWaitingRoom(db, nSoilWRClass.ID_SamplePlusSampler);
                    if (wrc == null)
                    {
                        wrc = converterClass.ConvertIntoWaitingRoom(defaultDefClass.Soil, nSoilWRClass);
                        sqliteDBClass.InsertData(db, wrc);
                    }
                    // The sample row is updated, not inserted, so it is expected to be in the soil
                    // table already.
                    sqliteDBClass.UpdateData(db, nSoilWRClass);


                    // PublishedInDB is set on the object just before the remote write. The remote
                    // document id is ID_SamplePlusSampler, matching the key used for the index
                    // row.
                    if (connection)
                    {
                        nSoilWRClass.PublishedInDB = true;
                        await conn.SetAllWaitingSamplesInDB(nSoilWRClass,
                        dbDef.WaitingSoilCollection, nSoilWRClass.ID_SamplePlusSampler);
                    }
                }
                else if (type == defaultDefClass.TAC)
                {
                    TACWRClass tacWRClass = (TACWRClass)oClass;

                    // Same steps as soil, for TAC samples and the TAC remote collection.
                    tacWRClass.IsInWaitingRoom = true;
                    wrc = await this.CheckIfSampleAlreadyExistInWaitingRoom(db, tacWRClass.ID_SamplePlusSampler);
                    if (wrc == null)
                    {
                        wrc = converterClass.ConvertIntoWaitingRoom(defaultDefClass.TAC, tacWRClass);
                        sqliteDBClass.InsertData(db, wrc);
                    }
                    sqliteDBClass.UpdateData(db, tacWRClass);


                    if (connection)
                    {
                        tacWRClass.PublishedInDB = true;
                        await conn.SetAllWaitingSamplesInDB(tacWRClass,
                        dbDef.WaitingTACCollection, tacWRClass.ID_SamplePlusSampler);
                    }
                }
                else if (type == defaultDefClass.ForageMonitoring)
                {
                    ForageWRClass forageWRClass =
                        (ForageWRClass)oClass;

                    // Same steps, for forage monitoring samples and their remote collection.
                    forageWRClass.IsInWaitingRoom = true;
                    wrc = await this.CheckIfSampleAlreadyExistInWaitingRoom(db, forageWRClass.ID_SamplePlusSampler);
                    if (wrc == null)
                    {
                        wrc = converterClass.ConvertIntoWaitingRoom(
                            defaultDefClass.ForageMonitoring, forageWRClass);
                        sqliteDBClass.InsertData(db, wrc);
                    }
                    sqliteDBClass.UpdateData(db, forageWRClass);

                    if (connection)
                    {
                        forageWRClass.PublishedInDB = true;
                        await conn.SetAllWaitingSamplesInDB(forageWRClass,
                            dbDef.WaitingForageMonitoringCollection,
                            forageWRClass.ID_SamplePlusSampler);
                    }
                }
                else if (type == defaultDefClass.WasteOrganic)
                {
                    WasteOrganicWRClass wasteOrganicWRc = (WasteOrganicWRClass)oClass;
                    // Same steps, for organic waste samples and their remote collection.
                    wasteOrganicWRc.IsInWaitingRoom = true;

                    wrc = await this.CheckIfSampleAlreadyExistInWaitingRoom(db, wasteOrganicWRc.ID_SamplePlusSampler);
                    if (wrc == null)
                    {
                        wrc = converterClass.ConvertIntoWaitingRoom(
                            defaultDefClass.WasteOrganic,
                            wasteOrganicWRc);
                        sqliteDBClass.InsertData(db, wrc);
                    }
                    sqliteDBClass.UpdateData(db, wasteOrganicWRc);


                    if (connection)
                    {
                        wasteOrganicWRc.PublishedInDB = true;
                        await conn.SetAllWaitingSamplesInDB(wasteOrganicWRc,
                            dbDef.WaitingWasteOrganicCollection,
                            wasteOrganicWRc.ID_SamplePlusSampler);
                    }
                }
            }
            catch (Exception exp)
            {
                // Any failure, including a wrong runtime type for oClass, is logged here and the
                // method returns normally.
                ErrorClass eClass = new ErrorClass();
                eClass.PublicErrorInDB(exp.ToString());
            }
        }

        /// <summary>
        /// Looks up the index row whose Id_Sample equals the given id and returns it, or null when
        /// there is none. Used by SentInWaitingRoom to avoid inserting a second index row for a
        /// sample.
        /// </summary>
        public async Task<WaitingRoomClass> CheckIfSampleAlreadyExistInWaitingRoom(
            SQLiteAsyncConnection db,
            string ID_SamplePlusSampler)
        {
            SQLiteDBClass sqliteDBClass = new SQLiteDBClass();
            DefaultDefinitionClass defClass = new DefaultDefinitionClass();

            // No ordering is applied, so with duplicate rows the one returned is simply the first
            // the query yields, not necessarily the newest.
            List<WaitingRoomClass> wrcList = await db.Table<WaitingRoomClass>().Where(c => c.Id_Sample == ID_SamplePlusSampler).ToListAsync();

            if (wrcList.Count > 0)
            {
                WaitingRoomClass wrc = wrcList.First();

                return wrc;
            }

            return null;
        }

        /// <summary>
        /// Checks the required fields for a sample's kind. Returns a string of labels, each
        /// followed by a semicolon, for every field that fails. An empty result means the sample
        /// can be sent; "Error" means the check itself failed.
        /// </summary>
        public string CheckIfSampleIsReadyToSent(string type, object oClass)
        {
            try
            {
                DefaultDefinitionClass defClass = new DefaultDefinitionClass();

                // Starts empty and grows one label per failed check. For example, a soil sample
                // missing Reference and Latitude yields "REFERENCE;LATITUDINE;".
                string MissingField = string.Empty;

                // Soil requires reference, contact code, field name, both coordinates and the
                // crop, plus a sampling date that is not in the future.
                if (type == defClass.Soil)
                {
                    NormalSoilWRClass normalSoilWRClass = (NormalSoilWRClass)oClass;

                    // IsNullOrEmpty treats null and "" alike, but a value of only spaces passes as
                    // present.
                    if (string.IsNullOrEmpty(normalSoilWRClass.Reference))
                    {
                        MissingField += "REFERENCE;";
                    }

                    if (string.IsNullOrEmpty(normalSoilWRClass.Contact_Code))
                    {
                        MissingField += "CONTACT_CODE;";
                    }


                    if (string.IsNullOrEmpty(normalSoilWRClass.Field_Name))
                    {
                        MissingField += "NOME CAMPO;";
                    }

                    // Coordinates are stored as strings, so this checks only that they are
                    // present, not that they parse or fall within range.
                    if (string.IsNullOrEmpty(normalSoilWRClass.Latitude))
                    {
                        MissingField += "LATITUDINE;";
                    }

                    if (string.IsNullOrEmpty(normalSoilWRClass.Longitude))
                    {
                        MissingField += "LONGITUDINE;";
                    }

                    if (string.IsNullOrEmpty(normalSoilWRClass.PreviusCrop))
                    {
                        MissingField += "COLTURA;";
                    }

                    // The date is compared with DateTime.Today, which is midnight today. Any later
                    // instant fails, including 10:00 today; only midnight today or earlier passes.
                    if (normalSoilWRClass.Samples_Date > DateTime.Today)
                    {
                        MissingField += "DATA CAMPIONAMENTO(maggiore di oggi);";
                    }
                }
                else if (type == defClass.TAC)
                {
                    // TAC has the soil checks plus the destination crop and its expected yield.
                    TACWRClass tacwrc = (TACWRClass)oClass;

                    if (string.IsNullOrEmpty(tacwrc.Reference))
                    {
                        MissingField += "REFERENCE;";
                    }

                    if (string.IsNullOrEmpty(tacwrc.Contact_Code))
                    {
                        MissingField += "CONTACT_CODE;";
                    }


                    if (string.IsNullOrEmpty(tacwrc.Field_Name))
                    {
                        MissingField += "NOME CAMPO;";
                    }

                    if (string.IsNullOrEmpty(tacwrc.Latitude))
                    {
                        MissingField += "LATITUDINE;";
                    }

                    if (string.IsNullOrEmpty(tacwrc.Longitude))
                    {
                        MissingField += "LONGITUDINE;";
                    }

                    if (string.IsNullOrEmpty(tacwrc.PreviusCrop))
                    {
                        MissingField += "COLTURA PRECEDENTE;";
                    }

                    if (string.IsNullOrEmpty(tacwrc.FutureCrop))
                    {
                        MissingField += "COLTURA DESTINAZIONE;";
                    }

                    // YieldExpected is a string here, so only its presence is checked, not whether
                    // it is numeric.
                    if (string.IsNullOrEmpty(tacwrc.YieldExpected))
                    {
                        MissingField += "COLTURA DESTINAZIONE RESA;";
                    }

                    if (tacwrc.Samples_Date > DateTime.Today)
                    {
                        MissingField += "DATA CAMPIONAMENTO(maggiore di oggi);";
                    }
                }
                else if (type == defClass.ForageMonitoring)
                {
                    // Forage monitoring needs only reference, contact code, product and a date
                    // that is not in the future.
                    ForageWRClass forageWRClass = (ForageWRClass)oClass;

                    if (string.IsNullOrEmpty(forageWRClass.Reference))
                    {
                        MissingField += "REFERENCE;";
                    }

                    if (string.IsNullOrEmpty(forageWRClass.Contact_Code))
                    {
                        MissingField += "CONTACT_CODE;";
                    }

                    if (string.IsNullOrEmpty(forageWRClass.Product))
                    {
                        MissingField += "PRODOTTO;";
                    }

                    if (forageWRClass.Samples_Date > DateTime.Today)
                    {
                        MissingField += "DATA CAMPIONAMENTO(maggiore di oggi);";
                    }
                }
                else if (type == defClass.WasteOrganic)
                {
                    // Organic waste checks Product_Name rather than Product, alongside reference,
                    // contact code and the date rule.
                    WasteOrganicWRClass waste = (WasteOrganicWRClass)oClass;

                    if (string.IsNullOrEmpty(waste.Reference))
                    {
                        MissingField += "REFERENCE;";
                    }

                    if (string.IsNullOrEmpty(waste.Contact_Code))
                    {
                        MissingField += "CONTACT_CODE;";
                    }

                    if (string.IsNullOrEmpty(waste.Product_Name))
                    {
                        MissingField += "PRODOTTO;";
                    }

                    if (waste.Samples_Date > DateTime.Today)
                    {
                        MissingField += "DATA CAMPIONAMENTO(maggiore di oggi);";
                    }
                }
                // An unrecognised type falls through every branch and returns the empty string,
                // which reads the same as "ready to send".
                return MissingField;
            }
            catch (Exception exp)
            {
                ErrorClass eClass = new ErrorClass();
                eClass.PublicErrorInDB(exp.ToString());
                // The literal "Error" is returned instead of a label list, so callers must check
                // for it separately from the empty string.
                return "Error";
            }
        }
    }
}
