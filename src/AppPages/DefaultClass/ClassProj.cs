/*
 * Builds the Italian dialog texts, opens and maintains the app's local SQLite file, and parses
 * user-typed numbers. MessageBoxClass returns string arrays: a heading, a message and one or two
 * labels, with ExportName returning only heading and prompt. SQLiteDBClass opens a new connection
 * on every call, so other classes reach the database by calling QueryConfigWaitingRoom and then
 * its insert, update and delete helpers. Exceptions in these helpers are passed to
 * ErrorClass.PublicErrorInDB and then swallowed, so callers see null, 0 or a silent no-op instead
 * of an exception.
 */
using SQLite;
using System.Globalization;

namespace ZentaRa.AppPages.DefaultClass
{
    /// <summary>
    /// Each method builds a new array on every call. Arrays differ in length (two, three or four
    /// elements), so a caller reading index 3 must check Length first.
    /// </summary>
    public class MessageBoxClass
    {
        public string[] ConfirmOperation()
        {
            return new string[] { "Conferma", "Vuoi applicare le modifiche?", "Conferma", "Annulla" };
        }

        public string[] ConfirmCanc()
        {
            return new string[] { "Conferma", "Vuoi proseguire con l'eliminazione?", "Conferma", "Annulla" };
        }

        /// <summary>
        /// Both names are placed inside single quotes without escaping; a name that contains a
        /// quote shows up unchanged in the text.
        /// </summary>
        public string[] ConfirmCancellationSubSampler(string samplerOne, string samplerTwo)
        {
            return new string[] { "Conferma", "Vuoi togliere '" + samplerOne + "' da '" + samplerTwo + "'?", "Conferma", "Annulla" };
        }

        /// <summary>
        /// The caller passes the ready-made list of fields in steps; it is appended after the colon
        /// as is.
        /// </summary>
        public string[] CompleteAllSteps(string steps)
        {
            return new string[] { "Messaggio", "Prima di proseguire, completare correttamente i seguenti campi: " + steps, "Ok" };
        }

        public string[] ErrorDuringProcess()
        {
            return new string[] { "Attenzione", "Abbiamo avuto un problema l'esecuzione dell'operazione richiesta. Ci scusiamo per l'inconveniente. Si prega di riporvare più tardi.", "Ok" };
        }

        public string[] SuccessProcess()
        {
            return new string[] { "Messaggio", "Operazione eseguita correttamente.", "Ok" };
        }

        public string[] NoResult()
        {
            return new string[] { "Messaggio", "Nessun risultato trovato.", "Ok" };
        }

        public string[] WrongFile()
        {
            return new string[] { "Messaggio", "Formato del file errato. Selezionare un file KML/KMZ.", "Ok" };
        }

        public string[] NoSamples()
        {
            return new string[] { "Messaggio", "Non è possibile procedere senza campioni.", "Ok" };
        }

        public string[] MaxSamples()
        {
            return new string[] { "Messaggio", "Il numero dei campioni deve essere compreso tra 1 e 100", "Ok" };
        }

        public string[] SamplesNotFinished()
        {
            return new string[] { "Conferma", "Sono state trovate delle schede non completate. Vuoi continuare il completamento?", "Completa", "Elimina" };
        }

        public string[] SamplesSendToWR()
        {
            return new string[] { "Messaggio", "Campione spedito in sala d'attesa.", "Ok" };
        }

        public string[] SameReference()
        {
            return new string[] { "Messaggio", "Sono presenti più campioni con lo stesso codice.", "Ok" };
        }

        public string[] MandatoryField(string references)
        {
            return new string[] { "Error", "Non è stato possibile salvare i seguenti campioni " + references + ". Campi obbligatori: Contatto, Reference, Nome campo.", "Ok" };
        }

        /// <summary>
        /// An empty or null argument selects the single-item text; any other value is shown as a
        /// list, e.g. "A1, A2" gives "Campioni già presenti: A1, A2.".
        /// </summary>
        public string[] ReferenceAlreadyPresent(string listSamplesAlreadyPresent = "")
        {
            return new string[] { "Error", string.IsNullOrEmpty(listSamplesAlreadyPresent) ? "Reference già presente." : "Campioni già presenti: " + listSamplesAlreadyPresent + ".", "Ok" };
        }

        public string[] ReferenceSuccess(string listReferenteSuccess = "")
        {
            return new string[] { "Success", string.IsNullOrEmpty(listReferenteSuccess) ? "Campione spedito." : "Campioni inseriti correttamente: " + listReferenteSuccess + ".", "Ok" };
        }

