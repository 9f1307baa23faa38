/*
 * Reads a fixed-width sample tree file line by line, predicts each tree's height, and writes
 * per-stand height correction factors into the target dsForest CorrectionFactor table. readFile
 * drives the flow: getPost slices each line into column strings indexed by IpakPtfiFile,
 * convertToIpakSampleTree parses and scales them, and calculateHeight runs the height model chosen
 * in the constructor. Stands and strata get dense indexes in order of first appearance, and the
 * correction step uses those indexes as array rows. The age-to-breast-height model depends on the
 * production model control table, which the constructor reads once from the active project.
 */
#region Import

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;


#endregion //import

namespace Teldevex.Heureka.DomainLayer.Import.FMPP {
    /// <summary>
    /// Each instance keeps one height model choice and one control table for its lifetime, so every
    /// file it reads uses the same models.
    /// </summary>
    public class FMPPImporterPtfi : FMPPImporterBase {

        /// <summary>
        /// The control table is only looked up when a project is active; otherwise _prodModTable
        /// stays null.
        /// </summary>
        public FMPPImporterPtfi(HeightInitModelType heightInitModel, DateTime importTimeStamp, string userName, FMPPImportConfigParameters importConfig = null) :
            base(importTimeStamp, userName, importConfig)
        {
            _heightInitModel = heightInitModel;
            // Reading the active project here means the constructor needs the project service to
            // be registered before it runs.
            IProject project = Service<IProjectService>.Get().ActiveProject;
            if (project != null) {
                ControlCategory controlCategory = ControlCategory.GetDefault(project, BaseLayer.ConfigurationHandling.ControlCategoryType.ControlCategory);
                // The as cast leaves _prodModTable null if the returned table is not a
                // ProductionModelControlTable, and calculateHeight treats null the same as having
                // no project.
                _prodModTable = controlCategory.GetControlTable(typeof(ProductionModelControlTable), true) as ProductionModelControlTable;
            }
        }

        /// <summary>
        /// Selects the branch of the switch in calculateHeight; any value other than the two
        /// handled cases makes every record fail.
        /// </summary>
        private HeightInitModelType _heightInitModel;
        /// <summary>
        /// Null when no project was active, which sends calculateHeight to the latitude and
        /// altitude based age model.
        /// </summary>
        private ProductionModelControlTable _prodModTable;

        /// <summary>
        /// Each value is the slot that getPost writes a column into and that
        /// convertToIpakSampleTree reads back, so the values must stay within the 40-element array
        /// built in getPost.
        /// </summary>
        public enum IpakPtfiFile {
            KartaNummer = 0,
            AvdelningNummer = 1,
            YtaNummer = 2,
            PostNummer = 3,
            Diameter = 4,
            Hojd = 5,
            AlderBH = 6,
            TypAvProvtrad = 7,
            Tradslagskod = 8,
            Krongrans = 9,
            Bark = 10,
            FemSistaArensRadietillvaxt = 11,
            RotstockensKvalitet = 12,
            Reserv = 13,
            H100 = 14,
            BoniteringsTradslag = 15,
            GrundytevagdMedelalder = 16, //gM
            Likaldrighetsklass = 17, //gMkl
            MedeldiameterGVagd = 18, //gMdia
            GrovstaTradetsDiameter = 19, //dMax
            ProcentAvGrundytanTallInklOverst = 20, //prPri
            ProcentAvGrundytanGranInklOverst = 21, //prPrg
            ProcentAvGrundytanBjorkInklOverst = 22, //prPrl
            Gransyta = 23,
            GrundytaPerHa = 24, //=G
            ForattningsmanNummer = 25,
            ProcentAvGrundytanTallExklOverst = 26, //prPgi
            ProcentAvGrundytanGranExklOverst = 27, //prPgg
            Breddgrad = 28, //Lat
            HojdOverHavet = 29, //Alti
            RegionEnlSoderberg = 30, //Reg
            StratumNummer = 31, //Strat
            P1Provtradsgenerering = 32, //P1
            P2Provtradsgenerering = 33, //P2
            P3Provtradsgenerering = 34, //P3
            RepresentativAreal = 35,
            Boniteringsmetod = 36, //Bon
            Torvmark = 37,//Peat
            MedelkvalitetTall = 38, //SKvPi
            MedelkvalitetGran = 39, //SKvGr
        }

