/*
 * Supplies the Firestore collection names and document field names used by the database code, as
 * read-only string properties read from a fresh instance. Each getter returns a fixed literal, so
 * instances hold no state and any number can be created. The names fall into base collections,
 * sample collections, pending-confirmation collections for four sample kinds, and field names.
 */
using Microsoft.Maui.Controls;

namespace ZentaRa.AppPages.DefaultClass.DBConn
{
    /// <summary>
    /// Callers depend only on the returned text. Renaming a property is safe, but changing a
    /// literal points every caller at a different collection or field from the one already stored.
    /// </summary>
    public class DBDefinition
    {

        public string AppInformation
        {
            get
            {
                return "AppInformation";
            }
        }

        public string CredentialCollection
        {
            get
            {
                return "CredentialCollection";
            }
        }

        public string CompanyCollection
        {
            get
            {
                return "CompanyCollection";
            }
        }

        public string CompanyShareCollection
        {
            get
            {
                return "CompanyShareCollection";
            }
        }

        /// <summary>
        /// TestConnection reads this whole collection as its reachability probe. Connection tests
        /// pass only while the credentials allow reading it, and a larger collection makes every
        /// test slower.
        /// </summary>
        public string UserCollection
        {
            get
            {
                return "UserCollection";
            }
        }

        public string ErrorCollection
        {
            get
            {
                return "ErrorCollection";
            }
        }

        //Samples Collections==================================================================
        public string SoilCollection
        {
            get
            {
                return "SoilCollection";
            }
        }

        public string SoilCropCollection
        {
            get
            {
                return "SoilCropCollection";
            }
        }

        public string SoilIbridCollection
        {
            get
            {
                return "SoilIbridCollection";
            }
        }

        public string SoilOrganicFertFrequencyCollection
        {
            get
            {
                return "SoilOrganicFertFrequencyCollection";
            }
        }

        public string SoilOrganicFertCollection
        {
            get
            {
                return "SoilOrganicFertCollection";
            }
        }

        public string SoilOrganicFertPeriodCollection
        {
            get
            {
                return "SoilOrganicFertPeriodCollection";
            }
        }

        public string TACCollection
        {
            get
            {
                return "TACCollection";
            }
        }

        public string WasteOrganicCollection
        {
            get
            {
                return "WasteOrganicCollection";
            }
        }

        public string ForageMonitoringCollection
        {
            get
            {
                return "ForageMonitoringCollection";
            }
        }

        public string ForageProductCollection
        {
            get
            {
                return "ForageProductCollection";
            }
        }

        public string ForageIbridVarietyCollection
        {
            get
            {
                return "ForageIbridVarietyCollection";
            }
        }

        public string ForageMicrobiologicalAdditiveCollection
        {
            get
            {
                return "ForageMicrobiologicalAdditiveCollection";
            }
        }

        //================================================================== Samples Collections
        //Waiting Samples Confirmation Collections==================================================================
        public string WaitingSoilCollection
        {
            // Only soil, TAC, forage monitoring and organic waste have a waiting counterpart here.
            // The other sample collections have none.
            get
            {
                return "WaitingSoilCollection";
            }
        }

        public string WaitingTACCollection
        {
            get
            {
                return "WaitingTACCollection";
            }
        }

        public string WaitingForageMonitoringCollection
        {
            get
            {
                return "WaitingForageMonitoringCollection";
            }
        }

        public string WaitingWasteOrganicCollection
        {
            get
            {
                return "WaitingWasteOrganicCollection";
            }
        }

        //================================================================== Waiting Samples Confirmation Collections
        public string Reference
        {
            get
            {
                return "Reference";
            }
        }

        public string ID_SamplePlusSampler
        {
            get
            {
                return "ID_SamplePlusSampler";
            }
        }

        public string Password
        {
            get
            {
                return "Password";
            }
        }

        public string Email
        {
            get
            {
                return "Email";
            }
        }

        public string Image
        {
            get
            {
                return "Image";
            }
        }

        public string User_Document
        {
            get
            {
                return "User_Document";
            }
        }

        /// <summary>
        /// GetCollection filters on this field with WhereIn against the list from GetWhoCanSee.
        /// Documents without a matching value here never appear in its results.
        /// </summary>
        public string Sampler_Document
        {
            get
            {
                return "Sampler_Document";
            }
        }

        public string Sampler_Document_Share
        {
            get
            {
                return "Sampler_Document_Share";
            }
        }

        public string Account_Type
        {
            get
            {
                return "Account_Type";
            }
        }

        public string Devices
        {
            get
            {
                return "Devices";
            }
        }

        public string Status
        {
            get
            {
                return "Status";
            }
        }

        public string DocumentId_Share
        {
            get
            {
                return "DocumentId_Share";
            }
        }

        public string Sent_Date
        {
            get
            {
                return "Sent_Date";
            }
        }

        //Retrocompatibilità sample
        public string LastModify
        {
            get
            {
                return "LastModify";
            }
        }

        /// <summary>
        /// Returns Last_Modify with an underscore, unlike LastModify above, so the two properties
        /// name different fields.
        /// </summary>
        public string LastModifyCompany
        {
            get
            {
                return "Last_Modify";
            }
        }
    }
}
