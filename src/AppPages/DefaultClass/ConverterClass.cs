/*
 * Turns waiting-room sample records into per-type database records and into a shared waiting-room
 * summary row, and holds the fixed strings for sample types, statuses, separators and labels. Each
 * of the four async Convert...DB methods looks up the sampler's name with GetUserInfo.GetUserName
 * by Sampler_Code, then copies fields one-to-one from its WR class and stamps Sent_Date and
 * LastModify from the current clock. ConvertIntoWaitingRoom compares its type string with
 * DefaultDefinitionClass values, casts the object to the matching WR class and fills the common
 * WaitingRoomClass fields. Every converter catches any exception, passes its text to
 * ErrorClass.PublicErrorInDB and returns null, so failures reach callers as null rather than as
 * exceptions.
 */
using ZentaRa.AppPages.DefaultClass.User;
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;
using ZentaRa.AppPages.ModelClass.SamplesWaitingRoom;
using Microsoft.Maui.Graphics.Text;
using System;
using System.Threading.Tasks;

namespace ZentaRa.AppPages.DefaultClass
{
    /// <summary>
    /// Holds no fields, so its methods share no state and need no call order.
    /// </summary>
    public class ConverterClass
    {
        /// <summary>
        /// Builds a SoilDBClass from a soil waiting-room record. The sampler name is not read from
        /// the input but fetched by code before the object is built, so a failed lookup leaves no
        /// partial result. A null argument throws at the first Sampler_Code read and ends in the
        /// catch below, so the task completes with null.
        /// </summary>
        public async Task<SoilDBClass> ConvertFromWaitingRoomToSoilDB(NormalSoilWRClass normalSoilWRClass)
        {
            try
            {
                GetUserInfo userInfo = new GetUserInfo();
                // Awaiting inside the try means a faulted lookup task is rethrown here and handled
                // by the catch, instead of escaping to the caller.
                var sampler = await userInfo.GetUserName(normalSoilWRClass.Sampler_Code);

                // Fields map by matching names, except Sampler_Name, which comes from the lookup,
                // and the timestamps. SpecifyKind keeps the date and clock value of Samples_Date
                // and only marks its Kind as Utc. Sent_Date and LastModify each read DateTime.Now
                // separately, so they can differ by the time between the two reads.
                SoilDBClass soilDBClass = new SoilDBClass()
                {
                    Sampler_Code = normalSoilWRClass.Sampler_Code,
                    Sampler_Document = normalSoilWRClass.Sampler_Document,
                    Sampler_Name = sampler,

                    Contact_Document = normalSoilWRClass.Contact_Document,
                    Contact_Code = normalSoilWRClass.Contact_Code,
                    Contact_Name = normalSoilWRClass.Contact_Name,

                    Reference = normalSoilWRClass.Reference,

                    Field_Name = normalSoilWRClass.Field_Name,
                    Area = normalSoilWRClass.Area,
                    FertK2O = normalSoilWRClass.FertK2O,
                    FertN = normalSoilWRClass.FertN,
                    FertP2O5 = normalSoilWRClass.FertP2O5,
                    Fert_Frequency = normalSoilWRClass.Fert_Frequency,
                    Fert_Name = normalSoilWRClass.Fert_Name,
                    Fert_Period = normalSoilWRClass.Fert_Period,
                    Fert_Quantity = normalSoilWRClass.Fert_Quantity,
                    Ibrid = normalSoilWRClass.Ibrid,
                    IfFertDistribute = normalSoilWRClass.IfFertDistribute,
                    IfIrrigated = normalSoilWRClass.IfIrrigated,
                    IfLivestockFarm = normalSoilWRClass.IfLivestockFarm,
                    IfMesoMicro = normalSoilWRClass.IfMesoMicro,
                    IfSalinit = normalSoilWRClass.IfSalinit,
                    IfStalks = normalSoilWRClass.IfStalks,
                    IfXRF = normalSoilWRClass.IfXRF,
                    Latitude = normalSoilWRClass.Latitude,
                    Longitude = normalSoilWRClass.Longitude,
                    Note = normalSoilWRClass.Note,
                    PreviusCrop = normalSoilWRClass.PreviusCrop,
                    Samples_Date = DateTime.SpecifyKind(normalSoilWRClass.Samples_Date, DateTimeKind.Utc),
                    Skeleton = normalSoilWRClass.Skeleton,
                    YieldAverage = normalSoilWRClass.YieldAverage,

                    Type = normalSoilWRClass.Type,
                    Sent_Date = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc),
                    LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc)
                };

