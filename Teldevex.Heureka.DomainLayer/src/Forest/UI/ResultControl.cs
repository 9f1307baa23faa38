/*
 * Builds a check-box tree of result variables from a ResultCollection and turns the user's checks
 * back into ResultProperty values. BuildTree clears the tree and adds, for each result type, a
 * type node, optional Before/After nodes, category nodes, property nodes and species-group
 * children; each node is tagged with a NodeTag, a PropertyInfo, a SpeciesGroupCode or a marker
 * string. Every check change passes BeforeCheck, which can veto it, and AfterCheck, which spreads
 * it to the children, recomputes the parents' tri-states and raises SelectionChanged. The getters
 * walk the tree to read the checks, and CheckProperty, preset loading and the search box find
 * nodes by their tag. BuildTree reads ResultVariables, Properties and Types, so set those first.
 */
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI.SearchAndFiltering;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.UserDefined;
using Teldevex.Heureka.DomainLayer.UserMortality;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EventArgs = System.EventArgs;
using ComponentResourceManager = System.ComponentModel.ComponentResourceManager;
using CheckState = Crownwood.DotNetMagic.Controls.CheckState;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    public class ResultControl : UserControl
    {
        /// <summary>
        /// Properties of these types skip the included-properties filter in loadProperties, so they
        /// are listed even when BuildTree got a list of database names.
        /// </summary>
        private static readonly Type[] _alwaysIncludedTypes = new[]
            {
                typeof(TreatmentUnit),
                typeof(StandObjectData),
                typeof(SiteData),
                typeof(TreatmentUnitExternalData)
            };

        /// <summary>
        /// Holds the nodes of UserResultData properties; loadProperties refills it and
        /// RefreshUserNodeNames renames, reorders, shows or hides them.
        /// </summary>
        private List<Node> _userNodes;
        /// <summary>
        /// Tag of the extra species child that stands for user-defined species groups; findNode
        /// finds it by comparing the tag with this string.
        /// </summary>
        private const string USR_DEF_SPECIESGROUPS = "USERSPECIESGROUPS";
        /// <summary>
        /// Gray is both the look of a disabled node and the test for one: GetAllEnabledTypes and
        /// updateCheckStateRecursive compare ForeColor with this value.
        /// </summary>
        private static readonly Color DisabledColor = Color.Gray;

        /// <summary>
        /// Tag of a type node or a Before/After node. It carries the result type, and optionally
        /// the treatment-unit result type that applies to the property nodes below it.
        /// </summary>
        protected class NodeTag
        {
            public Type ResultType
            {
                get;
                private set;
            }

            /// <summary>
            /// Null on a type node that has Before and After children; in that case the children
            /// carry the value and getPropertyNodes keeps the value it inherited.
            /// </summary>
            public TreatmentUnitResultType? TreatmentUnitResultType
            {
                get;
                private set;
            }

            public NodeTag(Type resultType, TreatmentUnitResultType? tuResultType)
            {
                ResultType = resultType;
                TreatmentUnitResultType = tuResultType;
            }
        }

        private const string _relativeResultVariableSettingsFolder = "Result Variable Settings";
        private const string _resultVariableSettingsExtension = "Hrvs";
        /// <summary>
        /// Common directory from the application settings; preset files go in a subfolder of it,
        /// and isDirectoryValid refuses to work when it is missing or blank.
        /// </summary>
        private readonly string _commonFolder;

        /// <summary>
        /// Database names that limit which properties and species are listed; null means no limit,
        /// and BuildTree stores null for an empty list too.
        /// </summary>
        private ICollection<string> _includedProperties;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip1;
        protected TreeControl resultTypeTreeControl;
        protected ContextMenuStrip contextMenuStrip1;
        protected ToolStripMenuItem _helpToolStripMenuItem;

        private event EventHandler _selectionChanged;
        /// <summary>
        /// Source of the types, categories and properties the tree is built from; the Properties,
        /// Types and ShowOnlyGeneratedResults properties read and write straight through to it.
        /// </summary>
        protected ResultCollection _resultCollection = new ResultCollection();

        [Description("Occurs when the selected properties has changed")]
        [Category("Heureka")]
        public event EventHandler SelectionChanged
        {
            add
            {
                _selectionChanged += value;
            }
            remove
            {
                _selectionChanged -= value;
            }
        }

        /// <summary>
        /// The setter swaps the whole collection, so values set earlier through Properties, Types
        /// or ShowOnlyGeneratedResults stay with the old object; set this first.
        /// </summary>
        public ResultCollection ResultVariables
        {
            get
            {
                return _resultCollection;
            }
            set
            {
                _resultCollection = value;
            }
        }

        public enum SelectionMode
        {
            // Result types are selected
            [Description("Result types are selected")]
            Types = 0,

            // Multiple properties can be selected
            [Description("Multiple properties can be selected")]
            MultipleProperties = 1,

            // A single property, possibly including one or more specises, can be selected
            [Description("A single property, possibly including one or more specises, can be selected")]
            SingleProperty = 2
        }

        /// <summary>
        /// SingleProperty gives types, Before/After and categories normal (non-three-state) boxes,
        /// which BeforeCheck then refuses, and lets only one property node stay checked.
        /// </summary>
        [Description("The type of selection to use")]
        [Category("Heureka")]
        [DefaultValue(SelectionMode.SingleProperty)]
        public SelectionMode Mode
        {
            get;
            set;
        } = SelectionMode.SingleProperty;

        private Node _selectedPropertyNode;
        private Node _lastNodeChecked;
        private bool _refreshOnLoad;
        private HeurekaToolStripSearchBox _searchSettingsSearchBox;
        private string _lastSearchText;

        public ResultControl()
        {
            // Must run first: addToolStrip looks through the Controls that InitializeComponent
            // adds.
            InitializeComponent();

            _userNodes = new List<Node>();

            _commonFolder = AppSettingsManager.Settings<DirectorySettings>().GetCommonDirectory();
            // Parent is still null while the constructor runs, so the search for the host form
            // waits until Load.
            Load += OnLoad;
            addToolStrip();
        }

        private void OnLoad(object sender, EventArgs eventArgs)
        {
            addHelpButtonToParentForm();
        }

        public TreeControl TreeControl => resultTypeTreeControl;
        public ISimulation SelectedSimulation
        {
            get;
            set;
        }

        public IOptimization SelectedOptimization
        {
            get;
            set;
        }

        [Description("Type of properties to include")]
        [Category("Heureka")]
        [DefaultValue(ResultCollection.AllowedProperties.Default)]
        public ResultCollection.AllowedProperties Properties
        {
            get
            {
                return _resultCollection.IncludedProperties;
            }
            set
            {
                _resultCollection.IncludedProperties = value;
            }
        }

        [Description("Result types to include")]
        [Category("Heureka")]
        [TypeConverter(typeof(FlagsEnumConverter))]
        [DefaultValue(ResultCollection.AllowedTypes.TreatmentResults)]
        public ResultCollection.AllowedTypes Types
        {
            get
            {
                return _resultCollection.IncludedTypes;
            }
            set
            {
                _resultCollection.IncludedTypes = value;
            }
        }

        /// <summary>
        /// When true, properties marked MandatoryProperty are checked, grayed out and protected
        /// against unchecking by BeforeCheck and checkAllNodesInCollection.
        /// </summary>
        public bool AbideMandatoryProperty
        {
            get;
            set;
        }

        public string[] UserDefinedColumnAlias
        {
            get;
            set;
        }

        [Browsable(false)]
        public bool ShowOnlyGeneratedResults
        {
            get
            {
                return _resultCollection.ShowOnlyGeneratedResults;
            }
            set
            {
                _resultCollection.ShowOnlyGeneratedResults = value;
            }
        }

        public bool SearchBarFocused => _searchSettingsSearchBox?.Focused ?? false;

        /// <summary>
        /// Adds to the list already kept for the type and skips any PropertyInfo it already
        /// contains; for a new type it stores a copy of the given list, so later changes to the
        /// caller's list are not seen.
        /// </summary>
        public void AddCustomDisplayProperties(Type type, IList<PropertyInfo> properties)
        {
            if (_resultCollection.CustomProperties.TryGetValue(type, out var existing))
            {
                foreach (PropertyInfo pi in properties)
                {
                    if (!existing.Contains(pi))
                    {
                        existing.Add(pi);
                    }
                }
            }
            else
            {
                List<PropertyInfo> newList = new List<PropertyInfo>();
                foreach (PropertyInfo pi in properties)
                {
                    newList.Add(pi);
                }
                _resultCollection.CustomProperties.Add(type, newList);
            }
        }

        /// <summary>
        /// A read-only wrapper around the live filter list, so it shows later AddPropertyFilter
        /// calls but cannot be changed through this property.
        /// </summary>
        [Browsable(false)]
        public IList<Type> PropertyFilter
        {
            get
            {
                return new System.Collections.ObjectModel.ReadOnlyCollection<Type>(_resultCollection.PropertyFilter);
            }
        }

        [Description("Show nodes for results after treatment in treeview")]
        [Category("Heureka")]
        [DefaultValue(false)]
        public bool ShowAfterResults
        {
            get;
            set;
        }

        [Browsable(false)]
        public bool MultipleSimulations
        {
            get;
            set;
        }

        public bool AlwaysShowUserResults
        {
            get;
            set;
        }

        public void AddPropertyFilter(Type t)
        {
            _resultCollection.PropertyFilter.Add(t);
        }

        public void UncheckAllNodes()
        {
            // Only the root nodes are set directly here; anything below them changes only through
            // the tree's check events.
            checkAllNodesInCollection(resultTypeTreeControl.Nodes, false);
        }

        /// <summary>
        /// Sets Checked on the nodes of this collection only, not on their children. When
        /// unchecking with AbideMandatoryProperty, a mandatory property is set back to checked
        /// straight away.
        /// </summary>
        private void checkAllNodesInCollection(NodeCollection nodes, bool check)
        {

            foreach (Node node in nodes)
            {
                node.Checked = check;
                if (!check && AbideMandatoryProperty && isMandatory(node))
                {
                    node.Checked = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree. The steps run in this order: record the simulation and
        /// optimization, store the name filter, load every type, rename the user result nodes if
        /// any were loaded, remove empty containers, clear the selection, and collapse.
        /// </summary>
        public void BuildTree(ICollection<string> includedProperties = null, ISimulation simulation = null, IOptimization optimization = null)
        {
            SelectedSimulation = simulation;
            SelectedOptimization = optimization;

            if (includedProperties != null && includedProperties.Count > 0)
            {
                _includedProperties = includedProperties;
            }
            else
            {
                _includedProperties = null;
            }
            // All previous nodes, check states and visibility are lost here; any earlier
            // CheckProperty calls must be repeated after a rebuild.
            resultTypeTreeControl.Nodes.Clear();
            foreach (Type type in _resultCollection.Types.Keys)
            {
                loadResult(type, _resultCollection.UserDefinedSpeciesGroups);
            }

            // Set by loadProperties when UserResultData nodes were created; without this refresh
            // they would keep their generic property names.
            if (_refreshOnLoad)
            {
                RefreshUserNodeNames();
            }
            removeEmptyNodes();
            deselectFirstNode();
            CollapseAll();
        }

        /// <summary>
        /// Removes or hides containers with nothing under them, working bottom-up. It never runs in
        /// Types mode, where type nodes have no children.
        /// </summary>
        private void removeEmptyNodes(Node n = null)
        {
            if (Mode == SelectionMode.Types)
            {
                return;
            }
            NodeCollection collection = n == null ? TreeControl.Nodes : n.Nodes;
            // Walks backwards so RemoveAt does not shift the nodes not yet visited, and recurses
            // first so a child that is emptied can be removed before its parent is judged.
            for (int i = collection.Count - 1; i >= 0; i--)
            {
                var node = collection[i];
                removeEmptyNodes(node);
                // Property nodes and their species children are never removed here, even when they
                // have no children.
                if (node.Tag is PropertyInfo)
                {
                    continue;
                }
                if (node.Parent != null && node.Parent.Tag is PropertyInfo)
                {
                    continue;
                }

                // A container with no children at all is deleted, for example a category whose
                // properties were all filtered out by the name list.
                if (node.Nodes.Count == 0)
                {
                    collection.RemoveAt(i);
                    continue;
                }
                // A container whose children are all hidden is kept but hidden and unchecked; for
                // example, hidden user result nodes leave their category invisible.
                bool visible = node.Nodes.Cast<Node>().Count(x => x.Visible) > 0;
                try
                {
                    node.Visible = visible;
                    if (!visible)
                    {
                        node.Checked = false;
                    }
                }
                catch (ArgumentOutOfRangeException) { }
            }
        }

        /// <summary>
        /// When nothing is selected, selects and then deselects the first root node, so the tree
        /// ends up with no selected node.
        /// </summary>
        private void deselectFirstNode()
        {
            if (resultTypeTreeControl.Nodes.Count > 0 && resultTypeTreeControl.SelectedNodes.Count == 0)
            {
                resultTypeTreeControl.Nodes[0].Select();
                resultTypeTreeControl.Nodes[0].Deselect();
            }
        }

        /// <summary>
        /// Reads only root nodes with a NodeTag, so in Types mode it returns the checked result
        /// types; deeper checks count only through the root's own check state.
        /// </summary>
        public List<Type> GetSelectedTypes()
        {
            List<Type> result = new List<Type>();
            // Add selected types
            foreach (Node node in resultTypeTreeControl.Nodes)
            {
                if (node.Checked)
                {
                    var tag = node.Tag as NodeTag;
                    if (tag != null)
                    {
                        result.Add(tag.ResultType);
                    }
                }
            }

            return result;
        }

        public List<Type> GetAllTypes()
        {
            List<Type> result = new List<Type>();
            // Add selected types
            foreach (Node node in resultTypeTreeControl.Nodes)
            {
                var tag = node.Tag as NodeTag;
                if (tag != null)
                {
                    result.Add(tag.ResultType);
                }
            }

            return result;
        }

        /// <summary>
        /// Enabled means the fore color is not DisabledColor; disableNode and
        /// updateCheckStateRecursive are the only places that set it.
        /// </summary>
        public List<Type> GetAllEnabledTypes()
        {
            List<Type> result = new List<Type>();
            // Add selected types
            foreach (Node node in resultTypeTreeControl.Nodes)
            {
                if (node.ForeColor != DisabledColor)
                {
                    var tag = node.Tag as NodeTag;
                    if (tag != null)
                    {
                        result.Add(tag.ResultType);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lists every property in the tree, checked or not, as ResultProperty values. Each
        /// property node is reached under exactly one TreatmentUnitResultType, so looping over all
        /// enum values returns each node once.
        /// </summary>
        public IList<ResultProperty> GetAllResultProperties()
        {
            List<ResultProperty> result = new List<ResultProperty>();

            // We can leave treatmentUnitResultType blank
            foreach (TreatmentUnitResultType type in Enum.GetValues(typeof(TreatmentUnitResultType)))
            {
                foreach (Node node in getPropertyNodes(resultTypeTreeControl.Nodes, type, TreatmentUnitResultType.Treatment))
                {
                    // Skip user results that are not visible from initial name check
                    PropertyInfo pi = (PropertyInfo)node.Tag;
                    // User result nodes hidden by RefreshUserNodeNames have no definition and are
                    // left out; other hidden nodes, such as ones hidden by search, are still
                    // returned.
                    if (pi.DeclaringType == typeof(UserResultData) && !node.Visible)
                    {
                        continue;
                    }

                    // Add property
                    if (pi.PropertyType != typeof(SpeciesCollection))
                    {
                        if (pi.DeclaringType == typeof(StandObjectData))
                        {
                            // StandObjectData properties are built with the
                            // ResultProperty.CreateResultProperty factory from type and name; all
                            // others use the constructor with the treatment-unit result type.
                            result.Add(ResultProperty.CreateResultProperty(pi.DeclaringType, pi.Name, new SpeciesGroupCode[] { }));
                        }
                        else
                        {
                            result.Add(new ResultProperty(pi, type, new SpeciesGroupCode[] { }));
                        }
                    }

                    // A species-collection property yields one entry holding all of its
                    // SpeciesGroupCode children. The user-defined group child has a string tag and
                    // is left out, and a property with no species children yields nothing.
                    if (pi.PropertyType == typeof(SpeciesCollection))
                    {
                        List<SpeciesGroupCode> species = new List<SpeciesGroupCode>();

                        foreach (Node child in node.Nodes)
                        {
                            if (child.Tag is SpeciesGroupCode)
                            {
                                species.Add((SpeciesGroupCode)child.Tag);
                            }
                        }
                        if (species.Count > 0)
                        {
                            if (pi.DeclaringType == typeof(StandObjectData))
                            {
                                result.Add(ResultProperty.CreateResultProperty(pi.DeclaringType, pi.Name, species.ToArray()));
                            }
                            else
                            {
                                result.Add(new ResultProperty(pi, type, species.ToArray()));
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first entry of GetSelectedResultProperties, in its order, or null when
        /// nothing is selected.
        /// </summary>
        public ResultProperty GetSelectedResultProperty()
        {
            IList<ResultProperty> props = GetSelectedResultProperties();
            if (props.Count > 0)
            {
                return props[0];
            }
            return null;
        }


        /// <summary>
        /// Like GetAllResultProperties, but keeps only selected nodes. For a species property, each
        /// checked SpeciesGroupCode child goes into one entry, and the property node's own state is
        /// ignored.
        /// </summary>
        public IList<ResultProperty> GetSelectedResultProperties()
        {
            List<ResultProperty> result = new List<ResultProperty>();

            // When the tree shows no check states, a node counts as selected when it is the tree's
            // selected node; otherwise its Checked value is used.
            bool checkBoxes = TreeControl.CheckStates == CheckStates.None;

            // We can leave treatmentUnitResultType blank
            foreach (TreatmentUnitResultType type in Enum.GetValues<TreatmentUnitResultType>())
            {
                foreach (Node node in getPropertyNodes(resultTypeTreeControl.Nodes, type, TreatmentUnitResultType.Treatment))
                {
                    // Skip user results that are not visible from initial name check
                    PropertyInfo pi = (PropertyInfo)node.Tag;
                    if (pi.DeclaringType == typeof(UserResultData) && !node.Visible)
                    {
                        continue;
                    }

                    bool selected = false;
                    if (checkBoxes)
                    {
                        selected = node.IsSelected;
                    }
                    else
                    {
                        selected = node.Checked;
                    }
                    if (selected && pi.PropertyType != typeof(SpeciesCollection))
                    {
                        if (pi.DeclaringType == typeof(StandObjectData))
                        {
                            result.Add(ResultProperty.CreateResultProperty(pi.DeclaringType, pi.Name, new SpeciesGroupCode[] { }));
                        }
                        else
                        {
                            result.Add(new ResultProperty(pi, type, new SpeciesGroupCode[] { }));
                        }
                    }

                    if (pi.PropertyType == typeof(SpeciesCollection))
                    {
                        List<SpeciesGroupCode> species = new List<SpeciesGroupCode>();

                        foreach (Node child in node.Nodes)
                        {
                            bool childSelected = false;
                            if (checkBoxes)
                            {
                                childSelected = child.IsSelected;
                            }
                            else
                            {
                                childSelected = child.Checked;
                            }
                            if (childSelected && child.Tag is SpeciesGroupCode)
                            {
                                species.Add((SpeciesGroupCode)child.Tag);
                            }
                        }
                        if (species.Count > 0)
                        {
                            if (pi.DeclaringType == typeof(StandObjectData))
                            {
                                result.Add(ResultProperty.CreateResultProperty(pi.DeclaringType, pi.Name, species.ToArray()));
                            }
                            else
                            {
                                result.Add(new ResultProperty(pi, type, species.ToArray()));
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Groups the checked properties by the result type of their root node;
        /// addSelectedNodesToResults decides, per property node, what is added.
        /// </summary>
        public IDictionary<Type, IList<ResultProperty>> GetSelectedTypesAndResultProperties()
        {
            Dictionary<Type, IList<ResultProperty>> result = new Dictionary<Type, IList<ResultProperty>>();

            // In Types mode the tree holds the types without their properties: a checked type gives
            // each property the control lists for it, a species property for every species group too.
            if (Mode == SelectionMode.Types)
            {
                foreach (Type type in GetSelectedTypes())
                {
                    result[type] = _resultCollection.Types[type].Values.SelectMany(category => category.Values).SelectMany(pi =>
                        (pi.PropertyType == typeof(SpeciesCollection) ? new[] { (SpeciesGroupCode[])Enum.GetValues(typeof(SpeciesGroupCode)) } : new SpeciesGroupCode[0][])
                        .Append(new SpeciesGroupCode[0]).Select(species => ResultProperty.CreateResultProperty(pi.DeclaringType, pi.Name, species))).ToList();
                }
                return result;
            }

            foreach (TreatmentUnitResultType type in (TreatmentUnitResultType[])Enum.GetValues(typeof(TreatmentUnitResultType)))
            {
                foreach (Node node in getPropertyNodes(resultTypeTreeControl.Nodes, type, TreatmentUnitResultType.Treatment))
                {
                    addSelectedNodesToResults(node, result, type);
                }
            }

            return result;
        }

        /// <summary>
        /// Recursion enters only the children of non-species property nodes; the children of
        /// species properties are read below as species codes.
        /// </summary>
        private void addSelectedNodesToResults(Node node, IDictionary<Type, IList<ResultProperty>> results, TreatmentUnitResultType resultType)
        {
            PropertyInfo pi = node.Tag as PropertyInfo;
            if (pi == null)
            {
                return;
            }

            if (node.Nodes.Count > 0 && pi.PropertyType != typeof(SpeciesCollection))
            {
                foreach (Node n in node.Nodes)
                {
                    addSelectedNodesToResults(n, results, resultType);
                }
            }

            // A non-species node that is not checked adds nothing. A species property always goes
            // on, since its own check state is not used.
            if (!node.Checked && pi.PropertyType != typeof(SpeciesCollection))
            {
                return;
            }

            // Search the parents for the type tag
            Node parent = node.Parent;
            if (parent == null)
            {
                return;
            }
            while (parent.Parent != null)
            {
                parent = parent.Parent;
            }
            Type type = (parent.Tag as NodeTag)?.ResultType;
            if (type == null)
            {
                return;
            }

            // Species groups only get an entry if they have at least one child checked.
            bool addProperty = true;
            if (pi.PropertyType == typeof(SpeciesCollection))
            {
                addProperty = false;
                List<SpeciesGroupCode> species = new List<SpeciesGroupCode>();

                foreach (Node child in node.Nodes)
                {
                    if (child.Checked)
                    {
                        object tag = child.Tag;
                        if (tag is SpeciesGroupCode)
                        {
                            var sg = (SpeciesGroupCode)tag;
                            species.Add(sg);
                        }
                    }
                }

                // With at least one checked species, the property gets an entry with those
                // species, and addProperty then adds a second entry without species. A species
                // property with two checked codes thus gives two entries.
                if (species.Count > 0)
                {
                    if (!results.ContainsKey(type))
                    {
                        results.Add(type, new List<ResultProperty>());
                    }
                    if (pi.DeclaringType == typeof(StandObjectData))
                    {
                        results[type].Add(ResultProperty.CreateResultProperty(pi.DeclaringType, pi.Name, species.ToArray()));
                    }
                    else
                    {
                        results[type].Add(new ResultProperty(pi, resultType, species.ToArray()));
                    }
                    addProperty = true;
                }
            }
            if (addProperty)
            {
                if (!results.ContainsKey(type))
                {
                    results.Add(type, new List<ResultProperty>());
                }
                if (pi.DeclaringType == typeof(StandObjectData))
                {
                    results[type].Add(ResultProperty.CreateResultProperty(pi.DeclaringType, pi.Name, new SpeciesGroupCode[] { }));
                }
                else
                {
                    results[type].Add(new ResultProperty(pi, resultType, new SpeciesGroupCode[] { }));
                }
            }
        }

        /// <summary>
        /// The key is the PropertyInfo. A non-species property is added with a null list when its
        /// state is Checked or Indeterminate, and a species property with the list of its checked
        /// species codes.
        /// </summary>
        public IDictionary<PropertyInfo, IList<SpeciesGroupCode>> GetSelectedProperties(TreatmentUnitResultType treatmentUnitResultType)
        {
            Dictionary<PropertyInfo, IList<SpeciesGroupCode>> result = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();

            foreach (Node node in getPropertyNodes(resultTypeTreeControl.Nodes, treatmentUnitResultType, TreatmentUnitResultType.Treatment))
            {
                PropertyInfo pi = (PropertyInfo)node.Tag;
                if (node.CheckState != CheckState.Unchecked && pi.PropertyType != typeof(SpeciesCollection))
                {
                    result.Add(pi, null);
                }

                if (pi.PropertyType.Equals(typeof(SpeciesCollection)))
                {
                    List<SpeciesGroupCode> species = new List<SpeciesGroupCode>();

                    // Check if we have species child nodes
                    foreach (Node child in node.Nodes)
                    {
                        if (child.Checked && child.Tag is SpeciesGroupCode)
                        {
                            species.Add((SpeciesGroupCode)child.Tag);
                        }
                    }

                    if (species.Count > 0)
                    {
                        result.Add(pi, species);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns species-collection properties whose user-defined group child is checked; that
        /// child is the only non-SpeciesGroupCode child loadProperties adds, so each property
        /// appears at most once.
        /// </summary>
        public List<PropertyInfo> GetSelectedPropertiesForUserDefinedSpeciesGroups(TreatmentUnitResultType treatmentUnitResultType)
        {
            List<PropertyInfo> result = new List<PropertyInfo>();

            foreach (Node node in getPropertyNodes(resultTypeTreeControl.Nodes, treatmentUnitResultType, TreatmentUnitResultType.Treatment))
            {
                PropertyInfo pi = (PropertyInfo)node.Tag;
                if (pi.PropertyType.Equals(typeof(SpeciesCollection)))
                {
                    // Check if we have species child nodes
                    foreach (Node child in node.Nodes)
                    {
                        if (child.Checked && !(child.Tag is SpeciesGroupCode))
                        {
                            result.Add(pi);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Depth-first walk that passes the treatment-unit result type down from the nearest
        /// NodeTag that has one, starting from the given current value. It returns the property
        /// nodes whose inherited value equals the desired one. Example: under a type with Before
        /// and After children, properties below the Before node are returned only for Before; under
        /// a single-root type tagged Before, only for Before.
        /// </summary>
        private static List<Node> getPropertyNodes(NodeCollection nodes, TreatmentUnitResultType desiredTreatmentUnitResultType, TreatmentUnitResultType currentTreatmentUnitResultType)
        {
            List<Node> result = new List<Node>();
            foreach (Node node in nodes)
            {
                NodeTag nodeTag = node.Tag as NodeTag;
                if (nodeTag != null)
                {
                    if (nodeTag.TreatmentUnitResultType.HasValue)
                    {
                        currentTreatmentUnitResultType = nodeTag.TreatmentUnitResultType.Value;
                    }
                }
                else if (node.Tag is PropertyInfo && currentTreatmentUnitResultType.Equals(desiredTreatmentUnitResultType))
                {
                    // property
                    result.Add(node);
                }
                // Also recurses into property nodes; their species children have SpeciesGroupCode
                // or string tags and are never collected.
                result.AddRange(getPropertyNodes(node.Nodes, desiredTreatmentUnitResultType, currentTreatmentUnitResultType));
            }
            return result;
        }


        /// <summary>
        /// Finds the first node, depth-first, whose NodeTag has this result type, checks it and
        /// collapses it.
        /// </summary>
        public void CheckType(Type type)
        {
            Node node = findNode(resultTypeTreeControl.Nodes, type);
            if (node != null)
            {
                node.Checked = true;
                node.Collapse();
            }
        }

        /// <summary>
        /// BeforeCheck is detached so its vetoes, for mandatory or non-property nodes, cannot
        /// cancel the forced check state, and AfterCheck so a type node checked in SingleProperty
        /// mode is not taken for the selected property (disableNode sets the whole type itself);
        /// the finally block always reattaches them.
        /// </summary>
        public void DisableType(Type type, bool check)
        {
            try
            {
                resultTypeTreeControl.BeforeCheck -= resultTypeTreeControl_BeforeCheck;
                resultTypeTreeControl.AfterCheck -= resultTypeTreeControl_AfterCheck;
                Node node = findNode(resultTypeTreeControl.Nodes, type);
                disableNode(node, check);
            }
            finally
            {
                resultTypeTreeControl.BeforeCheck += resultTypeTreeControl_BeforeCheck;
                resultTypeTreeControl.AfterCheck += resultTypeTreeControl_AfterCheck;
            }
        }

        public void DisableProperty(PropertyInfo pi, bool check)
        {
            try
            {
                resultTypeTreeControl.BeforeCheck -= resultTypeTreeControl_BeforeCheck;
                Node node = findNode(resultTypeTreeControl.Nodes, pi);
                disableNode(node, check);
            }
            finally
            {
                resultTypeTreeControl.BeforeCheck += resultTypeTreeControl_BeforeCheck;
            }
        }

        /// <summary>
        /// Grays the node and sets its check state, by default on its whole subtree;
        /// updateCheckStateRecursive calls it non-recursively to gray only a parent.
        /// </summary>
        private void disableNode(Node node, bool check, bool recursive = true)
        {
            if (node != null)
            {
                node.ForeColor = DisabledColor;
                node.Checked = check;
                if (recursive)
                {
                    foreach (Node child in node.Nodes)
                    {
                        disableNode(child, check);
                    }
                }
            }
        }

        public void ShowAll()
        {
            hideOrShowNodes(TreeControl.Nodes, true);
        }

        private static void hideOrShowNodes(NodeCollection nodes, bool show)
        {
            foreach (Node node in nodes)
            {
                node.Visible = show;
                hideOrShowNodes(node.Nodes, show);
            }
        }

        /// <summary>
        /// Hides every node, then shows each node that matches a given property together with all
        /// of its ancestors. The user-defined group child is never shown again here, because
        /// findNodes is called with false.
        /// </summary>
        public void Hide(IList<ResultProperty> propertiesToShow)
        {
            hideOrShowNodes(TreeControl.Nodes, false);

            foreach (ResultProperty resProp in propertiesToShow)
            {
                foreach (Node node in findNodes(resProp, false))
                {
                    node.Visible = true;

                    // Make parents visible
                    for (Node parent = node.Parent; parent != null; parent = parent.Parent)
                    {
                        parent.Visible = true;
                    }
                }
            }
        }
        public void CollapseAll()
        {
            TreeControl.CollapseAll();
        }

        /// <summary>
        /// Without species, checks the property node itself; with species, checks one species child
        /// per code. CheckProperty then handles each node on its own.
        /// </summary>
        public void CheckProperty(ResultProperty property, bool select = false)
        {
            if (property == null)
            {
                return;
            }
            if (property.Species == null || property.Species.Count == 0)
            {
                CheckProperty(property.Property, property.TreatmentUnitResultType, null, false, select);
                return;
            }
            foreach (SpeciesGroupCode sp in property.Species)
            {
                CheckProperty(property.Property, property.TreatmentUnitResultType, sp, false, select);
            }
        }

        /// <summary>
        /// Checks leaf property nodes and species children whose database name is in the list,
        /// working from every root node.
        /// </summary>
        public void CheckPropertiesFromDbNameList(ICollection<string> dbNames, bool collapse = true)
        {
            foreach (Node node in TreeControl.Nodes)
            {
                CheckPropertiesInNode(node, dbNames);
            }

            if (collapse)
            {
                CollapseAll();
            }
        }

        /// <summary>
        /// parentName carries the database name of the nearest PropertyInfo ancestor, so a species
        /// child is matched as that name plus a dot plus the enum name of its code. Only property
        /// nodes with no children are matched by their own name.
        /// </summary>
        public void CheckPropertiesInNode(Node node, ICollection<string> dbNames, string parentName = null)
        {
            string dbName = null;
            if (node.Tag is PropertyInfo)
            {
                dbName = ResultHandling.PropertyInfoDbNameExtension.DbName((PropertyInfo)node.Tag);
                if (dbNames.Contains(dbName) && node.Nodes.Count == 0)
                {
                    node.Checked = true;
                    updateCheckState(node);
                }
            }

            if (node.Tag is Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode && parentName != null)
            {
                Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode sp = (Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode)node.Tag;
                string speciesDbName = parentName + "." + Enum.GetName(typeof(Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode), sp);
                if (dbNames.Contains(speciesDbName))
                {
                    node.Checked = true;
                    updateCheckState(node);
                }
            }

            foreach (Node child in node.Nodes)
            {
                CheckPropertiesInNode(child, dbNames, dbName);
            }
        }

        /// <summary>
        /// Finds the type node by the declaring type, then the node under which the property is
        /// looked for, then the property. For a species property it checks the species or
        /// user-defined group child; for any other property it checks the property node. The
        /// checked node then goes through afterCheck.
        /// </summary>
        public void CheckProperty(PropertyInfo pi, TreatmentUnitResultType treatmentUnitResultType, SpeciesGroupCode? species, bool userDefSpeciesGroup, bool select = false)
        {
            Node nodeToUpdate = null;
            if (pi == null)
            {
                return;
            }

            Node typeNode = findNode(resultTypeTreeControl.Nodes, pi.DeclaringType);

            if (typeNode != null)
            {
                NodeTag typeNodeTag = typeNode.Tag as NodeTag;
                // The search starts at the type node itself when initial results are shown, when
                // the wanted value is neither Before nor After, or when the type node's own tag
                // already has that value. Otherwise it starts at the child Before/After node with
                // that value. findNode is depth-first, so from a type node with Before and After
                // children the property under Before is found first.
                Node treatmentUnitResultTypeNode =
                    _resultCollection.InitialResults || !(treatmentUnitResultType == TreatmentUnitResultType.Before || treatmentUnitResultType == TreatmentUnitResultType.After)
                    || typeNodeTag != null && typeNodeTag.TreatmentUnitResultType == treatmentUnitResultType
                    ? typeNode : findNode(typeNode.Nodes, treatmentUnitResultType);

                if (treatmentUnitResultTypeNode != null)
                {
                    Node propertyNode = findNode(treatmentUnitResultTypeNode.Nodes, pi);

                    if (propertyNode != null)
                    {
                        if (pi.PropertyType.Equals(typeof(SpeciesCollection)))
                        {
                            Node speciesNode = null;
                            if (species != null)
                            {
                                speciesNode = findNode(propertyNode.Nodes, species);
                            }
                            else if (userDefSpeciesGroup)
                            {
                                speciesNode = findNode(propertyNode.Nodes, USR_DEF_SPECIESGROUPS);
                            }
                            if (speciesNode != null)
                            {
                                speciesNode.Checked = true;
                                nodeToUpdate = speciesNode;
                            }
                        }
                        else
                        {
                            propertyNode.Checked = true;
                            nodeToUpdate = propertyNode;
                        }
                        if (select)
                        {
                            propertyNode.Select();
                        }
                    }
                }
            }

            if (nodeToUpdate != null)
            {
                // Calling afterCheck directly gives a programmatic check the same spreading,
                // parent update and SelectionChanged event as a user click.
                afterCheck(nodeToUpdate);
                if (Mode == SelectionMode.SingleProperty)
                {
                    updateSelectedPropertyNode(nodeToUpdate);
                }
            }
        }

        /// <summary>
        /// Depth-first search that returns the first node matching the tag. A NodeTag matches a
        /// wanted Type by ResultType and a wanted TreatmentUnitResultType by its value; a
        /// PropertyInfo matches by equality. Any other tag matches by Equals or by equal ToString
        /// text, which is how the USR_DEF_SPECIESGROUPS string and SpeciesGroupCode values are
        /// found.
        /// </summary>
        private static Node findNode(NodeCollection nodes, object tagToFind)
        {
            foreach (Node node in nodes)
            {
                string s = string.Empty;
                if (node.Tag != null)
                {
                    s = node.Tag.ToString();
                }

                if (node.Tag is NodeTag nodeTag && (
                    tagToFind is Type && (Type)tagToFind == nodeTag.ResultType
                    || tagToFind is TreatmentUnitResultType && (TreatmentUnitResultType)tagToFind == nodeTag.TreatmentUnitResultType))
                {
                    return node;
                }

                if (node.Tag is PropertyInfo && tagToFind is PropertyInfo && node.Tag.Equals(tagToFind))
                {
                    return node;
                }

                if (tagToFind.Equals(node.Tag) || tagToFind?.ToString() == s)
                {
                    return node;
                }

                Node childNode = findNode(node.Nodes, tagToFind);
                if (childNode != null)
                {
                    return childNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the nodes that show a ResultProperty: the property node itself, or for species
        /// properties either the user-defined group child or the children for the listed species.
        /// It returns an empty list at the first step that finds nothing.
        /// </summary>
        private IList<Node> findNodes(ResultProperty resultProperty, bool usrDefSpeciesGroup)
        {
            List<Node> nodes = new List<Node>();

            if (resultProperty == null || resultProperty.Property == null)
            {
                return nodes;
            }

            Node typeNode = findNode(resultTypeTreeControl.Nodes, resultProperty.Property.DeclaringType);
            if (typeNode == null)
            {
                return nodes;
            }

            // After searches for an After node below the type node; Before, and every other value,
            // start from the type node itself.
            Node treatmentUnitResultTypeNode = resultProperty.TreatmentUnitResultType == TreatmentUnitResultType.Before || resultProperty.TreatmentUnitResultType == TreatmentUnitResultType.After
                ? findNode(typeNode.Nodes, resultProperty.TreatmentUnitResultType) : typeNode;
            if (resultProperty.TreatmentUnitResultType == TreatmentUnitResultType.Before)
            {
                treatmentUnitResultTypeNode = typeNode;
            }
            if (treatmentUnitResultTypeNode == null)
            {
                return nodes;
            }

            Node propertyNode = findNode(treatmentUnitResultTypeNode.Nodes, resultProperty.Property);
            if (propertyNode == null)
            {
                return nodes;
            }

            if (resultProperty.Property.PropertyType == typeof(SpeciesCollection))
            {
                // check user def species group
                if (usrDefSpeciesGroup)
                {
                    Node speciesNode = findNode(propertyNode.Nodes, USR_DEF_SPECIESGROUPS);
                    if (speciesNode != null)
                    {
                        nodes.Add(speciesNode);
                    }
                    return nodes;
                }

                if (resultProperty.Species == null)
                {
                    return nodes;
                }

                foreach (SpeciesGroupCode sp in resultProperty.Species)
                {
                    Node speciesNode = findNode(propertyNode.Nodes, sp);
                    if (speciesNode != null)
                    {
                        nodes.Add(speciesNode);
                    }
                }
                return nodes;
            }

            nodes.Add(propertyNode);
            return nodes;
        }

        /// <summary>
        /// Adds one result type to the tree, unless the collection's flags or the type's
        /// TreatmentUnitResultAttribute exclude it. It builds the root node, optional Before/After
        /// nodes and category nodes, then fills them through loadProperties.
        /// </summary>
        private void loadResult(Type type, bool userDefinedSpeciesGroups)
        {
            TreatmentUnitResultAttribute att = type.GetCustomAttribute<TreatmentUnitResultAttribute>();

            // The heading comes from the TreatmentUnitResultAttribute description, then from a
            // DescriptionAttribute, then from the type name.
            string headingName;
            if (att != null)
            {
                headingName = att.Description;
            }
            else
            {
                DescriptionAttribute descriptionAtt = (DescriptionAttribute)Attribute.GetCustomAttribute(type, typeof(DescriptionAttribute));
                headingName = descriptionAtt == null ? type.Name : descriptionAtt.Description;
            }

            if (att != null)
            {
                // A treatment result is skipped when treatment results are off, unless initial
                // results are on and the attribute allows it in the initial state.
                if (!_resultCollection.TreatmentResults && att.TreatmentResult && (!_resultCollection.InitialResults || !att.IncludeInInitialState))
                {
                    return;
                }

                if (!_resultCollection.ClassDistributedResults && att.ClassDistributedResultRows)
                {
                    // Class-distributed types are skipped when they are turned off; only
                    // MortalityPerDiameterClassData stays, and only when user mortality classes
                    // are included.
                    if (type != typeof(MortalityPerDiameterClassData) || !_resultCollection.IncludeUserMortalityClasses)
                    {
                        return;
                    }
                }

                if (!_resultCollection.SingleResults && att.SingleResult)
                {
                    return;
                }

                if (!att.UserSelectable)
                {
                    return;
                }

                if (!att.GeneratedResult && ShowOnlyGeneratedResults)
                {
                    return;
                }
            }

            Node node = new Node(headingName);
            int i = 0;
            // Inserts the root in heading order using string.CompareTo, which depends on the
            // culture; category nodes use insertNodeSorted, which compares ordinally.
            for (; i < resultTypeTreeControl.Nodes.Count; i++)
            {
                if (resultTypeTreeControl.Nodes[i].Text.CompareTo(node.Text) >= 0)
                {
                    break;
                }
            }
            resultTypeTreeControl.Nodes.Insert(i, node);

            if (Mode == SelectionMode.SingleProperty)
            {
                node.CheckStates = NodeCheckStates.Normal;
            }

            // In Types mode a type is a single node, tagged with its type, without children, and
            // removeEmptyNodes leaves it in place.
            if (Mode == SelectionMode.Types)
            {
                node.Tag = new NodeTag(type, null);
                return;
            }

            List<Node> rootNodes = new List<Node>();

            // Types without the attribute, treatment results, and every type when treatment
            // results are off get one root. Its tag is After for the first two cases and Before
            // otherwise.
            if (att == null || att.TreatmentResult || _resultCollection.TreatmentResults == false)
            {
                rootNodes.Add(node);
                node.Tag = new NodeTag(type, (att == null || att.TreatmentResult) ? TreatmentUnitResultType.After : TreatmentUnitResultType.Before);
            }
            else
            {
                // Otherwise the type gets Before and After children that hold the properties. The
                // type node's tag then carries no result type, and getPropertyNodes takes the
                // value from the children.
                if (!_resultCollection.InitialResults && (ShowAfterResults || att.IncludeAfterInAllApplications))
                {
                    addBeforeAfterNode(node, rootNodes, type, TreatmentUnitResultType.Before);
                    addBeforeAfterNode(node, rootNodes, type, TreatmentUnitResultType.After);
                    node.Tag = new NodeTag(type, null);
                }
                else
                {
                    rootNodes.Add(node);
                    node.Tag = new NodeTag(type, (att == null || att.TreatmentResult) ? TreatmentUnitResultType.After : TreatmentUnitResultType.Before);
                }
            }

            // Categories are keyed by name; the empty key puts its properties straight under the
            // root node instead of under a category node.
            SortedDictionary<string, SortedList<string, PropertyInfo>> properties = _resultCollection.Types[type];

            foreach (Node rootNode in rootNodes)
            {
                foreach (string s in properties.Keys)
                {
                    Node category;
                    if (s.Length == 0)
                    {
                        category = rootNode;
                    }
                    else
                    {
                        category = new Node(s);

                        insertNodeSorted(category, rootNode.Nodes);

                        if (Mode == SelectionMode.SingleProperty)
                        {
                            category.CheckStates = NodeCheckStates.Normal;
                        }
                    }

                    loadProperties(properties[s].Values, userDefinedSpeciesGroups, category, type);
                }
            }
        }

        /// <summary>
        /// Inserts before the first node whose text is ordinally equal or greater. Example: for "B"
        /// in [A, C] it stops at index 1, giving [A, B, C].
        /// </summary>
        private void insertNodeSorted(Node categoryNode, NodeCollection nodes)
        {
            int i = 0;
            for (; i < nodes.Count; i++)
            {
                if (string.Compare(categoryNode.Text, nodes[i].Text, StringComparison.Ordinal) <= 0)
                    break;
            }
            nodes.Insert(i, categoryNode);
        }

        /// <summary>
        /// Builds property nodes, and species children for species collections, under parentNode,
        /// ordered by display name. It applies the name filter, marks mandatory nodes and records
        /// user result nodes.
        /// </summary>
        private void loadProperties(IList<PropertyInfo> properties, bool userDefinedSpeciesGroups, Node parentNode, Type parentType)
        {
            if (properties.Any((x) => x.DeclaringType == typeof(UserResultData)))
            {
                // _userNodes is reset for each list that holds UserResultData properties, so it
                // keeps the nodes of the last such list loaded.
                _userNodes.Clear();
            }

            bool refreshOnLoad = false;

            // Function to get display name from property
            Func<PropertyInfo, string> getDisplayName = p =>
            {
                var attr = p.GetAttribute<DisplayNameAttribute>();
                return attr != null ? attr.DisplayName : p.Name;
            };

            foreach (PropertyInfo pi in properties.OrderBy(getDisplayName))  //order properties from display name
            {
                // A property is listed when there is no name filter, when its database name is in
                // the filter, when it is a species collection (its species are filtered below), or
                // when its type is in _alwaysIncludedTypes. Additional key columns are always left
                // out.
                if ((_includedProperties == null || _includedProperties.Contains(ResultHandling.PropertyInfoDbNameExtension.DbName(pi)) || pi.PropertyType == typeof(SpeciesCollection) || _alwaysIncludedTypes.Contains(parentType))
                    && ((TreatmentUnitResultAdditionalKeyColumnAttribute)Attribute.GetCustomAttribute(pi, typeof(TreatmentUnitResultAdditionalKeyColumnAttribute), false))?.IsAdditionalKeyColumn != true)
                {
                    DescriptionAttribute descriptionAtt = (DescriptionAttribute)Attribute.GetCustomAttribute(pi, typeof(DescriptionAttribute));
                    DisplayNameAttribute displayNameAtt = (DisplayNameAttribute)Attribute.GetCustomAttribute(pi, typeof(DisplayNameAttribute));

                    UnitAttribute unitAttribute = (UnitAttribute)Attribute.GetCustomAttribute(pi, typeof(UnitAttribute));

                    Node node = new Node();
                    string displayName = displayNameAtt == null ? pi.Name : displayNameAtt.DisplayName;

                    // If user results
                    if (UserDefinedColumnAlias != null && parentType == typeof(StandObjectData) && displayName.StartsWith("UserDefined")
                        && int.TryParse(displayName.Substring(11), out int index) && index <= UserDefinedColumnAlias.Length)
                    {
                        string name = UserDefinedColumnAlias[index - 1];
                        if (name != null) // Empty column names are null rather than ""
                        {
                            displayName = name;
                        }
                    }
                    node.Tag = pi;
                    node.Text = displayName;
                    node.Tooltip = (descriptionAtt == null ? "" : descriptionAtt.Description) + (unitAttribute == null ? "" : " (" + unitAttribute.Description + ")");

                    if (pi.DeclaringType == typeof(UserResultData))
                    {
                        _userNodes.Add(node);
                        refreshOnLoad = true;
                    }

                    // A species-collection property is added only when it gets at least one child;
                    // with a name filter that excludes all of its species and no user-defined
                    // groups, it is dropped.
                    bool nodeAdded = pi.PropertyType != typeof(SpeciesCollection);

                    if (pi.PropertyType == typeof(SpeciesCollection))
                    {
                        // One child for each species code except None, kept when there is no
                        // filter or when the filter holds the database name for that code.
                        foreach (SpeciesGroupCode key in SpeciesCollectionBase<double>.Keys)
                        {
                            if (key == SpeciesGroupCode.Unknown)
                            {
                                continue;
                            }
                            if (_includedProperties == null || _includedProperties.Contains(pi.DbName(key)))
                            {
                                node.Nodes.Add(new Node(key.ToString())).Tag = key;
                                nodeAdded = true;
                            }
                        }
                        if (userDefinedSpeciesGroups)
                        {
                            node.Nodes.Add(new Node("Use user-defined species groups")).Tag = USR_DEF_SPECIESGROUPS;
                            nodeAdded = true;
                        }
                    }

                    if (nodeAdded)
                    {
                        parentNode.Nodes.Add(node);
                    }
                    // Mandatory nodes are checked and grayed with BeforeCheck detached, since that
                    // handler would cancel checking a mandatory node.
                    if (AbideMandatoryProperty && isMandatory(node))
                    {
                        try
                        {
                            resultTypeTreeControl.BeforeCheck -= resultTypeTreeControl_BeforeCheck;
                            disableNode(node, true);
                            updateCheckState(node);
                        }
                        finally
                        {
                            resultTypeTreeControl.BeforeCheck += resultTypeTreeControl_BeforeCheck;
                        }
                    }
                    // Recomputes the parent's tri-state and disabled look after each property, so
                    // a category whose properties are all mandatory is grayed too.
                    updateCheckState(parentNode);
                }
            }
            if (refreshOnLoad)
            {
                _refreshOnLoad = true;
            }
        }

        private bool isMandatory(Node node)
        {
            PropertyInfo pi = node.Tag as PropertyInfo;
            // Only an attribute declared on the property itself counts; inherited ones are not
            // searched.
            return pi != null && Attribute.GetCustomAttribute(pi, typeof(MandatoryProperty), false) as MandatoryProperty != null;

        }

        /// <summary>
        /// Creates the Before or After child of a type node, tags it with that value, and adds it
        /// to rootNodes so the categories and properties are built under it.
        /// </summary>
        private void addBeforeAfterNode(Node typeNode, List<Node> rootNodes, Type type, TreatmentUnitResultType resultType)
        {
            Node node = new Node(resultType.ToString());
            typeNode.Nodes.Add(node);
            node.Tag = new NodeTag(type, resultType);
            rootNodes.Add(node);
            if (Mode == SelectionMode.SingleProperty)
            {
                node.CheckStates = NodeCheckStates.Normal;
            }
        }

        /// <summary>
        /// Sets a field or property by reflection; any other member kind throws ArgumentException.
        /// </summary>
        public static void SetMemberValue(MemberInfo member, object target, object value)
        {
            switch (member.MemberType)
            {
                case MemberTypes.Field:
                    FieldInfo fieldInfo = (FieldInfo)member;
                    fieldInfo.SetValue(target, value);
                    break;

                case MemberTypes.Property:
                    PropertyInfo propertyInfo = (PropertyInfo)member;
                    propertyInfo.SetValue(target, value, null);
                    break;

                default:
                    throw new ArgumentException("MemberInfo must be of type FieldInfo or PropertyInfo", "member");
            }
        }

        private void resultTypeTreeControl_AfterCheck(TreeControl tc, NodeEventArgs e)
        {
            afterCheck(e.Node);
        }

        /// <summary>
        /// A leaf only updates its ancestors' tri-state. A parent sets its direct children to its
        /// own state, except when it is the unchecked node remembered from the last call, in which
        /// case its children are checked.
        /// </summary>
        private void afterCheck(Node node)
        {
            if (node.Nodes.Count == 0)
            {
                updateCheckState(node);
            }
            else if (_lastNodeChecked == node && !node.Checked)
            {
                checkAllNodesInCollection(node.Nodes, true);
            }
            else
            {
                checkAllNodesInCollection(node.Nodes, node.Checked);
            }

            if (Mode == SelectionMode.SingleProperty)
            {
                updateSelectedPropertyNode(node);
            }

            // Remembers the node only when it ends unchecked, so a second AfterCheck on the same
            // parent while it is still unchecked checks its children.
            _lastNodeChecked = node.Checked ? null : node;
            _selectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A species child stands for its parent property. Checking a different property unchecks
        /// the previous one, which keeps a single property checked in SingleProperty mode.
        /// </summary>
        private void updateSelectedPropertyNode(Node node)
        {
            Node selectedNode;
            if (node.Tag is PropertyInfo)
            {
                selectedNode = node;
            }
            else if (node.Tag is SpeciesGroupCode && node.Parent != null)
            {
                selectedNode = node.Parent;
            }
            else
            {
                // BeforeCheck cancels checks on other nodes in this mode, so this is reached only
                // by a programmatic check of a type, category or Before/After node.
                throw new HeurekaModelErrorException("Unexpected node (" + node.Text + ") checked for single selection mode!");
            }
            if (_selectedPropertyNode != selectedNode && _selectedPropertyNode != null)
            {
                _selectedPropertyNode.Checked = false;
            }
            _selectedPropertyNode = selectedNode;
        }

        /// <summary>
        /// Vetoes the change when the node is mandatory (and redraws its state), when in
        /// SingleProperty mode the node is not a property or species, or when the node is hidden.
        /// </summary>
        private void resultTypeTreeControl_BeforeCheck(TreeControl tc, CancelNodeEventArgs e)
        {
            if (AbideMandatoryProperty && isMandatory(e.Node))
            {
                e.Cancel = true;
                updateCheckState(e.Node);
            }
            if (Mode == SelectionMode.SingleProperty && !(e.Node.Tag is PropertyInfo) && !(e.Node.Tag is SpeciesGroupCode))
            {
                e.Cancel = true;
            }
            if (!e.Node.Visible)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// AfterCheck is detached while CheckState values are written, so the parent updates do not
        /// run afterCheck again or raise SelectionChanged.
        /// </summary>
        private void updateCheckState(Node node)
        {
            try
            {
                resultTypeTreeControl.AfterCheck -= resultTypeTreeControl_AfterCheck;
                updateCheckStateRecursive(node);
            }
            finally
            {
                resultTypeTreeControl.AfterCheck += resultTypeTreeControl_AfterCheck;
            }
        }

        /// <summary>
        /// Sets the state of this node from its children, then does the same for every ancestor up
        /// to the root.
        /// </summary>
        private void updateCheckStateRecursive(Node node)
        {
            if (node == null)
            {
                return;
            }

            if (node.Nodes.Count > 0)
            {
                // Gray counts all children, hidden ones too. When every child is gray, the parent
                // is grayed and checked without touching the children; otherwise its normal color
                // returns.
                int disableCount = node.Nodes.Cast<Node>().Count(n => n.ForeColor == DisabledColor);
                int sumCheckState = node.Nodes.Cast<Node>().Where(n => n.Visible).Sum(x => (int)x.CheckState);
                if (disableCount == node.Nodes.Count)
                {
                    disableNode(node, true, false);
                }
                else
                {
                    enableNode(node);
                }
                // Check states of visible children are summed as integers. A sum of twice the
                // visible count means Checked, any other positive sum Indeterminate, zero
                // Unchecked. Example: three visible children summing to 6 is Checked, to 2
                // Indeterminate.
                if (sumCheckState == node.Nodes.Cast<Node>().Count(n => n.Visible) * 2)
                {
                    node.CheckState = CheckState.Checked;
                }
                else if (sumCheckState > 0)
                {
                    node.CheckState = CheckState.Indeterminate;
                }
                else
                {
                    node.CheckState = CheckState.Unchecked;
                }
            }
            else
            {
                node.CheckState = node.Checked ? CheckState.Checked : CheckState.Unchecked;
            }

            updateCheckStateRecursive(node.Parent);
        }

        private void enableNode(Node node)
        {
            node.ForeColor = SystemColors.ControlText;
        }

        /// <summary>
        /// Gives user result nodes their defined names and hides or unchecks the nodes that have
        /// none. The names come from the active project, or from the simulation's result database
        /// when a simulation is passed; afterwards empty containers are pruned again.
        /// </summary>
        public void RefreshUserNodeNames(Simulation simulation = null)
        {
            if (simulation == null)
            {
                IProject activeProject = Service<IProjectService>.Get().ActiveProject;
                if (activeProject == null)
                {
                    return;
                }
                // With several simulations the names are left as they are, because one project
                // definition would not fit all of them.
                if (MultipleSimulations)
                {
                    return;
                }

                UserResultDefinition userDef = activeProject.GetItem<UserResultDefinition>();

                // The first user node whose text contains "10" is moved to the end of both
                // _userNodes and its parent's children.
                Node themeNode = _userNodes.FirstOrDefault(n => n.Text.Contains("10"));
                if (themeNode != null)
                {
                    // Move to last position
                    _userNodes.Remove(themeNode);
                    _userNodes.Add(themeNode);

                    Node parent = themeNode.Parent;
                    parent.Nodes.Remove(themeNode);
                    parent.Nodes.Add(themeNode);
                }

                foreach (Node n in _userNodes)
                {
                    string name = ((PropertyInfo)n.Tag).Name;

                    // The last two characters of the property name are read as a 1-based
                    // definition index. Example: a name ending in "07" uses Definitions[6]; a
                    // description there renames and shows the node.
                    if (int.TryParse(name.Substring(name.Length - 2), out int index) && userDef != null
                        && !string.IsNullOrEmpty(userDef.Definitions[index - 1].Description))
                    {
                        n.Text = n.Tooltip = userDef.Definitions[index - 1].Description;
                        n.Visible = true;
                    }
                    else
                    {
                        try
                        {
                            // Without a definition the node is hidden unless AlwaysShowUserResults
                            // is set, and it is always unchecked.
                            if (!AlwaysShowUserResults)
                            {
                                n.Visible = false;
                            }
                        }
                        catch (ArgumentOutOfRangeException) { }
                        n.Checked = false;
                    }
                }
            }
            else
            {
                // Names are matched to _userNodes by position, up to the shorter of the two lists;
                // an empty name leaves that node as it was.
                string[] userResultNames = simulation.SimulationManager.ResultDb.GetUserResultDefinitions(simulation);
                for (int i = 0; i < _userNodes.Count && i < userResultNames.Length; i++)
                {
                    Node n = _userNodes[i];
                    string s = userResultNames[i];
                    if (!string.IsNullOrEmpty(s))
                    {
                        n.Text = n.Tooltip = s;
                        n.Visible = true;
                    }
                }
            }
            removeEmptyNodes();
        }

        private void _helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var att = SelectedNodeHelpAttribute;
            if (att != null)
            {
                att.ShowHelpPage();
            }
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            if (SelectedNodeHelpAttribute == null)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Walks up from the selected node until a node has no tag. The first PropertyInfo gives
        /// its own help attribute, or else its declaring type's; the first NodeTag gives its result
        /// type's. Species nodes are skipped on the way up.
        /// </summary>
        private HelpPageAttribute SelectedNodeHelpAttribute
        {
            get
            {
                // Search the parents for the help attribute
                for (Node node = resultTypeTreeControl.SelectedNode; node != null && node.Tag != null; node = node.Parent)
                {
                    NodeTag nodeTag = node.Tag as NodeTag;
                    PropertyInfo pi = node.Tag as PropertyInfo;
                    if (pi != null)
                    {
                        HelpPageAttribute att = pi.GetAttribute<HelpPageAttribute>();
                        if (att != null)
                        {
                            return att;
                        }
                        nodeTag = new NodeTag(pi.DeclaringType, null);
                    }
                    if (nodeTag != null)
                    {
                        return (HelpPageAttribute)nodeTag.ResultType.GetCustomAttributes(typeof(HelpPageAttribute), false).FirstOrDefault();
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Walks up the parent chain to the host form, shows its caption help button and opens the
        /// result variables category page when it is clicked. Each Load adds another handler.
        /// </summary>
        private void addHelpButtonToParentForm()
        {
            // Find parent form
            Control parent = this.Parent;
            while (parent != null && !(parent is Form))
            {
                parent = parent.Parent;
            }

            Form parentForm = parent as Form;
            if (parentForm != null)
            {
                parentForm.HelpButton = true;
                parentForm.HelpButtonClicked += (object o, CancelEventArgs e) =>
                {
                    HeurekaHelp.ShowHeurekaWikiPage(null, "Category:Result_Variables", null);
                };
            }
        }

        private void ResultControl_Load(object sender, EventArgs e)
        {
            if (_refreshOnLoad)
            {
                RefreshUserNodeNames();
            }
        }

        /// <summary>
        /// Proposes the first "Settings N" name not yet used in the preset folder. Example: with
        /// Settings 1 and Settings 2 saved, the dialog starts at "Settings 3".
        /// </summary>
        public void SaveResultVariableSettings()
        {
            string resultVariableFolder = Path.Combine(_commonFolder, _relativeResultVariableSettingsFolder);
            if (!isDirectoryValid(resultVariableFolder))
            {
                return;
            }

            int count = 1;
            string filePath = "Settings " + (count++);
            while (File.Exists(createPresetFileName(filePath)))
            {
                filePath = "Settings " + (count++);
            }

            var saveFileDialog = new SaveFileDialog
            {
                InitialDirectory = resultVariableFolder,
                FileName = filePath,
                DefaultExt = _resultVariableSettingsExtension,
                Filter = "Result variable settings|*.Hrvs"
            };

            if (saveFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            SaveResultVariableSettings(saveFileDialog.FileName);
        }

        /// <summary>
        /// Saves the current selection, as read by GetSelectedResultProperties, through the
        /// serialization manager.
        /// </summary>
        public void SaveResultVariableSettings(string filePath)
        {
            ResultPropertyCollection resultCollection = new ResultPropertyCollection(GetSelectedResultProperties());
            using (var stream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                SerializeManager<ResultPropertyCollection>.Save(resultCollection, filePath, stream);
            }
        }

        public void LoadResultVariableSettings()
        {
            string resultVariableFolder = Path.Combine(_commonFolder, _relativeResultVariableSettingsFolder);
            if (!isDirectoryValid(resultVariableFolder))
            {
                return;
            }

            var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = resultVariableFolder,
                Filter = "Result variable settings|*.Hrvs"
            };

            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            LoadResultVariableSettings(openFileDialog.FileName);
        }

        /// <summary>
        /// Replaces the current checks with those from the file: all root nodes are unchecked, then
        /// each stored property is checked. Any exception is shown as an information box instead of
        /// being thrown.
        /// </summary>
        public void LoadResultVariableSettings(string filePath)
        {
            try
            {
                ResultPropertyCollection resultCollection = null;
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    resultCollection = SerializeManager<ResultPropertyCollection>.Load(filePath, stream);
                }

                // A file that yields no collection leaves the current checks untouched.
                if (resultCollection == null)
                {
                    return;
                }

                UncheckAllNodes();
                foreach (ResultProperty property in resultCollection)
                {
                    CheckProperty(property);
                }

                CollapseAll();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Returns false without creating anything when the common folder is blank or missing;
        /// otherwise creates the preset subfolder when needed.
        /// </summary>
        private bool isDirectoryValid(string folderPath)
        {
            if (!Directory.Exists(_commonFolder) || string.IsNullOrWhiteSpace(_commonFolder))
            {
                return false;
            }

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            return true;
        }
        private string createPresetFileName(string fileName)
        {
            return Path.Combine(_commonFolder, _relativeResultVariableSettingsFolder, (fileName + ".Hrvs"));
        }

        /// <summary>
        /// Reuses the first ToolStrip among the direct child controls or adds a new one, then
        /// appends a separator and the search box.
        /// </summary>
        private void addToolStrip()
        {
            var toolstrip = Controls.OfType<ToolStrip>().FirstOrDefault();
            if (toolstrip == null)
            {
                toolstrip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
                Controls.Add(toolstrip);
            }

            this._searchSettingsSearchBox = new HeurekaToolStripSearchBox()
            {
                PlaceholderText = global::Teldevex.Heureka.DomainLayer.Properties.Resources.ResultControl_searchBoxDefaultPlaceHolderText,
                Width = 150,
            };
            this._searchSettingsSearchBox.Search += onSearchBoxSearch;

            toolstrip.Items.Add(new ToolStripSeparator());
            toolstrip.Items.Add(this._searchSettingsSearchBox);
        }

        private void onSearchBoxSearch(object sender, EventArgs e)
        {
            SearchBoxSearch();
        }

        /// <summary>
        /// Filters the tree to properties whose type heading, category name or own name matches the
        /// search text, and shows all nodes when the text is empty or only the placeholder. A text
        /// equal to the last search is ignored.
        /// </summary>
        public void SearchBoxSearch()
        {
            var searchText = this._searchSettingsSearchBox.Text;
            if (searchText == _lastSearchText)
            {
                return;
            }
            _lastSearchText = searchText;

            if (string.IsNullOrEmpty(searchText) || this._searchSettingsSearchBox.PlaceHolderTextActive)
            {
                ShowAll();
                return;
            }

            //Dictionary(Type, SortedDictionary(string, SortedList(string, PropertyInfo)))
            var types = this.ResultVariables.Types;
            var matches = new HashSet<string>();

            foreach (var type in types)
            {
                var typeAttribute = (TreatmentUnitResultAttribute)type.Key.GetCustomAttribute(typeof(TreatmentUnitResultAttribute));
                var descriptionAttribute = (DescriptionAttribute)type.Key.GetCustomAttribute(typeof(DescriptionAttribute));
                var headerText = typeAttribute?.Description ?? descriptionAttribute?.Description;
                // A matching type heading selects all of its properties, and a matching category
                // name all properties in that category; only single property names use the
                // per-word search.
                if (isSearchMatch(headerText, searchText))
                {
                    addAllChildren(type, matches);
                }
                else
                {
                    //SortedDictionary(string, SortedList(string, PropertyInfo))
                    foreach (var subType in type.Value)
                    {
                        if (isSearchMatch(subType.Key, searchText))
                        {
                            addAllChildren(subType, matches);
                        }
                        else
                        {
                            //SortedList(string, PropertyInfo)
                            foreach (var property in subType.Value)
                            {
                                var displayName = (DisplayNameAttribute)property.Value.GetCustomAttribute(typeof(DisplayNameAttribute));
                                var description = (DescriptionAttribute)property.Value.GetCustomAttribute(typeof(DescriptionAttribute));
                                var name = displayName?.DisplayName ?? description?.Description ?? property.Key;
                                if (isSearchMatch(name, searchText, expandedSearch: true))
                                {
                                    addAllChildren(property, matches);
                                }
                            }
                        }
                    }
                }
            }

            // Matches are compared by type name plus display name, so a property is shown when it
            // has the same unique name as a matched entry.
            IList<ResultProperty> allResultProperties = this.GetAllResultProperties().Where(resProp => matches.Contains(getPropertyUniqueName(resProp.Property))).ToList();
            this.Hide(allResultProperties);
        }

        /// <summary>
        /// Collects unique names at any level: a category dictionary recurses into its categories,
        /// a sorted list adds each property, and a single PropertyInfo adds itself.
        /// </summary>
        private static void addAllChildren<TKey, TVal>(KeyValuePair<TKey, TVal> node, HashSet<string> results)
        {
            var val = node.Value;

            if (val is SortedDictionary<string, SortedList<string, PropertyInfo>> subTypes)
            {
                foreach (var subType in subTypes)
                {
                    addAllChildren(subType, results);
                }
            }
            else if (val is SortedList<string, PropertyInfo> properties)
            {
                foreach (var prop in properties.Values)
                {
                    results.Add(getPropertyUniqueName(prop));
                }
            }
            else if (val is PropertyInfo prop)
            {
                results.Add(getPropertyUniqueName(prop));
            }
        }

        /// <summary>
        /// The name is the reflected type name, a dot and the first of DisplayName, Description,
        /// DisplayNameShort or the property name. Example: a property with display name "Volume" on
        /// type X gives "X.Volume".
        /// </summary>
        private static string getPropertyUniqueName(PropertyInfo pi)
        {
            if (pi == null)
            {
                return null;
            }

            string displayName = ((DisplayNameAttribute)Attribute.GetCustomAttribute(pi, typeof(DisplayNameAttribute)))?.DisplayName;
            if (displayName == null)
            {
                displayName = ((DescriptionAttribute)Attribute.GetCustomAttribute(pi, typeof(DescriptionAttribute)))?.Description ??
                        ((DisplayNameShortAttribute)Attribute.GetCustomAttribute(pi, typeof(DisplayNameShortAttribute)))?.Description ??
                        pi.Name;
            }

            string name = displayName;
            return (pi.ReflectedType?.Name ?? string.Empty) + "." + name;
        }

        /// <summary>
        /// Case-insensitive substring test with spaces removed from both strings. With
        /// expandedSearch and several words, any word of two or more letters that matches is
        /// enough. Example: "pine volume" does not match "Volume" as a whole, but the word "volume"
        /// does.
        /// </summary>
        private static bool isSearchMatch(string source, string searchText, bool expandedSearch = false)
        {
            if (string.IsNullOrEmpty(source?.Trim()))
            {
                return false;
            }
            var s = source.Replace(" ", "");
            var st = searchText.Replace(" ", "");
            if (s.IndexOf(st, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            if (!expandedSearch)
            {
                return false;
            }

            // If not found then continue searching each word in the input-string.
            var words = searchText.Split(' ');
            if (words.Length <= 1)
            {
                return false;
            }

            foreach (var searchWord in words)
            {
                var stw = searchWord.Replace(" ", "");
                if (string.IsNullOrEmpty(stw) || stw.Length < 2)
                {
                    continue;
                }

                if (isSearchMatch(source, stw))
                {
                    return true;
                }
            }

            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up the three-state tree, its help context menu and the check and load handlers; the
        /// tree's BeforeCheck and AfterCheck handlers are the ones that many methods above detach
        /// for a moment.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ResultControl));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.resultTypeTreeControl = new TreeControl();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this._helpToolStripMenuItem = new ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // resultTypeTreeControl
            // 
            this.resultTypeTreeControl.AutoEdit = false;
            this.resultTypeTreeControl.CheckStates = CheckStates.ThreeStateCheck;
            this.resultTypeTreeControl.ContextMenuNode = this.contextMenuStrip1;
            resources.ApplyResources(this.resultTypeTreeControl, "resultTypeTreeControl");
            this.resultTypeTreeControl.FocusNode = null;
            this.resultTypeTreeControl.HotBackColor = Color.Empty;
            this.resultTypeTreeControl.HotForeColor = Color.Empty;
            this.resultTypeTreeControl.Name = "resultTypeTreeControl";
            this.resultTypeTreeControl.SelectedNode = null;
            this.resultTypeTreeControl.SelectedNoFocusBackColor = SystemColors.Control;
            this.resultTypeTreeControl.BeforeCheck += resultTypeTreeControl_BeforeCheck;
            this.resultTypeTreeControl.AfterCheck += resultTypeTreeControl_AfterCheck;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] { this._helpToolStripMenuItem });
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Opening += contextMenuStrip1_Opening;
            // 
            // _helpToolStripMenuItem
            // 
            this._helpToolStripMenuItem.Name = "_helpToolStripMenuItem";
            resources.ApplyResources(this._helpToolStripMenuItem, "_helpToolStripMenuItem");
            this._helpToolStripMenuItem.Click += _helpToolStripMenuItem_Click;
            // 
            // ResultControl
            // 
            this.Controls.Add(this.resultTypeTreeControl);
            this.Name = "ResultControl";
            this.Load += ResultControl_Load;
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
