/*
 * Turns lists of soil, TAC, forage and organic-waste samples, company contacts and map pins into
 * files, and hands each file to the platform share sheet. Each spreadsheet export builds a
 * ClosedXML workbook with one sheet named after the file name, writes a header row on the first
 * item and one data row per item from row 2 down. It then passes the workbook to ExportExcelFile,
 * which serializes it to memory and calls ShareFile. ExportKMLMap builds a KML document with LINQ
 * to XML and also ends in ShareFile. Every level catches its own exceptions, logs them through
 * ErrorClass.PublicErrorInDB and reports failure as false.
 */
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.GeneralModelClass;
using ZentaRa.AppPages.ModelClass.SamplesCollectionClass;
using ClosedXML.Excel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using System.Xml.Linq;

namespace ZentaRa.AppPages.DefaultClass
{
    /// <summary>
    /// The class has no fields, so each export is independent and builds its own workbook, helper
    /// objects and streams.
    /// </summary>
    public class ExportClass
    {
        /// <summary>
        /// Writes one row per soil sample into columns A to AC. Column K holds a readable summary
        /// built from the analysis flags and the separator-joined fertiliser fields, and the raw
        /// fertiliser strings are also kept in X to AA.
        /// </summary>
        public async Task<bool> ExportSamplesSoil(string fileName, List<SoilDBClass> soilDBClasses)
        {
            try
            {
                // The using declaration disposes the workbook only when the method returns, which
                // is after ExportExcelFile has been awaited and the file has been written.
                using var workbook = new XLWorkbook();
                // Supplies the separator used inside the fertiliser fields, the NotIndicated
                // placeholder and the labels for the analysis flags.
                DefaultDefinitionClass defaultDefinitionClass = new DefaultDefinitionClass();

                // Excel limits sheet names to 31 characters and forbids some characters, so a file
                // name it rejects makes Add throw, and the catch below returns false.
                var worksheet = workbook.Worksheets.Add(fileName);

                // index is the Excel row number. Row 1 holds the headers, so data starts at 2, and
                // the value 2 also marks the first pass of the loop.
                int index = 2;

                foreach (SoilDBClass soilDB in soilDBClasses)
                {
                    // The headers are written only inside the loop on the first item, so an empty
                    // list produces a sheet with no header row that is still saved and shared.
                    if (index == 2)
                    {
                        worksheet.Cell("A1").Value = "REFERENCE";
                        worksheet.Cell("B1").Value = "SAMPLER";
                        worksheet.Cell("C1").Value = "SAMPLER_NAME";
                        worksheet.Cell("D1").Value = "CONTACT";
                        worksheet.Cell("E1").Value = "ACCOUNT_NAME";
                        worksheet.Cell("F1").Value = "SAMPLE_DATE";
                        worksheet.Cell("G1").Value = "CH_FNAME";
                        worksheet.Cell("H1").Value = "JOB_SOIL";
                        worksheet.Cell("I1").Value = "JOB_QUAD";
                        worksheet.Cell("J1").Value = "NOTES";
                        worksheet.Cell("K1").Value = "SAMPLE_DESCRIPTION";
                        worksheet.Cell("L1").Value = "CH_PRECR";
                        worksheet.Cell("M1").Value = "CH_RESFL";
                        worksheet.Cell("N1").Value = "CH_HYB";
                        worksheet.Cell("O1").Value = "CH_YIELD";
                        worksheet.Cell("P1").Value = "CH_AREA";
                        worksheet.Cell("Q1").Value = "CH_ZOOFL";
                        worksheet.Cell("R1").Value = "CH_IRRFL";
                        worksheet.Cell("S1").Value = "CH_SCHEL";
                        worksheet.Cell("T1").Value = "CH_N";
                        worksheet.Cell("U1").Value = "CH_P";
                        worksheet.Cell("V1").Value = "CH_K";
                        worksheet.Cell("W1").Value = "CH_ORGFL";
                        worksheet.Cell("X1").Value = "Modify_Fert_Name";
                        worksheet.Cell("Y1").Value = "Modify_Fert_Period";
                        worksheet.Cell("Z1").Value = "Modify_Fert_Frequency";
                        worksheet.Cell("AA1").Value = "Modify_Fert_Quantity";
                        worksheet.Cell("AB1").Value = "CH_LAT";
                        worksheet.Cell("AC1").Value = "CH_LON";
                    }

                    // The selected analysis labels are joined with ", ". For example, with
                    // IfMesoMicro and IfXRF set and IfSalinit clear, the result is
                    // Export_MesoMicro + ", " + Export_XRF.
                    string Description = string.Empty;
                    if (soilDB.IfMesoMicro)
                    {
                        Description = defaultDefinitionClass.Export_MesoMicro;
                    }
                    if (soilDB.IfSalinit)
                    {
                        Description = string.IsNullOrEmpty(Description) ? defaultDefinitionClass.Export_Salinit : string.Format("{0}, {1}", Description, defaultDefinitionClass.Export_Salinit);
                    }
                    if (soilDB.IfXRF)
                    {
                        Description = string.IsNullOrEmpty(Description) ? defaultDefinitionClass.Export_XRF : string.Format("{0}, {1}", Description, defaultDefinitionClass.Export_XRF);
                    }


                    // Fert_Name holds one name per fertiliser, joined by Separetor. Removing every
                    // separator tests whether at least one name is non-empty, so a value made only
                    // of separators adds nothing. A null Fert_Name throws, and the export returns
                    // false.
                    if (!string.IsNullOrEmpty(soilDB.Fert_Name.Replace(defaultDefinitionClass.Separetor, "")))
                    {
                        // ". " separates the analysis labels from the fertiliser entries. It is
                        // added only when labels exist, so a description without labels starts
                        // directly with the first entry.
                        if (!string.IsNullOrEmpty(Description))
                        {
                            Description += ". ";
                        }

                        // The four fields are matched by position. Period, frequency and quantity
                        // must split into at least as many parts as the names do, because a
                        // shorter array makes FertPeriod[j] and the others throw
                        // IndexOutOfRangeException, which ends the whole export with false.
                        string[] FertName = soilDB.Fert_Name.Split(defaultDefinitionClass.Separetor);
                        string[] FertPeriod = soilDB.Fert_Period.Split(defaultDefinitionClass.Separetor);
                        string[] FertFrequency = soilDB.Fert_Frequency.Split(defaultDefinitionClass.Separetor);
                        string[] FertQuantity = soilDB.Fert_Quantity.Split(defaultDefinitionClass.Separetor);

                        // Positions with an empty name are skipped, including their period,
                        // frequency and quantity, even when those are filled.
                        for (int j = 0; j < FertName.Length; j++)
                        {
                            if (!string.IsNullOrEmpty(FertName[j]))
                            {
                                // Entries are separated by "; ", but not right after ". ". For
                                // example, "LabelA. " followed by two entries becomes "LabelA. N1,
                                // P1, F1, Q1; N2, P2, F2, Q2".
                                if (!string.IsNullOrEmpty(Description) && !Description.EndsWith(". "))
                                {
                                    Description += "; ";
                                }

                                // Each entry reads "name, period, frequency, quantity", and any
                                // empty part is shown as NotIndicated.
                                Description += $"{FertName[j]}, {(string.IsNullOrEmpty(FertPeriod[j]) ? defaultDefinitionClass.NotIndicated : FertPeriod[j])}, {(string.IsNullOrEmpty(FertFrequency[j]) ? defaultDefinitionClass.NotIndicated : FertFrequency[j])}, {(string.IsNullOrEmpty(FertQuantity[j]) ? defaultDefinitionClass.NotIndicated : FertQuantity[j])}";
                            }
                        }
                    }

                    worksheet.Cell($"A{index.ToString()}").Value = soilDB.Reference;
                    worksheet.Cell($"B{index.ToString()}").Value = soilDB.Sampler_Code;
                    worksheet.Cell($"C{index.ToString()}").Value = soilDB.Sampler_Name;
                    worksheet.Cell($"D{index.ToString()}").Value = soilDB.Contact_Code;
                    worksheet.Cell($"E{index.ToString()}").Value = soilDB.Contact_Name;
                    // The date is written as text. The "/" in a .NET custom format is replaced by
                    // the current culture's date separator.
                    worksheet.Cell($"F{index.ToString()}").Value = soilDB.Samples_Date.ToString("dd/MM/yyyy");
                    worksheet.Cell($"G{index.ToString()}").Value = soilDB.Field_Name;
                    worksheet.Cell($"H{index.ToString()}").Value = soilDB.Type == "Suolo" ? true : false;
                    worksheet.Cell($"I{index.ToString()}").Value = !(soilDB.Type == "Suolo");
                    // Notes are upper-cased with the current culture. A null Note throws and fails
                    // the export.
                    worksheet.Cell($"J{index.ToString()}").Value = soilDB.Note.ToUpper();
                    worksheet.Cell($"K{index.ToString()}").Value = Description;
                    worksheet.Cell($"L{index.ToString()}").Value = soilDB.PreviusCrop;
                    worksheet.Cell($"M{index.ToString()}").Value = soilDB.IfStalks;
                    worksheet.Cell($"N{index.ToString()}").Value = soilDB.Ibrid;
                    worksheet.Cell($"O{index.ToString()}").Value = soilDB.YieldAverage;
                    worksheet.Cell($"P{index.ToString()}").Value = soilDB.Area;
                    worksheet.Cell($"Q{index.ToString()}").Value = soilDB.IfLivestockFarm;
                    worksheet.Cell($"R{index.ToString()}").Value = soilDB.IfIrrigated;
                    worksheet.Cell($"S{index.ToString()}").Value = soilDB.Skeleton;
                    // Empty or null fertiliser totals for N, P2O5 and K2O are written as "0", so
                    // these columns never hold a blank value.
                    worksheet.Cell($"T{index.ToString()}").Value = string.IsNullOrEmpty(soilDB.FertN) ? "0" : soilDB.FertN;
                    worksheet.Cell($"U{index.ToString()}").Value = string.IsNullOrEmpty(soilDB.FertP2O5) ? "0" : soilDB.FertP2O5;
                    worksheet.Cell($"V{index.ToString()}").Value = string.IsNullOrEmpty(soilDB.FertK2O) ? "0" : soilDB.FertK2O;
                    worksheet.Cell($"W{index.ToString()}").Value = soilDB.IfFertDistribute;
                    worksheet.Cell($"X{index.ToString()}").Value = soilDB.Fert_Name;
                    worksheet.Cell($"Y{index.ToString()}").Value = soilDB.Fert_Period;
                    worksheet.Cell($"Z{index.ToString()}").Value = soilDB.Fert_Frequency;
                    worksheet.Cell($"AA{index.ToString()}").Value = soilDB.Fert_Quantity;
                    // Coordinates use the current culture's ToString, so the decimal separator can
                    // be a comma here, unlike in the KML export.
                    worksheet.Cell($"AB{index.ToString()}").Value = soilDB.Latitude.ToString();
                    worksheet.Cell($"AC{index.ToString()}").Value = soilDB.Longitude.ToString();

                    index++;
                }

                // The method's result is whatever ExportExcelFile reports for the saving and
                // sharing.
                return await ExportExcelFile(workbook, fileName);

            }
            catch (Exception ex)
            {
                // Any failure while building the sheet is logged and turned into false, so callers
                // get a result and no exception.
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());

                return false;
            }
        }