        /// <summary>
        /// Only two elements: a heading and a prompt, with no label entries, unlike the other
        /// methods.
        /// </summary>
        public string[] ExportName()
        {
            return new string[] { "Export", "Inserisci nome export" };
        }

        public string[] Authorize()
        {
            return new string[] { "Messaggio", "Questa opzione va attivata nel menù impostazioni del telefono. Vuoi andare nelle impostazione del telefono ad attivare la richiesta?", "Vai a impostazioni", "Annulla" };
        }

        public string[] AuthorizeCamera()
        {
            return new string[] { "Messaggio", "Camera non disponibile. Vuoi consentire l'utilizzo della camera?", "Consenti", "Non ora" };
        }

        public string[] AuthorizeFlash()
        {
            return new string[] { "Messaggio", "Torcia non disponibile. Vuoi consentire l'utilizzo della torcia?", "Consenti", "Non ora" };
        }

        public string[] AuthorizeLocation()
        {
            return new string[] { "Messaggio", "Geolocalizzazione non disponibile. Vuoi attivare la geolocalizzazione?", "Consenti", "Non ora" };
        }

        public string[] AuthorizeGallery()
        {
            return new string[] { "Messaggio", "Galleria non disponibile. Vuoi consentire l'utilizzo della galleria?", "Consenti", "Non ora" };
        }

        public string[] SkillNotAvailable()
        {
            return new string[] { "Messaggio", "Funzione non disponibile per questo dispositivo.", "Ok" };
        }

        public string[] NoConnection()
        {
            return new string[] { "Offline", "Connessione con il database assente. Vuoi spostare le schede in sala d'attesa?", "Si", "No" };
        }

        public string[] AnyConnenction()
        {
            return new string[] { "Offline", "La Connessione è assente. Riprovare più tardi", "Ok" };
        }

        public string[] UpdateAvailable()
        {
            return new string[] { "Messaggio", "Sono disponibili degli aggiornamenti importanti. Per proseguire, è necessario scaricarli.", "Scarica" };
        }

        public string[] PasswordCriteria()
        {
            return new string[] { "Messaggio", "La password non rispetta i criteri di sicurezza.", "Ok" };
        }

        public string[] MustChangePassword()
        {
            return new string[] { "Attenzione", "E'  necessario cambiare la password prima di continuare.", "Ok" };
        }
    }

    public class SQLiteDBClass
    {
        /// <summary>
        /// File name under LocalApplicationData; every connection opened by this class points at
        /// this one file.
        /// </summary>
        string DBWaitingClassName => "InternalDB.db3";
        /// <summary>
        /// Creates a fresh SQLiteAsyncConnection on each call; the second constructor argument true
        /// makes sqlite-net store DateTime values as ticks. If construction throws, the error is
        /// logged and null is returned, and callers that chain .Table&lt;...&gt;() on the result
        /// will then fail on that null.
        /// </summary>
        public SQLiteAsyncConnection QueryConfigWaitingRoom()
        {
            try
            {
                var db = new SQLiteAsyncConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DBWaitingClassName), true);
                return db;
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// CreateTableAsync creates each table only if missing and adds new columns to existing
        /// ones, so repeated calls are harmless. Being async void, control returns to the caller at
        /// the first await and the remaining tables are created afterwards; a caller cannot await
        /// completion or observe its exceptions.
        /// </summary>
        public async void CreateAllTables()
        {
            var db = QueryConfigWaitingRoom();
            await db.CreateTableAsync<ModelClass.CredentialClass>();
            await db.CreateTableAsync<ModelClass.UserDBClass>();
            await db.CreateTableAsync<ModelClass.WaitingRoomClass>();

            await db.CreateTableAsync<ModelClass.SamplesWaitingRoom.NormalSoilWRClass>();
            await db.CreateTableAsync<ModelClass.SamplesWaitingRoom.TACWRClass>();
            await db.CreateTableAsync<ModelClass.SamplesWaitingRoom.ForageWRClass>();
            await db.CreateTableAsync<ModelClass.SamplesWaitingRoom.WasteOrganicWRClass>();

            await db.CreateTableAsync<ModelClass.SamplesCollectionClass.SoilDBClass>();
            await db.CreateTableAsync<ModelClass.SamplesCollectionClass.TACDBClass>();
            await db.CreateTableAsync<ModelClass.SamplesCollectionClass.ForageMonitoringClass>();
            await db.CreateTableAsync<ModelClass.SamplesCollectionClass.WasteOrganicDBClass>();
            await db.CreateTableAsync<ModelClass.SoilGeneralDBClass>();

            await db.CreateTableAsync<ModelClass.CompanyClass>();
            await db.CreateTableAsync<ModelClass.CompanyShareClass>();

            await db.CreateTableAsync<ModelClass.GeneralModelClass.CropClass>();
            await db.CreateTableAsync<ModelClass.GeneralModelClass.IbridClass>();
            await db.CreateTableAsync<ModelClass.GeneralModelClass.OrganicFertClass>();
            await db.CreateTableAsync<ModelClass.GeneralModelClass.OrganicFertFrequencyClass>();
            await db.CreateTableAsync<ModelClass.GeneralModelClass.OrganicFertPeriodClass>();
            await db.CreateTableAsync<ModelClass.GeneralModelClass.ProductsForageClass>();
            await db.CreateTableAsync<ModelClass.GeneralModelClass.ForageMicrobiologicalAdditiveClass>();
            await db.CreateTableAsync<ModelClass.GeneralModelClass.ForageIbridVarietyClass>();
            await db.CreateTableAsync<ModelClass.ErrorModelClass>();
            await db.CreateTableAsync<ModelClass.LoadingModel>();
        }

