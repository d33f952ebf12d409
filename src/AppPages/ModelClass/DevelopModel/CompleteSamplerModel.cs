/*
 * Plain holder for a sampler's document ID, code and name, with no Firestore mapping.
 */
namespace ZentaRa.AppPages.ModelClass.DevelopModel;

public class CompleteSamplerModel
{
    public string Sampler_DocumentID { get; set; }
    public string Sampler_Code { get; set; }
    public string Sampler_Name { get; set; }
}
