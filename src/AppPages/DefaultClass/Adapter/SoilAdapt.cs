/*
 * Converts soil samples from SoilDBClass to SoilModel, and from SoilModel to SoilDBClass or
 * NormalSoilWRClass. Each mapping copies the field, fertiliser and analysis properties one by one.
 * Dates are relabelled as UTC with DateTime.SpecifyKind, which keeps the clock value.
 * GetSoilClassFromModel and GetNormalSoilClassFromModel then await two Develop lookups in
 * sequence: the company lookup, keyed on Contact_Document, fills contact code and name, and the
 * sampler lookup, keyed on Sampler_Document, fills sampler details. GetNormalSoilClassFromModel
 * reuses GetNormalSoilClass for the copy, so a field added there reaches both NormalSoilWRClass
 * paths.
 */
using ZentaRa.AppPages.ModelClass.DevelopModel;
using ZentaRa.AppPages.ModelClass.FinalModel;
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using System;
using System.Threading.Tasks;

namespace ZentaRa.AppPages.DefaultClass.Adapter
{
    public class SoilAdapt
    {
        /// <summary>
        /// DocumentId is not copied, so the model does not get the class's id. The contact and
        /// sampler code and name fields are not carried over either.
        /// </summary>
        public SoilModel GetSoilModelFromClass(SoilDBClass soilDBClass)
        {
            // Samples_Date, LastModify and Sent_Date keep their ticks and only get Kind Utc. For
            // example, 08:30 with Kind Local stays 08:30 but is labelled Utc.
            return new SoilModel()
            {
                Sampler_Document = soilDBClass.Sampler_Document,
                Contact_Document = soilDBClass.Contact_Document,
                Field_Name = soilDBClass.Field_Name,
                Reference = soilDBClass.Reference,
                Samples_Date = DateTime.SpecifyKind(soilDBClass.Samples_Date, DateTimeKind.Utc),
                Type =soilDBClass.Type,
                Latitude = soilDBClass.Latitude,
                Longitude = soilDBClass.Longitude,
                Area = soilDBClass.Area,
                IfLivestockFarm = soilDBClass.IfLivestockFarm,
                FertK2O = soilDBClass.FertK2O,
                FertN = soilDBClass.FertN,
                FertP2O5 = soilDBClass.FertP2O5,
                Fert_Frequency = soilDBClass.Fert_Frequency,
                Fert_Name = soilDBClass.Fert_Name,
                Fert_Period = soilDBClass.Fert_Period,
                Fert_Quantity = soilDBClass.Fert_Quantity,
                Ibrid = soilDBClass.Ibrid,
                IfFertDistribute = soilDBClass.IfFertDistribute,
                IfIrrigated = soilDBClass.IfIrrigated,
                IfMesoMicro = soilDBClass.IfMesoMicro,
                IfSalinit = soilDBClass.IfSalinit,
                IfStalks = soilDBClass.IfStalks,
                IfXRF = soilDBClass.IfXRF,
                Note = soilDBClass.Note,
                PreviusCrop = soilDBClass.PreviusCrop,
                Skeleton = soilDBClass.Skeleton,
                YieldAverage = soilDBClass.YieldAverage,
                LastModify = DateTime.SpecifyKind(soilDBClass.LastModify, DateTimeKind.Utc),
                Sent_Date = DateTime.SpecifyKind(soilDBClass.Sent_Date, DateTimeKind.Utc),
            };

        }
        /// <summary>
        /// Builds the database-side object and then resolves the contact and sampler display fields
        /// with two awaited lookups.
        /// </summary>
        public async Task<SoilDBClass> GetSoilClassFromModel(SoilModel soilModel)
        {
            // DocumentId is carried over here, unlike in GetSoilModelFromClass.
            var soilDbClass = new SoilDBClass()
            {
                 DocumentId = soilModel.DocumentId,
                 Sampler_Document = soilModel.Sampler_Document,
                 Contact_Document = soilModel.Contact_Document,
                 Field_Name = soilModel.Field_Name,
                 Reference = soilModel.Reference,
                 Samples_Date = DateTime.SpecifyKind(soilModel.Samples_Date, DateTimeKind.Utc),
                 Type = soilModel.Type,
                 Latitude = soilModel.Latitude,
                 Longitude = soilModel.Longitude,
                 Area = soilModel.Area,
                 IfLivestockFarm = soilModel.IfLivestockFarm,
                 FertK2O = soilModel.FertK2O,
                 FertN = soilModel.FertN,
                 FertP2O5 = soilModel.FertP2O5,
                 Fert_Frequency = soilModel.Fert_Frequency,
                 Fert_Name = soilModel.Fert_Name,
                 Fert_Period = soilModel.Fert_Period,
                 Fert_Quantity = soilModel.Fert_Quantity,
                 Ibrid = soilModel.Ibrid,
                 IfFertDistribute = soilModel.IfFertDistribute,
                 IfIrrigated = soilModel.IfIrrigated,
                 IfMesoMicro = soilModel.IfMesoMicro,
                 IfSalinit = soilModel.IfSalinit,
                 IfStalks = soilModel.IfStalks,
                 IfXRF = soilModel.IfXRF,
                 Note = soilModel.Note,
                 PreviusCrop = soilModel.PreviusCrop,
                 Skeleton = soilModel.Skeleton,
                 YieldAverage = soilModel.YieldAverage,
                 LastModify = DateTime.SpecifyKind(soilModel.LastModify,DateTimeKind.Utc),
                 Sent_Date = DateTime.SpecifyKind(soilModel.Sent_Date, DateTimeKind.Utc)
            };
            // The company lookup completes before the sampler lookup starts, because each call is
            // awaited in turn.
            var complete_Company = new Develop.CompleteCompany();
            var complete_CompanyModel = await complete_Company.GetCompanyFromDocumentID(soilDbClass.Contact_Document);
            soilDbClass.Contact_Code = complete_CompanyModel.Company_Code;
            soilDbClass.Contact_Name = complete_CompanyModel.Company_Name;

            // Fills both Sampler_Code and Sampler_Name from the lookup result.
            var complete_Sampler = new Develop.CompleteSampler();
            var complete_Adviser = await complete_Sampler.GetSamplerFromDocumentID(soilDbClass.Sampler_Document);
            soilDbClass.Sampler_Code = complete_Adviser.Sampler_Code;
            soilDbClass.Sampler_Name = complete_Adviser.Sampler_Name;
            return soilDbClass;
        }

