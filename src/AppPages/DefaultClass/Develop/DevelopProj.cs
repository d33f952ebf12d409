/*
 * Resolves a company or a sampler document ID into a display code and name. Each lookup tries the
 * local SQLite copy first (CompanyClass or CredentialClass rows) and only on a miss reads the
 * Firestore document through DBOperation.GetDocument. If neither source matches, or the ID is null
 * or empty, the result keeps the placeholder "Non riconosciuto" for both code and name while still
 * carrying the given ID.
 */
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.ModelClass.DevelopModel;
using ZentaRa.AppPages.ModelClass.FinalModel;

namespace ZentaRa.AppPages.DefaultClass.Develop
{
    public class CompleteCompany
    {
        /// <summary>
        /// The result is built with placeholders first, so every exit path returns a filled model
        /// and never null.
        /// </summary>
        public async Task<CompleteCompanyModel> GetCompanyFromDocumentID(string documentID)
        {
            var result = new CompleteCompanyModel
            {
                Company_DocumentID = documentID,
                Company_Code = "Non riconosciuto",
                Company_Name = "Non riconosciuto"
            };

            if (!string.IsNullOrEmpty(documentID))
            {
                bool companyFound = false;

                var sqliteDBClass = new SQLiteDBClass();
                // Loads the whole company table into memory and filters in LINQ; no exception
                // handling here, so a null connection or a failing query propagates to the caller.
                var companyList = await sqliteDBClass.QueryConfigWaitingRoom().Table<ModelClass.CompanyClass>().ToListAsync();
                if (companyList != null)
                {
                    if (companyList.Count > 0)
                    {
                        if (companyList.Where(x => x.DocumentId == documentID).Count() > 0)
                        {
                            // When several rows share the ID, the first one in table order is
                            // used.
                            var company = companyList.Where(x => x.DocumentId == documentID).First();
                            result.Company_Code = company.Contact_Code;
                            result.Company_Name = company.Contact_Name;
                            companyFound = true;
                        }
                    }
                }

                if (!companyFound)
                {
                    var dbOperation = new DBOperation();

                    var dbDefinition = new DBDefinition();
                    // Reached only when the local copy has no match; a null or missing snapshot
                    // leaves the placeholders in place.
                    var snapshot = await dbOperation.GetDocument(dbDefinition.CompanyCollection, documentID);
                    if (snapshot != null && snapshot.Exists)
                    {

                        var companyModel = snapshot.ConvertTo<CompanyModel>();
                        result.Company_Code = companyModel.Contact_Code;
                        result.Company_Name = companyModel.Contact_Name;
                    }
                }
            }

            return result;
        }
    }

    public class CompleteSampler
    {
        public async Task<CompleteSamplerModel> GetSamplerFromDocumentID(string documentID)
        {
            var result = new CompleteSamplerModel
            {
                Sampler_DocumentID = documentID,
                Sampler_Code = "Non riconosciuto",
                Sampler_Name = "Non riconosciuto"
            };

            if (!string.IsNullOrEmpty(documentID))
            {
                bool samplerFound = false;

                var sqliteDBClass = new SQLiteDBClass();
                // Same local-then-remote order as the company lookup, against the credential table
                // and CredentialCollection.
                var credentialList = await sqliteDBClass.QueryConfigWaitingRoom().Table<ModelClass.CredentialClass>().ToListAsync();
                if (credentialList != null)
                {
                    if (credentialList.Count > 0)
                    {
                        if (credentialList.Where(x => x.DocumentId == documentID).Count() > 0)
                        {
                            var sampler = credentialList.Where(x => x.DocumentId == documentID).First();
                            result.Sampler_Code = sampler.Code;
                            // The name is built as surname, then first name ("Rossi Mario"), the
                            // reverse of GetUserInfo.GetUserName.
                            result.Sampler_Name = sampler.Surname + " " + sampler.Name;
                            samplerFound = true;
                        }
                    }
                }

                if (!samplerFound)
                {
                    var dbOperation = new DBOperation();

                    var dbDefinition = new DBDefinition();
                    var snapshot = await dbOperation.GetDocument(dbDefinition.CredentialCollection, documentID);
                    if (snapshot != null && snapshot.Exists)
                    {

                        var credentialClass = snapshot.ConvertTo<ModelClass.CredentialClass>();
                        result.Sampler_Code = credentialClass.Code;
                        result.Sampler_Name = credentialClass.Surname + " " + credentialClass.Name;
                    }
                }
            }

            return result;
        }
    }
}