                // Reached only when the lookup and every property read and assignment succeeded.
                return soilDBClass;
            }
            catch (Exception ex)
            {
                // A new ErrorClass is made for each failure, and ex.ToString() hands over the
                // message together with the stack trace.
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());

                // Null is the failure signal; callers have to test for it before saving or reading
                // the result.
                return null;
            }
        }

        /// <summary>
        /// Follows the soil converter's pattern for TACDBClass, with a different field set: it adds
        /// FutureCrop, IfNLock, If_Crop_Residues, Org_Fert_Landfill and YieldExpected, and has no
        /// Area, Type or FertN, FertP2O5 or FertK2O fields.
        /// </summary>
        public async Task<TACDBClass> ConvertFromWaitingRoomToTACDB(TACWRClass tacWRClass)
        {

            try
            {
                GetUserInfo userInfo = new GetUserInfo();
                // Runs before the initializer, so Sampler_Name is set from a completed lookup, and
                // a failure here means no TACDBClass is created.
                var sampler = await userInfo.GetUserName(tacWRClass.Sampler_Code);

                // Besides the lookup result, only Samples_Date is changed on the way, marked Utc
                // as in the soil converter; the two stamps come from the current time.
                TACDBClass tacDB = new TACDBClass()
                {
                    Sampler_Code = tacWRClass.Sampler_Code,
                    Sampler_Document = tacWRClass.Sampler_Document,
                    Sampler_Name = sampler,

                    Contact_Document = tacWRClass.Contact_Document,
                    Contact_Code = tacWRClass.Contact_Code,
                    Contact_Name = tacWRClass.Contact_Name,

                    Reference = tacWRClass.Reference,

                    Field_Name = tacWRClass.Field_Name,
                    Fert_Frequency = tacWRClass.Fert_Frequency,
                    Fert_Name = tacWRClass.Fert_Name,
                    Fert_Period = tacWRClass.Fert_Period,
                    Fert_Quantity = tacWRClass.Fert_Quantity,
                    IfFertDistribute = tacWRClass.IfFertDistribute,
                    Latitude = tacWRClass.Latitude,
                    Longitude = tacWRClass.Longitude,
                    Note = tacWRClass.Note,
                    PreviusCrop = tacWRClass.PreviusCrop,
                    Samples_Date = DateTime.SpecifyKind(tacWRClass.Samples_Date, DateTimeKind.Utc),
                    IfFertDistributePreviusYear = tacWRClass.IfFertDistributePreviusYear,
                    IfNLock = tacWRClass.IfNLock,
                    FutureCrop = tacWRClass.FutureCrop,
                    If_Crop_Residues = tacWRClass.If_Crop_Residues,
                    Org_Fert_Landfill = tacWRClass.Org_Fert_Landfill,
                    YieldExpected = tacWRClass.YieldExpected,
                    Sent_Date = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc),
                    LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc)
                };

                // Returned only after the lookup and every copy succeeded.
                return tacDB;
            }
            catch (Exception ex)
            {
                // Same failure path as the soil converter: the full exception text goes to
                // PublicErrorInDB.
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());

                // Callers get null here and must check for it.
                return null;
            }
        }

        /// <summary>
        /// Builds a ForageMonitoringClass, the database record for the type whose ForageMonitoring
        /// value is "Monitoring". It uses Notes rather than Note, has no Field_Name, and copies a
        /// different set of If flags, such as IfAfla and IfNitrates.
        /// </summary>
        public async Task<ForageMonitoringClass> ConvertFromWaitingRoomToForageMonitoringDB(ForageWRClass forageWRClass)
        {

            try
            {
                GetUserInfo userInfo = new GetUserInfo();
                // Any exception from the awaited lookup lands in the catch below, so no forage
                // record is built.
                var sampler = await userInfo.GetUserName(forageWRClass.Sampler_Code);

                // Sent_Date is stamped early in the list but, like LastModify, is read from the
                // clock separately.
                ForageMonitoringClass forageDB = new ForageMonitoringClass()
                {
                    Sampler_Code = forageWRClass.Sampler_Code,
                    Sampler_Document = forageWRClass.Sampler_Document,
                    Sampler_Name = sampler,

                    Contact_Document = forageWRClass.Contact_Document,
                    Contact_Code = forageWRClass.Contact_Code,
                    Contact_Name = forageWRClass.Contact_Name,

                    Reference = forageWRClass.Reference,
                    Sent_Date = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc),
                    IfZeara = forageWRClass.IfZeara,
                    IfAfla = forageWRClass.IfAfla,
                    IfBiogas = forageWRClass.IfBiogas,
                    IfDig = forageWRClass.IfDig,
                    IfDon = forageWRClass.IfDon,
                    IfFumo = forageWRClass.IfFumo,
                    IfInoculant = forageWRClass.IfInoculant,
                    IfMinerals = forageWRClass.IfMinerals,
                    IfIrrigated = forageWRClass.IfIrrigated,
                    IfNitrates = forageWRClass.IfNitrates,
                    IfNutri = forageWRClass.IfNutri,
                    IfPiralid = forageWRClass.IfPiralid,
                    IfSieving = forageWRClass.IfSieving,
                    Notes = forageWRClass.Notes,
                    Additiv = forageWRClass.Additiv,
                    ConservationMethod = forageWRClass.ConservationMethod,
                    FarmType = forageWRClass.FarmType,
                    IbridVariety = forageWRClass.IbridVariety,
                    Product = forageWRClass.Product,
                    Samples_Date = DateTime.SpecifyKind(forageWRClass.Samples_Date, DateTimeKind.Utc),
                    Sawing = forageWRClass.Sawing,
                    LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc)
                };

                // Reached only when every step above succeeded.
                return forageDB;
            }
            catch (Exception ex)
            {
                // The exception text, including its stack trace, is logged.
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());

                // Null tells the caller the conversion failed.
                return null;
            }
        }

        /// <summary>
        /// Builds a WasteOrganicDBClass. It has the smallest mapping: identity and contact fields,
        /// Reference, Product_Name, Notes and the three dates, with the sampler name again looked
        /// up by code.
        /// </summary>
        public async Task<WasteOrganicDBClass> ConvertFromWaitingRoomToWasteOrganicDB(WasteOrganicWRClass wasteOrganicWRClass)
        {
            try
            {
                GetUserInfo userInfo = new GetUserInfo();
                var sampler = await userInfo.GetUserName(wasteOrganicWRClass.Sampler_Code);

                WasteOrganicDBClass wasteOrganicDBClass = new WasteOrganicDBClass()
                {
                    Sampler_Code = wasteOrganicWRClass.Sampler_Code,
                    Sampler_Document = wasteOrganicWRClass.Sampler_Document,
                    Sampler_Name = sampler,

                    Contact_Document = wasteOrganicWRClass.Contact_Document,
                    Contact_Code = wasteOrganicWRClass.Contact_Code,
                    Contact_Name = wasteOrganicWRClass.Contact_Name,

                    Reference = wasteOrganicWRClass.Reference,

                    Product_Name = wasteOrganicWRClass.Product_Name,
                    Notes = wasteOrganicWRClass.Notes,
                    Sent_Date = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc),
                    Samples_Date = DateTime.SpecifyKind(wasteOrganicWRClass.Samples_Date, DateTimeKind.Utc),
                    LastModify = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc)
                };

                // Returned only if the lookup and the copies all succeeded.
                return wasteOrganicDBClass;
            }
            catch (Exception ex)
            {
                // Logs the exception text, including its stack trace.
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());

                // Null marks the failed conversion.
                return null;
            }
        }

        /// <summary>
        /// Builds the summary row for any of the four waiting-room record types. type picks the
        /// branch and oClass must be the matching WR class; a mismatch throws InvalidCastException
        /// at the cast, which the catch turns into null. Example: type "Monitoring" with a
        /// ForageWRClass takes the third case and puts Product into Name, while type "Forage"
        /// matches no case and returns null.
        /// </summary>
        public ZentaRa.AppPages.ModelClass.WaitingRoomClass ConvertIntoWaitingRoom(string type, object oClass)
        {
            try
            {
                // Supplies the type strings compared in the cases and written into Sample_Type.
                DefaultDefinitionClass defDefClass = new DefaultDefinitionClass();

                // Cases use 'var s when' guards because the type names are property values, not
                // constants a plain case label could take. A null type binds to s, fails every
                // guard and reaches the return after the switch.
                switch (type)
                {
                    // Name takes Field_Name and Id_Sample takes ID_SamplePlusSampler; LastModify
                    // and Status are copied as stored, not refreshed.
                    case var s when s == defDefClass.Soil:
                        NormalSoilWRClass soil = (NormalSoilWRClass)oClass;
                        ModelClass.WaitingRoomClass soilWaitingRoom = new ModelClass.WaitingRoomClass()
                        {
                            Contact_Code = soil.Contact_Code,
                            Contact_Name = soil.Contact_Name,
                            Contact_Document = soil.Contact_Document,
                            Reference = soil.Reference,
                            Name = soil.Field_Name,
                            Sample_Type = defDefClass.Soil,
                            Id_Sample = soil.ID_SamplePlusSampler,
                            LastModify = soil.LastModify,
                            Status = soil.Status,
                            Sampler_Code = soil.Sampler_Code,
                            Sampler_Document = soil.Sampler_Document
                        };

                        return soilWaitingRoom;

                    // Fills the same summary fields from TACWRClass, also taking Name from
                    // Field_Name.
                    case var s when s == defDefClass.TAC:
                        TACWRClass TAC = (TACWRClass)oClass;

                        ModelClass.WaitingRoomClass tacWaitingRoom = new ModelClass.WaitingRoomClass()
                        {
                            Contact_Code = TAC.Contact_Code,
                            Contact_Name = TAC.Contact_Name,
                            Contact_Document = TAC.Contact_Document,
                            Reference = TAC.Reference,
                            Name = TAC.Field_Name,
                            Sample_Type = defDefClass.TAC,
                            Id_Sample = TAC.ID_SamplePlusSampler,
                            LastModify = TAC.LastModify,
                            Status = TAC.Status,
                            Sampler_Code = TAC.Sampler_Code,
                            Sampler_Document = TAC.Sampler_Document
                        };

                        return tacWaitingRoom;
                    // Matches the ForageMonitoring value "Monitoring"; Name comes from Product
                    // because this record has no Field_Name.
                    case var s when s == defDefClass.ForageMonitoring:
                        ForageWRClass ForageWRClass = (ForageWRClass)oClass;

                        ModelClass.WaitingRoomClass forageWaitingRoom = new ModelClass.WaitingRoomClass()
                        {
                            Contact_Code = ForageWRClass.Contact_Code,
                            Contact_Name = ForageWRClass.Contact_Name,
                            Contact_Document = ForageWRClass.Contact_Document,
                            Reference = ForageWRClass.Reference,
                            Name = ForageWRClass.Product,
                            Sample_Type = defDefClass.ForageMonitoring,
                            Id_Sample = ForageWRClass.ID_SamplePlusSampler,
                            LastModify = ForageWRClass.LastModify,
                            Status = ForageWRClass.Status,
                            Sampler_Code = ForageWRClass.Sampler_Code,
                            Sampler_Document = ForageWRClass.Sampler_Document
                        };

                        return forageWaitingRoom;
                    // Name comes from Product_Name; the fields set are the same as in the other
                    // branches, only listed in another order.
                    case var s when s == defDefClass.WasteOrganic:
                        WasteOrganicWRClass WasteOrganicWRClass = (WasteOrganicWRClass)oClass;

                        ModelClass.WaitingRoomClass wasteWaitingRoom = new ModelClass.WaitingRoomClass()
                        {
                            Contact_Document = WasteOrganicWRClass.Contact_Document,
                            Contact_Code = WasteOrganicWRClass.Contact_Code,
                            Contact_Name = WasteOrganicWRClass.Contact_Name,
                            Sampler_Document = WasteOrganicWRClass.Sampler_Document,
                            Reference = WasteOrganicWRClass.Reference,
                            Name = WasteOrganicWRClass.Product_Name,
                            Sample_Type = defDefClass.WasteOrganic,
                            Id_Sample = WasteOrganicWRClass.ID_SamplePlusSampler,
                            LastModify = WasteOrganicWRClass.LastModify,
                            Status = WasteOrganicWRClass.Status,
                            Sampler_Code = WasteOrganicWRClass.Sampler_Code
                        };

                        return wasteWaitingRoom;

                }

                // Reached when type equals none of the four names, including null, an empty string
                // or a different letter case, since string == compares ordinally and
                // case-sensitively.
                return null;
            }
            catch (Exception ex)
            {
                // A failed cast or a null oClass lands here and is logged like the converters
                // above.
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
                // Null is returned both for an unknown type and for a failure, so callers cannot
                // tell the two apart from the result.
                return null;
            }
        }
    }
    /// <summary>
    /// Every member is a read-only property that returns a fixed string or a new array, so
    /// instances carry no state and any instance gives the same values.
    /// </summary>
    public class DefaultDefinitionClass
    {
        //Default
        public string Absent
        {
            // Absent, Rare, Medium and Abundant return fixed Italian words, exactly as written.
            get
            {
                return "Assente";
            }
        }
        public string Rare
        {
            get
            {
                return "Raro";
            }
        }
        public string Medium
        {
            get
            {
                return "Medio";
            }
        }
        public string Abundant
        {
            get
            {
                return "Abbondande";
            }
        }
        /// <summary>
        /// Soil, TAC, WasteOrganic and ForageMonitoring are the keys ConvertIntoWaitingRoom
        /// compares against and writes into Sample_Type.
        /// </summary>
        public string Soil
        {
            get
            {
                return "Soil";
            }
        }
        public string TAC
        {
            get
            {
                return "TAC";
            }
        }
        /// <summary>
        /// Returns "Forage", which differs from ForageMonitoring's value and is not in
        /// Samples_Type_Array, so passing it as the type to ConvertIntoWaitingRoom gives null.
        /// </summary>
        public string Forage
        {
            get
            {
                return "Forage";
            }
        }
        public string WasteOrganic
        {
            get
            {
                return "WasteOrganic";
            }
        }
        public string ForageMonitoring
        {
            // The value is "Monitoring", not the property name, and this is the text that selects
            // the forage branch.
            get
            {
                return "Monitoring";
            }
        }
        /// <summary>
        /// Builds a new array on each read, so changing a returned array leaves later reads
        /// untouched. Order: Soil, TAC, Monitoring, WasteOrganic.
        /// </summary>
        public string[] Samples_Type_Array
        {
            get
            {
                return new string[] { this.Soil, this.TAC, this.ForageMonitoring, this.WasteOrganic };
            }
        }

        /// <summary>
        /// Holds four entries at the same positions as Samples_Type_Array, e.g. index 2 holds
        /// "Monitoring" there and "Foraggio" here; it is also rebuilt on every read.
        /// </summary>
        public string[] Samples_Type_Array_ITA
        {
            get
            {
                return new string[] { "Suolo", "TAC", "Foraggio", "Refluo" };
            }
        }

        /// <summary>
        /// Separetor and SeparetorTwo each return a single non-ASCII character, "§" and "£".
        /// </summary>
        public string Separetor
        {
            get
            {
                return "§";
            }
        }

        public string SeparetorTwo
        {
            get
            {
                return "£";
            }
        }

        /// <summary>
        /// ConvertIntoWaitingRoom copies Status from the record as is rather than setting one of
        /// these.
        /// </summary>
        public string Status_Active
        {
            get
            {
                return "Active";
            }
        }
        public string Status_Delete
        {
            get
            {
                return "Delete";
            }
        }

        /// <summary>
        /// Coltura through NotIndicated return fixed Italian label texts; Product returns
        /// "Prodotto", not the English word in its name.
        /// </summary>
        public string Coltura
        {
            get
            {
                return "Coltura";
            }
        }

        public string Ibrido
        {
            get
            {
                return "Ibrido";
            }
        }

        public string Interramento
        {
            get
            {
                return "Interramento";
            }
        }

        public string Product
        {
            get
            {
                return "Prodotto";
            }
        }

        public string IbridVariety
        {
            get
            {
                return "Ibrido/Varietà";
            }
        }

        public string Addittiv
        {
            get
            {
                return "Addittivo";
            }
        }

        public string NotIndicated
        {
            get
            {
                return "Non indicato";
            }
        }

        /// <summary>
        /// Export_MesoMicro, Export_Salinit and Export_XRF return text, each sharing its suffix
        /// with one of the IfMesoMicro, IfSalinit and IfXRF flags that the soil converter copies.
        /// </summary>
        public string Export_MesoMicro
        {
            get
            {
                return "Meso e Micro";
            }
        }

        public string Export_Salinit
        {
            get
            {
                return "Salinità";
            }
        }

        public string Export_XRF
        {
            get
            {
                return "XRF";
            }
        }

        /// <summary>
        /// Returns the text "Inserisci azienda.." with its two trailing dots.
        /// </summary>
        public string DefaultCompanyName
        {
            get
            {
                return "Inserisci azienda..";
            }
        }

        /// <summary>
        /// Each AdPar property returns its own name as its value, e.g. AdParSoilCrop returns
        /// "AdParSoilCrop", so renaming a property leaves its value unchanged.
        /// </summary>
        public string AdParForageCrop
        {
            get
            {
                return "AdParForageCrop";
            }
        }

        public string AdParForageIbrid
        {
            get
            {
                return "AdParForageIbrid";
            }
        }
        public string AdParForageAddittiv
        {
            get
            {
                return "AdParForageAddittiv";
            }
        }

        public string AdParSoilCrop
        {
            get
            {
                return "AdParSoilCrop";
            }
        }

        public string AdParSoilIbrid
        {
            get
            {
                return "AdParSoilIbrid";
            }
        }
        public string AdParSoilFertOrganic
        {
            get
            {
                return "AdParSoilFertOrganic";
            }
        }

        public string AdParSoilFertOrganicPeriod
        {
            get
            {
                return "AdParSoilFertOrganicPeriod";
            }
        }

        public string AdParSoilFertOrganicFrequency
        {
            get
            {
                return "AdParSoilFertOrganicFrequency";
            }
        }


    }
}
