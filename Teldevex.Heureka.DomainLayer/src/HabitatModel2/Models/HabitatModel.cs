/*
 * Holds a habitat model definition (name, cell size, condition groups, neighborhood criteria and
 * interior-edge reduction settings) and turns forest treatment-unit polygons into a habitat score
 * raster. Save writes the model through Serializer<HabitatModel> to a .HModel file named after the
 * model, refusing or asking first when another model already has that name, and the ISerializable
 * members tag the stored data with Version. RunModel needs ForestDataFeatureSet and the
 * treatment-unit tables set beforehand: it writes 0.5 and 1 scores from those tables into the
 * features and rasterizes them, then optionally applies the interior-edge reduction. When
 * neighborhood criteria are enabled, it zeroes cells whose circular neighborhood sum falls below a
 * threshold, running NeighborhoodKernel in parallel over padded sub-arrays and checking
 * completeness through the static counter sum. Finally, each treatment unit's HabScore becomes the
 * mean value of its cells.
 */
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Cudafy;
using DotSpatial.Analysis;
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Projections.Transforms;
using DotSpatial.Serialization;
using DotSpatial.Symbology;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.DomainLayer.HabitatModel.Models;

namespace Teldevex.Heureka.DomainLayer.HabitatModel2.Models
{
    /// <summary>
    /// Serialization goes through the ISerializable constructor and GetObjectData, so a stored
    /// model carries a Version value that must equal the Version property when it is read back.
    /// </summary>
    [Serializable]
   public class HabitatModel: IHabitatModel, ISerializable
    {

       #region Private Variables

       /// <summary>
       /// Optional; when it is null, RunModel runs without sending any progress messages.
       /// </summary>
       private readonly IProgressHandler _progressHandler;
       /// <summary>
       /// Static, so one counter is shared by every instance. NeighborhoodKernel adds one per
       /// output cell, and RunModel compares the value before and after each sub-array to confirm
       /// that every cell was computed.
       /// </summary>
       public static int sum;
       /// <summary>
       /// Each inner list is one group of conditions. ToString prints the groups of this list and
       /// the Score1 list with "Or" between them. RunModel does not read these lists.
       /// </summary>
       private List<List<ConditionProperty>> _conditionPropertiesHabitatScore05 = new List<List<ConditionProperty>>();
       private List<List<ConditionProperty>> _conditionPropertiesHabitatScore1 = new List<List<ConditionProperty>>();
       /// <summary>
       /// Filled only by the full constructor or the property setter; RunModel does not read it.
       /// </summary>
       private List<List<ConditionProperty>> _conditionPropertiesInteriorEdge = new List<List<ConditionProperty>>();

       #endregion


       #region Constructors

       /// <summary>
       /// Leaves NeighborhoodCriteria and ReductionFactorInteriorEdge null. Both must be assigned
       /// before ToString or RunModel, which dereference them without checks.
       /// </summary>
       public HabitatModel()
       {
       }


       /// <summary>
       /// The value of neighborhoodcriteriaDisabled is stored unchanged in
       /// NeighborhoodCriteria.Enabled, so passing true turns the neighborhood step of RunModel on.
       /// ReductionFactorInteriorEdge.Factor decides whether the interior-edge step runs.
       /// </summary>
       public HabitatModel(string name, HabitatModelType habitatModelType, List<List<ConditionProperty>> conditionPropertiesHabitatScore1, List<List<ConditionProperty>> conditionPropertiesHabitatScore05, double radius, double minimumArea, double area, double minimumAreaPercent, bool neighborhoodcriteriaDisabled,double factor, int distance, double cellSize, bool handleMissingDataAsOpenLand, List<List<ConditionProperty>> conditionPropertiesInteriorEdge, IProgressHandler progressHandler = null)
       {
           _progressHandler = progressHandler;

           Name = name;
           HabitatModelType = habitatModelType;

           CellSize = cellSize;

           // A null argument leaves the field as an empty list. AddRange copies only the outer
           // list, so the inner group lists stay shared with the caller.
           if (conditionPropertiesHabitatScore1 != null)
           {
               _conditionPropertiesHabitatScore1.AddRange(conditionPropertiesHabitatScore1);
           }

           if (conditionPropertiesHabitatScore05 != null)
           {
               _conditionPropertiesHabitatScore05.AddRange(conditionPropertiesHabitatScore05);
           }

           // Each construction creates fresh criteria and reduction objects, so two models built
           // from the same arguments do not share them.
           NeighborhoodCriteria = new NeighborhoodCriteria();
           NeighborhoodCriteria.MinimumArea = minimumArea;
           NeighborhoodCriteria.Radius = radius;
           NeighborhoodCriteria.Area = area;
           NeighborhoodCriteria.MinimumAreaPercent = minimumAreaPercent;
           NeighborhoodCriteria.Enabled = neighborhoodcriteriaDisabled;

           ReductionFactorInteriorEdge = new ReductionFactorInteriorEdge();
           ReductionFactorInteriorEdge.Factor = factor;
           ReductionFactorInteriorEdge.Distance = distance;
           ReductionFactorInteriorEdge.HandleMissingDataAsOpenLand = handleMissingDataAsOpenLand;

           if (conditionPropertiesInteriorEdge != null)
           {
               _conditionPropertiesInteriorEdge.AddRange(conditionPropertiesInteriorEdge);
           }
       }

       #endregion


       #region Properties

       public string Name { get; set; }

       /// <summary>
       /// Constant 1. GetObjectData writes it, and the deserialization constructor rejects any
       /// stored value that differs.
       /// </summary>
       public int Version
       {
           get
           {
               return 1;
           }
       }

       public double CellSize { get; set; }

       public HabitatModelType HabitatModelType { get; set; }

