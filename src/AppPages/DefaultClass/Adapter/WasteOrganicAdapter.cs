/*
 * Converts waste-organic sample records between the model type and two stored shapes, a DB class
 * and a WR class. Each date is relabelled as UTC with DateTime.SpecifyKind, which changes only the
 * Kind flag and not the ticks. For example, 10:30 local becomes 10:30 UTC, not a shifted time. The
 * model-to-DB conversion also looks up the contact company and the sampler by their document IDs
 * and copies their codes and names into the record. The other two conversions only copy fields.
 */
using ZentaRa.AppPages.DefaultClass.Develop;
using ZentaRa.AppPages.ModelClass.DevelopModel;
using ZentaRa.AppPages.ModelClass.FinalModel;
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;

namespace ZentaRa.AppPages.DefaultClass.Adapter
{
    public class WasteOrganicAdapter
    {
        /// <summary>
        /// The model gets only the listed fields. DocumentId and the DB-only code and name fields
        /// are not carried over.
        /// </summary>
        public WasteOrganicModel GetWasteModelFromClass(WasteOrganicDBClass wasteDBClass) =>
            new()
            {
                Sampler_Document = wasteDBClass.Sampler_Document,
                Contact_Document = wasteDBClass.Contact_Document,
                Reference = wasteDBClass.Reference,
                Samples_Date = DateTime.SpecifyKind(wasteDBClass.Samples_Date, DateTimeKind.Utc),
                LastModify = DateTime.SpecifyKind(wasteDBClass.LastModify, DateTimeKind.Utc),
                Sent_Date = DateTime.SpecifyKind(wasteDBClass.Sent_Date, DateTimeKind.Utc),
                Notes = wasteDBClass.Notes,
                Product_Name = wasteDBClass.Product_Name
            };

        /// <summary>
        /// Field copying is done first, because both lookups read the document IDs from the new
        /// record. The company is then fetched and the sampler after it, each awaited in turn.
        /// </summary>
        public async Task<WasteOrganicDBClass> GetWasteClassFromModel(WasteOrganicModel wasteModel)
        {
            var WasteDBClass = new WasteOrganicDBClass()
            {
                DocumentId = wasteModel.DocumentId,
                Sampler_Document = wasteModel.Sampler_Document,
                Contact_Document = wasteModel.Contact_Document,
                Reference = wasteModel.Reference,
                Samples_Date = DateTime.SpecifyKind(wasteModel.Samples_Date, DateTimeKind.Utc),
                Notes = wasteModel.Notes,
                LastModify = DateTime.SpecifyKind(wasteModel.LastModify, DateTimeKind.Utc),
                Sent_Date = DateTime.SpecifyKind(wasteModel.Sent_Date, DateTimeKind.Utc),
                Product_Name = wasteModel.Product_Name
            };

            var completeCompany = new CompleteCompany();
            // The contact document ID is used as the company's document ID. The returned company
            // is read directly for its code and name.
            var company = await completeCompany.GetCompanyFromDocumentID(WasteDBClass.Contact_Document);
            WasteDBClass.Contact_Code = company.Company_Code;
            WasteDBClass.Contact_Name = company.Company_Name;

            var completeSampler = new CompleteSampler();
            // The sampler is matched the same way, by its document ID, and supplies the sampler
            // code and name.
            var sampler = await completeSampler.GetSamplerFromDocumentID(WasteDBClass.Sampler_Document);
            WasteDBClass.Sampler_Code = sampler.Sampler_Code;
            WasteDBClass.Sampler_Name = sampler.Sampler_Name;

            return WasteDBClass;
        }

        /// <summary>
        /// Although declared async, this conversion contains no await and finishes synchronously.
        /// It copies fields only, without Sent_Date or any company or sampler lookup.
        /// </summary>
        public async Task<WasteOrganicWRClass> GetWasteWRFromModel(WasteOrganicModel wasteModel) =>
            new()
            {
                DocumentId = wasteModel.DocumentId,
                Sampler_Document = wasteModel.Sampler_Document,
                Contact_Document = wasteModel.Contact_Document,
                Reference = wasteModel.Reference,
                Samples_Date = DateTime.SpecifyKind(wasteModel.Samples_Date, DateTimeKind.Utc),
                Notes = wasteModel.Notes,
                LastModify = DateTime.SpecifyKind(wasteModel.LastModify, DateTimeKind.Utc),
                Product_Name = wasteModel.Product_Name
            };
    }
}