        /// <summary>
        /// Writes one row per TAC sample into columns A to W. Coordinates are in H and I, and the
        /// fertiliser summary is in J. The summary follows a simpler format than the soil export
        /// and has no analysis labels.
        /// </summary>
        public async Task<bool> ExportSamplesTAC(string fileName, List<TACDBClass> tacDBClass)
        {
            try
            {
                using var workbook = new XLWorkbook();
                DefaultDefinitionClass defaultDefinitionClass = new DefaultDefinitionClass();

                var worksheet = workbook.Worksheets.Add(fileName);

                int index = 2;

                foreach (TACDBClass tacDB in tacDBClass)
                {
                    if (index == 2)
                    {
                        worksheet.Cell("A1").Value = "REFERENCE";
                        worksheet.Cell("B1").Value = "SAMPLER";
                        worksheet.Cell("C1").Value = "SAMPLER_NAME";
                        worksheet.Cell("D1").Value = "CONTACT";
                        worksheet.Cell("E1").Value = "ACCOUNT_NAME";
                        worksheet.Cell("F1").Value = "SAMPLE_DATE";
                        worksheet.Cell("G1").Value = "CH_FNAME";
                        worksheet.Cell("H1").Value = "CH_LAT";
                        worksheet.Cell("I1").Value = "CH_LON";
                        worksheet.Cell("J1").Value = "SAMPLE_DESCRIPTION";
                        worksheet.Cell("K1").Value = "NOTES";
                        worksheet.Cell("L1").Value = "CH_PRECR";
                        worksheet.Cell("M1").Value = "RESFL";
                        worksheet.Cell("N1").Value = "CROP";
                        worksheet.Cell("O1").Value = "SURF";
                        worksheet.Cell("P1").Value = "NLOCK";
                        worksheet.Cell("Q1").Value = "ORGPREV";
                        worksheet.Cell("R1").Value = "ORGYEAR";
                        worksheet.Cell("S1").Value = "CH_ORGFL";
                        worksheet.Cell("T1").Value = "Modify_Fert_Name";
                        worksheet.Cell("U1").Value = "Modify_Fert_Period";
                        worksheet.Cell("V1").Value = "Modify_Fert_Frequency";
                        worksheet.Cell("W1").Value = "Modify_Fert_Quantity";
                    }

                    string Description = "";

                    // The same non-empty test and position matching as in the soil export apply,
                    // so the four fertiliser fields must split into arrays of compatible length.
                    if (!string.IsNullOrEmpty(tacDB.Fert_Name.Replace(defaultDefinitionClass.Separetor, "")))
                    {
                        string[] FertName = tacDB.Fert_Name.Split(defaultDefinitionClass.Separetor);
                        string[] FertPeriod = tacDB.Fert_Period.Split(defaultDefinitionClass.Separetor);
                        string[] FertFrequency = tacDB.Fert_Frequency.Split(defaultDefinitionClass.Separetor);
                        string[] FertQuantity = tacDB.Fert_Quantity.Split(defaultDefinitionClass.Separetor);

                        for (int j = 0; j < FertName.Length; j++)
                        {
                            if (!string.IsNullOrEmpty(FertName[j]))
                            {
                                // Entries are only separated by a trailing space. For example, two
                                // entries give "N1, P1, F1, Q1 N2, P2, F2, Q2 ", and the text
                                // keeps a trailing space.
                                Description += $"{FertName[j]}, {(string.IsNullOrEmpty(FertPeriod[j]) ? defaultDefinitionClass.NotIndicated : FertPeriod[j])}, {(string.IsNullOrEmpty(FertFrequency[j]) ? defaultDefinitionClass.NotIndicated : FertFrequency[j])}, {(string.IsNullOrEmpty(FertQuantity[j]) ? defaultDefinitionClass.NotIndicated : FertQuantity[j])} ";
                            }
                        }
                    }

                    worksheet.Cell($"A{index.ToString()}").Value = tacDB.Reference;
                    worksheet.Cell($"B{index.ToString()}").Value = tacDB.Sampler_Code;
                    worksheet.Cell($"C{index.ToString()}").Value = tacDB.Sampler_Name;
                    worksheet.Cell($"D{index.ToString()}").Value = tacDB.Contact_Code;
                    worksheet.Cell($"E{index.ToString()}").Value = tacDB.Contact_Name;
                    // G is written before F. The order has no effect because every cell is
                    // addressed by its full reference.
                    worksheet.Cell($"G{index.ToString()}").Value = tacDB.Field_Name;
                    worksheet.Cell($"F{index.ToString()}").Value = tacDB.Samples_Date.ToString("dd/MM/yyyy");
                    worksheet.Cell($"H{index.ToString()}").Value = tacDB.Latitude.ToString();
                    worksheet.Cell($"I{index.ToString()}").Value = tacDB.Longitude.ToString();
                    // Semicolons are removed from the description and from the notes, and the
                    // notes are then upper-cased.
                    worksheet.Cell($"J{index.ToString()}").Value = Description.Replace(";", "");
                    worksheet.Cell($"K{index.ToString()}").Value = tacDB.Note.Replace(";", "").ToUpper();
                    worksheet.Cell($"L{index.ToString()}").Value = tacDB.PreviusCrop;
                    worksheet.Cell($"M{index.ToString()}").Value = tacDB.If_Crop_Residues;
                    worksheet.Cell($"N{index.ToString()}").Value = tacDB.FutureCrop;
                    worksheet.Cell($"O{index.ToString()}").Value = tacDB.YieldExpected;
                    worksheet.Cell($"P{index.ToString()}").Value = tacDB.IfNLock;
                    worksheet.Cell($"Q{index.ToString()}").Value = tacDB.IfFertDistributePreviusYear;
                    worksheet.Cell($"R{index.ToString()}").Value = tacDB.IfFertDistribute;
                    worksheet.Cell($"S{index.ToString()}").Value = tacDB.Org_Fert_Landfill;
                    worksheet.Cell($"T{index.ToString()}").Value = tacDB.Fert_Name;
                    worksheet.Cell($"U{index.ToString()}").Value = tacDB.Fert_Period;
                    worksheet.Cell($"V{index.ToString()}").Value = tacDB.Fert_Frequency;
                    worksheet.Cell($"W{index.ToString()}").Value = tacDB.Fert_Quantity;

                    index++;
                }

                return await ExportExcelFile(workbook, fileName);

            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());

                return false;
            }
        }

        /// <summary>
        /// Writes one row per forage sample into columns A to Y. It maps product names to product
        /// codes from a table read once from the local SQLite configuration. It also derives two
        /// analysis columns from the IfAfla, IfDon, IfZeara and IfFumo flags.
        /// </summary>
        public async Task<bool> ExportSamplesForageMonitoring(string fileName, List<ForageMonitoringClass> forageMonitoringClass)
        {
            try
            {
                using var workbook = new XLWorkbook();
                DefaultDefinitionClass defaultDefinitionClass = new DefaultDefinitionClass();

                var worksheet = workbook.Worksheets.Add(fileName);

                SQLiteDBClass sQLiteDB = new SQLiteDBClass();
                // The product list is loaded once before the loop and reused for every row, not
                // queried per sample.
                List<ProductsForageClass> productsForageClasses = await sQLiteDB.QueryConfigWaitingRoom().Table<ProductsForageClass>().ToListAsync();

                int index = 2;
                foreach (ForageMonitoringClass forage in forageMonitoringClass)
                {
                    // AnalysisAvailable becomes true when at least one of the four flags is set.
                    // analysisHidden then lists the codes of the flags that are not set. When none
                    // is set, both stay false and empty.
                    bool AnalysisAvailable = false;
                    string analysisHidden = string.Empty;
                    if (forage.IfAfla || forage.IfDon || forage.IfZeara || forage.IfFumo)
                    {

                        AnalysisAvailable = true;

                        if (!forage.IfAfla)
                        {
                            // For example, with only IfDon set, the list becomes
                            // "AFLA_B1,AFLA_B2,AFLA_G1,AFLA_G2,AFLA,ABTOTTX,AB1TX,ZEAR,ZEATX,FUMO,FUMO_B2,FUMOTOT".
                            analysisHidden += "AFLA_B1,AFLA_B2,AFLA_G1,AFLA_G2,AFLA,ABTOTTX,AB1TX";
                        }

                        if (!forage.IfDon)
                        {
                            // A comma is added only when the list already has content, so the list
                            // never starts with a comma.
                            if (!string.IsNullOrEmpty(analysisHidden))
                            {
                                analysisHidden += ",";
                            }
                            analysisHidden += "DON,DONTX";
                        }

                        if (!forage.IfZeara)
                        {
                            if (!string.IsNullOrEmpty(analysisHidden))
                            {
                                analysisHidden += ",";
                            }
                            analysisHidden += "ZEAR,ZEATX";
                        }

                        if (!forage.IfFumo)
                        {
                            if (!string.IsNullOrEmpty(analysisHidden))
                            {
                                analysisHidden += ",";
                            }
                            analysisHidden += "FUMO,FUMO_B2,FUMOTOT";
                        }
                    }


                    // As in the other exports, the header is written only on the first item, so an
                    // empty list yields a sheet without headers.
                    if (index == 2)
                    {
                        worksheet.Cell("A1").Value = "REF";
                        worksheet.Cell("B1").Value = "REFERENCE";
                        worksheet.Cell("C1").Value = "SAMPLER";
                        worksheet.Cell("D1").Value = "SAMPLER_NAME";
                        worksheet.Cell("E1").Value = "CONTACT";
                        worksheet.Cell("F1").Value = "ACCOUNT_NAME";
                        worksheet.Cell("G1").Value = "SAMPLE_DATE";
                        worksheet.Cell("H1").Value = "NOTES";
                        worksheet.Cell("I1").Value = "SAMPLE_TYPE";
                        worksheet.Cell("J1").Value = "CH_HYB";
                        worksheet.Cell("K1").Value = "CH_PLDAT";
                        worksheet.Cell("L1").Value = "CH_TRTYP";
                        worksheet.Cell("M1").Value = "CH_INCFL";
                        worksheet.Cell("N1").Value = "CH_INCTY";
                        worksheet.Cell("O1").Value = "CH_IRRFL";
                        worksheet.Cell("P1").Value = "CH_ECBFL";
                        worksheet.Cell("Q1").Value = "CH_TALL";
                        worksheet.Cell("R1").Value = "JOB_NUTR";
                        worksheet.Cell("S1").Value = "JOB_DIGER";
                        worksheet.Cell("T1").Value = "JOB_BIOGS";
                        worksheet.Cell("U1").Value = "JOB_SETTMR";
                        worksheet.Cell("V1").Value = "JOB_XRF";
                        worksheet.Cell("W1").Value = "JOB_NO3";
                        worksheet.Cell("X1").Value = "JOB_SANIT";
                        worksheet.Cell("Y1").Value = "ANALYSIS_HIDDEN";
                    }
                    worksheet.Cell($"A{index.ToString()}").Value = forage.Reference;
                    // Column A holds the bare reference, and column B holds the same reference
                    // with the prefix "GAD".
                    worksheet.Cell($"B{index.ToString()}").Value = "GAD" + forage.Reference;
                    worksheet.Cell($"C{index.ToString()}").Value = forage.Sampler_Code;
                    worksheet.Cell($"D{index.ToString()}").Value = forage.Sampler_Name;
                    worksheet.Cell($"E{index.ToString()}").Value = forage.Contact_Code;
                    worksheet.Cell($"F{index.ToString()}").Value = forage.Contact_Name;
                    worksheet.Cell($"G{index.ToString()}").Value = forage.Samples_Date.ToString("dd/MM/yyyy");
                    worksheet.Cell($"H{index.ToString()}").Value = forage.Notes.ToUpper();
                    // The product is matched case-insensitively, with both sides lower-cased,
                    // against the loaded list. The first match's ProductCode is written. When
                    // nothing matches, the product text is written unchanged. The Where filter is
                    // evaluated twice when a match exists.
                    worksheet.Cell($"I{index.ToString()}").Value = productsForageClasses.Where(x => x.Product.ToLower() == forage.Product.ToLower()).Count() > 0 ? productsForageClasses.Where(x => x.Product.ToLower() == forage.Product.ToLower()).First().ProductCode : forage.Product;
                    worksheet.Cell($"J{index.ToString()}").Value = forage.IbridVariety;
                    worksheet.Cell($"K{index.ToString()}").Value = forage.Sawing;
                    worksheet.Cell($"L{index.ToString()}").Value = forage.ConservationMethod;
                    worksheet.Cell($"M{index.ToString()}").Value = forage.IfInoculant;
                    worksheet.Cell($"N{index.ToString()}").Value = forage.Additiv;
                    worksheet.Cell($"O{index.ToString()}").Value = forage.IfIrrigated;
                    worksheet.Cell($"P{index.ToString()}").Value = forage.IfPiralid;
                    worksheet.Cell($"Q{index.ToString()}").Value = forage.FarmType;
                    worksheet.Cell($"R{index.ToString()}").Value = forage.IfNutri;
                    worksheet.Cell($"S{index.ToString()}").Value = forage.IfDig;
                    worksheet.Cell($"T{index.ToString()}").Value = forage.IfBiogas;
                    worksheet.Cell($"U{index.ToString()}").Value = forage.IfSieving;
                    worksheet.Cell($"V{index.ToString()}").Value = forage.IfMinerals;
                    worksheet.Cell($"W{index.ToString()}").Value = forage.IfNitrates;
                    // Column X, headed JOB_SANIT, receives AnalysisAvailable, and column Y
                    // receives the comma-separated list of unselected codes.
                    worksheet.Cell($"X{index.ToString()}").Value = AnalysisAvailable;
                    worksheet.Cell($"Y{index.ToString()}").Value = analysisHidden;
                    index++;
                }

                return await ExportExcelFile(workbook, fileName);
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Writes one row per organic-waste sample into eight columns. The product name goes in G,
        /// and the notes are copied as they are, without the upper-casing used by the other sample
        /// exports.
        /// </summary>
        public async Task<bool> ExportSamplesWasteOrganic(string fileName, List<WasteOrganicDBClass> wasteOrganicDBClass)
        {
            try
            {
                using var workbook = new XLWorkbook();
                DefaultDefinitionClass defaultDefinitionClass = new DefaultDefinitionClass();

                var worksheet = workbook.Worksheets.Add(fileName);

                int index = 2;
                foreach (WasteOrganicDBClass wasteOrganicDB in wasteOrganicDBClass)
                {
                    if (index == 2)
                    {
                        worksheet.Cell("A1").Value = "REFERENCE";
                        worksheet.Cell("B1").Value = "SAMPLER";
                        worksheet.Cell("C1").Value = "SAMPLER_NAME";
                        worksheet.Cell("D1").Value = "CONTACT";
                        worksheet.Cell("E1").Value = "ACCOUNT_NAME";
                        worksheet.Cell("F1").Value = "SAMPLE_DATE";
                        worksheet.Cell("G1").Value = "SAMPLE_TYPE";
                        worksheet.Cell("H1").Value = "NOTES";
                    }

                    worksheet.Cell($"A{index.ToString()}").Value = wasteOrganicDB.Reference;
                    worksheet.Cell($"B{index.ToString()}").Value = wasteOrganicDB.Sampler_Code;
                    worksheet.Cell($"C{index.ToString()}").Value = wasteOrganicDB.Sampler_Name;
                    worksheet.Cell($"D{index.ToString()}").Value = wasteOrganicDB.Contact_Code;
                    worksheet.Cell($"E{index.ToString()}").Value = wasteOrganicDB.Contact_Name;
                    worksheet.Cell($"F{index.ToString()}").Value = wasteOrganicDB.Samples_Date.ToString("dd/MM/yyyy");
                    worksheet.Cell($"G{index.ToString()}").Value = wasteOrganicDB.Product_Name;
                    worksheet.Cell($"H{index.ToString()}").Value = wasteOrganicDB.Notes;
                    index++;
                }

                return await ExportExcelFile(workbook, fileName);
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Writes one row per company into six columns whose headers are the property names of
        /// CompanyClass. An empty list gives an empty sheet with no header row.
        /// </summary>
        public async Task<bool> ExportCompanies(string filename, List<CompanyClass> companyClasses)
        {
            try
            {
                using var workbook = new XLWorkbook();
                DefaultDefinitionClass defaultDefinitionClass = new DefaultDefinitionClass();

                var worksheet = workbook.Worksheets.Add(filename);

                int index = 2;

                foreach (CompanyClass companyClass in companyClasses)
                {
                    if (index == 2)
                    {
                        worksheet.Cell("A1").Value = "Contact_Code";
                        worksheet.Cell("B1").Value = "Account_Code";
                        worksheet.Cell("C1").Value = "Contact_Name";
                        worksheet.Cell("D1").Value = "Account_City";
                        worksheet.Cell("E1").Value = "Sampler_Code";
                        worksheet.Cell("F1").Value = "Sampler_Name";
                    }

                    worksheet.Cell($"A{index.ToString()}").Value = companyClass.Contact_Code;
                    worksheet.Cell($"B{index.ToString()}").Value = companyClass.Account_Code;
                    worksheet.Cell($"C{index.ToString()}").Value = companyClass.Contact_Name;
                    worksheet.Cell($"D{index.ToString()}").Value = companyClass.Account_City;
                    worksheet.Cell($"E{index.ToString()}").Value = companyClass.Sampler_Code;
                    worksheet.Cell($"F{index.ToString()}").Value = companyClass.Sampler_Name;

                    index++;
                }

                return await ExportExcelFile(workbook, filename);

            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());

                return false;
            }
        }

        /// <summary>
        /// Serializes a finished workbook and shares it as an .xlsx file. Every dot is removed from
        /// the name before the extension is added, so "a.b" becomes "ab.xlsx" and "report.xlsx"
        /// becomes "reportxlsx.xlsx".
        /// </summary>
        public async Task<bool> ExportExcelFile(IXLWorkbook workbook, string fileName)
        {
            try
            {
                fileName = fileName.Replace(".", "") + ".xlsx";
                using (var memoryStream = new MemoryStream())
                {
                    // Saving leaves the stream positioned at its end, and ShareFile rewinds it
                    // before reading.
                    workbook.SaveAs(memoryStream);

                    // The memory stream is disposed only after ShareFile has been awaited, so the
                    // bytes are already on disk by then.
                    return await ShareFile(fileName, memoryStream);
                }
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
            }

            // Reached only when the catch has run, because the try block always returns.
            return false;
        }

        /// <summary>
        /// Builds a KML 2.2 document with one Placemark per pin, named by the pin's ClassId and
        /// placed at its location. It then shares the document as a .kml file, using the same dot
        /// stripping as the Excel export.
        /// </summary>
        public async Task<bool> ExportKMLMap(string fileName, List<Microsoft.Maui.Controls.Maps.Pin> pins)
        {
            try
            {
                fileName = fileName.Replace(".", "") + ".kml";

                XNamespace kmlNamespace = "http://www.opengis.net/kml/2.2";
                // The Document element carries the final file name, including the .kml extension,
                // as its name.
                XElement document = new XElement(kmlNamespace + "Document",new XElement(kmlNamespace + "name", fileName));

                foreach (Microsoft.Maui.Controls.Maps.Pin pin in pins)
                {
                    // KML coordinates are "longitude,latitude,altitude", so longitude comes first
                    // and altitude is fixed at 0.
                    XElement placemark = new XElement(kmlNamespace + "Placemark",
                        new XElement(kmlNamespace + "name", pin.ClassId),
                        new XElement(kmlNamespace + "Point",
                            new XElement(kmlNamespace + "coordinates", pin.Location.Longitude.ToString().Replace(",", ".") + "," + pin.Location.Latitude.ToString().Replace(",", ".") + ",0")
                        )
                    );

                    document.Add(placemark);
                }

                // The root kml element wraps the Document. Every element uses the KML namespace,
                // so the namespace is written as the default xmlns.
                var xmlDoc = new XDocument(new XElement(kmlNamespace + "kml", document));

                using (var memoryStream = new MemoryStream())
                {
                    xmlDoc.Save(memoryStream);

                    return await ShareFile(fileName, memoryStream);
                }
            }
            catch (Exception ex)
            {
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());
            }

            return false;
        }

        /// <summary>
        /// Writes the stream's bytes to a file named fileName in the app cache directory, then
        /// opens the system share sheet for that file. It returns true when no step threw, which
        /// says nothing about what the user then chose.
        /// </summary>
        public async Task<bool> ShareFile(string fileName, MemoryStream memoryStream)
        {
            try
            {
                // Reimposta la posizione dello stream all'inizio
                memoryStream.Seek(0, SeekOrigin.Begin);
                byte[] bytes = memoryStream.ToArray();

                // Salva il file nella cartella cache
                string filePath = Path.Combine(FileSystem.CacheDirectory, fileName);
                // WriteAllBytes replaces any cached file with the same name, so repeated exports
                // under one name overwrite the earlier file.
                File.WriteAllBytes(filePath, bytes);


                IShare share = Share.Default;

                await share.RequestAsync(new ShareFileRequest
                {
                    Title = fileName,
                    File = new ShareFile(filePath),
                    PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                      ? new Rect(0, 20, 0, 0)
                      : Rect.Zero
                });


                return true;
            }
            catch (Exception ex)
            {
                // Failures while writing the file or opening the share sheet are logged and
                // reported as false.
                ErrorClass errorClass = new ErrorClass();
                errorClass.PublicErrorInDB(ex.ToString());

                return false;
            }
        }
    }
}