       /// <summary>
       /// Takes the text before the first '(' and trims it, so "Bonasa bonasia (x)" gives "Bonasa
       /// bonasia". A name without '(' is returned trimmed, and a null Name throws.
       /// </summary>
       public string ShortName
       {
           get
           {
               return Name.Split('(')[0].Trim();
           }
       }


       /// <summary>
       /// Goes through getTableName, so it depends only on the first six characters of Name.
       /// </summary>
       public string TableName
       {
           get { return getTableName(Name); }
       }

       /// <summary>
       /// Matches on the first six characters of Name, not on the argument. A Name shorter than
       /// 6 characters gives string.Empty.
       /// </summary>
       private string getTableName(string name)
       {
           if (Name.Length < 6) return string.Empty;
           // The comparison is ordinal and case sensitive: "Bonasa bonasia" gives "BonasaBonasia",
           // while "bonasa bonasia" falls through to string.Empty. A null Name throws at the
           // length check above.
           if (Name.Substring(0, 6) == "Alecto")
           {
               return "AlectoriaSarmentosa";
           }
           if (Name.Substring(0, 6) == "Bonasa")
           {
               return "BonasaBonasia";
           }
           if (Name.Substring(0, 6) == "Dendro")
           {
               return "DendrocoposMinor";
           }
           if (Name.Substring(0, 6) == "Harmin")
           {
               return "HarminiusUndulatus";
           }
           if (Name.Substring(0, 6) == "Periso")
           {
               return "PerisoreusInfaustus";
           }
           if (Name.Substring(0, 6) == "Sciuru")
           {
               return "SciurusVulgaris";
           }
           return string.Empty;
       }

       /// <summary>
       /// The getter returns a new outer list, so adding or removing groups on the result leaves
       /// the model unchanged, but the inner lists are the model's own. The setter keeps the given
       /// reference without copying, and if it is null the getter throws.
       /// </summary>
       public List<List<ConditionProperty>> ConditionPropertiesHabitatScore05
       {
           get
           {
               return new List<List<ConditionProperty>>(_conditionPropertiesHabitatScore05.ToArray());
           }
           set { _conditionPropertiesHabitatScore05 = value; }

       }

       /// <summary>
       /// Same copy rules as ConditionPropertiesHabitatScore05: the outer list is copied, the inner
       /// lists are shared, and the setter stores the reference it is given.
       /// </summary>
       public List<List<ConditionProperty>> ConditionPropertiesHabitatScore1
       {
           get
           {
               return new List<List<ConditionProperty>>(_conditionPropertiesHabitatScore1.ToArray());           
           }
           set { _conditionPropertiesHabitatScore1 = value; }

       }

        /// <summary>
        /// Same copy rules as the other two condition-list properties.
        /// </summary>
        public List<List<ConditionProperty>> ConditionPropertiesInteriorEdge
        {
            get
            {
                return new List<List<ConditionProperty>>(_conditionPropertiesInteriorEdge.ToArray());
            }
            set { _conditionPropertiesInteriorEdge = value; }
        }

        /// <summary>
        /// Enabled decides whether RunModel applies the neighborhood filter. Radius, MinimumArea
        /// and the others are only read when it is true, apart from ToString.
        /// </summary>
        public NeighborhoodCriteria NeighborhoodCriteria { get; set; }


       /// <summary>
       /// RunModel reads Factor, Distance and the whole object passed to the raster handler. A
       /// Factor within 0.00001 of zero skips the interior-edge step.
       /// </summary>
       public ReductionFactorInteriorEdge ReductionFactorInteriorEdge { get; set; }

       /// <summary>
       /// Path/location to save predefined habitat model to disk
       /// </summary>
       public string Path { get; set; }

       /// <summary>
       /// Description and display name of the model's habitat result, as the result database
       /// stores them beside the model name; the description is the name until one is set (the
       /// designer asks none), a blank display name shows the name.
       /// </summary>
       public string Description { get { return _description ?? Name; } set { _description = value; } }
       private string _description;

       public string DisplayName { get; set; }

       #endregion


