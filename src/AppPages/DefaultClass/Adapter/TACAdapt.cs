/*
 * Converts TAC samples between TACDBClass, TACModel and TACWRClass by copying the field,
 * fertiliser and crop properties one by one. Dates are relabelled as UTC with DateTime.SpecifyKind
 * without changing their clock value. GetTACClassFromModel always awaits a company lookup on
 * Contact_Document and then a sampler lookup on Sampler_Document to fill display codes and names.
 * GetTACWRClassFromModel makes those lookups only when its completeSample flag is true. A property
 * added to one of these types has to be added to each mapping by hand.
 */
using System;
using System.Threading.Tasks;
using ZentaRa.AppPages.ModelClass.FinalModel;
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;

namespace ZentaRa.AppPages.DefaultClass.Adapter
{
    public class TACAdapter
    {
        /// <summary>
        /// DocumentId is not copied, so the model does not get the class's id. The contact and
        /// sampler code and name fields are not carried over.
        /// </summary>
        public TACModel GetTACModelFromClass(TACDBClass tacDBClass)
        {
            // Samples_Date, LastModify and Sent_Date keep their ticks and only get Kind Utc. For
            // example, 14:00 with Kind Local stays 14:00 with Kind Utc.
            return new TACModel()
            {
                Sampler_Document = tacDBClass.Sampler_Document,
                Contact_Document = tacDBClass.Contact_Document,
                Field_Name = tacDBClass.Field_Name,
                Reference = tacDBClass.Reference,
                Samples_Date = DateTime.SpecifyKind(tacDBClass.Samples_Date, DateTimeKind.Utc),
                Latitude = tacDBClass.Latitude,
                Longitude = tacDBClass.Longitude,
                Fert_Frequency = tacDBClass.Fert_Frequency,
                Fert_Name = tacDBClass.Fert_Name,
                Fert_Period = tacDBClass.Fert_Period,
                Fert_Quantity = tacDBClass.Fert_Quantity,
                IfFertDistribute = tacDBClass.IfFertDistribute,
                Note = tacDBClass.Note,
                PreviusCrop = tacDBClass.PreviusCrop,
                LastModify = DateTime.SpecifyKind(tacDBClass.LastModify, DateTimeKind.Utc),
                Sent_Date = DateTime.SpecifyKind(tacDBClass.Sent_Date, DateTimeKind.Utc),
                FutureCrop=tacDBClass.FutureCrop,
                IfFertDistributePreviusYear =tacDBClass.IfFertDistributePreviusYear,
                IfNLock =tacDBClass.IfNLock,
                If_Crop_Residues =tacDBClass.If_Crop_Residues,
                Org_Fert_Landfill =tacDBClass.Org_Fert_Landfill,
                YieldExpected= tacDBClass.YieldExpected,
            };
        }
        /// <summary>
        /// Returns the database-side object with contact and sampler display fields filled by two
        /// awaited lookups.
        /// </summary>
        public async Task<TACDBClass> GetTACClassFromModel(TACModel tacModel)
        {
            // DocumentId is carried over here, unlike in GetTACModelFromClass.
            var tacDBClass = new TACDBClass()
            {
                DocumentId = tacModel.DocumentId,
                Sampler_Document = tacModel.Sampler_Document,
                Contact_Document = tacModel.Contact_Document,
                Field_Name = tacModel.Field_Name,
                Reference = tacModel.Reference,
                Samples_Date = DateTime.SpecifyKind(tacModel.Samples_Date, DateTimeKind.Utc),
                Latitude = tacModel.Latitude,
                Longitude = tacModel.Longitude,
                Fert_Frequency = tacModel.Fert_Frequency,
                Fert_Name = tacModel.Fert_Name,
                Fert_Period = tacModel.Fert_Period,
                Fert_Quantity = tacModel.Fert_Quantity,
                IfFertDistribute = tacModel.IfFertDistribute,
                Note = tacModel.Note,
                PreviusCrop = tacModel.PreviusCrop,
                LastModify = DateTime.SpecifyKind(tacModel.LastModify, DateTimeKind.Utc),
                Sent_Date = DateTime.SpecifyKind(tacModel.Sent_Date, DateTimeKind.Utc),
                FutureCrop = tacModel.FutureCrop,
                IfFertDistributePreviusYear = tacModel.IfFertDistributePreviusYear,
                IfNLock = tacModel.IfNLock,
                If_Crop_Residues = tacModel.If_Crop_Residues,
                Org_Fert_Landfill = tacModel.Org_Fert_Landfill,
                YieldExpected = tacModel.YieldExpected
            };
            // The company lookup finishes before the sampler lookup starts, since each call is
            // awaited in turn.
            var complete_Company = new Develop.CompleteCompany();
            var complete_CompanyModel = await complete_Company.GetCompanyFromDocumentID(tacDBClass.Contact_Document);
            tacDBClass.Contact_Code = complete_CompanyModel.Company_Code;
            tacDBClass.Contact_Name = complete_CompanyModel.Company_Name;

            // Fills both Sampler_Code and Sampler_Name from the lookup result.
            var complete_Sampler = new Develop.CompleteSampler();
            var complete_Adviser = await complete_Sampler.GetSamplerFromDocumentID(tacDBClass.Sampler_Document);
            tacDBClass.Sampler_Code = complete_Adviser.Sampler_Code;
            tacDBClass.Sampler_Name = complete_Adviser.Sampler_Name;
            return tacDBClass;
        }
        /// <summary>
        /// With the default completeSample of true this makes two Develop lookups. Passing false
        /// returns just the copied data without any calls.
        /// </summary>
        public async Task<TACWRClass> GetTACWRClassFromModel(TACModel tacModel, bool completeSample = true)
        {
            // Sent_Date is not copied into the waiting-room object. Only Samples_Date and
            // LastModify get the UTC relabelling.
            var tacWRClass = new TACWRClass()
            {
                DocumentId = tacModel.DocumentId,
                Sampler_Document = tacModel.Sampler_Document,
                Contact_Document = tacModel.Contact_Document,
                Field_Name = tacModel.Field_Name,
                Reference = tacModel.Reference,
                Samples_Date = DateTime.SpecifyKind(tacModel.Samples_Date, DateTimeKind.Utc),
                Latitude = tacModel.Latitude,
                Longitude = tacModel.Longitude,
                Fert_Frequency = tacModel.Fert_Frequency,
                Fert_Name = tacModel.Fert_Name,
                Fert_Period = tacModel.Fert_Period,
                Fert_Quantity = tacModel.Fert_Quantity,
                IfFertDistribute = tacModel.IfFertDistribute,
                Note = tacModel.Note,
                PreviusCrop = tacModel.PreviusCrop,
                LastModify = DateTime.SpecifyKind(tacModel.LastModify, DateTimeKind.Utc),
                FutureCrop = tacModel.FutureCrop,
                IfFertDistributePreviusYear = tacModel.IfFertDistributePreviusYear,
                IfNLock = tacModel.IfNLock,
                If_Crop_Residues = tacModel.If_Crop_Residues,
                Org_Fert_Landfill = tacModel.Org_Fert_Landfill,
                YieldExpected = tacModel.YieldExpected
            };
            // When completeSample is false, Contact_Code, Contact_Name and Sampler_Code keep their
            // defaults. Sampler_Name is not set in either branch.
            if(completeSample == true)
            {
                var complete_Company = new Develop.CompleteCompany();
                // Reads the key from tacModel, which holds the same value just copied into
                // tacWRClass.
                var complete_CompanyModel = await complete_Company.GetCompanyFromDocumentID(tacModel.Contact_Document);
                tacWRClass.Contact_Code = complete_CompanyModel.Company_Code;
                tacWRClass.Contact_Name = complete_CompanyModel.Company_Name;

                var complete_Sampler = new Develop.CompleteSampler();
                // Only Sampler_Code is taken from the sampler result, unlike GetTACClassFromModel,
                // which also sets Sampler_Name.
                var complete_Adviser = await complete_Sampler.GetSamplerFromDocumentID(tacModel.Sampler_Document);
                tacWRClass.Sampler_Code = complete_Adviser.Sampler_Code;
            }

            // The same object is returned whichever branch ran.
            return tacWRClass;
        }
    }
}
