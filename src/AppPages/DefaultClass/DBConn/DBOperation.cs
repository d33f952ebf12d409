/*
 * Wraps Firestore reads, writes, updates and deletes in methods that share one pattern: use the
 * FirestoreDb passed in or create one through DBConnection, run TestConnection, then do one
 * operation inside a try block. Being offline or unreachable, or a thrown exception (logged
 * through ErrorClass.PublicErrorInDB), gives null, false or an empty string instead of an
 * exception, so callers must check results. Passing an existing FirestoreDb avoids building a new
 * client, but the user-collection read in TestConnection still runs before each operation.
 * SetDataDB adds an existence check in front of SetDataToDB.
 */
using ZentaRa.AppPages.DefaultClass.User;
using Google.Cloud.Firestore;

namespace ZentaRa.AppPages.DefaultClass.DBConn
{
    public class DBOperation
    {
        /// <summary>
        /// Returns only documents whose Sampler_Document value is in the list GetWhoCanSee builds
        /// for the user. When defaultusername is null or empty, the user comes from
        /// GetUserDocument.
        /// </summary>
        public async Task<QuerySnapshot> GetCollection(string collectionName, FirestoreDb databaseFS = null, string defaultusername = null)
        {
            DBConnection dcn = new();
            if (databaseFS == null)
            {
                databaseFS = await dcn.GetDBConnection();
            }

            if (await dcn.TestConnection(databaseFS))
            {
                GetUserInfo gus = new();
                try
                {
                    string username;
                    if (string.IsNullOrEmpty(defaultusername))
                    {
                        username = await gus.GetUserDocument();
                    }
                    else
                    {
                        username = defaultusername;
                    }

                    var usernamelist = await gus.GetWhoCanSee(username);
                    // A null list gives a null result without querying. Firestore caps how many
                    // values WhereIn accepts and rejects an empty list. Either case throws, is
                    // logged and gives null.
                    if (usernamelist != null)
                    {
                        DBDefinition dbDefinition = new();
                        return await databaseFS.Collection(collectionName).WhereIn(dbDefinition.Sampler_Document, usernamelist).GetSnapshotAsync();
                    }
                }
                catch (Exception ex)
                {
                    ErrorClass err = new();
                    err.PublicErrorInDB(ex.ToString());
                }
            }
            return null;
        }

        /// <summary>
        /// No filter: every document in the collection is fetched.
        /// </summary>
        public async Task<QuerySnapshot> GetWholeCollection(string collectionName, FirestoreDb databaseFS = null)
        {
            DBConnection dcn = new();
            if (databaseFS == null)
            {
                databaseFS = await dcn.GetDBConnection();
            }

            if (await dcn.TestConnection(databaseFS))
            {
                try
                {
                    return await databaseFS.Collection(collectionName).GetSnapshotAsync();
                }
                catch (Exception ex)
                {
                    ErrorClass err = new();
                    err.PublicErrorInDB(ex.ToString());
                }
            }
            return null;
        }

        public async Task<QuerySnapshot> GetCollectionUsingWhere(string collectionName, string field, string value, FirestoreDb databaseFS = null)
        {
            DBConnection dcn = new();
            if (databaseFS == null)
            {
                databaseFS = await dcn.GetDBConnection();
            }

            if (await dcn.TestConnection(databaseFS))
            {
                try
                {
                    return await databaseFS.Collection(collectionName).WhereEqualTo(field, value).GetSnapshotAsync();
                }
                catch (Exception ex)
                {
                    ErrorClass err = new();
                    err.PublicErrorInDB(ex.ToString());
                }
            }
            return null;
        }

        public async Task<QuerySnapshot> GetCollectionUsingWhereGreaterThan(string collectionName, string field, DateTime value, FirestoreDb databaseFS = null)
        {
            DBConnection dcn = new();
            if (databaseFS == null)
            {
                databaseFS = await dcn.GetDBConnection();
            }

            if (await dcn.TestConnection(databaseFS))
            {
                try
                {
                    // SpecifyKind relabels the value as UTC without converting it, because the
                    // Firestore library rejects DateTime values that are not of UTC kind. For
                    // example, a local 10:00 becomes 10:00 UTC, which shifts the compared instant
                    // by the device's offset.
                    return await databaseFS.Collection(collectionName).WhereGreaterThan(field, DateTime.SpecifyKind(value, DateTimeKind.Utc)).GetSnapshotAsync();
                }
                catch (Exception ex)
                {
                    ErrorClass err = new();
                    err.PublicErrorInDB(ex.ToString());
                }
            }
            return null;
        }

        public async Task<QuerySnapshot> GetCollectionUsingWhereIn(string collectionName, string field, string[] value, FirestoreDb databaseFS = null)
        {
            DBConnection dcn = new();
            if (databaseFS == null)
            {
                databaseFS = await dcn.GetDBConnection();
            }

            if (await dcn.TestConnection(databaseFS))
            {
                try
                {
                    return await databaseFS.Collection(collectionName).WhereIn(field, value).GetSnapshotAsync();
                }
                catch (Exception ex)
                {
                    ErrorClass err = new();
                    err.PublicErrorInDB(ex.ToString());
                }
            }
            return null;
        }