        /// <summary>
        /// Sets Contact_Code, Contact_Name and Sampler_Code, but not Sampler_Name, so Sampler_Name
        /// keeps whatever GetNormalSoilClass leaves there.
        /// </summary>
        public async Task<NormalSoilWRClass> GetNormalSoilClassFromModel(SoilModel soilModel)
        {
            // The plain copy comes first so the lookups below can read Contact_Document and
            // Sampler_Document from it.
            var normalSoilWRClass = GetNormalSoilClass(soilModel);
            var complete_Company = new Develop.CompleteCompany();
            var complete_CompanyModel = await complete_Company.GetCompanyFromDocumentID(normalSoilWRClass.Contact_Document);
            normalSoilWRClass.Contact_Code = complete_CompanyModel.Company_Code;
            normalSoilWRClass.Contact_Name = complete_CompanyModel.Company_Name;

            var complete_Sampler = new Develop.CompleteSampler();
            // Only Sampler_Code is taken from the sampler result here.
            var complete_Adviser = await complete_Sampler.GetSamplerFromDocumentID(normalSoilWRClass.Sampler_Document);
            normalSoilWRClass.Sampler_Code = complete_Adviser.Sampler_Code;
            return normalSoilWRClass;
        }

        /// <summary>
        /// Pure copy with no lookups. Sent_Date is not copied, and the code and name fields stay at
        /// their defaults.
        /// </summary>
        public NormalSoilWRClass GetNormalSoilClass(SoilModel soilModel)
        {
            // DocumentId is kept, and only Samples_Date and LastModify get the UTC relabelling.
            return new NormalSoilWRClass()
            {
                DocumentId = soilModel.DocumentId,
                Sampler_Document = soilModel.Sampler_Document,
                Contact_Document = soilModel.Contact_Document,
                Field_Name = soilModel.Field_Name,
                Reference = soilModel.Reference,
                Samples_Date = DateTime.SpecifyKind(soilModel.Samples_Date, DateTimeKind.Utc),
                Type = soilModel.Type,
                Latitude = soilModel.Latitude,
                Longitude = soilModel.Longitude,
                Area = soilModel.Area,
                IfLivestockFarm = soilModel.IfLivestockFarm,
                FertK2O = soilModel.FertK2O,
                FertN = soilModel.FertN,
                FertP2O5 = soilModel.FertP2O5,
                Fert_Frequency = soilModel.Fert_Frequency,
                Fert_Name = soilModel.Fert_Name,
                Fert_Period = soilModel.Fert_Period,
                Fert_Quantity = soilModel.Fert_Quantity,
                Ibrid = soilModel.Ibrid,
                IfFertDistribute = soilModel.IfFertDistribute,
                IfIrrigated = soilModel.IfIrrigated,
                IfMesoMicro = soilModel.IfMesoMicro,
                IfSalinit = soilModel.IfSalinit,
                IfStalks = soilModel.IfStalks,
                IfXRF = soilModel.IfXRF,
                Note = soilModel.Note,
                PreviusCrop = soilModel.PreviusCrop,
                Skeleton = soilModel.Skeleton,
                YieldAverage = soilModel.YieldAverage,
                LastModify = DateTime.SpecifyKind(soilModel.LastModify, DateTimeKind.Utc),
            };
        }
    }
}
