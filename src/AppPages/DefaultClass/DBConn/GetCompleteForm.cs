/*
 * Looks up one sample by its reference in one of three Firestore collections and returns it as a
 * waiting-room class. Each method creates its own connection and collection definitions, runs the
 * query, and converts only the first matching document. Soil and TAC records go through an
 * adapter. Forage records are converted straight to the returned type. Any exception goes to the
 * error logger and, like an empty result, yields null.
 */
using ZentaRa.AppPages.DefaultClass.Adapter;
using ZentaRa.AppPages.ModelClass.FinalModel;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using Google.Cloud.Firestore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ZentaRa.AppPages.DefaultClass.DBConn
{
    public class GetCompleteForm
    {
        /// <summary>
        /// Callers must check for null, because it is returned both when nothing matches and when
        /// the query, conversion or adapter throws.
        /// </summary>
        public async Task<NormalSoilWRClass> GetSampleSoil(string reference)
        {
            ConnetionDBClass conn = new ConnetionDBClass();
            DBDefinition dB = new DBDefinition();
            try
            {
                var doc = await conn.GetValueDB(dB.SoilCollection, reference, null);

                if (doc is not null && doc.Count > 0)
                {
                    // If several documents share the reference, only the first in result order is
                    // used.
                    var viewData = doc.Documents.First().ConvertTo<SoilModel>();
                    SoilAdapt soilAdapt = new SoilAdapt();
                    return await soilAdapt.GetNormalSoilClassFromModel(viewData);
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is logged and the exception
                // is not rethrown.
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
            }

            return null;
        }

        public async Task<TACWRClass> GetSampleTAC(string reference)
        {
            ConnetionDBClass conn = new ConnetionDBClass();
            DBDefinition dB = new DBDefinition();
            try
            {
                var doc = await conn.GetValueDB(dB.TACCollection, reference, null);

                if (doc is not null && doc.Count > 0)
                {
                    var viewData = doc.Documents.First().ConvertTo<TACModel>();
                    TACAdapter tacAdapter = new TACAdapter();
                    // The adapter is called with true as its second argument, which the adapter
                    // itself interprets.
                    return await tacAdapter.GetTACWRClassFromModel(viewData, true);
                }
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
            }

            return null;
        }

        public async Task<ForageWRClass> GetSampleForage(string reference)
        {

            ConnetionDBClass conn = new ConnetionDBClass();
            DBDefinition dB = new DBDefinition();
            try
            {
                var doc = await conn.GetValueDB(dB.ForageMonitoringCollection, reference, null);
                if (doc is not null && doc.Count > 0)
                {
                    // There is no adapter step here, so the stored fields map directly onto the
                    // returned class's properties.
                    var viewData = doc.Documents.First().ConvertTo<ForageWRClass>();

                    return viewData;
                }
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
            }

            return null;
        }
    }
}
