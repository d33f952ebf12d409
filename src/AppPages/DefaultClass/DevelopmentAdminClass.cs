/*
 * Reads the non-admin CredentialClass rows from the connection returned by
 * SQLiteDBClass.QueryConfigWaitingRoom.
 */
using ZentaRa.AppPages.ModelClass;
using ClosedXML.Excel;
using CommunityToolkit.Maui.Storage;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using ZXing.QrCode.Internal;


namespace ZentaRa.AppPages.DefaultClass
{
    public class DevelopmentAdminClass
    {
        public async Task<List<CredentialClass>> GetSamplersList()
        {
            SQLiteDBClass sQLiteDBClass = new SQLiteDBClass();
            AsyncTableQuery<CredentialClass> results = sQLiteDBClass.QueryConfigWaitingRoom().Table<CredentialClass>();

            // The filter runs only when ToListAsync is awaited; no matching rows gives an empty
            // list.
            var getResult = await results.Where(x => x.IsAdminLogin == false).ToListAsync();

            return getResult;
        }
    }
}