        public async Task<QuerySnapshot> GetCollectionUsingWhereAndWhere(string collectionName, string firstField, string firstValue, string secondField, DateTime secondValue, FirestoreDb databaseFS = null)
        {
            DBConnection dcn = new();
            if (databaseFS == null)
            {
                databaseFS = await dcn.GetDBConnection();
            }

            if (await dcn.TestConnection(databaseFS))
            {
                try
                {
                    // An equality filter on one field combined with a range filter on another may
                    // need a composite index in Firestore. If the index is missing the query
                    // throws, and the method gives null.
                    return await databaseFS.Collection(collectionName).WhereEqualTo(firstField, firstValue).WhereGreaterThan(secondField, DateTime.SpecifyKind(secondValue, DateTimeKind.Utc)).GetSnapshotAsync();
                }
                catch (Exception ex)
                {
                    ErrorClass err = new();
                    err.PublicErrorInDB(ex.ToString());
                }
            }
            return null;
        }

        public async Task<DocumentSnapshot> GetDocument(string collectionName, string documentID, FirestoreDb databaseFS = null)
        {
            DBConnection dcn = new();
            if (databaseFS == null)
            {
                databaseFS = await dcn.GetDBConnection();
            }

            if (await dcn.TestConnection(databaseFS))
            {
                try
                {
                    var docresult = await databaseFS.Collection(collectionName).Document(documentID).GetSnapshotAsync();
                    // For a document that does not exist Firestore still returns a snapshot whose
                    // Exists is false, so callers must test Exists rather than null.
                    if (docresult != null)
                    {
                        return docresult;
                    }
                }
                catch (Exception ex)
                {
                    ErrorClass err = new();
                    err.PublicErrorInDB(ex.ToString());
                }
            }


            return null;
        }

        /// <summary>
        /// Writes only when CheckIfSampleExistsInDB gives null or empty for refer. It returns false
        /// both when the sample already exists and when something fails, so the two cases cannot be
        /// told apart. SetDataToDB runs its own connection test again.
        /// </summary>
        public async Task<bool> SetDataDB(object mClass, string collectionName, string refer, FirestoreDb databaseFS = null)
        {
            DBConnection dcn = new();
            if (databaseFS == null)
            {
                databaseFS = await dcn.GetDBConnection();
            }

            if (await dcn.TestConnection(databaseFS))
            {
                ConnetionDBClass cf = new();
                try
                {
                    if (string.IsNullOrEmpty(await cf.CheckIfSampleExistsInDB(refer, databaseFS)))
                    {
                        return !string.IsNullOrEmpty(await SetDataToDB(mClass, collectionName, databaseFS));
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

        /// <summary>
        /// AddAsync stores mClass under a generated id and returns that id. The result stays empty
        /// if the test fails or the write throws.
        /// </summary>
        public async Task<string> SetDataToDB(object mClass, string collectionName, FirestoreDb databaseFS = null)
        {
            DBConnection dcn = new();
            if (databaseFS == null)
            {
                databaseFS = await dcn.GetDBConnection();
            }

            string result = string.Empty;
            if (await dcn.TestConnection(databaseFS))
            {
                try
                {
                    DocumentReference docref = await databaseFS.Collection(collectionName).AddAsync(mClass);
                    result = docref.Id;
                }
                catch (Exception ex)
                {
                    ErrorClass err = new();
                    err.PublicErrorInDB(ex.ToString());
                }
            }
            return result;
        }

        public async Task<bool> UpdateDataInDB(object mClass, string collectionName, string document, FirestoreDb databaseFS = null)
        {
            DBConnection dcn = new();
            if (databaseFS == null)
            {
                databaseFS = await dcn.GetDBConnection();
            }

            // A null or empty document id gives false before any database call.
            if (await dcn.TestConnection(databaseFS) && !string.IsNullOrEmpty(document))
            {
                try
                {
                    DocumentReference docref = databaseFS.Collection(collectionName).Document(document);
                    if ((await docref.GetSnapshotAsync()).Exists)
                    {
                        // SetAsync without merge options replaces the whole document and creates
                        // it if missing, so fields absent from mClass are removed.
                        await docref.SetAsync(mClass);
                    }
                    else
                    {
                        await docref.SetAsync(mClass);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    ErrorClass err = new();
                    err.PublicErrorInDB(ex.ToString());
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike UpdateDataInDB, this changes only the listed keys and writes nothing when the
        /// document does not exist, returning false in that case.
        /// </summary>
        public async Task<bool> UpdateParameterInDB(string collectionName, string document, Dictionary<string, object> keyValues, FirestoreDb databaseFS = null)
        {
            DBConnection dcn = new();
            if (databaseFS == null)
            {
                databaseFS = await dcn.GetDBConnection();
            }

            if (await dcn.TestConnection(databaseFS) && !string.IsNullOrEmpty(document))
            {
                try
                {
                    DocumentReference docref = databaseFS.Collection(collectionName).Document(document);
                    if ((await docref.GetSnapshotAsync()).Exists)
                    {
                        await docref.UpdateAsync(keyValues);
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

        /// <summary>
        /// Has no databaseFS parameter, so every call builds a new client. Firestore also accepts
        /// deleting an id that has no document, so true does not prove the document existed.
        /// </summary>
        public async Task<bool> DeleteInDB(string collectionName, string documentId)
        {
            DBConnection dcn = new();
            FirestoreDb databaseFS = await dcn.GetDBConnection();

            if (await dcn.TestConnection(databaseFS))
            {
                try
                {
                    await databaseFS.Collection(collectionName).Document(documentId).DeleteAsync();
                    return true;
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