        /// <summary>
        /// Disposing the StreamReader also closes the caller's stream, so the stream cannot be
        /// reused after this call.
        /// </summary>
        public bool ReadFile(dsForest dsTarget, Stream ptfiStream, Dictionary<string, double> sis, CancelEventHandler progressChanged) {
            using (StreamReader srPtfi = new StreamReader(ptfiStream)) {
                return readFile(dsTarget, srPtfi,sis, progressChanged);
            }
        }

        /// <summary>
        /// Opens the named file with StreamReader's default encoding detection and passes it to the
        /// same reader logic as the stream overload.
        /// </summary>
        public bool ReadFile(dsForest dsTarget, string ptfiFileName, Dictionary<string, double> sis, CancelEventHandler progressChanged) {
            using (StreamReader srPtfi = new StreamReader(ptfiFileName)) {
                return readFile(dsTarget, srPtfi, sis, progressChanged);
            }
        }

        /// <summary>
        /// Returns true if the progress handler cancels, and false once correction factors have
        /// been added. A cancelled run adds no correction rows, and any parse or lookup failure is
        /// rethrown as an ApplicationException carrying the line count.
        /// </summary>
        bool readFile(dsForest dsTarget, StreamReader srPtfi, Dictionary<string, double> sis, CancelEventHandler progressChanged) {
            int record = 0;
            Hashtable stratumIndex = new Hashtable();
            List<string> standList = new List<string>();
            List<int> stratumList = new List<int>();
            //Lists
            List<IpakSampleTree> listSampleTrees = new List<IpakSampleTree>();
            //Data for correction factor calculations
            try {
                string str = "";
                bool endOfFile = false;
                // record counts every line read, including the end marker, so the line number in
                // error messages matches the physical line in the file.
                while ((str = srPtfi.ReadLine()) != null) {
                    record++;
                    // A line holding only character 26 is taken as the end-of-file marker. Later
                    // lines are still read but not parsed, and a second marker aborts the import.
                    if (str.Length == 1 && str[0] == (char)26) {
                        if (endOfFile) {
                            throw new ApplicationException(
                                string.Format("Error occured at line {0} in file PTFI.DAT. " +
                                "Multiple end of file signs found in file.", record));
                        } else
                            endOfFile = true;
                    }
                    // Lines after the marker still reach the cancellation check below, so a
                    // handler can stop a long trailing section.
                    if (!endOfFile) {
                        string[] strAr = getPost(str, sis);
                        IpakSampleTree ipakSampleTree = convertToIpakSampleTree(strAr);
                        // Stand and stratum indexes are positions in these lists in order of first
                        // appearance. For example, strata 12, 7, 12 give indexes 0, 1, 0.
                        if (!stratumList.Contains(ipakSampleTree.StratumNo)) {
                            stratumList.Add(ipakSampleTree.StratumNo);
                        }
                        // Contains and IndexOf scan the lists linearly, so each record costs time
                        // proportional to the number of distinct stands and strata.
                        if (!standList.Contains(ipakSampleTree.DepartmentDescription)) {
                            standList.Add(ipakSampleTree.DepartmentDescription);
                        }
                        int stratum = stratumList.IndexOf(ipakSampleTree.StratumNo);
                        int stand = standList.IndexOf(ipakSampleTree.DepartmentDescription);
                        // Only the first stratum seen for a stand is kept. A stand whose later
                        // trees carry another stratum still draws on that first stratum when
                        // factors are blended.
                        if (!stratumIndex.ContainsKey(stand)) {
                            stratumIndex.Add(stand, stratum);
                        }
                        ipakSampleTree.StratumIndex = stratum;
                        ipakSampleTree.StandIndex = stand;
                        // The predicted height is computed per tree while reading, so a missing
                        // region or an unsupported model aborts at that line.
                        ipakSampleTree.HeightCalculated = calculateHeight(dsTarget, ipakSampleTree);
                        listSampleTrees.Add(ipakSampleTree);
                    }

                    //Check if process has been cancelled
                    if (progressChanged != null) {
                        // A fresh CancelEventArgs is raised after every line, so the handler sees
                        // one call per line and can cancel at any point.
                        CancelEventArgs e = new CancelEventArgs();
                        progressChanged(this, e);
                        if (e.Cancel) {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Wraps the cause, such as a short line making Substring throw or a non-numeric
                // field making Convert throw, with the line reached.
                throw new ApplicationException(
                    string.Format("An error occured at line {0} in file PTFI.DAT. Import aborted.", record),
                    ex);
            }

            // Compute correctionfactors
            try {
                // The species group count sizes the second array dimension. Each tree's
                // SpeciesGroup is used as a direct index, so it must fall in 0 to nSpecies-1.
                int nSpecies = Enum.GetValues(typeof(SpeciesGroupCode)).Length;
                //Residual = height model includes parameter
                double[,] standResTop = new double[standList.Count, nSpecies];
                double[,] standResBottom = new double[standList.Count, nSpecies];
                double[,] standResult = new double[standList.Count, nSpecies];
                double[,] stratumResTop = new double[stratumList.Count, nSpecies];
                double[,] stratumResBottom = new double[stratumList.Count, nSpecies];
                double[,] stratumResult = new double[stratumList.Count, nSpecies];
                int[,] nTrees = new int[standList.Count, nSpecies];
                // Sums, per stand and per stratum and species group, the squared diameter divided
                // by PInclusion, times measured height on top and predicted height on the bottom.
                // Their ratio is a weighted mean of measured over predicted height.
                foreach (IpakSampleTree ipakSampleTree in listSampleTrees) {
                    // BasalArea weightened residuals (measured-predicted)
                    double basalArea = ipakSampleTree.Diameter * ipakSampleTree.Diameter;
                    // Dividing by PInclusion scales each tree up by the inverse of its chance of
                    // being sampled, so rarely sampled trees weigh more.
                    standResTop[ipakSampleTree.StandIndex, ipakSampleTree.SpeciesGroup] +=
                        basalArea * ipakSampleTree.HeightMeasured / ipakSampleTree.PInclusion;
                    standResBottom[ipakSampleTree.StandIndex, ipakSampleTree.SpeciesGroup] +=
                        basalArea * ipakSampleTree.HeightCalculated / ipakSampleTree.PInclusion;
                    stratumResTop[ipakSampleTree.StratumIndex, ipakSampleTree.SpeciesGroup] +=
                        basalArea * ipakSampleTree.HeightMeasured / ipakSampleTree.PInclusion;
                    stratumResBottom[ipakSampleTree.StratumIndex, ipakSampleTree.SpeciesGroup] +=
                        basalArea * ipakSampleTree.HeightCalculated / ipakSampleTree.PInclusion;
                    // Counts are kept per stand only, because only the stand-level factor is
                    // weighted by tree count.
                    nTrees[ipakSampleTree.StandIndex, ipakSampleTree.SpeciesGroup] += 1;
                }
                // Cells with no trees, or with a zero predicted sum, keep the array default of 0
                // rather than dividing by zero.
                for (int speciesIdx = 0; speciesIdx < nSpecies; speciesIdx++) {
                    //Calculate
                    for (int i = 0; i < standList.Count; i++) {
                        // With a top of 30 and a bottom of 25, the stand factor is 1.2, meaning
                        // measured heights average 20 percent above predicted.
                        if (standResBottom[i, speciesIdx] > 0)
                            standResult[i, speciesIdx] =
                                standResTop[i, speciesIdx] /
                                standResBottom[i, speciesIdx];
                    }
                    // The stratum factor pools every tree of the species in the stratum, across
                    // all its stands.
                    for (int i = 0; i < stratumList.Count; i++) {
                        if (stratumResBottom[i, speciesIdx] > 0)
                            stratumResult[i, speciesIdx] =
                                stratumResTop[i, speciesIdx] / stratumResBottom[i, speciesIdx];
                    }
                    //Weight stratum dependent corr.factor together with stand dependent corr.factor.
                    for (int i = 0; i < standList.Count; i++) {
                        // When the stratum has no usable factor, the stand gets exactly 1, so
                        // predicted heights are left unchanged even if the stand itself had a
                        // ratio.
                        if (stratumResult[(int)stratumIndex[i], speciesIdx] > 0) {
                            // The weight grows 0.1 per tree up to 1. With 4 trees, a stand ratio
                            // of 1.2 and a stratum ratio of 1.0, the result is 0.4*1.2 + 0.6*1.0 =
                            // 1.08. With 0 trees the stratum factor is used as it is.
                            double weight = Math.Min(0.1 * nTrees[i, speciesIdx], 1);
                            standResult[i, speciesIdx] = weight * standResult[i, speciesIdx] +
                                (1 - weight) * stratumResult[(int)stratumIndex[i], speciesIdx];
                        }
                        else
                            standResult[i, speciesIdx] = 1;
                    }
                }
                //Add correction factors to the DSForest database
                for (int i = 0; i <= standResult.GetUpperBound(0); i++) {
                    // Each stand's factors are copied to every treatment unit GUID the base class
                    // finds for that stand description. A stand with no matching GUIDs gets no
                    // rows.
                    foreach (Guid treatmentUnitGuid in GetTreatmentUnitGuids(dsTarget, standList[i])) {
                        for (int j = 0; j < nSpecies; j++) {
                            dsForest.CorrectionFactorRow newCorrectionFactorRow =
                                dsTarget.CorrectionFactor.NewCorrectionFactorRow();
                            newCorrectionFactorRow.TreatmentUnitGuid = treatmentUnitGuid;
                            // A row is written for every species group, including groups with no
                            // trees, which carry 1 or a blended value.
                            newCorrectionFactorRow.SpeciesGroup = j;
                            newCorrectionFactorRow.CorrectionType = (int)CorrectionType.TreeHeight;
                            // Rows are added to the dataset without checking for existing rows
                            // with the same unit, species and type, so importing twice adds
                            // duplicates.
                            newCorrectionFactorRow.CorrectionFactor = standResult[i, j];
                            dsTarget.CorrectionFactor.Rows.Add(newCorrectionFactorRow);
                        }
                    }
                }
            }
            catch (Exception ex) {
                // An out-of-range species group or a failed row add ends up here, after some rows
                // may already have been added to dsTarget.
                throw new ApplicationException(
                    "An error occured while computing correctionfactors for ipak ptfi file. Import aborted.",
                    ex);
            }
            // False signals that the import ran to completion without cancellation.
            return false;
        }

        #region Help methods

        /// <summary>
        /// Compute tree height using Siteindex,Age, treetype and Diameter.
        /// </summary>
        /// <param name="dsTarget"></param>
        /// <param name="sampleTree"></param>
        /// <returns>Tree height from
        ///  -Soderberg stand age model if HeightInitModel = Soderberg
        ///  -Soderberg tree age model if HeightInitModel = SoderbergTreeAge
        /// </returns>
        private double calculateHeight(dsForest dsTarget, IpakSampleTree sampleTree) {
            // Stays 0 only if a switch case ends without assigning; every handled case assigns the
            // model result.
            double treeHeight = 0;
            // Find current ipakRegion and Soderberg/North Sea part
            dsForest.IpakRegionRow selectedIpakRegionRow =
                dsTarget.IpakRegion.FindByIpakRegion(sampleTree.IpakRegion);
            // The region row supplies part-of-country and regional flags for both height models,
            // so every tree's region number must exist in the IpakRegion table.
            if (selectedIpakRegionRow == null) {
                throw new ApplicationException(
                    string.Format("ipak region {0} not found in database",
                        sampleTree.IpakRegion));
            }
            // Height growth
            double siteIndex = sampleTree.H100;
            double totalAge = 0;
            // The name comparison picks the county-based age-to-breast-height model. Any other
            // configured name, or no control table, uses the latitude and altitude variant.
            if (_prodModTable != null &&
                _prodModTable.AgeToBreastHeightModelName ==
                (new AgeToBreastHeight()).Name) {
                totalAge = sampleTree.MeanAge + AgeToBreastHeight.GetAge(siteIndex,
                    (SpeciesGroupCode)sampleTree.SpeciesGroup,
                    (CountyCode)sampleTree.County);
            }
            else {
                // Total age is the tree's MeanAge plus the modelled years needed to reach breast
                // height. For example, 40 plus 8 gives 48.
                totalAge = sampleTree.MeanAge + AgeToBreastHeightElfving.GetAge(siteIndex,
                    (SpeciesGroupCode)sampleTree.SpeciesGroup,
                    sampleTree.Latitude,
                    sampleTree.Altitude);
            }
            // Choose correct height growth model
            switch (_heightInitModel) {
                // The stand-age model is given total age and the stand's maximum diameter, and it
                // uses the tree's own diameter and species group to place its height.
                case HeightInitModelType.Soderberg:
                    //Convert siteindex to pine siteindex if current species is spruce (file code 2)
                    const bool limitSiteIndexAgeInTreeHeightModel = false;
                    double siteIndexForPine;
                    // Site index conversion is only done for species code 2, with moist soil fixed
                    // as wet. Other codes pass the file value through unchanged.
                    if ((int)sampleTree.H100Species == 2)
                        siteIndexForPine = SiteIndexConversion.ConvertSiteIndexToPineFromSpruce(siteIndex, sampleTree.Latitude, sampleTree.Altitude, limitSiteIndexAgeInTreeHeightModel, SoilMoistureType.Wet, false);
                    else
                        siteIndexForPine = siteIndex;

                    // Calculate the tree height
                    treeHeight = (new TreeHeightSoderbergStandAge()).
                        GetTreeHeight((PartOfSweden)selectedIpakRegionRow.PartOfSweden,
                        siteIndexForPine,
                        sampleTree.Latitude,
                        sampleTree.Altitude,
                        sampleTree.PropPineIncOverstory,
                        sampleTree.PropSpruceIncOverstory,
                        sampleTree.PropBirchIncOverstory,
                        sampleTree.MaxDiameter,
                        totalAge,
                        false,
                        selectedIpakRegionRow.Region5,
                        selectedIpakRegionRow.Coast,
                        selectedIpakRegionRow.SouthEast,
                        (SpeciesGroupCode)sampleTree.SpeciesGroup,
                        sampleTree.Diameter);
                    break;
                // The tree-age model uses the tree's own breast-height age instead of totalAge.
                // The age computed above is then unused in this branch.
                case HeightInitModelType.SoderbergTreeAge:
                    treeHeight = (new TreeHeightSoderbergTreeAge()).
                        GetTreeHeight(
                        (PartOfSweden)selectedIpakRegionRow.PartOfSweden,
                        (SpeciesGroupCode)(int)sampleTree.H100Species,
                        siteIndex,
                        sampleTree.MaxDiameter,
                        sampleTree.Latitude, sampleTree.Altitude,
                        sampleTree.BasalArea, sampleTree.PropPineIncOverstory,
                        sampleTree.PropSpruceIncOverstory, sampleTree.PropBirchIncOverstory,
                        0, selectedIpakRegionRow.Maritime,
                        selectedIpakRegionRow.Continental, false,
                        selectedIpakRegionRow.Region5,
                        selectedIpakRegionRow.SouthEast,
                        selectedIpakRegionRow.Coast,
                        (SpeciesGroupCode)sampleTree.SpeciesGroup, sampleTree.Diameter, sampleTree.AgeBH);
                    break;
                // A model type outside the two cases throws for the first tree, and readFile
                // reports it at that line.
                default:
                    throw new ApplicationException(
                        "HeightInitModel set to model not specified in import function. " +
                        "Select other treeheightmodel and try again.");
            }

            return treeHeight;
        }

        /// <summary>
        /// Parses the column strings from getPost with Convert, which throws on blank or
        /// non-numeric fields, and rescales fields to model units.
        /// </summary>
        private IpakSampleTree convertToIpakSampleTree(string[] record) {
            // The species code is read as this many characters after the first character of the
            // species column, so it must fit the column width getPost used.
            int numPosSpCode = ImportConfig.NumPosSpeciesCode;
            IpakId ipakId = new IpakId();
            ipakId.KartaNummer = Convert.ToInt32(record[(int)IpakPtfiFile.KartaNummer]);
            ipakId.AvdelningNummer = Convert.ToInt32(record[(int)IpakPtfiFile.AvdelningNummer]);
            IpakSampleTree ipakSampleTree = new IpakSampleTree();
            ipakSampleTree.DepartmentDescription = CreateDepartmentDescription(ipakId);
            ipakSampleTree.PlotNo = Convert.ToInt32(record[(int)IpakPtfiFile.YtaNummer]);
            ipakSampleTree.TreeNo = Convert.ToInt32(record[(int)IpakPtfiFile.PostNummer]);
            ipakSampleTree.Diameter = Convert.ToDouble(record[(int)IpakPtfiFile.Diameter]) * .1; //Put diameter in cm

            ipakSampleTree.HeightMeasured = Convert.ToDouble(record[(int)IpakPtfiFile.Hojd]);
            ipakSampleTree.AgeBH = Convert.ToDouble(record[(int)IpakPtfiFile.AlderBH]);
            ipakSampleTree.SampleTreeType = Convert.ToInt32(record[(int)IpakPtfiFile.TypAvProvtrad]);
            // For example, a column "312" with two species code positions gives species code 12,
            // and the leading digit is read below as tree type.
            int speciesCode = Convert.ToInt32(record[(int)IpakPtfiFile.Tradslagskod].Substring(1, numPosSpCode));
            ipakSampleTree.InputSpeciesCode = speciesCode;
            ipakSampleTree.SpeciesCode = ConvertSpeciesCode(speciesCode);
            ipakSampleTree.SpeciesGroup = (int)SpeciesCodeConverter.GetSpeciesGroupCode(ipakSampleTree.SpeciesCode);
            int treeType;
            // A non-digit first character is treated as tree type 0 instead of failing the record.
            if (!Int32.TryParse(record[(int)IpakPtfiFile.Tradslagskod].Substring(0, 1), out treeType))
                treeType = 0;
            ipakSampleTree.ConvertTreeType(treeType, ImportConfig);

                // This may hold a value from the sis dictionary rather than the file column, as
                // chosen in getPost.
                ipakSampleTree.H100 = Convert.ToDouble(record[(int)IpakPtfiFile.H100]);
            ipakSampleTree.H100Species = Convert.ToDouble(record[(int)IpakPtfiFile.BoniteringsTradslag]);
            ipakSampleTree.MeanAge = Convert.ToDouble(record[(int)IpakPtfiFile.GrundytevagdMedelalder]);
            ipakSampleTree.AgeStructure = Convert.ToInt32(record[(int)IpakPtfiFile.Likaldrighetsklass]);
            ipakSampleTree.MeanDiameter = Convert.ToDouble(record[(int)IpakPtfiFile.MedeldiameterGVagd]) * .1; //Put diameter in cm
            ipakSampleTree.MaxDiameter = Convert.ToDouble(record[(int)IpakPtfiFile.GrovstaTradetsDiameter]) * .1; //Put diameter in cm
            ipakSampleTree.PropPineIncOverstory = Convert.ToDouble(record[(int)IpakPtfiFile.ProcentAvGrundytanTallInklOverst]) * .01;//Prop=0-1
            ipakSampleTree.PropSpruceIncOverstory = Convert.ToDouble(record[(int)IpakPtfiFile.ProcentAvGrundytanGranInklOverst]) * .01;//Prop=0-1
            ipakSampleTree.PropBirchIncOverstory = Convert.ToDouble(record[(int)IpakPtfiFile.ProcentAvGrundytanBjorkInklOverst]) * .01;//Prop=0-1
            ipakSampleTree.Border = Convert.ToInt32(record[(int)IpakPtfiFile.Gransyta]);
            // The file stores basal area in tenths, so 245 becomes 24.5.
            ipakSampleTree.BasalArea = Convert.ToDouble(record[(int)IpakPtfiFile.GrundytaPerHa]) * .1;//Put in m2/ha

            ipakSampleTree.PropPineExclOverstory = Convert.ToDouble(record[(int)IpakPtfiFile.ProcentAvGrundytanTallExklOverst]) * .01;//Prop=0-1
            ipakSampleTree.PropSpruceExclOverstory = Convert.ToDouble(record[(int)IpakPtfiFile.ProcentAvGrundytanGranExklOverst]) * .01;//Prop=0-1
            // Latitude is stored in tenths of a degree, so 634 becomes 63.4.
            ipakSampleTree.Latitude = Convert.ToDouble(record[(int)IpakPtfiFile.Breddgrad]) * .1;
            ipakSampleTree.Altitude = Convert.ToDouble(record[(int)IpakPtfiFile.HojdOverHavet]);
            // The raw region number is kept for the IpakRegion table lookup, and a county is
            // derived from it separately for the age model.
            ipakSampleTree.IpakRegion = Convert.ToInt32(record[(int)IpakPtfiFile.RegionEnlSoderberg]);
            //The regions of Soderberg differs from Ipak regions
            ipakSampleTree.County = SoderbergRegionToCounty[Convert.ToInt32(record[(int)IpakPtfiFile.RegionEnlSoderberg])];
            // The stratum number is raw here; readFile maps it to a dense index afterwards.
            ipakSampleTree.StratumNo = Convert.ToInt32(record[(int)IpakPtfiFile.StratumNummer]);
            ipakSampleTree.P1 = Convert.ToInt32(record[(int)IpakPtfiFile.P1Provtradsgenerering]);
            ipakSampleTree.P2 = Convert.ToInt32(record[(int)IpakPtfiFile.P2Provtradsgenerering]);
            ipakSampleTree.P3 = Convert.ToInt32(record[(int)IpakPtfiFile.P3Provtradsgenerering]);
            // Uses the diameter in cm divided by 10. For example, P1=100, P2=200, P3=2 and a 20 cm
            // tree give (100 + 200*2^2)/9999 = 900/9999, about 0.09.
            ipakSampleTree.PInclusion = (Convert.ToDouble(ipakSampleTree.P1) +
                Convert.ToDouble(ipakSampleTree.P2) * Math.Pow(ipakSampleTree.Diameter / 10d, Convert.ToDouble(ipakSampleTree.P3))) / 9999d;
            ipakSampleTree.RepresentativeArea = Convert.ToDouble(record[(int)IpakPtfiFile.RepresentativAreal]);
            ipakSampleTree.Peat = Convert.ToInt32(record[(int)IpakPtfiFile.Torvmark]);
            ipakSampleTree.MeanQualityPine = Convert.ToDouble(record[(int)IpakPtfiFile.MedelkvalitetTall]);
            ipakSampleTree.MeanQualitySpruce = Convert.ToDouble(record[(int)IpakPtfiFile.MedelkvalitetGran]);
            return ipakSampleTree;
        }

        /// <summary>
        /// Cuts one line into fixed-width column strings at set character positions. A line shorter
        /// than the last field's end, 106 characters plus the offset, makes Substring throw.
        /// </summary>
        private string[] getPost(string recordString, IDictionary<string, double> sis) {
            // Slots are filled by IpakPtfiFile value, and every enum value from 0 to 39 gets a
            // column.
            string[] post = new string[40];
            post[(int)IpakPtfiFile.KartaNummer] = recordString.Substring(0, 6);
            post[(int)IpakPtfiFile.AvdelningNummer] = recordString.Substring(6, 5);
            post[(int)IpakPtfiFile.YtaNummer] = recordString.Substring(11, 2);
            post[(int)IpakPtfiFile.PostNummer] = recordString.Substring(13, 2);
            post[(int)IpakPtfiFile.Diameter] = recordString.Substring(15, 3);
            post[(int)IpakPtfiFile.Hojd] = recordString.Substring(18, 3);
            // The plot description built here is the key for the sis lookup, so it must match how
            // sis keys were created.
            IpakId ipakId = new IpakId(); ipakId.KartaNummer = Convert.ToInt32(post[(int)IpakPtfiFile.KartaNummer]);
            ipakId.AvdelningNummer = Convert.ToInt32(post[(int)IpakPtfiFile.AvdelningNummer]);
            ipakId.BehandlingsEnhet = 0;
            ipakId.YtaNummer = Convert.ToInt32(post[(int)IpakPtfiFile.YtaNummer]);
            string plotDescription = CreatePlotDescription(ipakId);
            // The species column is one character wider when the species definition is not Ipak,
            // and every later column moves right by that one character.
            int ipakImporterNumPosSpCode = (ImportConfig.SpeciesDef == FMPPSpeciesCodeDefinition.Ipak ? 1 : 2);
            int offset = (ipakImporterNumPosSpCode - 1);
            post[(int)IpakPtfiFile.AlderBH] = recordString.Substring(21, 3);
            post[(int)IpakPtfiFile.TypAvProvtrad] = recordString.Substring(24, 1);
            // With offset 0 the species column is 2 characters, tree type plus one code digit;
            // with offset 1 it is 3 characters.
            post[(int)IpakPtfiFile.Tradslagskod] = recordString.Substring(25, 2 + offset);
            // From here on each start position includes the offset. For example, the H100 column
            // starts at 40 or at 41.
            post[(int)IpakPtfiFile.Krongrans] = recordString.Substring(27 + offset, 3);
            post[(int)IpakPtfiFile.Bark] = recordString.Substring(30 + offset, 2);
            post[(int)IpakPtfiFile.FemSistaArensRadietillvaxt] = recordString.Substring(32 + offset, 3);
            post[(int)IpakPtfiFile.RotstockensKvalitet] = recordString.Substring(35 + offset, 1);
            post[(int)IpakPtfiFile.Reserv] = recordString.Substring(36 + offset, 4);
            // A matching plot in sis overrides the file's site index for every tree on that plot.
            // The double is turned back into text so convertToIpakSampleTree can parse it like any
            // other column.
            post[(int)IpakPtfiFile.H100] = (sis.ContainsKey(plotDescription)) ? Convert.ToString(sis[plotDescription]) : recordString.Substring(40 + offset, 2);
            post[(int)IpakPtfiFile.BoniteringsTradslag] = recordString.Substring(42 + offset, 1);
            post[(int)IpakPtfiFile.GrundytevagdMedelalder] = recordString.Substring(43 + offset, 3);
            post[(int)IpakPtfiFile.Likaldrighetsklass] = recordString.Substring(46 + offset, 1);
            post[(int)IpakPtfiFile.MedeldiameterGVagd] = recordString.Substring(47 + offset, 3);
            post[(int)IpakPtfiFile.GrovstaTradetsDiameter] = recordString.Substring(50 + offset, 3);
            post[(int)IpakPtfiFile.ProcentAvGrundytanTallInklOverst] = recordString.Substring(53 + offset, 3);
            post[(int)IpakPtfiFile.ProcentAvGrundytanGranInklOverst] = recordString.Substring(56 + offset, 3);
            post[(int)IpakPtfiFile.ProcentAvGrundytanBjorkInklOverst] = recordString.Substring(59 + offset, 3);
            post[(int)IpakPtfiFile.Gransyta] = recordString.Substring(62 + offset, 1);
            post[(int)IpakPtfiFile.GrundytaPerHa] = recordString.Substring(63 + offset, 3);
            post[(int)IpakPtfiFile.ForattningsmanNummer] = recordString.Substring(66 + offset, 2);
            post[(int)IpakPtfiFile.ProcentAvGrundytanTallExklOverst] = recordString.Substring(68 + offset, 3);
            post[(int)IpakPtfiFile.ProcentAvGrundytanGranExklOverst] = recordString.Substring(71 + offset, 3);
            post[(int)IpakPtfiFile.Breddgrad] = recordString.Substring(74 + offset, 3);
            post[(int)IpakPtfiFile.HojdOverHavet] = recordString.Substring(77 + offset, 3);
            post[(int)IpakPtfiFile.RegionEnlSoderberg] = recordString.Substring(80 + offset, 2);
            post[(int)IpakPtfiFile.StratumNummer] = recordString.Substring(82 + offset, 3);
            post[(int)IpakPtfiFile.P1Provtradsgenerering] = recordString.Substring(85 + offset, 4);
            post[(int)IpakPtfiFile.P2Provtradsgenerering] = recordString.Substring(89 + offset, 4);
            post[(int)IpakPtfiFile.P3Provtradsgenerering] = recordString.Substring(93 + offset, 1);
            post[(int)IpakPtfiFile.RepresentativAreal] = recordString.Substring(94 + offset, 6);
            post[(int)IpakPtfiFile.Boniteringsmetod] = recordString.Substring(100 + offset, 1);
            post[(int)IpakPtfiFile.Torvmark] = recordString.Substring(101 + offset, 1); //Peat
            post[(int)IpakPtfiFile.MedelkvalitetTall] = recordString.Substring(102 + offset, 2);
            // The returned array holds raw, unscaled text; all unit conversion happens in
            // convertToIpakSampleTree.
            post[(int)IpakPtfiFile.MedelkvalitetGran] = recordString.Substring(104 + offset, 2);
            return post;
        }

        #endregion
    }
}
