/*
 * Helper methods for a MAUI app: a pause awaiter, a random code generator, base64-to-image
 * conversion, a connectivity check and SQLite lookups. Each database method creates its own
 * SQLiteDBClass and queries through QueryConfigWaitingRoom. On failure it logs the exception text
 * with ErrorClass.PublicErrorInDB and returns a fallback value instead of throwing. GetFertOrg
 * first loads the three option lists through GetFertName, GetFertPeriod and GetFertFrequency. It
 * then splits four separator-joined strings into parallel arrays and builds one fertilizer row per
 * name part.
 */
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.GeneralModelClass;
using ClosedXML.Excel;
using Google.Cloud.Firestore;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics.Text;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace ZentaRa.AppPages.DefaultClass
{
    public partial class DevelopmentClass
    { 
        /// <summary>
        /// Awaits a pause of delay milliseconds (200 by default) without blocking the calling
        /// thread.
        /// </summary>
        public async Task RegTask(int delay = 200)
        {
            await Task.Delay(delay);
        }
        /// <summary>
        /// Each of the lenght characters is drawn independently from the 36 uppercase letters and
        /// digits, so the default gives an 8-character code; zero gives an empty string and a
        /// negative value makes Enumerable.Repeat throw.
        /// </summary>
        public string GetRandomString(int lenght = 8)
        {
            var random = new Random();
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", lenght)
              .Select(x => x[random.Next(x.Length)]).ToArray());
        }
        public ImageSource GetImageSource(string base64)
        {
            // The base64 text is decoded inside the stream factory, so invalid input throws
            // FormatException only when the image source opens the stream, not when this method
            // returns.
            return ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(base64)));
        }
        public Boolean CheckIfPhoneIsOnline()
        {
            // Only full Internet access counts as online; constrained, local-only, none, unknown
            // and any other state all return false.
            switch (Microsoft.Maui.Networking.Connectivity.NetworkAccess)
            {
                case Microsoft.Maui.Networking.NetworkAccess.Internet:
                    return true;
                case Microsoft.Maui.Networking.NetworkAccess.ConstrainedInternet:
                    return false;
                case Microsoft.Maui.Networking.NetworkAccess.Local:
                    return false;
                case Microsoft.Maui.Networking.NetworkAccess.None:
                    return false;
                case Microsoft.Maui.Networking.NetworkAccess.Unknown:
                    return false;
                default:
                    return false;
            }
        }
        //Check if Admin is logged from DB
        public async Task<Boolean> CheckIFAdminIsLogin()
        {
            try
            {
                SQLiteDBClass sqLiteDBClass = new SQLiteDBClass();
                // True when at least one stored CredentialClass row has IsAdminLogin set; a query
                // error is logged and treated as not logged in.
                var List = await sqLiteDBClass.QueryConfigWaitingRoom().Table<CredentialClass>().Where(c => c.IsAdminLogin == true).ToListAsync();
                if(List.Count > 0)
                {
                    return true;
                }
                return false;

            }
            catch(Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString()); 
                return false;
            }
        }
        //Check if User is logged from DB
        public async Task<Boolean> CheckIFIsLogin()
        {
            try
            {
                SQLiteDBClass sqLiteDBClass = new SQLiteDBClass();
                // Same test as the admin check but on IsLogin, so an admin row without IsLogin set
                // does not count here.
                var List = await sqLiteDBClass.QueryConfigWaitingRoom().Table<CredentialClass>().Where(c => c.IsLogin == true).ToListAsync();
                if (List.Count > 0)
                {
                    return true;
                }
                return false;

            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
                return false;
            }
        }

        public async Task<List<OrganicaFeritlizerClass>> GetFertOrg(string name = null, string time = null, string frequency = null, string quantity = null)
        {
            try
            {
                DefaultDefinitionClass defaultDefinitionClass = new DefaultDefinitionClass();
                // The option lists load before any splitting; each lookup handles its own errors,
                // so a failed lookup gives the "Error" placeholder array rather than stopping this
                // method.
                var fertname = await GetFertName();
                var fertperiod = await GetFertPeriod();
                var fertfrequency = await GetFertFrequency();


                // An empty argument becomes two separators; with a one-character separator that
                // splits into three empty strings, so a call with no arguments yields three blank
                // rows.
                if(string.IsNullOrEmpty(name))
                {
                    name = defaultDefinitionClass.Separetor + defaultDefinitionClass.Separetor;
                }
                if(string.IsNullOrEmpty(time))
                {
                    time = defaultDefinitionClass.Separetor + defaultDefinitionClass.Separetor;
                }
                if(string.IsNullOrEmpty(frequency))
                {
                    frequency = defaultDefinitionClass.Separetor + defaultDefinitionClass.Separetor;
                }
                if(string.IsNullOrEmpty(quantity))
                {
                    quantity = defaultDefinitionClass.Separetor + defaultDefinitionClass.Separetor;
                }

                // Split uses each character of Separetor as a delimiter, so a multi-character
                // separator would cut the text at every one of its characters.
                string [] n = name.Split(defaultDefinitionClass.Separetor.ToCharArray());
                string [] t = time.Split(defaultDefinitionClass.Separetor.ToCharArray());
                string [] f = frequency.Split(defaultDefinitionClass.Separetor.ToCharArray());
                string [] q = quantity.Split(defaultDefinitionClass.Separetor.ToCharArray());

                List<OrganicaFeritlizerClass> organicaFertilizerClass = new List<OrganicaFeritlizerClass>();

                // The row count follows the name parts, so t, f and q need at least as many parts.
                // For example, with a one-character separator, two names and an empty time give
                // two rows, because the empty time splits into three blanks. Fewer parts throw
                // IndexOutOfRangeException, which the catch logs before returning null.
                for (int i = 0; i < n.Length; i++)
                {
                    organicaFertilizerClass.Add(
                        new OrganicaFeritlizerClass 
                        {
                            Fert_Name = n[i],
                            Fert_Period = t[i],
                            Frequency = f[i],
                            Quantity = q[i],
                            Fert_Name_List = fertname,
                            Fert_Period_List = fertperiod,
                            Frequency_List = fertfrequency
                        });
                }

                return organicaFertilizerClass;
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
                // Callers must handle a null result here, unlike the lookups below, which return
                // placeholder arrays.
                return null;
            }
        }




        public async Task<string[]> GetFertName()
        {
            try
            {
                SQLiteDBClass sqLiteDBClass = new SQLiteDBClass();
                // Names come sorted by OrganicFert; the period and frequency lookups below keep
                // the table's own order.
                var fert = await sqLiteDBClass.QueryConfigWaitingRoom().Table<OrganicFertClass>().OrderBy(c => c.OrganicFert).ToListAsync();
                // The array is sized to the row count and filled in query order, so an empty table
                // gives an empty array.
                string[] list = new string[fert.Count];

                int i = 0;
                foreach (var item in fert)
                {
                    list[i] = item.OrganicFert;
                    i++;
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
               // A failure returns two "Error" entries instead of null, so callers such as
               // GetFertOrg still get a list.
               return new string[] { "Error", "Error" };
            }
        }

        public async Task<string[]> GetFertPeriod()
        {
            try
            {
                SQLiteDBClass sqLiteDBClass = new SQLiteDBClass();
                // There is no OrderBy here, so periods keep the order that SQLite returns.
                var fert = await sqLiteDBClass.QueryConfigWaitingRoom().Table<OrganicFertPeriodClass>().ToListAsync();
                string[] list = new string[fert.Count];

                int i = 0;
                foreach (var item in fert)
                {
                    list[i] = item.Period;
                    i++;
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
                return new string[] { "Error", "Error" };
            }
        }
        public async Task<string[]> GetFertFrequency()
        {
            try
            {
                SQLiteDBClass sqLiteDBClass = new SQLiteDBClass();
                // Frequencies are also unsorted, and like the other lookups, a failure gives the
                // two-entry "Error" array.
                var fert = await sqLiteDBClass.QueryConfigWaitingRoom().Table<OrganicFertFrequencyClass>().ToListAsync();
                string[] list = new string[fert.Count];

                int i = 0;
                foreach (var item in fert)
                {
                    list[i] = item.Frequency;
                    i++;
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
                return new string[] { "Error", "Error" };
            }
        }
    }
}
