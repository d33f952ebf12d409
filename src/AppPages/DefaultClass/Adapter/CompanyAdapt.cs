/*
 * Converts company records between the CompanyClass and CompanyModel shapes by copying matching
 * properties. It can also enrich a CompanyClass with sampler details fetched through
 * Develop.CompleteSampler. The two copy methods are synchronous and make no lookups.
 * GetSamplerFromDocument is the only asynchronous step and reads Sampler_Document, so it belongs
 * after a class has been built.
 */
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.DevelopModel;
using ZentaRa.AppPages.ModelClass.FinalModel;
using System;
using System.Threading.Tasks;

namespace ZentaRa.AppPages.DefaultClass.Adapter
{
    public class CompanyAdapt
    {

        /// <summary>
        /// DocumentId is not copied in this direction, so the returned model does not get the
        /// class's id. Sampler_Code and Sampler_Name are not carried over either.
        /// </summary>
        public CompanyModel GetCompanyModelFromClass(CompanyClass companyClass)
        {
            return new CompanyModel()
            {
                Account_Address = companyClass.Account_Address,
                Account_City = companyClass.Account_City,
                Account_Code = companyClass.Account_Code,
                Account_Province = companyClass.Account_Province,
                Contact_Code = companyClass.Contact_Code,
                Contact_Name = companyClass.Contact_Name,
                Sampler_Document = companyClass.Sampler_Document,
                Last_Modify = companyClass.Last_Modify,
                Status = companyClass.Status
                
            };
        }

        /// <summary>
        /// Unlike the opposite direction, DocumentId is carried over. Sampler_Code and Sampler_Name
        /// stay at their defaults until GetSamplerFromDocument fills them.
        /// </summary>
        public CompanyClass GetCompanyClassFromModel(CompanyModel companyModel)
        {
            return new CompanyClass()
            {
                Account_Address = companyModel.Account_Address,
                Account_City = companyModel.Account_City,
                Account_Code = companyModel.Account_Code,
                Account_Province = companyModel.Account_Province,
                Contact_Code = companyModel.Contact_Code,
                Contact_Name = companyModel.Contact_Name,
                Sampler_Document = companyModel.Sampler_Document,
                DocumentId = companyModel.DocumentId,
                Last_Modify = companyModel.Last_Modify,
                Status = companyModel.Status
            };
        }

        /// <summary>
        /// Mutates and returns the very instance passed in rather than a copy. The lookup uses
        /// whatever Sampler_Document currently holds.
        /// </summary>
        public async Task<CompanyClass> GetSamplerFromDocument(CompanyClass companyClass)
        {
            var complete_Sampler = new Develop.CompleteSampler();
            CompleteSamplerModel complete_SamplerModel = await complete_Sampler.GetSamplerFromDocumentID(companyClass.Sampler_Document);
            companyClass.Sampler_Code = complete_SamplerModel.Sampler_Code;
            companyClass.Sampler_Name = complete_SamplerModel.Sampler_Name;
            return companyClass;
        }
    }
}
