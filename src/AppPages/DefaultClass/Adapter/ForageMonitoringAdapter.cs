/*
 * Converts forage-monitoring samples between ForageMonitoringModel, ForageMonitoringClass and
 * ForageWRClass. Each conversion copies the analysis flags and text fields one by one. Each date
 * is relabelled as UTC with DateTime.SpecifyKind, which changes the Kind but not the clock value.
 * Only GetForageClassFromModel reaches outside the object: after copying, it awaits a company
 * lookup keyed on Contact_Document and then a sampler lookup keyed on Sampler_Document to fill in
 * display codes and names. A property added to one of these types has to be added to each mapping
 * by hand, or that conversion does not carry it.
 */
using System;
using System.Threading.Tasks;
using ZentaRa.AppPages.ModelClass.FinalModel;
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;

namespace ZentaRa.AppPages.DefaultClass.Adapter
{
    public class ForageMonitoringAdapter
    {
        /// <summary>
        /// DocumentId is not copied, so the model does not receive the class's id. The contact and
        /// sampler code and name fields are not carried over either.
        /// </summary>
        public ForageMonitoringModel GetForageModelFromClass(ForageMonitoringClass forageMonitoringClass)
        {
            // Samples_Date, LastModify and Sent_Date each keep their ticks and only get Kind Utc.
            // For example, 10:00 with Kind Local becomes 10:00 with Kind Utc, not a converted
            // time.
            return new ForageMonitoringModel()
            {
                Sampler_Document = forageMonitoringClass.Sampler_Document,
                Contact_Document = forageMonitoringClass.Contact_Document,
                Reference = forageMonitoringClass.Reference,
                Samples_Date = DateTime.SpecifyKind(forageMonitoringClass.Samples_Date, DateTimeKind.Utc),
                LastModify = DateTime.SpecifyKind(forageMonitoringClass.LastModify, DateTimeKind.Utc),
                Sent_Date = DateTime.SpecifyKind(forageMonitoringClass.Sent_Date, DateTimeKind.Utc),
                Additiv = forageMonitoringClass.Additiv,
                ConservationMethod = forageMonitoringClass.ConservationMethod,
                FarmType = forageMonitoringClass.FarmType,
                IbridVariety = forageMonitoringClass.IbridVariety,
                IfAfla = forageMonitoringClass.IfAfla,
                IfBiogas = forageMonitoringClass.IfBiogas,
                IfDig = forageMonitoringClass.IfDig,
                IfDon = forageMonitoringClass.IfDon,
                IfFumo = forageMonitoringClass.IfFumo,
                IfInoculant = forageMonitoringClass.IfInoculant,
                IfIrrigated = forageMonitoringClass.IfIrrigated,
                IfMinerals = forageMonitoringClass.IfMinerals,
                IfNitrates = forageMonitoringClass.IfNitrates,
                IfNutri = forageMonitoringClass.IfNutri,
                IfPiralid = forageMonitoringClass.IfPiralid,
                IfSieving = forageMonitoringClass.IfSieving,
                IfZeara = forageMonitoringClass.IfZeara,
                Notes = forageMonitoringClass.Notes,
                Product = forageMonitoringClass.Product,
                Sawing = forageMonitoringClass.Sawing

            };
        }
        /// <summary>
        /// Returns a collection-side object with the contact and sampler display fields resolved,
        /// which costs two awaited Develop lookups per call.
        /// </summary>
        public async Task<ForageMonitoringClass> GetForageClassFromModel(ForageMonitoringModel forageModel)
        {
            // DocumentId is carried over here, unlike in GetForageModelFromClass.
            var forageDBClass = new ForageMonitoringClass()
            {
                DocumentId = forageModel.DocumentId,
                Sampler_Document = forageModel.Sampler_Document,
                Contact_Document = forageModel.Contact_Document,
                Reference = forageModel.Reference,
                Samples_Date = DateTime.SpecifyKind(forageModel.Samples_Date, DateTimeKind.Utc),
                LastModify = DateTime.SpecifyKind(forageModel.LastModify, DateTimeKind.Utc),
                Sent_Date = DateTime.SpecifyKind(forageModel.Sent_Date, DateTimeKind.Utc),
                Additiv = forageModel.Additiv,
                ConservationMethod = forageModel.ConservationMethod,
                FarmType = forageModel.FarmType,
                IbridVariety = forageModel.IbridVariety,
                IfAfla = forageModel.IfAfla,
                IfBiogas = forageModel.IfBiogas,
                IfDig = forageModel.IfDig,
                IfDon = forageModel.IfDon,
                IfFumo = forageModel.IfFumo,
                IfInoculant = forageModel.IfInoculant,
                IfIrrigated = forageModel.IfIrrigated,
                IfMinerals = forageModel.IfMinerals,
                IfNitrates = forageModel.IfNitrates,
                IfNutri = forageModel.IfNutri,
                IfPiralid = forageModel.IfPiralid,
                IfSieving = forageModel.IfSieving,
                IfZeara = forageModel.IfZeara,
                Notes = forageModel.Notes,
                Product = forageModel.Product,
                Sawing = forageModel.Sawing
            };
            // The two lookups are awaited one after the other, so the sampler lookup starts only
            // after the company lookup has finished.
            var complete_Company = new Develop.CompleteCompany();
            // Contact_Document is read from the newly built object, which holds the same value as
            // forageModel.Contact_Document.
            var complete_CompanyModel = await complete_Company.GetCompanyFromDocumentID(forageDBClass.Contact_Document);
            forageDBClass.Contact_Code = complete_CompanyModel.Company_Code;
            forageDBClass.Contact_Name = complete_CompanyModel.Company_Name;

            // The sampler lookup fills both Sampler_Code and Sampler_Name on the same object.
            var complete_Sampler = new Develop.CompleteSampler();
            var complete_Adviser = await complete_Sampler.GetSamplerFromDocumentID(forageDBClass.Sampler_Document);
            forageDBClass.Sampler_Code = complete_Adviser.Sampler_Code;
            forageDBClass.Sampler_Name = complete_Adviser.Sampler_Name;
            return forageDBClass;
        }
        
