/*
 * Plain holder for a company's document ID, code and name, with no Firestore mapping attributes.
 */
namespace ZentaRa.AppPages.ModelClass.DevelopModel
{
    public class CompleteCompanyModel
    {
        public string Company_DocumentID { get; set; }
        public string Company_Code { get; set; }
        public string Company_Name { get; set; }
    }
}