       #region Methods
       /// <summary>
       /// Builds a multi-line text listing of the model, meant for display. The condition groups
       /// are written through each ConditionProperty's own ToString.
       /// </summary>
       public override string ToString()
       {

           StringBuilder habitatModelString = new StringBuilder();

           // A model without a name gives an empty string before anything else is read, so such a
           // model never reaches the null criteria objects below.
           if (Name == null)
           {
               return string.Empty;
           }

           habitatModelString.Append("HabitatModel");
           habitatModelString.AppendLine();
           habitatModelString.AppendLine();

           habitatModelString.Append("Name: ");
           habitatModelString.Append(Name);
           habitatModelString.AppendLine();

           habitatModelString.Append("Type: ");
           habitatModelString.Append(HabitatModelType);
           habitatModelString.AppendLine();

           habitatModelString.Append("CellSize: ");
           habitatModelString.Append(CellSize);
           habitatModelString.AppendLine();
           habitatModelString.AppendLine();
           habitatModelString.Append("CellSizeConditionPropertiesHabitatScore 1: ");
           habitatModelString.AppendLine();

           // An empty condition list writes no groups. "Or" is written between groups, but not
           // after the group that equals the last one.
           var lastCondition = ConditionPropertiesHabitatScore1.LastOrDefault();
           foreach (var conditionPropertiesHSDaccordingToCellSize in ConditionPropertiesHabitatScore1)
           {
               foreach (var conditionPropertyHSD in conditionPropertiesHSDaccordingToCellSize)
               {
                   habitatModelString.Append(conditionPropertyHSD);
               }
               if (conditionPropertiesHSDaccordingToCellSize.Equals(lastCondition)) continue;
               
               habitatModelString.AppendLine();
               habitatModelString.Append("Or");
               habitatModelString.AppendLine();
           }
           habitatModelString.AppendLine();
           habitatModelString.AppendLine();
           habitatModelString.Append("CellSizeConditionPropertiesHabitatScore 0.5 ");
           habitatModelString.AppendLine();

           // Same "Or" rule as the Score1 block: an empty list writes only the heading, and "Or"
           // follows each group except the one equal to the last.
           var lastCondition05 = ConditionPropertiesHabitatScore05.LastOrDefault();
           foreach (var conditionPropertiesHSDaccordingToCellSize in ConditionPropertiesHabitatScore05)
           {
               foreach (var conditionPropertyHSD in conditionPropertiesHSDaccordingToCellSize)
               {
                   habitatModelString.Append(conditionPropertyHSD);
               }

               if (conditionPropertiesHSDaccordingToCellSize.Equals(lastCondition05)) continue;

               habitatModelString.AppendLine();
               habitatModelString.Append("Or");
               habitatModelString.AppendLine();
           }
               habitatModelString.AppendLine();
           habitatModelString.AppendLine();
           habitatModelString.Append("NeighborhoodCriteria");
           habitatModelString.AppendLine();

           // The four criteria values are listed only when enabled. The interior-edge block below
           // is always written, so ReductionFactorInteriorEdge must not be null.
           if (NeighborhoodCriteria.Enabled)
           {
               habitatModelString.Append("NeighborhoodCriteria Radius: ");
               habitatModelString.Append(NeighborhoodCriteria.Radius);
               habitatModelString.AppendLine();

               habitatModelString.Append("NeighborhoodCriteria Area: ");
               habitatModelString.Append(NeighborhoodCriteria.Area);
               habitatModelString.AppendLine();

               habitatModelString.Append("NeighborhoodCriteria MinimumArea: ");
               habitatModelString.Append(NeighborhoodCriteria.MinimumArea);
               habitatModelString.AppendLine();

               habitatModelString.Append("NeighborhoodCriteria MinimumAreaPercent: ");
               habitatModelString.Append(NeighborhoodCriteria.MinimumAreaPercent);
           }
           else
           {
               habitatModelString.Append("NeighborhoodCriteria disabled");
           }

           habitatModelString.AppendLine();
           habitatModelString.AppendLine();
           habitatModelString.Append("ReductionFactorInteriorEdge");
           habitatModelString.AppendLine();

           habitatModelString.Append("ReductionFactorInteriorEdge Factor: ");
           habitatModelString.Append(ReductionFactorInteriorEdge.Factor);
           habitatModelString.AppendLine();

           habitatModelString.Append("ReductionFactorInteriorEdge Distance: ");
           habitatModelString.Append(ReductionFactorInteriorEdge.Distance);
           habitatModelString.AppendLine();

           habitatModelString.Append("ReductionFactorInteriorEdge HandleMissingDataAsOpenLand: ");
           habitatModelString.Append(ReductionFactorInteriorEdge.HandleMissingDataAsOpenLand);
           habitatModelString.AppendLine();

           return habitatModelString.ToString();

       }

       /// <summary>
       /// When not configuring, an existing model with this Name shows a warning and returns false
       /// without writing anything. When configuring, the private Save decides about overwriting.
       /// </summary>
       public bool Save(bool configuring, string originalName)
       {
           // The name check runs before any file access, so a refused save leaves the disk
           // untouched.
           if (HabitatModelManager.HabitatModelExists(Name) && !configuring)
           {
               MessageBox.Show(Teldevex.Heureka.DomainLayer.Properties.Resources.HabitatModel_Save_Same_Name,
                    Teldevex.Heureka.DomainLayer.Properties.Resources.HabitatModel_Save_Habitat_Model, MessageBoxButtons.OK, MessageBoxIcon.Warning);
               return false;
           }

           return Save(originalName);
       }

       /// <summary>
       /// Returns true only when the file was written. Serializer errors propagate to the caller.
       /// </summary>
       private bool Save(string originalName)
       {
           // The file name is the model Name plus ".HModel" in the common "HabitatModels"
           // subdirectory. The directory is created first so that a first save on a machine does
           // not fail.
           var fileName = System.IO.Path.Combine(AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory("HabitatModels"), Name + ".HModel");
           System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileName));
           // Renaming onto another existing model asks before overwriting, and the default answer
           // is No. Keeping the original name, or choosing a name that does not exist yet, writes
           // without asking.
           if (Name != originalName && HabitatModelManager.HabitatModelExists(Name))
           {
               if (MessageBox.Show(
                       string.Format(Teldevex.Heureka.DomainLayer.Properties.Resources.HabitatModel_Edit_Save_Same_Name),
                       Teldevex.Heureka.DomainLayer.Properties.Resources.HabitatModel_Save_Overwrite_existing_Habitat_Model, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                       MessageBoxDefaultButton.Button2) == DialogResult.Yes)
               {
                   Serializer<HabitatModel>.Save(this, fileName);
                   return true;
               }
           }
           else
           {
               // Reached when the name is unchanged or no model of that name exists. An existing
               // file with the same name is overwritten.
               Serializer<HabitatModel>.Save(this, fileName);
               return true;
           }