        /// <summary>
        /// Synchronous and without lookups. The contact and sampler code and name fields stay at
        /// their defaults, and Sent_Date is not copied.
        /// </summary>
        public ForageWRClass GetForageWRFromModel(ForageMonitoringModel forageModel)
        {
            // DocumentId is kept so the result still refers to the same record id as the model.
            return new ForageWRClass()
            {
                DocumentId = forageModel.DocumentId,
                Sampler_Document = forageModel.Sampler_Document,
                Contact_Document = forageModel.Contact_Document,
                Reference = forageModel.Reference,
                Samples_Date = DateTime.SpecifyKind(forageModel.Samples_Date, DateTimeKind.Utc),
                LastModify = DateTime.SpecifyKind(forageModel.LastModify, DateTimeKind.Utc),
                Additiv = forageModel.Additiv,
                ConservationMethod = forageModel.ConservationMethod,
                FarmType = forageModel.FarmType,
                IbridVariety = forageModel.IbridVariety,
                IfAfla = forageModel.IfAfla,
                IfBiogas = forageModel.IfBiogas,
                IfDig = forageModel.IfDig,
                IfDon = forageModel.IfDon,
                IfFumo = forageModel.IfFumo,
                IfInoculant = forageModel.IfInoculant,
                IfIrrigated = forageModel.IfIrrigated,
                IfMinerals = forageModel.IfMinerals,
                IfNitrates = forageModel.IfNitrates,
                IfNutri = forageModel.IfNutri,
                IfPiralid = forageModel.IfPiralid,
                IfSieving = forageModel.IfSieving,
                IfZeara = forageModel.IfZeara,
                Notes = forageModel.Notes,
                Product = forageModel.Product,
                Sawing = forageModel.Sawing
            };
        }
    }
}
