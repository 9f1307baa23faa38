/*
 * Reads forest simulation results for one report and plots them as ZedGraph charts inside a
 * WinForms user control. The constructor gathers the properties and species that the diagram's y
 * and x columns need and asks one ResultReader per result header to load them, merging every
 * header's rows into one DataSet. For a Monte Carlo result each simulation is read and weighted by
 * one over the simulation count. CreateDiagram then builds one pane, or one pane per period for
 * class diagrams, with axes, title and curves. When the project's default species class table is
 * replaced, the same read and plot sequence runs again through updateDiagram.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.Forest.SpeciesClass;

using ZedGraph;

namespace Teldevex.Heureka.DomainLayer.Diagram.UI
{
   public class DiagramControl : UserControl, IDisposable
   {
      /// <summary>
      /// Project whose default control category supplies the species class table and whose
      /// PropertyChanged event triggers redraws.
      /// </summary>
      private Project _project;
      /// <summary>
      /// Species class table in use when the data was last read; _project_PropertyChanged compares
      /// the project's current default against this instance to decide whether to re-read.
      /// </summary>
      private SpeciesClassControlTable _speciesClassControlTable;
      private IDiagram _diagram;
      private DataSet _resultsDataSet;
      /// <summary>
      /// Period of the pane being built. CreateDiagram sets it before each pane, and GenerateHeader
      /// and generateClassContent read it, so those must run inside that loop.
      /// </summary>
      private int _currentPeriod;
      /// <summary>
      /// X columns that give each row's class value in class diagrams; it stays empty for period
      /// diagrams.
      /// </summary>
      private List<Column> _xAxisColumnsForClassDiagram = new List<Column>();
      /// <summary>
      /// Result headers to read: every Monte Carlo simulation of the result, or the single report
      /// header. Its length is the divisor that turns summed values into a mean.
      /// </summary>
      private IResultHeader[] _result;
      private Dictionary<int, string> _forestDomains;
      /// <summary>
      /// Inclusive period range for class diagrams, one pane per period; both are 0 from the
      /// shorter constructor, which gives one pane for period 0.
      /// </summary>
      private int _classDiagramMinPeriod;
      private int _classDiagramMaxPeriod;
      /// <summary>
      /// Shared palette indexed by y column number or user group number; entries are cloned before
      /// a curve changes its colour.
      /// </summary>
      private List<ColorsAndSymbols> _colorsAndSymbols;
      private bool _isMonteCarlo;
      /// <summary>
      /// Property names looked up by reflection on ForestData when a class diagram has no x columns
      /// of its own.
      /// </summary>
      protected const string PropertyNameMeanAgeTotal = "MeanAgeTotal";
      protected const string PropertyNameMeanDiameterDgv = "MeanDiameterDGVExclOverstorey";
      private bool _excelInstalled;

      private System.ComponentModel.IContainer components;
      private ZedGraphControl zedGraphControl1;
      private ContextMenuStrip contextMenuStrip1;
      private ToolStripMenuItem openInExcelToolStripMenuItem;

      /// <summary>
      /// Parameterless constructor only sets up the designer parts and palette; no data is read and
      /// no diagram is drawn.
      /// </summary>
      public DiagramControl()
      {
         InitializeComponent();
         _colorsAndSymbols = ColorsAndSymbols.SetupColorsAndSymbols();

         initExcelContextMenu();
      }

      /// <summary>
      /// Uses period 0 for both class period bounds, so a class diagram gets a single pane.
      /// </summary>
      public DiagramControl(Project project, ReportResult result, IDiagram diagram)
         : this(project, result, diagram, 0, 0)
      {
      }


      public DiagramControl(Project project, ReportResult result, IDiagram diagram, int classDiagramMinPeriod, int classDiagramMaxPeriod)
      {
         _classDiagramMinPeriod = classDiagramMinPeriod;
         _classDiagramMaxPeriod = classDiagramMaxPeriod;

         InitializeComponent();

         initExcelContextMenu();

         _colorsAndSymbols = ColorsAndSymbols.SetupColorsAndSymbols();

         // A Monte Carlo header stands for a set of simulations, so each simulation is read
         // separately and its rows are merged below.
         _isMonteCarlo = result.ResultHeader.MonteCarloType == MonteCarloType.MonteCarloHeader;
         if (_isMonteCarlo)
         {
            SimulationManager simManager = new SimulationManager(project);
            IList<Simulation> simulations = simManager.GetMonteCarloSimulations(result.ResultHeader.Guid);
            _result = simulations.ToArray();
         }
         else
         {
            _result = new IResultHeader[] { result.ResultHeader };
         }

         _forestDomains = result.ForestDomains;
         _project = project;
         _speciesClassControlTable = (SpeciesClassControlTable)ControlCategory.GetDefault(_project, ControlCategoryType.ControlCategory).GetControlTable(typeof(SpeciesClassControlTable), true);
         _diagram = diagram;
         // A class diagram without its own x columns gets one x column built from the first y
         // column, so y must hold at least one column there.
         if (_diagram.SupportsClasses())
         {
            if (_diagram.XAxisColumns == null)
               _xAxisColumnsForClassDiagram.Add(createXAxisColumnForClassDiagram(_diagram.XAxisType, _diagram.YAxisColumns[0]));
            else
               _xAxisColumnsForClassDiagram = _diagram.XAxisColumns;
         }

         Dictionary<PropertyInfo, IList<SpeciesGroupCode>> beforeProperties = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();
         Dictionary<PropertyInfo, IList<SpeciesGroupCode>> afterProperties = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();
         Dictionary<PropertyInfo, IList<SpeciesGroupCode>> treatmentProperties = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();


         // Age class area diagrams leave the y columns out of the request, so only the x columns
         // are read for them.
         if (diagram.DiagramType != DiagramType.AreaPerAgeClass)
            fillDictionariesWithColumnData(diagram.YAxisColumns, beforeProperties, afterProperties, treatmentProperties, _speciesClassControlTable);
         fillDictionariesWithColumnData(_xAxisColumnsForClassDiagram, beforeProperties, afterProperties, treatmentProperties, _speciesClassControlTable);

         foreach (IResultHeader header in _result)
         {
            ResultReader reader = header.GetResultReader();
            
            reader.AddProperty(beforeProperties, TreatmentUnitResultType.Before);
            reader.AddProperty(afterProperties, TreatmentUnitResultType.After);
            reader.AddProperty(treatmentProperties, TreatmentUnitResultType.Treatment);
            // Area is requested because every plotted value is multiplied by the row's AreaFactor.
            reader.ReadArea = true;

            // An empty domain dictionary leaves the reader without a domain filter; otherwise only
            // the listed domain IDs are read.
            if (_forestDomains.Count > 0)
            {
               List<int> forestDomainIDs = new List<int>();
               foreach (int forestDomainID in result.ForestDomains.Keys)
                  forestDomainIDs.Add(forestDomainID);

               reader.ForestDomainFilter = forestDomainIDs;
            }

            DataSet dataSet = reader.GetResultDataSet();
            // The first header's DataSet becomes the container, and later simulations are merged
            // into it so one table holds all their rows.
            if (_resultsDataSet == null)
               _resultsDataSet = dataSet;
            else
               _resultsDataSet.Merge(dataSet);
         }

         // With no tables nothing is drawn and the project event is not subscribed; Dispose still
         // removes the handler, which does nothing when it was never added.
         if (_resultsDataSet.Tables.Count == 0)
            return;

         CreateDiagram();
         _project.PropertyChanged += new PropertyChangedEventHandler(_project_PropertyChanged);
      }

      /// <summary>
      /// Runs the constructor's read and plot sequence again for the current species class table;
      /// clearing _resultsDataSet first makes the first header's data the new base instead of
      /// merging into stale rows.
      /// </summary>
      private void updateDiagram()
      {
         Dictionary<PropertyInfo, IList<SpeciesGroupCode>> beforeProperties = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();
         Dictionary<PropertyInfo, IList<SpeciesGroupCode>> afterProperties = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();
         Dictionary<PropertyInfo, IList<SpeciesGroupCode>> treatmentProperties = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();


         if (_diagram.DiagramType != DiagramType.AreaPerAgeClass)
            fillDictionariesWithColumnData(_diagram.YAxisColumns, beforeProperties, afterProperties, treatmentProperties, _speciesClassControlTable);
         fillDictionariesWithColumnData(_xAxisColumnsForClassDiagram, beforeProperties, afterProperties, treatmentProperties, _speciesClassControlTable);

         _resultsDataSet = null;

         foreach (IResultHeader header in _result)
         {
            ResultReader reader = header.GetResultReader();

            reader.AddProperty(beforeProperties, TreatmentUnitResultType.Before);
            reader.AddProperty(afterProperties, TreatmentUnitResultType.After);
            reader.AddProperty(treatmentProperties, TreatmentUnitResultType.Treatment);
            reader.ReadArea = true;

            if (_forestDomains.Count > 0)
            {
               List<int> forestDomainIDs = new List<int>();
               foreach (int forestDomainID in _forestDomains.Keys)
                  forestDomainIDs.Add(forestDomainID);

               reader.ForestDomainFilter = forestDomainIDs;
            }

            DataSet dataSet = reader.GetResultDataSet();
            if (_resultsDataSet == null)
               _resultsDataSet = dataSet;
            else
               _resultsDataSet.Merge(dataSet);
         }

         if (_resultsDataSet.Tables.Count == 0)
            return;

         CreateDiagram();
      }

      /// <summary>
      /// ZedGraph raises this each time it builds its context menu, so the Excel item is added to
      /// that menu; its visibility was fixed at startup.
      /// </summary>
      private void BuildContextMenu(ZedGraphControl sender, ContextMenuStrip menuStrip, Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
      {
         menuStrip.Items.Add(openInExcelToolStripMenuItem);
      }

      /// <summary>
      /// Builds, per treatment stage, a map from each column's property to the species codes to
      /// read. A column with no species, a total, stores null for its property, and once null is
      /// stored later columns cannot add species to it, so a total request for a property overrides
      /// species requests. Duplicate species codes are skipped.
      /// </summary>
      private static void fillDictionariesWithColumnData(List<Column> columns, 
         IDictionary<PropertyInfo, IList<SpeciesGroupCode>> beforeProperties, IDictionary<PropertyInfo, IList<SpeciesGroupCode>> afterProperties, IDictionary<PropertyInfo, IList<SpeciesGroupCode>> treatmentProperties, 
         SpeciesClassControlTable speciesClassControlTable)
      {
         foreach (Column column in columns)
         {
            List<int> speciesList = new List<int>();

            // Collects every species whose group index falls in 0 to NumGroups minus 1, that is
            // all species assigned to a user group.
            if (column.UseUserDefinedSpeciesGroups)
            {
               //user-defined column, the species list for this column is the list of species in the current user-defined species group
               int userGroupNumber;
               for (userGroupNumber = 0; userGroupNumber < speciesClassControlTable.NumGroups; userGroupNumber++)
               {
                  for (int speciesNumber = 0; speciesNumber < speciesClassControlTable.Groups.Length; speciesNumber++)
                  {
                     if (speciesClassControlTable.Groups[speciesNumber] == userGroupNumber)
                        speciesList.Add(speciesNumber);
                  }
               }
            }
            else
            {
               //regular column, either a total column or a species column
               SpeciesGroupCode? speciesGroup = column.Species;
               if (speciesGroup != null)
                  speciesList.Add((int)(SpeciesGroupCode)column.Species);
            }

            // The same property may appear in several columns, so the list is created only on
            // first sight and merged afterwards.
            PropertyInfo property = column.Property;

            if (column.TreatmentUnitResultType == TreatmentUnitResultType.Before)
            {
               if (!beforeProperties.ContainsKey(property))
                  beforeProperties.Add(property, new List<SpeciesGroupCode>());
               
               if (speciesList.Count > 0)
               {
                  foreach (int speciesCode in speciesList)
                  {
                     if (beforeProperties[property] != null && !beforeProperties[property].Contains((SpeciesGroupCode)speciesCode))
                        beforeProperties[property].Add((SpeciesGroupCode)speciesCode);
                  }
               }
               else
                  beforeProperties[property] = null;
            }

            if (column.TreatmentUnitResultType == TreatmentUnitResultType.After)
            {
               if (!afterProperties.ContainsKey(property))
                  afterProperties.Add(property, new List<SpeciesGroupCode>());

               if (speciesList.Count > 0)
               {
                  foreach (int speciesCode in speciesList)
                  {
                     if (afterProperties[property] != null && !afterProperties[property].Contains((SpeciesGroupCode)speciesCode))
                        afterProperties[property].Add((SpeciesGroupCode)speciesCode);
                  }
               }
               else
                  afterProperties[property] = null;
            }

            if (column.TreatmentUnitResultType == TreatmentUnitResultType.Treatment)
            {
               if (!treatmentProperties.ContainsKey(property))
                  treatmentProperties.Add(property, new List<SpeciesGroupCode>());

               if (speciesList.Count > 0)
               {
                  foreach (int speciesCode in speciesList)
                  {
                     if (treatmentProperties[property] != null && !treatmentProperties[property].Contains((SpeciesGroupCode)speciesCode))
                        treatmentProperties[property].Add((SpeciesGroupCode)speciesCode);
                  }
               }
               else
                  treatmentProperties[property] = null;
            }
         }
      }

      /// <summary>
      /// Redraws only when the change comes from a ControlCategory and the default species class
      /// table is now a different instance; a change inside the same table object does not trigger
      /// a re-read.
      /// </summary>
      private void _project_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         SpeciesClassControlTable speciesClassControlTable = (SpeciesClassControlTable)ControlCategory.GetDefault(_project, ControlCategoryType.ControlCategory).GetControlTable(typeof(SpeciesClassControlTable), true);

         if ((sender is ControlCategory) && (speciesClassControlTable != _speciesClassControlTable))
         {
            _speciesClassControlTable = speciesClassControlTable;
            updateDiagram();
         }
      }

      /// <summary>
      /// Routes the explicit interface call to Component.Dispose, which ends in Dispose(true)
      /// below.
      /// </summary>
      void IDisposable.Dispose()
      {
         this.Dispose();
      }

      private void DiagramControl_Load(object sender, EventArgs e)
      {
      }

      /// <summary>
      /// Symbol.Default is ZedGraph's static default, so setting it here affects symbols made later
      /// by any chart. The existing pane list is cleared and one pane is built per period from
      /// minPeriod to maxPeriod inclusive; period diagrams use 0 to 0 and get one pane. Each pane's
      /// axes are computed before it joins the master pane, then the whole master is scaled and
      /// laid out in rows.
      /// </summary>
      private void CreateDiagram()
      {
         Symbol.Default.Size = 5.0F;
         Symbol.Default.Type = SymbolType.Square;
         zedGraphControl1.Show();

         // Define the Graphpane
         GraphPane pane = GetPane();
         MasterPane master = zedGraphControl1.MasterPane;
         master.PaneList.Clear();

         int minPeriod = _diagram.SupportsClasses() ? _classDiagramMinPeriod : 0;
         int maxPeriod = _diagram.SupportsClasses() ? _classDiagramMaxPeriod : 0;

         for (int period = minPeriod; period <= maxPeriod; period++)
         {
            _currentPeriod = period;

            pane = new GraphPane();

            GenerateXAxis(pane);
            GenerateYAxis(pane);
            GenerateHeader(pane);
            GenerateDiagram(pane);

            pane.YAxis.MajorGrid.IsVisible = true;
            pane.YAxis.MinorGrid.IsVisible = true;

            Graphics g = this.CreateGraphics();
            pane.AxisChange(g);
            g.Dispose();

            master.Add(pane);
         }
         zedGraphControl1.AxisChange();

         using (Graphics g = this.CreateGraphics())
         {
            master.AxisChange(g);
            master.SetLayout(g, PaneLayout.SquareRowPreferred);
         }
         zedGraphControl1.Refresh();
      }

      private void GenerateHeader(GraphPane pane)
      {
         // Class diagrams show one pane per period, so the period number is added to the title to
         // tell them apart.
         pane.Title.Text = _diagram.SupportsClasses() ? _diagram.Header + ", period " + _currentPeriod.ToString() : _diagram.Header;
      }

      /// <summary>
      /// Reuses the control's current pane with its curves removed, or installs a new one when none
      /// exists.
      /// </summary>
      private GraphPane GetPane()
      {
         if (zedGraphControl1.GraphPane == null)
         {
            GraphPane pane = new GraphPane();
            zedGraphControl1.GraphPane = pane;
            return pane;
         }
         else
         {
            GraphPane pane = zedGraphControl1.GraphPane;
            pane.CurveList.Clear();
            return pane;
         }
      }

      private void GenerateXAxis(GraphPane pane)
      {
         if (_diagram.ChartType == ChartType.Bar || _diagram.ChartType == ChartType.StackedBar)
            pane.XAxis.Scale.Min = -1;   //to make space between y-axis and first bar
         else
            pane.XAxis.Scale.Min = 0;

         // A missing class count or width falls back to 10, the same defaults generateClassContent
         // uses, so labels and bins agree.
         if (_diagram.SupportsClasses())
         {
            int classes = _diagram.Classes == 0 ? 10 : _diagram.Classes;
            int classWidth = _diagram.ClassWidth == 0 ? 10 : _diagram.ClassWidth;

            string[] labels = new string[classes];
            for (int i = 0; i < labels.Length; i++)
            {
               // Each label spans one class with inclusive bounds: width 10 gives 0-9, 10-19 and
               // so on.
               labels[i] = Convert.ToString(i * classWidth) + "-" + Convert.ToString((i + 1) * classWidth - 1);
            }

            // The last class is open ended, since generateClassContent puts every larger value in
            // it, so its label keeps only the lower bound: with 10 classes of width 10, "90-99"
            // becomes "90-".
            labels[labels.Length - 1] = labels[labels.Length - 1].Substring(0, labels[labels.Length - 1].IndexOf("-") + 1);
            pane.XAxis.MajorTic.IsBetweenLabels = true;
            pane.XAxis.Scale.TextLabels = labels;
            pane.XAxis.Type = AxisType.Text;
         }
         else
         {
            // Period diagrams get one major tick per period, up to one past the highest period in
            // the first table.
            pane.XAxis.Scale.Max = getXAxisMax(_resultsDataSet.Tables[0]);
            pane.XAxis.Scale.MajorStep = 1;
            pane.XAxis.Scale.MaxAuto = false;
         }

         pane.XAxis.Title.Text = _diagram.XAxisLabel;
      }

      /// <summary>
      /// Returns the highest Period in the table plus one, which serves both as the axis maximum
      /// and as the length of the period point array so that the highest period is a valid index.
      /// An empty table gives 21.
      /// </summary>
      private int getXAxisMax(DataTable results)
      {
         int max = 20;
         if (results.Rows.Count > 0)
         {
            // The result reader's columns are typed object, which MAX(Period) does not take.
            max = results.Rows.Cast<DataRow>().Max(r => Convert.ToInt32(r["Period"]));
         }

         return max + 1;
      }

      private void GenerateYAxis(GraphPane pane)
      {
         // Values are plotted from zero upward and the top is left to ZedGraph's automatic
         // scaling.
         pane.YAxis.Scale.Min = 0;
         pane.YAxis.Scale.MaxAuto = true;
         pane.YAxis.Title.Text = _diagram.YAxisLabel;
      }


      /// <summary>
      /// Adds the curves for one pane. Each y column yields one curve, or one curve per user
      /// species group, and point x is the array index, a period or a class number. Drawing stops
      /// at the first y column whose property type is not double, SpeciesCollection or double[], so
      /// later columns and SetPaneItemType are then skipped.
      /// </summary>
      private void GenerateDiagram(GraphPane pane)
      {
         if (_resultsDataSet == null)
            return;
         if (_resultsDataSet.Tables.Count == 0)
            return;
         if (_resultsDataSet.Tables[0].Rows.Count == 0)
            return;

         // The species class table is fetched from the project again here rather than taken from
         // the field.
         SpeciesClassControlTable speciesClassControlTable = (SpeciesClassControlTable)ControlCategory.GetDefault(_project, ControlCategoryType.ControlCategory).GetControlTable(typeof(SpeciesClassControlTable), true);

         bool multipleColumns = _diagram.YAxisColumns.Count > 1;
         for (int i = 0; i < _diagram.YAxisColumns.Count; i++)
         {
            Column yAxisColumn = _diagram.YAxisColumns[i];
            PropertyInfo piY = yAxisColumn.Property;

            if (piY.PropertyType != typeof(double) && piY.PropertyType != typeof(SpeciesCollection) && piY.PropertyType != typeof(double[]))
               return;

            // Period diagrams plot only properties whose declaring type carries
            // TreatmentUnitResultAttribute; class diagrams plot any accepted column.
            if (Attribute.GetCustomAttribute(piY.DeclaringType, typeof(TreatmentUnitResultAttribute)) as TreatmentUnitResultAttribute != null || _diagram.SupportsClasses())
            {
               int[][] speciesGroups;
               string[] columnNames;
               ColorsAndSymbols[] colorsAndSymbols;

               if (yAxisColumn.UseUserDefinedSpeciesGroups)
               {
                  //user-defined column, get the info for the actual legal number of species group numbers (should normally be numGroups, but could be less...) 
                  speciesGroups = new int[speciesClassControlTable.NumGroups][];
                  columnNames = new string[speciesClassControlTable.NumGroups];
                  colorsAndSymbols = new ColorsAndSymbols[speciesClassControlTable.NumGroups];

                  int userGroupNumber;
                  for (userGroupNumber = 0; userGroupNumber < speciesClassControlTable.NumGroups; userGroupNumber++)
                  {
                     List<int> speciesList = new List<int>();

                     for (int speciesNumber = 0; speciesNumber < speciesClassControlTable.Groups.Length; speciesNumber++)
                     {
                        if (speciesClassControlTable.Groups[speciesNumber] == userGroupNumber)
                           speciesList.Add(speciesNumber);
                     }
                     speciesGroups[userGroupNumber] = speciesList.ToArray();

                     // When several y columns share the chart, the column's friendly name is
                     // prefixed so group curves of different columns stay distinct in the legend.
                     columnNames[userGroupNumber] = (multipleColumns ? yAxisColumn.FriendlyName + " " : "") + speciesClassControlTable.Names[userGroupNumber];
                     colorsAndSymbols[userGroupNumber] = _colorsAndSymbols[userGroupNumber].Clone();
                     // The clone keeps the group colour from the species class table out of the
                     // shared palette.
                     colorsAndSymbols[userGroupNumber].Color = speciesClassControlTable.Colors[userGroupNumber];

                  }

               }
               else
               {
                  // Total and single species columns both leave their one group entry null, so
                  // generatePeriodContent reads the column name unchanged instead of building
                  // per-species names.
                  if (yAxisColumn.Species == null)   //Total column
                  {
                     speciesGroups = new int[1][];
                     // In class diagrams a friendly name containing "Array" after its first
                     // character has that word removed for the legend.
                     columnNames = new string[1] { (_diagram.SupportsClasses() && yAxisColumn.FriendlyName.IndexOf("Array") > 0 ? yAxisColumn.FriendlyName.Replace("Array", "") : yAxisColumn.FriendlyName) };
                     // Palette entries are picked by y column index, so the palette must have at
                     // least as many entries as there are y columns.
                     colorsAndSymbols = new ColorsAndSymbols[1] { _colorsAndSymbols[i].Clone() };
                  }
                  else
                  {
                     columnNames = new string[1] { yAxisColumn.FriendlyName };
                     colorsAndSymbols = new ColorsAndSymbols[1] { _colorsAndSymbols[i].Clone() };
                     speciesGroups = new int[1][] { null };
                  }
               }

               for (int speciesPointer = 0; speciesPointer < speciesGroups.Length; speciesPointer++)
               {
                  PointPairList ppList = new PointPairList();
                  double[] content;
                  if (!_diagram.SupportsClasses())
                  {
                     content = generatePeriodContent(_resultsDataSet, yAxisColumn, piY, speciesGroups, speciesPointer);
                  }
                  else
                  {
                     // Class content reads the y column by name for the current period and does
                     // not use the species group index.
                     content = generateClassContent(_resultsDataSet, yAxisColumn, piY, _diagram.XAxisType);
                  }

                  for (int contentPointer = 0; contentPointer < content.Length; contentPointer++)
                  {
                     ppList.Add((double)contentPointer, content[contentPointer]);
                  }
                  // User group bars keep the fill AddBar gives them; all other bars get a solid
                  // fill of their colour.
                  AddPaneItem(pane, _diagram.ChartType, columnNames[speciesPointer], ppList, colorsAndSymbols[speciesPointer], yAxisColumn.UseUserDefinedSpeciesGroups ? false : true);
               }
            }
         }
         SetPaneItemType(pane, _diagram.ChartType);
      }

      /// <summary>
      /// Sums the y column per period over all rows, one array cell per period. For group i it
      /// reads one column per species in the group, named by inserting an underscore and the
      /// species code before the column name's last underscore, or at its end when it has none:
      /// "A_B" becomes "A_&lt;species&gt;_B". The array length comes from the first table even when
      /// the rows come from the treatment result table.
      /// </summary>
      private double[] generatePeriodContent(DataSet dataset, Column yAxisColumn, PropertyInfo piY, int[][] speciesGroups, int i)
      {
         double[] pointList = new double[getXAxisMax(dataset.Tables[0])];

         DataTable results;
         TreatmentUnitResultAttribute[] attributes = (TreatmentUnitResultAttribute[])piY.DeclaringType.GetCustomAttributes(typeof(TreatmentUnitResultAttribute), true);
         // Properties whose type is marked as having several result rows are stored in the
         // "Treatment result" table; all others are read from the first table.
         if (attributes.Length > 0 && attributes[0].MultipleResultRows)
            results = dataset.Tables["Treatment result"];
         else
            results = dataset.Tables[0];

         foreach (DataRow r in results.Rows)
         {
            int period = (int)r["Period"];
            List<string> labels = new List<string>();
            if (speciesGroups[i] != null)
            {
               for (int j = 0; j < speciesGroups[i].Length; j++)
               {
                  string label = yAxisColumn.ColumnName;
                  int index = label.LastIndexOf("_") >= 0 ? label.LastIndexOf("_") : label.Length;
                  label = label.Insert(index, "_" + (SpeciesGroupCode)speciesGroups[i][j]);
                  labels.Add(label);
               }

            }
            else
               labels.Add(yAxisColumn.ColumnName);

            double value = 0;
            foreach (string label in labels)
            {
               // Missing values count as zero. Each species column is weighted by AreaFactor
               // before it is summed into the group value. The rows of every simulation of a
               // Monte Carlo result are in the data set, so each counts by one over their number
               // and the point is their mean.
               double d = Convert.ToDouble(r[label] == DBNull.Value ? 0 : r[label]);
               d *= Convert.ToDouble(r["AreaFactor"]) / _result.Length;
               value += d;
            }

            // Several rows can share a period, such as different treatment units or simulations,
            // so their values are added up in that period's cell.
            pointList[period] += value;

         }

         return pointList;
      }

      /// <summary>
      /// Bins the rows of the current period into classes by their x column value and sums the
      /// weighted y value in each bin.
      /// </summary>
      private double[] generateClassContent(DataSet dataset, Column yAxisColumn, PropertyInfo piY, XAxisColumnType xAxisColumnType)
      {
         List<Column> _xAxisColumns = _xAxisColumnsForClassDiagram;
         Column xAxisColumn = _xAxisColumns[0];

         // With several x columns, the one with the same species as the y column is used; if none
         // matches, the first stays in use.
         if (_xAxisColumns.Count > 1)
         {
            foreach (Column xColumn in _xAxisColumns)
            {
               if (xColumn.Species == yAxisColumn.Species)
               {
                  xAxisColumn = xColumn;
                  break;
               }
            }
         }
         PropertyInfo piX = xAxisColumn.Property;

         int classes = _diagram.Classes == 0 ? 10 : _diagram.Classes;
         int classWidth = _diagram.ClassWidth == 0 ? 10 : _diagram.ClassWidth;
         //variable indataslutsresultatet (Y-axel)
         double[] pointList = new double[classes];


         DataTable results;
         TreatmentUnitResultAttribute[] attributes = (TreatmentUnitResultAttribute[])piY.DeclaringType.GetCustomAttributes(typeof(TreatmentUnitResultAttribute), true);
         if (attributes.Length > 0 && attributes[0].MultipleResultRows)
            results = dataset.Tables["Treatment result"];
         else
            results = dataset.Tables[0];

         foreach (DataRow r in results.Rows)
         {
            int period = (int)r["Period"];
            if (period == _currentPeriod)
            {

               // The class is x divided by the class width, truncated and capped at the last
               // class: width 10 and 10 classes put 47.3 in class 4 and 130 in class 9. An empty
               // cell, including DBNull whose text is empty, counts as 0 and lands in class 0.
               int index = Math.Min(classes - 1,
                  (int)((
                     Convert.ToDouble(r[xAxisColumn.ColumnName].ToString() == string.Empty ? 0 : r[xAxisColumn.ColumnName]
                     ) / classWidth) 
                  )
                  );
               // DBNull in the y column counts as zero. The value is weighted by AreaFactor and
               // by one over the number of simulations, the same as the period totals.
               double value = Convert.ToDouble(r[yAxisColumn.ColumnName].Equals(DBNull.Value) ? 0 : r[yAxisColumn.ColumnName]);
               value *= Convert.ToDouble(r["AreaFactor"]) / _result.Length;

               pointList[index] += value;
            }
         }

         return pointList;
      }

      /// <summary>
      /// Age class diagrams bin by the mean total age and any other x axis type by the mean
      /// diameter property. The x column copies the y column's species and treatment stage, so x
      /// and y are read for the same rows and species.
      /// </summary>
      private Column createXAxisColumnForClassDiagram(XAxisColumnType xAxisType, Column yAxisColumn)
      {
         PropertyInfo propertyX;
         Type typeForestData = typeof(ForestData);

         if (xAxisType == XAxisColumnType.AgeClass) {
            propertyX = typeForestData.GetProperty(PropertyNameMeanAgeTotal);
         } else  {
            propertyX = typeForestData.GetProperty(PropertyNameMeanDiameterDgv);
         }

         Column col = new Column(propertyX, yAxisColumn.Species, yAxisColumn.TreatmentUnitResultType, false);

         return col;
      }


      /// <summary>
      /// Adds one curve of the given chart type to the pane; any chart type not listed here adds
      /// nothing.
      /// </summary>
      protected void AddPaneItem(GraphPane pane, ChartType chartType, string label, PointPairList ppList, ColorsAndSymbols colorAndSymbol, bool customFill)
      {
            switch (chartType)
            {
               case (ChartType.Bar):
               case ChartType.StackedBar:
                  BarItem bi = pane.AddBar(label, ppList, colorAndSymbol.Color);
                  if (customFill)
                     bi.Bar.Fill = new Fill(colorAndSymbol.Color);
                  break;
               case ChartType.Scatter:
               {
                  LineItem li = pane.AddCurve(label, ppList, colorAndSymbol.Color, colorAndSymbol.SymbolType);
                  // Scatter curves show symbols only, with the connecting line hidden.
                  li.Line.IsVisible = false;
                  li.Symbol.Border.IsVisible = true;
                  if (colorAndSymbol.FillSymbol)
                     li.Symbol.Fill = new Fill(colorAndSymbol.Color);
               }
                  break;
               case ChartType.Line:
               {
                  LineItem li = pane.AddCurve(label, ppList, colorAndSymbol.Color, colorAndSymbol.SymbolType);
                  li.Line.Style = colorAndSymbol.LineStyle;
                  // A plain dashed style is replaced by a custom dash of 8 on and 10 off.
                  if (colorAndSymbol.LineStyle == DashStyle.Dash)
                  {
                     li.Line.Style = DashStyle.Custom;
                     li.Line.DashOn = 8;
                     li.Line.DashOff = 10;
                  }
                  li.Symbol.Border.IsVisible = true;
                  if (colorAndSymbol.FillSymbol)
                     li.Symbol.Fill = new Fill(colorAndSymbol.Color);
               }
                  break;
            }
      }


      /// <summary>
      /// Bar layout is set after all curves are in, as it applies to the whole pane: Bar clusters
      /// the bars side by side and StackedBar overlays them at each x, sorted by value.
      /// </summary>
      protected void SetPaneItemType(GraphPane pane, ChartType chartType)
      {
         switch (chartType)
         {
            case ChartType.Bar:             
               pane.BarSettings.Type = BarType.Cluster;
               break;
            case ChartType.StackedBar:
               pane.BarSettings.Type = BarType.SortedOverlay;

                  break;
            case ChartType.Scatter:
               break;
            case ChartType.Line:
            default:

               break;
         }
      }

      private void initExcelContextMenu()
      {
         // The menu item is shown only when the Excel ProgID is registered on this machine
         // (Mono has no COM activation and throws instead: no Excel there either).
         Type type;
         try { type = Type.GetTypeFromProgID("Excel.Application"); }
         catch (NotImplementedException) { type = null; }
         _excelInstalled = (type != null);

         openInExcelToolStripMenuItem.Visible = _excelInstalled;
         zedGraphControl1.ContextMenuBuilder += new ZedGraphControl.ContextMenuBuilderEventHandler(BuildContextMenu);
      }

      /// <summary>
      /// Exports the control's current GraphPane, the one ZedGraph reports as its main pane.
      /// </summary>
      private void openInExcelToolStripMenuItem_Click(object sender, EventArgs e)
      {
         ExcelChartHandler.OpenChartInExcel(zedGraphControl1.GraphPane);
      }

      /// <summary>
      /// Besides the designer components, the project event handler is removed here so that a
      /// disposed control no longer receives change events from the project.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         if (disposing && _project != null)
            _project.PropertyChanged -= new PropertyChangedEventHandler(_project_PropertyChanged);
         base.Dispose(disposing);
      }

      /// <summary>
      /// Designer setup: creates the chart and the context menu with its Excel item, applies their
      /// layout from resources and wires the click and load handlers.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagramControl));
         this.zedGraphControl1 = new ZedGraphControl();
         this.contextMenuStrip1 = new ContextMenuStrip(this.components);
         this.openInExcelToolStripMenuItem = new ToolStripMenuItem();
         this.contextMenuStrip1.SuspendLayout();
         this.SuspendLayout();
         // 
         // zedGraphControl1
         // 
         resources.ApplyResources(this.zedGraphControl1, "zedGraphControl1");
         this.zedGraphControl1.ContextMenuStrip = this.contextMenuStrip1;
         this.zedGraphControl1.Name = "zedGraphControl1";
         this.zedGraphControl1.ScrollGrace = 0;
         this.zedGraphControl1.ScrollMaxX = 0;
         this.zedGraphControl1.ScrollMaxY = 0;
         this.zedGraphControl1.ScrollMaxY2 = 0;
         this.zedGraphControl1.ScrollMinX = 0;
         this.zedGraphControl1.ScrollMinY = 0;
         this.zedGraphControl1.ScrollMinY2 = 0;
         this.zedGraphControl1.UseExtendedPrintDialog = true;
         // 
         // contextMenuStrip1
         // 
         resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
         this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            this.openInExcelToolStripMenuItem});
         this.contextMenuStrip1.Name = "contextMenuStrip1";
         // 
         // openInExcelToolStripMenuItem
         // 
         resources.ApplyResources(this.openInExcelToolStripMenuItem, "openInExcelToolStripMenuItem");
         this.openInExcelToolStripMenuItem.Name = "openInExcelToolStripMenuItem";
         this.openInExcelToolStripMenuItem.Click += new EventHandler(this.openInExcelToolStripMenuItem_Click);
         // 
         // DiagramControl
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = AutoScaleMode.Font;
         this.Controls.Add(this.zedGraphControl1);
         this.Name = "DiagramControl";
         this.Load += new EventHandler(this.DiagramControl_Load);
         this.contextMenuStrip1.ResumeLayout(false);
         this.ResumeLayout(false);
      }

   }
}
