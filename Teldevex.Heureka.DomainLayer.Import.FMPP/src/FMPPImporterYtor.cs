/*
 * Reads a fixed-column plot file into a dsForest dataset. Each plot line is cut into fields by
 * getYtdata and turned into an IpakPlot by convertIpakPlotToHeurekaContent. The plot is then
 * stored as area, treatment unit, reference unit, treatment history and cell rows through the
 * Insert helpers. The tree lines after each plot line are parsed by getIpakTrees and inserted as
 * living or dead trees. Department and treatment unit counters built during the read let
 * setTreatmentUnitAreas split department area among treatment units once the whole file is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.GIS;

namespace Teldevex.Heureka.DomainLayer.Import.FMPP
{
    /// <summary>
    /// Adds the plot-file reading to FMPPImporterBase; the time stamp, user name and import
    /// settings are passed to the base constructor, and only the database info is kept here.
    /// </summary>
    public class FMPPImporterYtor : FMPPImporterBase
    {
        /// <summary>
        /// Used only to construct the CoordinateConverter for each read, which supplies county,
        /// climate and coast-proximity lookups.
        /// </summary>
        private BaseLayer.DbHandling.DBInfo _dbInfo;

        public FMPPImporterYtor(BaseLayer.DbHandling.DBInfo db, DateTime importTimeStamp, string userName, FMPPImportConfigParameters importConfig = null)
            : base(importTimeStamp, userName, importConfig)
        {
            _dbInfo = db;
        }

        /// <summary>
        /// Set at the start of each read to the root area; every map-number area of that read is
        /// inserted beneath it.
        /// </summary>
        public Guid RootAreaGuid { get; private set; }

        /// <summary>
        /// The StreamReader disposes the given stream when the read ends. Returns true if the
        /// progress callback cancelled and false if the file was read to its end.
        /// </summary>
        public bool ReadFileYtor(dsForest dsTarget, Stream ytorStream, string description, Guid? parentAreaGuid,
            int selectedCounty, int selectedSamplingType,
            Dictionary<string, double> sis, Dictionary<string, double> plotAreas,
            CancelEventHandler progressChanged)
        {
            using (var srYtor = new StreamReader(ytorStream))
            {
                return readFileYtor(dsTarget, srYtor, description, parentAreaGuid, selectedCounty, selectedSamplingType, sis, plotAreas, progressChanged);
            }
        }

        /// <summary>
        /// Opens the file by name, closes it when done and returns the same cancel flag as the
        /// stream overload.
        /// </summary>
        public bool ReadFileYtor(dsForest dsTarget, string ytorFileName, string description, Guid? parentAreaGuid,
            int selectedCounty, int selectedSamplingType,
            Dictionary<string, double> sis, Dictionary<string, double> plotAreas,
            CancelEventHandler progressChanged)
        {
            using (var srYtor = new StreamReader(ytorFileName))
            {
                return readFileYtor(dsTarget, srYtor, description, parentAreaGuid, selectedCounty, selectedSamplingType, sis, plotAreas, progressChanged);
            }
        }

        /// <summary>
        /// Plots must be grouped by map, department and treatment unit numbers, because a new area
        /// or treatment unit is created whenever these differ from the previous plot. Every
        /// failure, including the format checks below, is rethrown as one ApplicationException that
        /// carries the number of lines read so far.
        /// </summary>
        private bool readFileYtor(dsForest dsTarget, StreamReader srYtor, string description, Guid? rootAreaGuid,
            int selectedCounty, int selectedSamplingType,
            Dictionary<string, double> sis, Dictionary<string, double> plotAreas,
            CancelEventHandler progressChanged)
        {
            // Counts every line read, tree lines included, so that error messages can point at the
            // failing line.
            int lineCounter = 0;
            try
            {
                string line = "";
                // Keyed by department description, this holds the department's total area as taken
                // from its first plot.
                Dictionary<string, double> departmentTotalArea = new Dictionary<string, double>();
                Dictionary<string, int> noOfPlotsInDepartment = new Dictionary<string, int>();
                // These three dictionaries always get their keys added together, so
                // setTreatmentUnitAreas can index all of them with one treatment unit key.
                Dictionary<string, int> noOfPlotsInTreatmentUnit = new Dictionary<string, int>();
                Dictionary<string, double> sumInvProdArea = new Dictionary<string, double>();
                Dictionary<string, double> sumInvulnerableArea = new Dictionary<string, double>();

                // Holds the current treatment unit's GUID. It is replaced whenever a new unit is
                // inserted and is passed to every cell of that unit.
                Guid referenceUnitGUID = Guid.NewGuid();
                IpakId ipakIdOld,
                    ipakIdNow;
                // Starting every number at -1 makes the first plot differ from the previous id, so
                // the first plot always creates its area and its treatment unit.
                ipakIdOld.KartaNummer = -1;
                ipakIdOld.AvdelningNummer = -1;
                ipakIdOld.BehandlingsEnhet = -1;
                ipakIdOld.YtaNummer = -1;

                // First ensure that root area exist
                RootAreaGuid = InsertArea(dsTarget, description, rootAreaGuid, selectedSamplingType, true);

                // Replaced by the map-number area on the first plot, before it is ever used.
                Guid AreaGuid = Guid.NewGuid();
                var coordinateConverter = new CoordinateConverter(_dbInfo);

                bool hasFoundEndOfFileChar = false;
                // Becomes true if any plot has a non-negative value in field 22; if none does, the
                // read fails at the end.
                bool isBedomdGvagdMedelalderInFile = false;
                while ((line = srYtor.ReadLine()) != null)
                {
                    lineCounter++;
                    // A line holding only the SUB character ends the plot data. Later lines are
                    // still read and counted but not parsed, and a second such line is an error.
                    if (line.Length == 1 && line[0] == '\u001a')
                    { // found EOF character for Ipak.
                        if (hasFoundEndOfFileChar)
                        {
                            throw new ApplicationException(string.Format(
                                    "Error occured at line {0} in file YTOR.DAT. Multiple end of file signs found in file.",
                                    lineCounter));
                        }

                        hasFoundEndOfFileChar = true;
                    }

                    if (!hasFoundEndOfFileChar)
                    {
                        string[] plotData = getYtdata(line);
                        // Field 22 is also stored as MeanAgeBreastHeight.
                        if (Convert.ToInt32(plotData[22]) >= 0)
                        {
                            isBedomdGvagdMedelalderInFile = true;
                        }

                        ipakIdNow.KartaNummer = Convert.ToInt32(plotData[0]);
                        ipakIdNow.AvdelningNummer = Convert.ToInt32(plotData[1]);
                        ipakIdNow.BehandlingsEnhet = Convert.ToInt32(plotData[2]);
                        ipakIdNow.YtaNummer = Convert.ToInt32(plotData[3]);

                        IpakPlot convertedPlot = convertIpakPlotToHeurekaContent(plotData, selectedCounty, coordinateConverter);
                        string plotDesc = CreatePlotDescription(ipakIdNow);
                        // Dictionary.Add throws on a plot description it has already seen, so a
                        // repeated plot id aborts the import and reports the line number.
                        sis.Add(plotDesc, convertedPlot.SiteIndex);

                        // Number of tree lines that follow this plot line. They are read inside
                        // this iteration, so the outer loop resumes at the next plot line.
                        int AntalKlavadeStammarPaYtan = Convert.ToInt32(plotData[28]);


                        // A new map number starts a new area under the root. That area GUID then
                        // serves every following plot with the same map number.
                        if (ipakIdOld.KartaNummer != ipakIdNow.KartaNummer)
                        {
                            AreaGuid = InsertArea(dsTarget, ipakIdNow.KartaNummer.ToString(), RootAreaGuid, selectedSamplingType, false);
                        }
                        // Any change in map, department or treatment unit number inserts a new
                        // treatment unit. A unit whose plots are not adjacent in the file is
                        // therefore inserted more than once.
                        if (ipakIdOld.KartaNummer != ipakIdNow.KartaNummer ||
                            ipakIdOld.AvdelningNummer != ipakIdNow.AvdelningNummer ||
                            ipakIdOld.BehandlingsEnhet != ipakIdNow.BehandlingsEnhet)
                        {
                            referenceUnitGUID = InsertTreatmentUnit(dsTarget, ipakIdNow, AreaGuid, convertedPlot);
                        }

                        // Each plot gets its own reference unit, treatment history and cell, all
                        // linked to the current treatment unit.
                        dsForest.ReferenceUnitRow referenceUnitRow = InsertReferenceUnit(dsTarget, convertedPlot);
                        Guid referenceUnitId = referenceUnitRow.ReferenceUnitGUID;
                        InsertTreatmentHistory(dsTarget, referenceUnitId, convertedPlot);

                        dsForest.CellRow cellRow = InsertCell(dsTarget, ipakIdNow, referenceUnitGUID, referenceUnitId,
                            convertedPlot);

                        // If no positive distance to coast is set and the cell has both GPS
                        // values, a coarse value is stored: 1 when the converter reports the point
                        // close to the coast, 100 otherwise.
                        if (referenceUnitRow.IsDistanceToCoastNull() || referenceUnitRow.DistanceToCoast <= 0)
                        {
                            if (!cellRow.IsGpsNorthNull() && !cellRow.IsGPSEastNull())
                            {
                                bool closeToCoast = coordinateConverter.GetCloseToCoast(cellRow.GPSEast, cellRow.GpsNorth);
                                referenceUnitRow.DistanceToCoast = (closeToCoast ? 1 : 100);
                            }
                        }

                        string treatmentUnitDesc = CreateTreatmentUnitDescription(ipakIdNow);
                        string departmentDesc = CreateDepartmentDescription(ipakIdNow);

                        // The department area is field 35 divided by 10, for example "0125" gives
                        // 12.5. Only the first plot of a department sets it; the values on its
                        // later plots are ignored.
                        if (!departmentTotalArea.ContainsKey(departmentDesc))
                        {
                            departmentTotalArea.Add(departmentDesc, Convert.ToDouble(plotData[35]) / 10.0);
                        }

                        if (!noOfPlotsInTreatmentUnit.ContainsKey(treatmentUnitDesc))
                        {
                            noOfPlotsInTreatmentUnit.Add(treatmentUnitDesc, 0);
                            sumInvProdArea.Add(treatmentUnitDesc, 0);
                            sumInvulnerableArea.Add(treatmentUnitDesc, 0);
                        }

                        noOfPlotsInTreatmentUnit[treatmentUnitDesc]++;
                        // The impediment-weighted area and the plain plot area are summed, and
                        // their ratio becomes the unit's unproductive fraction. For example, two
                        // plots of 0.01 with fractions 0 and 0.5 give 0.005 / 0.02 = 0.25.
                        sumInvulnerableArea[treatmentUnitDesc] += convertedPlot.PlotArea * convertedPlot.ImpedimentFraction;
                        sumInvProdArea[treatmentUnitDesc] += convertedPlot.PlotArea;
                        plotAreas.Add(plotDesc, convertedPlot.PlotArea);

                        if (!noOfPlotsInDepartment.ContainsKey(departmentDesc))
                        {
                            noOfPlotsInDepartment.Add(departmentDesc, 0);
                        }

                        noOfPlotsInDepartment[departmentDesc]++;

                        // Field 28 counts the tree lines and field 29 counts the trees. Each line
                        // carries up to 12 trees, so 30 trees arrive as three lines of 12, 12 and
                        // 6.
                        if (AntalKlavadeStammarPaYtan > 0)
                        {
                            for (int sampleTreeRowCounter = 0;
                                sampleTreeRowCounter < AntalKlavadeStammarPaYtan;
                                sampleTreeRowCounter++)
                            {
                                line = srYtor.ReadLine();
                                lineCounter++;
                                var ipakTrees = getIpakTrees(line, sampleTreeRowCounter,
                                        Convert.ToInt32(plotData[29]), referenceUnitId, convertedPlot.PlotTypeCode);
                                foreach (var tree in ipakTrees)
                                {
                                    // ConvertTreeType has already set IsDead, which sends the tree
                                    // to the dead-wood insert or to the living-tree insert.
                                    if (tree.IsDead)
                                    {
                                        InsertDeadTree(dsTarget, tree);
                                    }
                                    else
                                    {
                                        InsertTree(dsTarget, tree);
                                    }
                                }
                            }
                        }
                        // IpakId is a struct, so this copies the four numbers that the next plot
                        // is compared against.
                        ipakIdOld = ipakIdNow;
                    }
                    // The callback runs once per outer line, after a plot and its tree lines are
                    // handled. If it sets Cancel, the method returns true at once, without
                    // distributing treatment unit areas and without the field 22 check.
                    if (progressChanged == null)
                    {
                        continue;
                    }

                    var eventArgs = new CancelEventArgs();
                    progressChanged(this, eventArgs);
                    if (!eventArgs.Cancel)
                    {
                        continue;
                    }

                    return true;
                }

                // This runs only after the whole file is read, because the department and
                // treatment unit counts must be complete before areas are split.
                setTreatmentUnitAreas(dsTarget, departmentTotalArea, noOfPlotsInDepartment,
                    noOfPlotsInTreatmentUnit, sumInvProdArea, sumInvulnerableArea);

                // This check runs after rows have already been added to dsTarget, so a file that
                // fails here has still changed the dataset.
                if (!isBedomdGvagdMedelalderInFile)
                {
                    throw new ApplicationException(
                        "Wrong format on file Ytor. BedomdGvagdMedelalder is not set in file.");
                }

                return false;
            }
            catch (Exception ex)
            {
                // Wraps every failure, including the ApplicationExceptions thrown above. The inner
                // exception keeps the specific cause, and lineCounter shows how far the read got.
                throw new ApplicationException(string.Format(
                    "An error occured at line {0} in file YTOR.DAT. Import aborted.\n\r\n\rSee details for more info.",
                    lineCounter), ex);
            }
        }

        /// <summary>
        /// Scales the numeric fields and chooses codes according to the impediment fraction. It
        /// then reads the coordinates and uses them to fill county and climate codes the file does
        /// not give. Any failure is wrapped in an InvalidOperationException, which the caller wraps
        /// again with the line number.
        /// </summary>
        private IpakPlot convertIpakPlotToHeurekaContent(string[] plotData, int selectedCounty,
            CoordinateConverter coordinateConverter)
        {
            try
            {
                IpakPlot convertedPlot = new IpakPlot();

                var latitudeString = plotData[11];
                double latitude;
                // Field 11 holds three digits read as DD.D, so "634" becomes 63.4. The second
                // attempt with a comma serves cultures whose decimal separator is a comma; if both
                // attempts fail, latitude stays 0.
                if (!Double.TryParse(latitudeString.Substring(0, 2) + "." + latitudeString.Substring(2, 1), out latitude))
                {
                    Double.TryParse(latitudeString.Substring(0, 2) + "," + latitudeString.Substring(2, 1), out latitude);
                }
                convertedPlot.Latitude = latitude;

                convertedPlot.Altitude = Convert.ToDouble(plotData[12]);

                convertedPlot.SiteIndex = Convert.ToDouble(plotData[41]);
                convertedPlot.SiteIndexBestMethod = Convert.ToDouble(plotData[19]);
                // Field 18 is a percentage, so "050" gives 0.5.
                convertedPlot.ImpedimentFraction = Convert.ToDouble(plotData[18]) / 100.0;

                // A plot whose field 18 is 100 or more gets the VoteIgen codes and
                // ClimateCode.Other instead of codes converted from its fields.
                if (convertedPlot.ImpedimentFraction >= 0.99999f)
                {
                    convertedPlot.SoilMoistCode = (int)SoilWaterFastCode.VoteIgen;
                    convertedPlot.VegetationTypeCode = (int)Veg_SveaCode.VoteIgen;
                    convertedPlot.PlotTypeCode = (int)ProductionStatus.VoteIgen;
                    convertedPlot.EvenAgedCode = (int)EvenAgedStatus.VoteIgen;
                    convertedPlot.ClimateCode = (int)ClimateCode.Other;
                }
                else
                {
                    convertedPlot.SoilMoistCode = ConvertSoilMostCode(plotData);
                    convertedPlot.VegetationTypeCode = GetVegetationTypeCode(plotData);
                    convertedPlot.PlotTypeCode = ConvertPlotTypeCode(plotData);
                    convertedPlot.EvenAgedCode = ConvertEvenAgedCode(plotData);
                    convertedPlot.ClimateCode = ConvertClimateCode(plotData);
                }

                // Field 40 sets Peat, but a peat soil texture further down overrides it with 1.
                convertedPlot.Peat = Convert.ToInt32(plotData[40]);

                // Field 17 is divided by 100 and field 10 by 10, so "00040" gives 0.4 and "0123"
                // gives 12.3.
                convertedPlot.PlotArea = Convert.ToDouble(plotData[17]) / 100.0;
                convertedPlot.TreatmentUnitArea = Convert.ToDouble(plotData[10]) / 10.0;
                convertedPlot.TreatmentUnitRepresentativeArea = calculateRepresentativeArea(plotData);

                convertedPlot.DominantSpeciesCode = Convert.ToInt32(plotData[20]);
                convertedPlot.MeanAgeTotal = 0;
                convertedPlot.MeanAgeBreastHeight = Convert.ToInt32(plotData[22]);
                convertedPlot.Ditch = GetPlotVariableValue(plotData, 56);
                convertedPlot.TotalBasalArea = -1;
                convertedPlot.FieldEstimatedBasalArea = -1;
                convertedPlot.MeanDiameterArithmetic = -1;
                convertedPlot.DistanceToCoast = -1;

                convertedPlot.GroundWaterCode = GetPlotVariableValue(plotData, 54, 1);

                convertedPlot.GroundLayerCode = GetGroundLayerCode(plotData);
                convertedPlot.TextureCode = GetSoilTextureCode(plotData);
                if (convertedPlot.TextureCode == (int)SoilTextCode.Torv)
                {
                    convertedPlot.Peat = 1;
                }

                convertedPlot.Stems = -1;
                convertedPlot.DataTypeCode = 1;
                // When ConvertDate returns null for field 8, the current time becomes the plot
                // date.
                convertedPlot.Date = ConvertDate(plotData[8]) ?? DateTime.Now;
                convertedPlot.Split = 0;
                convertedPlot.MaturityClassCode = -1;
                convertedPlot.SeedTrees = -1;
                convertedPlot.SiteIndexH = -1;
                convertedPlot.Humidity = -1;
                convertedPlot.Damaged = GetPlotVariableValue(plotData, 49, -1);
                convertedPlot.CleaningProposal = -1;
                convertedPlot.IpakRegion = Convert.ToInt32(plotData[15]);
                convertedPlot.CountyCode = GetCountyCode(plotData);
                convertedPlot.ThinningHistory = Convert.ToInt32(plotData[24]);
                convertedPlot.FertilizationYear = Convert.ToInt32(plotData[36]);

                // Fields 50 and 51 are seven characters wide. getYtdata fills them only on lines
                // of at least 136 and 143 characters.
                convertedPlot.AdditionalHeurekaVariables.HeurekaEastCoordRt90 =
                    GetPlotVariableValue(plotData, 50, -1);
                convertedPlot.AdditionalHeurekaVariables.HeurekaNorthCoordRt90 =
                    GetPlotVariableValue(plotData, 51, -1);
                convertedPlot.AdditionalHeurekaVariables.HeurekaSlope = GetPlotVariableValue(plotData, 46, -1);
                convertedPlot.AdditionalHeurekaVariables.HeurekaSoilDepth =
                    GetPlotVariableValue(plotData, 55, -1);
                convertedPlot.AdditionalHeurekaVariables.HeurekaSurface = GetPlotVariableValue(plotData, 45, -1);
                convertedPlot.AdditionalHeurekaVariables.HeurekaSoilBearingCapacity =
                    GetPlotVariableValue(plotData, 57, -1);

                var gpsPosition = new System.Drawing.PointF(
                    (float)convertedPlot.AdditionalHeurekaVariables.HeurekaEastCoordRt90, (float)convertedPlot.AdditionalHeurekaVariables.HeurekaNorthCoordRt90);

                var sweref99coord = gpsPosition;

                // Only a positive coordinate pair that is recognised as RT90 is converted to
                // SWEREF99 TM; any other pair is used unchanged for the lookups below.
                if (gpsPosition.X > 0 && gpsPosition.Y > 0 && BaseLayer.Geometry2d.CoordinateTransformer.CheckCoordinateSystemRt90orSweref(gpsPosition) == BaseLayer.Geometry2d.CoordinateSystemType.Rt90)
                {
                    // convert to sweref99 (database only store sweref99 coordinates)
                    sweref99coord = BaseLayer.GIS.GISHelpers.Sweref99TMFromRT9025gonV(gpsPosition);
                    sweref99coord = new System.Drawing.PointF(sweref99coord.X, sweref99coord.Y);
                }

                // The county comes from the file first, then from the coordinate lookup, and last
                // from selectedCounty. The result is therefore positive whenever selectedCounty is
                // positive.
                if (convertedPlot.CountyCode <= 0)
                {
                    var countyCode = coordinateConverter.GetCountyCode(sweref99coord.X, sweref99coord.Y);
                    if (countyCode != null)
                    {
                        convertedPlot.CountyCode = (int)countyCode;
                    }
                    if (convertedPlot.CountyCode <= 0)
                    {
                        convertedPlot.CountyCode = selectedCounty;
                    }
                }
                // A climate code of zero or less is looked up from the coordinates. If the lookup
                // returns null, the code keeps its value, since there is no further fallback.
                if (convertedPlot.ClimateCode <= 0)
                {
                    var climateCode = coordinateConverter.GetClimateCode(sweref99coord.X, sweref99coord.Y);
                    if (climateCode != null)
                    {
                        convertedPlot.ClimateCode = (int)climateCode;
                    }
                }
                return convertedPlot;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Error converting plotdata", ex);
            }
        }

        /// <summary>
        /// Computes (field 35 / 10) × (field 34 / 100) ÷ (field 10 / 10). For example, "000250",
        /// "0500" and "0100" give 2.5, 50 and 10, so 10 / 2.5 = 4 and 50 / 4 = 12.5.
        /// </summary>
        private double calculateRepresentativeArea(string[] plotData)
        {
            double invulnerableArea = Convert.ToDouble(plotData[34]) / 100.0;
            double plotAccumulatedArea = Convert.ToDouble(plotData[35]) / 10.0;
            double treatmentUnitArea = Convert.ToDouble(plotData[10]) / 10.0;
            double invulnerablePlots = treatmentUnitArea / invulnerableArea;
            return plotAccumulatedArea / invulnerablePlots;
        }

        /// <summary>
        /// Splits each department's area among its treatment units by share of plots, then removes
        /// the unproductive share. For example, a department of 50 with 10 plots and a unit with 4
        /// plots and fraction 0.25 gives plotFactor 0.4 and area 0.4 × 50 × 0.75 = 15.
        /// </summary>
        private void setTreatmentUnitAreas(dsForest dsTarget,
            Dictionary<string, double> departmentTotalArea,
            Dictionary<string, int> noOfPlotsInDepartment,
            Dictionary<string, int> noOfPlotsInTreatmentUnit,
            Dictionary<string, double> sumInvProdArea,
            Dictionary<string, double> sumInvulnerableArea)
        {
            foreach (string treatmentUnitDescription in noOfPlotsInTreatmentUnit.Keys)
            {
                double noOfPlotsTreatmentUnit = (double)noOfPlotsInTreatmentUnit[treatmentUnitDescription];
                double invulnerableFraction = sumInvulnerableArea[treatmentUnitDescription] / sumInvProdArea[treatmentUnitDescription];
                foreach (string departmentDescription in departmentTotalArea.Keys)
                {
                    // A department matches when its description is a prefix of the unit's
                    // description. Only the first match is used, and the inner loop then stops.
                    if (treatmentUnitDescription.StartsWith(departmentDescription))
                    {
                        double departmentTotalArea1 = departmentTotalArea[departmentDescription];
                        double noOfPlotsInDepartment1 = (double)noOfPlotsInDepartment[departmentDescription];

                        // Finds the unit's row by description through DataTable.Select; if no row
                        // exists, the unit is skipped.
                        var tuRows = ((System.Data.DataTable)dsTarget.TreatmentUnit).Select(string.Format("Description = '{0}'", treatmentUnitDescription));
                        if (tuRows.Length == 0)
                        {
                            break;
                        }
                        double plotFactor = noOfPlotsInDepartment1 == 0 ? 0 : noOfPlotsTreatmentUnit / noOfPlotsInDepartment1;
                        var productivTreatmentUnitArea = plotFactor * departmentTotalArea1;
                        productivTreatmentUnitArea *= 1 - invulnerableFraction;
                        ((dsForest.TreatmentUnitRow)tuRows[0]).Area = Convert.ToSingle(productivTreatmentUnitArea);

                        // Scales the AreaFactor already stored on the row by the same factors, so
                        // running this method twice would reduce it twice.
                        var areaFactorProductive = plotFactor * ((dsForest.TreatmentUnitRow)tuRows[0]).AreaFactor;
                        areaFactorProductive *= 1 - invulnerableFraction;
                        ((dsForest.TreatmentUnitRow)tuRows[0]).AreaFactor = Convert.ToSingle(areaFactorProductive);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Cuts a plot line into 59 fixed-width string fields. Fields 0 to 44 need at least 114
        /// characters or Substring throws. Each of fields 45 to 58 is filled only if the line
        /// reaches that field's end, and otherwise stays null.
        /// </summary>
        private string[] getYtdata(string plotString)
        {
            string[] plotData = new string[59];

            //ORIGINAL_KARTA N0005 9 V26  6100  346540 4   =>  311200 6518700    N  6 1 530994                      09 0 7 108801230333000333100022232230944944447
            plotData[0] = plotString.Substring(0, 6);
            plotData[1] = plotString.Substring(6, 5);
            plotData[2] = plotString.Substring(11, 1);
            plotData[3] = plotString.Substring(12, 2);
            plotData[4] = plotString.Substring(14, 2);
            plotData[5] = plotString.Substring(16, 4);
            plotData[6] = plotString.Substring(20, 4);
            plotData[7] = plotString.Substring(24, 1);
            plotData[8] = plotString.Substring(25, 6);
            plotData[9] = plotString.Substring(31, 2);
            plotData[10] = plotString.Substring(33, 4);
            plotData[11] = plotString.Substring(37, 3);
            plotData[12] = plotString.Substring(40, 3);
            plotData[13] = plotString.Substring(43, 3);
            plotData[14] = plotString.Substring(46, 1);
            plotData[15] = plotString.Substring(47, 2);
            plotData[16] = plotString.Substring(49, 2);
            plotData[17] = plotString.Substring(51, 5);
            plotData[18] = plotString.Substring(56, 3);
            plotData[19] = plotString.Substring(59, 2);
            plotData[20] = plotString.Substring(61, 2);
            plotData[21] = plotString.Substring(63, 2);
            plotData[22] = plotString.Substring(65, 3);
            plotData[23] = plotString.Substring(68, 2);
            plotData[24] = plotString.Substring(70, 2);
            plotData[25] = plotString.Substring(72, 1);
            plotData[26] = plotString.Substring(73, 1);
            plotData[27] = plotString.Substring(74, 1);
            plotData[28] = plotString.Substring(75, 2);
            plotData[29] = plotString.Substring(77, 3);
            plotData[30] = plotString.Substring(80, 2);
            plotData[31] = plotString.Substring(82, 3);
            plotData[32] = plotString.Substring(85, 1);
            plotData[33] = plotString.Substring(86, 3);
            plotData[34] = plotString.Substring(89, 6);
            plotData[35] = plotString.Substring(95, 4);
            plotData[36] = plotString.Substring(99, 2);
            plotData[37] = plotString.Substring(101, 1);
            plotData[38] = plotString.Substring(102, 2);
            plotData[39] = plotString.Substring(104, 2);
            plotData[40] = plotString.Substring(106, 1);
            plotData[41] = plotString.Substring(107, 2);
            plotData[42] = plotString.Substring(109, 1);
            plotData[43] = plotString.Substring(110, 2);
            plotData[44] = plotString.Substring(112, 2);

            if (plotString.Length >= 117)
            {
                plotData[45] = plotString.Substring(114, 3);
            }
            if (plotString.Length >= 120)
            {
                plotData[46] = plotString.Substring(117, 3);
            }
            if (plotString.Length >= 123)
            {
                plotData[47] = plotString.Substring(120, 3);
            }
            if (plotString.Length >= 126)
            {
                plotData[48] = plotString.Substring(123, 3);
            }
            if (plotString.Length >= 129)
            {
                plotData[49] = plotString.Substring(126, 3);
            }
            // Unlike the other optional fields, which are three characters wide, fields 50 and 51
            // take seven characters each.
            if (plotString.Length >= 136)
            {
                plotData[50] = plotString.Substring(129, 7);
            }
            if (plotString.Length >= 143)
            {
                plotData[51] = plotString.Substring(136, 7);
            }
            if (plotString.Length >= 146)
            {
                plotData[52] = plotString.Substring(143, 3);
            }
            if (plotString.Length >= 149)
            {
                plotData[53] = plotString.Substring(146, 3);
            }
            if (plotString.Length >= 152)
            {
                plotData[54] = plotString.Substring(149, 3);
            }
            if (plotString.Length >= 155)
            {
                plotData[55] = plotString.Substring(152, 3);
            }
            if (plotString.Length >= 158)
            {
                plotData[56] = plotString.Substring(155, 3);
            }
            if (plotString.Length >= 161)
            {
                plotData[57] = plotString.Substring(158, 3);
            }
            if (plotString.Length >= 164)
            {
                plotData[58] = plotString.Substring(161, 3);
            }

            return plotData;
        }

        /// <summary>
        /// Parses one tree line of up to 12 trees. Row is the line's index within the plot, and
        /// AntalKlavadeStammarPaYtan here is the plot's total tree count from field 29, so row 2 of
        /// 30 trees gets 30 − 24 = 6 trees.
        /// </summary>
        private IList<IpakTree> getIpakTrees(string plotString, int row, int AntalKlavadeStammarPaYtan,
            Guid referenceUnitId, int plotTypeCode)
        {
            int tradRader;
            if ((AntalKlavadeStammarPaYtan > (row + 1) * 12))
            {
                tradRader = 12;
            }
            else
            {
                tradRader = AntalKlavadeStammarPaYtan - (row * 12);
            }

            var res = new List<IpakTree>();

            var numPosSpecieCode = ImportConfig.NumPosSpeciesCode;
            // Each tree takes 3 diameter digits, 1 type digit and the configured number of species
            // digits, starting at offset 16. With one species digit the width is 5, so tree 2
            // starts at 26, with its type at 29 and its species at 30.
            var charCountPosition = 3 + 1 + numPosSpecieCode;
            for (int sampleTreeRowCounter = 0; sampleTreeRowCounter < tradRader; sampleTreeRowCounter++)
            {
                var ipakTree = new IpakTree();
                res.Add(ipakTree);

                // The three diameter digits are divided by 10, so "235" gives 23.5.
                double diameter = Convert.ToDouble(Convert.ToInt32(plotString.Substring(16 + (sampleTreeRowCounter * charCountPosition), 3))) / 10.0;
                ipakTree.Diameter = diameter;
                int ipakTreeType;
                // A type character that is not a digit, such as a space, falls back to Default.
                if (!int.TryParse(plotString.Substring(19 + (sampleTreeRowCounter * charCountPosition), 1), out ipakTreeType))
                {
                    ipakTreeType = (int)IpakTreeType.Default;
                }

                // On plots with the Sample production status, trees of the default type become
                // regeneration trees.
                if (plotTypeCode == (int)ProductionStatus.Sample && ipakTreeType == (int)IpakTreeType.Default)
                {
                    ipakTreeType = (int)IpakTreeType.RegenTree;
                }

                // InputSpeciesCode must be set before ConvertTreeType runs, because that method
                // looks it up in the species map.
                ipakTree.InputSpeciesCode = Convert.ToInt32(plotString.Substring(20 + (sampleTreeRowCounter * charCountPosition), numPosSpecieCode));
                ipakTree.ConvertTreeType(ipakTreeType, ImportConfig);
                ipakTree.ReferenceUnitGUID = referenceUnitId;
                // Stems, position, height, id and age are not read from the line and are set to 0.
                ipakTree.Stems = 0;
                ipakTree.GPSEast = 0;
                ipakTree.GPSNorth = 0;
                ipakTree.Height = 0;
                ipakTree.OriginalId = 0;
                ipakTree.Age = 0;
            }

            return res;
        }
    }
}