           return false;
       }

       /// <summary>
       /// Must be set before RunModel. Its rows need a Guid "TreatmentUnitGuid" column and a
       /// "HabScore" column, which RunModel overwrites.
       /// </summary>
       public IFeatureSet ForestDataFeatureSet { get; set; }

       /// <summary>
       /// HabitatSuitabilityScore 1
       /// </summary>
       public DataTable TreatmentUnitsHabScore1 { get; set; }

       /// <summary>
       /// HabitatSuitabilityScore 0.5
       /// </summary>
       public DataTable TreatmentUnitsHabScore05 { get; set; }

       /// <summary>
       /// Read only when the interior-edge step runs. Neighbours of a scored unit count for the
       /// reduction only if their TreatmentUnitGuid appears in this table.
       /// </summary>
       public DataTable TreatmentUnitsInteriorEdge { get; set; }


        /// <summary>
        /// Returns the final score raster and writes each treatment unit's mean cell value into its
        /// HabScore. Passing the previous raster lets CreateHeurekaRaster reuse its cell-to-unit
        /// mapping when sameCellSize is true. The speedOverAccuracy parameter is not read.
        /// </summary>
        public HeurekaRaster RunModel(bool speedOverAccuracy, bool sameCellSize,
            HeurekaRaster initHabScoreRaster = null)
        {
            // Dictionary.Add throws if two features share a TreatmentUnitGuid, so the GUIDs must
            // be unique. Every feature's HabScore is reset to 0 here before CreateHeurekaRaster
            // writes 0.5 and 1.
            var guidFidMap = new Dictionary<Guid, int>();
            var habScoreColumnName = "HabScore";
            var treatmentUnitGuidColumnName = "TreatmentUnitGuid";

            foreach (IFeature f in ForestDataFeatureSet.Features)
            {
                Guid tuGuid = (Guid)f.DataRow[treatmentUnitGuidColumnName];
                int fid = f.Fid;
                guidFidMap.Add(tuGuid, fid);

                f.DataRow[habScoreColumnName] = 0;
            }

            // Replaces the parameter with a new raster. Only the old raster's
            // CellTreatmentUnitDictionary is carried over, and its values are not reused.
            initHabScoreRaster = CreateHeurekaRaster(guidFidMap, habScoreColumnName, sameCellSize, 

                initHabScoreRaster != null ? initHabScoreRaster.CellTreatmentUnitDictionary : null);

            // The threshold treats factors of magnitude 0.00001 or less as zero and skips the
            // step. Any other value, negative included, runs the step.
            if (Math.Abs(ReductionFactorInteriorEdge.Factor) > 0.00001)
            {
                if (_progressHandler != null)
                {
                    _progressHandler.NotifyProgress(0, "Executing ReductionFactorInteriorEdge calculations...");
                }

                // Runs before the neighborhood step, so any change the reduction makes to the
                // raster feeds into the neighborhood sums and the final averages.
                setReductionFactorInteriorEdge(initHabScoreRaster, habScoreColumnName, guidFidMap);

                if (_progressHandler != null)
                {
                    _progressHandler.NotifyProgress(0, "Finnished executing ReductionFactorInteriorEdge calculations...");
                }

            }

            // With neighborhood criteria disabled, this clone of the scored raster is the result
            // unchanged.
            var result = initHabScoreRaster.Clone();
            int nbRows = initHabScoreRaster.NumRows;
            int nbCols = initHabScoreRaster.NumColumns;

            if (NeighborhoodCriteria.Enabled)
            {
                // The cleared clone is filled again cell by cell after the neighborhood pass.
                result.ResetValue();

                // Radius in cells, rounded. For example, Radius 100 with cell size 25 gives 4, so
                // the window below is 9 by 9 cells. The threshold further down uses the CellSize
                // property instead of the raster's own cell size.
                int radiusNbCells = (int)Math.Round((NeighborhoodCriteria.Radius / initHabScoreRaster.CellSize), 0);



                // Indexed [column, row], the same order as the raster Value. dataOut uses the same
                // layout and collects the 0 or 1 mask.
                double[,] dataIn = new double[nbCols, nbRows];
                int l = radiusNbCells * 2 + 1;
                double[,] dataOut = new double[nbCols, nbRows];
                for (int i = 0; i < nbRows; i++)
                {
                    for (int j = 0; j < nbCols; j++)
                    {
                        // Cells scoring 0 or less are stored as -1, and GetNeighborhoodValue skips
                        // every value of 0 or less, so they never add to a sum.
                        if (initHabScoreRaster.Value[j, i] > 0)
                        {
                            dataIn[j, i] = (double)initHabScoreRaster.Value[j, i];
                        }
                        else
                        {
                            dataIn[j, i] = -1;
                        }
                    }
                }

                // Squared distances of every window offset, row by row, so offset (di, dj) sits at
                // index (di + r) * l + (dj + r). For r = 1 this gives 2,1,2,1,0,1,2,1,2. Against
                // r² = 1 this keeps the centre and its four direct neighbours.
                double[] cpuDistInSqr = new double[l * l];
                int ci = 0;
                for (int i = -radiusNbCells; i <= radiusNbCells; i++)
                {
                    for (int j = -radiusNbCells; j <= radiusNbCells; j++)
                    {
                        cpuDistInSqr[ci++] = i * i + j * j;
                    }
                }

                // MinimumArea is divided by CellSize²/10000. For example, CellSize 25 gives
                // 0.0625, and a MinimumArea of 5 becomes a threshold of 80 on the summed cell
                // scores.
                var thresHold = (NeighborhoodCriteria.MinimumArea / (Math.Pow(CellSize, 2) / 10000));
                if (_progressHandler != null)
                {
                    _progressHandler.NotifyProgress(0, "Executing neighborhood calculations...");
                }
                // Here we have to split the computation due to memory shortage.
                foreach (SubArray<double> subArray in ArrayPartitioner.SplitArray(dataIn, 64, radiusNbCells))
                {
                    var width = subArray.Array.GetLength(0);
                    var height = subArray.Array.GetLength(1);

                    // Allocated as [Height, Width], the layout NeighborhoodKernel writes with
                    // dataOut[rowIndex, j].
                    var subResults = new double[subArray.Height, subArray.Width];

                    // The order of these eight values is a contract with NeighborhoodKernel, which
                    // reads them back by position 0 to 7. Reordering either side silently changes
                    // the computation.
                    var constValue = new double[] { width, height, subArray.TopPadding, subArray.LeftPadding, thresHold, radiusNbCells, subArray.Height, subArray.Width };
                    // Copies the loop variable so the lambda captures this iteration's sub-array.
                    var subArrayLocal = subArray;

                    int oldValue = sum;
                    // Generate yields one GThread per combination of block and thread index. Each
                    // one runs the kernel's grid-stride loop in parallel, and together they cover
                    // every output cell of the sub-array.
                    Parallel.ForEach(GThread.Generate(new dim3(8,8), 8), thread =>
                    {
                        NeighborhoodKernel(thread, constValue, subArrayLocal.Array, cpuDistInSqr, subResults);
                    });
                    // Every output cell adds exactly one to sum, so the counter must have grown by
                    // Width × Height. Any other growth throws, for example from a change in the
                    // index or stride arithmetic of the kernel.
                    if (oldValue + subArray.Width * subArray.Height != sum)
                    {
                        throw new Exception("Something is wrong with NeighborhoodKernel calculations");
                    }
                    // Places the block's results at its offset in the full-size mask.
                    ArrayPartitioner.Copy2DArray(subResults, dataOut, subArray.XOffset, subArray.YOffset);
                }

                // Multiplying by the 0/1 mask keeps the original score where the neighborhood sum
                // reached the threshold and sets the other cells to 0. For example, a 0.5 cell
                // with mask 1 stays 0.5.
                for (int i = 0; i < nbRows; i++)
                {
                    for (int j = 0; j < nbCols; j++)
                    {
                        result.Value[j, i] = initHabScoreRaster.Value[j, i] * dataOut[j, i];
                    }
                }

                if (_progressHandler != null)
                {
                    _progressHandler.NotifyProgress(20, "Neighborhood raster calculated");
                }
            }


            // Setting IndexMode to false makes the feature set work on its Features list rather
            // than on index-mode shapes.
            var treatmentUnits = ForestDataFeatureSet.Features;
            ForestDataFeatureSet.IndexMode = false;
            Dictionary<Guid, ValueAreaContainer> circleValues = new Dictionary<Guid, ValueAreaContainer>();
            // Sums the result values of each treatment unit's cells. Area counts cells, so it is a
            // cell count rather than a surface.
            foreach (KeyValuePair<Tuple<int, int>, Guid> kv in result.CellTreatmentUnitDictionary)
            {
                Guid g = kv.Value;

                if (!circleValues.ContainsKey(g))
                {
                    circleValues[g] = new ValueAreaContainer();
                }
                circleValues[g].Value += result.Value[kv.Key.Item1, kv.Key.Item2];
                circleValues[g].Area++;


            }

            // Mean score per unit. For example, cells 1, 1, 0 and 0.5 give 2.5 / 4 = 0.625. Every
            // entry has at least one cell, so the division is never by zero.
            Dictionary<Guid, double> averageHS = circleValues.ToDictionary(kv => kv.Key, kv => kv.Value.Value / kv.Value.Area);

            foreach (IFeature f in treatmentUnits)
            {
                Guid tuGuid = (Guid)f.DataRow[treatmentUnitGuidColumnName];
                double hs;
                // Units with no cell in the mapping are skipped and keep whatever HabScore was
                // written before.
                if (averageHS.TryGetValue(tuGuid, out hs))
                {
                    f.DataRow["HabScore"] = hs;
                }


            }


            return result;
        }



        /// <summary>
        /// For each feature scored above zero, collects the features within Distance and keeps
        /// those listed in TreatmentUnitsInteriorEdge. It then hands the scored feature, the
        /// reduction settings and the kept neighbours to the raster handler, which wraps the raster
        /// passed in.
        /// </summary>
        private void setReductionFactorInteriorEdge(HeurekaRaster raster, string habScoreColumnName, 
            IDictionary<Guid, int> guidFidMap)
        {
            try
            {
                var rasterHandler = new HeurekaRasterHandler(raster);


                // The selection reads the HabScore values CreateHeurekaRaster has just written, so
                // only units scored 0.5 or 1 are processed.
                var sel = "[" + habScoreColumnName + "] > 0.00";

                var iff = ForestDataFeatureSet.SelectByAttribute(sel);

                foreach (IFeature f in iff)
                {
                    // The returned features are clones, so the filtered set holds copies, not the
                    // forest features themselves.
                    var closeByFeatures = getCloseByFeatures(f, 
                        ReductionFactorInteriorEdge.Distance);

                    var closeByFeaturesFiltered = new FeatureSet();
                    closeByFeaturesFiltered.CopyTableSchema(ForestDataFeatureSet);

                    // Every neighbour is compared with every table row. A GUID that appears in
                    // several rows adds the same neighbour that many times.
                    foreach (IFeature closeByFeature in closeByFeatures.Features)
                    {
                        foreach (var t in TreatmentUnitsInteriorEdge.Rows)
                        {
                            if ((Guid)((DataRow)t)["TreatmentUnitGuid"] == (Guid)closeByFeature.DataRow["TreatmentUnitGuid"])
                            {
                                closeByFeaturesFiltered.Features.Add(closeByFeature);
                            }
                        }
                    }


                    // Called once per scored feature, including when no neighbour passed the
                    // filter.
                    rasterHandler.SetReductionFactorInteriorEdge(f,
                        ReductionFactorInteriorEdge,
                        closeByFeaturesFiltered);
                }

            }
            catch (Exception)
            {

                throw;
            }
        }

       /// <summary>
       /// Returns clones of the forest features that intersect f, in a new polygon set with the
       /// forest projection and schema. When noDataFeature intersects f, it is added first with a
       /// fresh GUID and a HabScore of 0. That feature is added itself, not a clone, so its own
       /// DataRow is changed.
       /// </summary>
       private IFeatureSet getAdjacantFeatures(IFeature f, 
           IFeature noDataFeature = null)
       {

           FeatureSet featureSet = new FeatureSet(FeatureType.Polygon);
           featureSet.Projection = ForestDataFeatureSet.Projection;
           featureSet.CopyTableSchema(ForestDataFeatureSet);

           if (noDataFeature != null)
           {
               if (noDataFeature.Intersects(f))
               {
                   featureSet.Features.Add(noDataFeature);
                   featureSet.Features[0].DataRow["TreatmentUnitGuid"] = Guid.NewGuid();
                   featureSet.Features[0].DataRow["HabScore"] = 0;
               }
           }

           ForestDataFeatureSet.IndexMode = false;


           // The envelope query is only a coarse filter; the exact Intersects test below decides.
           Extent clippingExtent = f.Geometry.EnvelopeInternal.ToExtent();

           // Equals leaves f itself out of the result.
           foreach (IFeature featureAdacent in ForestDataFeatureSet.Select(clippingExtent))
           {
               if (!featureAdacent.Equals(f))
               {
                   if (featureAdacent.Intersects(f))
                   {
                       featureSet.Features.Add((Feature)featureAdacent.Clone());
                   }


               }
           }
           return featureSet;
       }

        /// <summary>
        /// Returns clones of the forest features, other than f, whose geometry lies within distance
        /// of f's geometry, in a new set with the forest projection and schema.
        /// </summary>
        private IFeatureSet getCloseByFeatures(IFeature f, int distance)
        {

            FeatureSet featureSet = new FeatureSet(FeatureType.Polygon);
            featureSet.Projection = ForestDataFeatureSet.Projection;
            featureSet.CopyTableSchema(ForestDataFeatureSet);

            Envelope geometry = f.Geometry.EnvelopeInternal;
            Extent clippingExtent = geometry.ToExtent();
            // Expanding the envelope by the distance makes the extent query return every feature
            // that could pass the exact test, and the exact test then drops the rest.
            clippingExtent.ExpandBy(distance);

            foreach (IFeature featureCloseby in ForestDataFeatureSet.Select(clippingExtent))
            {
                if (!featureCloseby.Equals(f))
                {
                    if (featureCloseby.Geometry.IsWithinDistance(f.Geometry, distance))
                    {
                        Feature feature = (Feature)featureCloseby.Clone();
                        featureSet.Features.Add(feature);
                    }


                }
            }
            return featureSet;
        }

        /// <summary>
        /// Guards the static sum counter across the parallel kernel calls. It is static, so every
        /// model instance shares it.
        /// </summary>
        public static object lockObject = new object();

        /// <summary>
        /// Computes one sub-array's output cells. Each call takes a unique linear index from its
        /// GThread and steps through the cells by the total thread count, so the calls together
        /// cover each cell once.
        /// </summary>
        public static void NeighborhoodKernel(GThread thread, double[] constValues, double[,] dataIn, double[] distInSqr, double[,] dataOut)
        {

            int width = (int)constValues[0];
            int height = (int)constValues[1];
            int topPadding = (int)constValues[2];
            int leftPadding = (int)constValues[3];
            double thresHold = (double)constValues[4];
            int radiusNbCells = (int)constValues[5];

            int heightOutPut = (int)constValues[6];
            int widthOutput = (int)constValues[7];
            // Flattens the six index components into a number from 0 to threadCount - 1, with the
            // block index as the fastest-varying part. Generate produces each combination once, so
            // no two calls share an index.
            int index = thread.gridDim.x * thread.gridDim.y * thread.gridDim.z * thread.blockDim.x * thread.blockDim.y * thread.threadIdx.z
                 + thread.gridDim.x * thread.gridDim.y * thread.gridDim.z * thread.blockDim.x * thread.threadIdx.y
                 + thread.gridDim.x * thread.gridDim.y * thread.gridDim.z * thread.threadIdx.x
                 + thread.gridDim.x * thread.gridDim.y * thread.blockIdx.z
                 + thread.gridDim.x * thread.blockIdx.y
                 + thread.blockIdx.x;
            int threadCount = thread.gridDim.x * thread.gridDim.y * thread.gridDim.z * thread.blockDim.x * thread.blockDim.y * thread.blockDim.z;

            // Grid-stride loop. For example, with 512 threads, the call with index 3 handles cells
            // 3, 515, 1027 and so on.
            for (var i = index; i < heightOutPut * widthOutput; i += threadCount)
            {
                var j = i % widthOutput;
                var rowIndex = i / widthOutput;
                // Cell i lies in output row i / widthOutput and column i % widthOutput; for
                // example, widthOutput 64 and i = 130 give row 2, column 2. The padding offsets
                // move that position into the padded input block.
                dataOut[rowIndex, j] = GetNeighborhoodValue(j + leftPadding, rowIndex + topPadding, radiusNbCells, distInSqr, width, height, dataIn, thresHold);
                // the shared counter is updated from several threads, so a lock avoids the data race.
                lock (lockObject) sum++;
            }
        }

        /// <summary>
        /// The Cudafy attribute marks the method for Cudafy translation, and here it is called
        /// directly on CPU threads. It returns 1 when the positive values inside the circular
        /// window around (i, j) add up to at least the threshold, and 0 otherwise.
        /// </summary>
        [Cudafy]
        public static double GetNeighborhoodValue(int i, int j, int radiusNbCells, double[] distInSqr, int nbRows, int nbCols, double[,] dataIn, double thresHold)
        {
            double sumValue = 0;

            // Offsets whose squared distance exceeds r² fall outside the circle and are skipped.
            var distIn = radiusNbCells * radiusNbCells;
            var kk = -1;
            
            // The centre cell counts too. For example, r = 1, threshold 2, a centre of 1, one
            // neighbour of 0.5 and one of 1 sum to 2.5, so the result is 1.
            for (var ii = i - radiusNbCells; ii <= i + radiusNbCells; ii++)
            {
                kk++;
                // Sets innerIndex to one before the start of window row kk, so after the increment
                // below it equals kk × l + (jj - j + r), the matching slot of distInSqr.
                var innerIndex = kk*(2*radiusNbCells + 1) - 1;
                // Rows past the array end are all out of range, so the loop can stop. Rows before
                // the start are skipped after kk has advanced, which keeps innerIndex aligned.
                if (ii >= nbRows) break;
                if (ii < 0) continue;
                for (var jj = j - radiusNbCells; jj <= j + radiusNbCells; jj++)
                {
                    innerIndex++;
                    if (jj >= nbCols) break;
                    // Skipped only after innerIndex has advanced, so the columns inside the array
                    // still read the right distance slot.
                    if (jj < 0) continue;
                    if (distInSqr[innerIndex] > distIn) continue;
                    // Skips the -1 markers of unscored cells and any other non-positive value.
                    if (dataIn[ii, jj] <= 0) continue;

                    sumValue += dataIn[ii, jj];
                }

            }

            // A threshold of 0 or less makes every cell 1, because an empty sum of 0 already
            // reaches it.
            return ((sumValue >= thresHold) ? 1 : 0.0);

        }

        /// <summary>
        /// Builds a raster over the forest extent and marks its cells with each unit's score. Every
        /// HabScore is first set to 0, then 0.5 for units in TreatmentUnitsHabScore05, then 1 for
        /// units in TreatmentUnitsHabScore1, so a unit listed in both ends with 1. Both tables must
        /// be non-null.
        /// </summary>
        private HeurekaRaster CreateHeurekaRaster(IDictionary<Guid, int> guidFidMap, string habScoreColumnName, bool sameCellSize, 
            IDictionary<Tuple<int, int>, Guid> cellTreatmentUnitDictionary = null)
        {
            FeatureSet featureSet = new FeatureSet(FeatureType.Polygon);
            featureSet.Projection = ForestDataFeatureSet.Projection;

            IFeatureList features = ForestDataFeatureSet.Features;

            DataColumn habScoreColDef = new DataColumn(habScoreColumnName, typeof(double));
            featureSet.DataTable.Columns.Add(habScoreColDef);

            foreach (IFeature f in features)
            {
                var feature = new Feature(f.Geometry);
                featureSet.Features.Add(feature);
                feature.DataRow[habScoreColDef] = 0.0;
            }


            // Ceiling makes the grid cover the whole extent. For example, a width of 1010 with
            // cell size 25 gives 40.4, so 41 columns.
            var nbRows = (int)Math.Ceiling((ForestDataFeatureSet.Extent.MaxY - ForestDataFeatureSet.Extent.MinY) / CellSize);
            var nbCols = (int)Math.Ceiling((ForestDataFeatureSet.Extent.MaxX - ForestDataFeatureSet.Extent.MinX) / CellSize);

            // The given cell dictionary goes to the raster, so the branch below can test whether
            // it already holds a mapping.
            HeurekaRaster raster = new HeurekaRaster(ForestDataFeatureSet.Extent.MinX, ForestDataFeatureSet.Extent.MinY, ForestDataFeatureSet.Extent.MaxX, ForestDataFeatureSet.Extent.MaxY, CellSize, nbRows, nbCols, cellTreatmentUnitDictionary);

            //Now we can set the cells that are treatment units

            foreach (IFeature feature in features)
            {
                // Clears the scores before the two tables are applied, so units in neither table
                // stay at 0.
                feature.DataRow[habScoreColumnName] = 0.0;
            }

            var hsRows = Fids(guidFidMap, TreatmentUnitsHabScore05);
            if (hsRows != null)
            {
                foreach (int i in hsRows)
                {
                    IFeature f = ForestDataFeatureSet.GetFeature(i);

                    f.DataRow[habScoreColumnName] = 0.5;
                }
            }

            // Applied after the 0.5 table, so the higher score wins for units in both tables.
            hsRows = Fids(guidFidMap, TreatmentUnitsHabScore1);
            if (hsRows != null)
            {
                foreach (int i in hsRows)
                {
                    ForestDataFeatureSet.GetFeature(i).DataRow[habScoreColumnName] = 1.0;
                }
            }

            HeurekaRasterHandler rh = new HeurekaRasterHandler(raster);

            IFeatureList features2 = ForestDataFeatureSet.Features;
            // Without a previous mapping, or when the cell size has changed, each polygon is
            // rasterized again in parallel. Otherwise, the existing cell-to-unit mapping is
            // refilled from the per-unit scores.
            if (raster.CellTreatmentUnitDictionary.Count == 0 || !sameCellSize)
            {

                Parallel.ForEach(features2, polygon =>
                {
                    rh.SetIntersectingCenterCellsValue(polygon, habScoreColumnName);
                });
            }
            else
            {
                Dictionary<Guid, double> tuGuidHS = new Dictionary<Guid, double>();
                foreach (DataRow dr in ForestDataFeatureSet.DataTable.Rows)
                {
                    // Add throws on a repeated TreatmentUnitGuid, and the unboxing cast needs the
                    // HabScore value stored as a double.
                    tuGuidHS.Add((Guid)dr["TreatmentUnitGuid"], (double)dr[habScoreColumnName]);
                }
                rh.SetIntersectingCenterCellsValueFromDictionary(tuGuidHS);
            }


            return raster;
        }

        /// <summary>
        /// Older path that builds a file-backed BgdRaster and burns the scores in through
        /// RasterClipper, saving the raster to disk both before and after setting the values.
        /// </summary>
        [Obsolete]
        private IRaster createInputRaster2(string rasterExtension, string habScoreColumnName, IDictionary<Guid, int> guidFidMap)
        {

            FeatureSet featureSet = new FeatureSet(FeatureType.Polygon);
            featureSet.Projection = ForestDataFeatureSet.Projection;

            IFeatureList features = ForestDataFeatureSet.Features;

            DataColumn habScoreColDef = new DataColumn(habScoreColumnName, typeof(float));
            featureSet.DataTable.Columns.Add(habScoreColDef);

            foreach (IFeature f in features)
            {
                var feature = new Feature(f.Geometry);
                featureSet.Features.Add(feature);
                feature.DataRow[habScoreColDef] = 0.0f;
            }


            var rasterName = @"c:\temp\supertest" + CellSize;

            var nbRows = (int)Math.Ceiling((ForestDataFeatureSet.Extent.MaxY - ForestDataFeatureSet.Extent.MinY) / CellSize);
            var nbCols = (int)Math.Ceiling((ForestDataFeatureSet.Extent.MaxX - ForestDataFeatureSet.Extent.MinX) / CellSize);

            BgdRaster<float> raster = new BgdRaster<float>(rasterName, nbRows, nbCols);

            raster.NoDataValue = 0;

            raster.Projection = KnownCoordinateSystems.Projected.NationalGridsSweden.RT9025gonV;

            VectorToRaster.ToRaster(featureSet, CellSize, habScoreColumnName, rasterName + rasterExtension);

            if (!raster.IsInRam) raster.GetStatistics();

            //Set all value to zero.

            for (int row = 0; row < raster.NumRows; row++)
            {
                for (int col = 0; col < raster.NumColumns; col++)
                {
                    raster.Value[row, col] = 0;
                }
            }
            raster.Projection = featureSet.Projection;

            raster.Save();
            raster.Projection.SaveAs(rasterName + ".prj");


            //Now we can set the cells that are treatment units

            foreach (IFeature feature in features)
            {
                feature.DataRow[habScoreColumnName] = 0.0f;
            }

            // Same score order as CreateHeurekaRaster: 0.5 first, then 1 overriding it.
            var hsRows = Fids(guidFidMap, TreatmentUnitsHabScore05);
            if (hsRows != null)
            {
                foreach (int i in hsRows)
                {
                    ForestDataFeatureSet.GetFeature(i).DataRow[habScoreColumnName] = 0.5;
                }
            }

            hsRows = Fids(guidFidMap, TreatmentUnitsHabScore1);
            if (hsRows != null)
            {
                foreach (int i in hsRows)
                {
                    ForestDataFeatureSet.GetFeature(i).DataRow[habScoreColumnName] = 1f;
                }
            }


            RasterClipper rasterClipper = new RasterClipper(raster);

            IFeatureList features2 = ForestDataFeatureSet.Features;
            ForestDataFeatureSet.IndexMode = false;
            foreach (IFeature feature in features2)
            {
                rasterClipper.SetIntersectingCenterCellsValue(feature, habScoreColumnName);
            }
            raster.Save();

            return raster;
        }

        #endregion


        #region ISerializeable

        /// <summary>
        /// Initializes a new instance of the <see cref="HabitatModel"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        /// <exception cref="System.InvalidOperationException">Unexpected version of HabitatModel.</exception>
        public HabitatModel(SerializationInfo info, StreamingContext context)
        {
            // A file whose stored Version differs from the current constant throws here, so
            // changing Version makes earlier saved models unreadable by this constructor.
            if (info.GetInt32("Version") != Version)
                throw new InvalidOperationException(Resources.HabitatModel_HabitatModel_Unexpected_version_of_HabitatModel);

            PropertySerializer.Deserialize(this, info);
        }

        /// <summary>
        /// Gets the object data.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {

            // Written under the same "Version" key that the deserialization constructor reads,
            // before the properties.
            info.AddValue("Version", Version);

            PropertySerializer.Serialize(this, info);
        }

        /// <summary>
        /// Maps each table row's TreatmentUnitGuid to its feature Fid. Rows with an unknown GUID
        /// are skipped, a repeated GUID gives the same Fid twice, and an empty table gives an empty
        /// list.
        /// </summary>
        private List<int> Fids(IDictionary<Guid, int> guidFidMap, DataTable treatmentUnits)
        {
            List<int> fids = new List<int>();

            foreach (DataRow row in treatmentUnits.AsEnumerable())
            {
                Guid guid = (Guid)row["TreatmentUnitGuid"];
                int fid;
                // TryGetValue lets the tables list units that are not in the current forest data
                // without failing.
                if (guidFidMap.TryGetValue(guid, out fid))
                {
                    fids.Add(fid);
                }

            }


            return fids;

        }

        #endregion ISerializeable


        /// <summary>
        /// Carries the grid, block and index fields in the layout NeighborhoodKernel expects from a
        /// CUDA thread, so the kernel can run under Parallel.ForEach.
        /// </summary>
        public class GThread
        {
            public dim3 gridDim;
            public dim3 blockDim;
            public dim3 threadIdx;
            public dim3 blockIdx;

            /// <summary>
            /// Lazily yields one object for every combination of block index and thread index, so
            /// the count equals the product of all six dimensions. All objects share the given
            /// gridDim and blockDim values.
            /// </summary>
            public static IEnumerable<GThread> Generate(dim3 gridDim, dim3 blockDim)
            {
                for (var x = 0; x < gridDim.x; x++)
                {
                    for (var y = 0; y < gridDim.y; y++)
                    {
                        for (var z = 0; z < gridDim.z; z++)
                        {
                            for (var bx = 0; bx < blockDim.x; bx++)
                            {
                                for (var by = 0; by < blockDim.y; by++)
                                {
                                    for (var bz = 0; bz < blockDim.z; bz++)
                                    {
                                        yield return new GThread {blockDim = blockDim, gridDim = gridDim, blockIdx = new dim3(x, y, z), threadIdx = new dim3(bx, by, bz)};
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }


        /// <summary>
        /// Per-unit sum of cell values and the number of cells added.
        /// </summary>
        private class ValueAreaContainer
        {
            public double Area;
            public double Value;
        }
    }

}
