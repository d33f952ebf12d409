/*
 * Maps shared-company records between CompanyShareModel and CompanyShareClass. It also resolves
 * the two sampler references on a share into display codes and names, using a credential list
 * supplied by the caller. ConvertDocumentToCompanyShareClass first makes a plain copy through
 * GetCompanySharedClassFromModel and then decorates it. No remote lookup happens here: names come
 * only from the list passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.FinalModel;

namespace ZentaRa.AppPages.DefaultClass.Adapter
{
    public class CompanyShareAdapt
    {
        /// <summary>
        /// Plain property copy that includes DocumentId. The sampler code and name fields are left
        /// at their defaults.
        /// </summary>
        public CompanyShareClass GetCompanySharedClassFromModel(CompanyShareModel companyShareModel)
        {
            return new CompanyShareClass()
            {
                Sampler_Document = companyShareModel.Sampler_Document,
                DocumentId_Share = companyShareModel.DocumentId_Share,
                Sampler_Document_Share = companyShareModel.Sampler_Document_Share,
                Date_Share = companyShareModel.Date_Share,
                DocumentId = companyShareModel.DocumentId,
            };
        }

        public CompanyShareClass ConvertDocumentToCompanyShareClass(CompanyShareModel companyShareModel, List<CredentialClass> credentialList)
        {
            var companyShareClass = GetCompanySharedClassFromModel(companyShareModel);
            // A null list skips all enrichment and returns the bare copy.
            if (credentialList != null)
            {
                // An empty reference and a reference with no matching credential both leave the
                // sampler fields at their defaults. When several credentials share the id, First
                // takes the earliest one in list order.
                if (!string.IsNullOrEmpty(companyShareModel.Sampler_Document) && credentialList.Where(x=>x.DocumentId == companyShareModel.Sampler_Document).Count() > 0)
                {
                    var userSampler = credentialList.Where(x => x.DocumentId == companyShareModel.Sampler_Document).First();
                    companyShareClass.Sampler_Code = userSampler.Code;
                    // The display name is the surname, one space, then the name, so Surname "A"
                    // and Name "B" give "A B".
                    companyShareClass.Sampler_Name = userSampler.Surname + " " + userSampler.Name;
                }
                // Same lookup for the shared sampler, done whether or not the first one matched.
                if (!string.IsNullOrEmpty(companyShareModel.Sampler_Document_Share) && credentialList.Where(x=>x.DocumentId==companyShareModel.Sampler_Document_Share).Count() > 0)
                {
                    var userSamplerShare = credentialList.Where(x => x.DocumentId == companyShareModel.Sampler_Document_Share).First();
                    companyShareClass.Sampler_Code_Share = userSamplerShare.Code;
                    companyShareClass.Sampler_Name_Share = userSamplerShare.Surname + " " + userSamplerShare.Name;
                }
            }
            
           
            return companyShareClass;
        }

        /// <summary>
        /// Builds a model from a class. DocumentId and the resolved code and name fields are not
        /// copied. SpecifyKind only relabels Date_Share as UTC without shifting it, so 10:00 stays
        /// 10:00.
        /// </summary>
        public CompanyShareModel ConvertModelToCompanyShared(CompanyShareClass companyShareClass)
        {
            return new CompanyShareModel()
            {
                Sampler_Document = companyShareClass.Sampler_Document,
                DocumentId_Share = companyShareClass.DocumentId_Share,
                Sampler_Document_Share = companyShareClass.Sampler_Document_Share,
                Date_Share = DateTime.SpecifyKind(companyShareClass.Date_Share, DateTimeKind.Utc)
            };
        }

    }
}