        /// <summary>
        /// Reads every user table name from sqlite_master, leaving out SQLite's own sqlite_ tables,
        /// and drops them one by one. Any exception is logged and the loop stops, but the method
        /// returns true in every case, so the result does not tell whether the drop succeeded.
        /// </summary>
        public async Task<bool> DeleteAllTables()
        {
            try
            {
                var db = QueryConfigWaitingRoom();

                var tables = await db.QueryAsync<TableInfo>("SELECT name FROM sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite_%'");
                foreach (var table in tables)
                {
                    System.Console.WriteLine("table.Name: " + table.Name);
                    // Quotes the name as an identifier and doubles any embedded double quote, so a
                    // table named a"b becomes "a""b".
                    var query = "DROP TABLE IF EXISTS \"" + table.Name.Replace("\"", "\"\"") + "\"";
                    // Wait blocks until each drop finishes before the next one starts; a failure
                    // surfaces as an AggregateException caught below.
                    db.ExecuteAsync(query).Wait();
                }
            }
            catch (Exception e)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(e.ToString());
            }

            return true;
        }

        /// <summary>
        /// Blocks on InsertAsync with Wait, so the insert is complete when the call returns, and
        /// any failure, wrapped in an AggregateException, is logged instead of thrown. The object's
        /// runtime type chooses the table.
        /// </summary>
        public async void InsertData(SQLiteAsyncConnection db, object mClass)
        {
            try
            {
                db.InsertAsync(mClass).Wait();
            }
            catch (Exception e)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(e.ToString());
            }
        }

        /// <summary>
        /// Same pattern as InsertData: a blocking UpdateAsync matched by the object's primary key,
        /// with errors logged and swallowed.
        /// </summary>
        public async void UpdateData(SQLiteAsyncConnection db, object mClass)
        {
            try
            {
                db.UpdateAsync(mClass).Wait();
            }
            catch (Exception e)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(e.ToString());
            }
        }

        /// <summary>
        /// Same pattern for deletion by primary key; an object whose key matches no row deletes
        /// nothing.
        /// </summary>
        public async void DeleteData(SQLiteAsyncConnection db, object mClass)
        {
            try
            {
                db.DeleteAsync(mClass).Wait();
            }
            catch (Exception e)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(e.ToString());
            }
        }
    }

    /// <summary>
    /// Receives the name column of the sqlite_master query in DeleteAllTables.
    /// </summary>
    public class TableInfo
    {
        public string Name { get; set; }
    }

    public class SystemGlobalizationClass
    {
        /// <summary>
        /// Treats the currency group separator as a decimal mark whenever the decimal separator is
        /// missing. With "," as decimal and "." as group, "3.5" becomes "3,5" and parses to 3.5,
        /// while "1.234,5" keeps its comma and parses to 1234.5. Text that fails to parse gives 0
        /// without logging; a null value throws inside Contains, which is logged and also gives 0.
        /// </summary>
        public double GetNumber(string value)
        {
            try
            {
                if (!value.Contains(System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.CurrencyDecimalSeparator))
                    value = value.Replace(System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.CurrencyGroupSeparator, System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.CurrencyDecimalSeparator);

                // TryParse without a culture argument uses CurrentCulture, while the separators
                // above come from CurrentUICulture.
                if (double.TryParse(value, out double number))
                {
                    return number;
                }

                return 0;
            }
            catch (Exception e)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(e.ToString());
            }

            return 0;
        }
    }
}
