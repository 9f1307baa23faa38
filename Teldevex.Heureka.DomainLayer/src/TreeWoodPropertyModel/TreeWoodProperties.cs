/*
 * Holds the sections of one tree's stem and the per-section values of every property calculated
 * for them. The constructor finds calculator classes by reflection and orders them.
 * GenerateTreeSections then cuts the stem into sections with taper-based under-bark diameters, and
 * CalculateTreeWoodProperties runs each calculator, which reads and writes values through
 * GetProperty and SetProperty. Values live in one list per property type, indexed by section for
 * whole-section properties and by boundary for cross-section ones.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel;
using System.Reflection;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel {
    public class TreeWoodProperties {
        private List<TreeWoodPropertyCalculatorBase> _calculators;

        /// <summary>
        /// Keyed by the concrete property type. Whole-section lists hold one value per section;
        /// cross-section lists hold one value per boundary, that is SectionCount + 1 entries.
        /// </summary>
        private Dictionary<System.Type, List<object>> _treeWoodProperties = new Dictionary<System.Type, List<object>>();
        private Tree _tree;
        private int _sectionCount = 0;
        private double _barkThicknessAtBreastHeight = 0.0;
        private double _crownLength = 0.0; //Used inside the max knot diameter calculator.
        #region Constructors
        public TreeWoodProperties(Tree tree) {
            initializeCalculators();
            _tree = tree;
        }
        #endregion

        /// <summary>
        /// Creates every calculator in this namespace that derives directly from the base and has a
        /// parameterless constructor. Dependencies are defined for all of them before any chains
        /// are expanded, and the list is then sorted with DependencySorter. That order is the one
        /// CalculateTreeWoodProperties runs them in.
        /// </summary>
        private void initializeCalculators() {
            _calculators = new List<TreeWoodPropertyCalculatorBase>();

            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            Type[] types = currentAssembly.GetTypes();
            foreach (Type type in types) {
                // Only direct subclasses match; a calculator that derives from another calculator
                // is not picked up.
                if (type.BaseType == typeof(TreeWoodPropertyCalculatorBase) &&
                    type.Namespace == GetType().Namespace) {
                    object[] parameters = new object[] { };

                    System.Type[] signature = new System.Type[] { };
                    ConstructorInfo ci = type.GetConstructor(signature);
                    if (ci != null) {
                        TreeWoodPropertyCalculatorBase calc = ci.Invoke(parameters) as TreeWoodPropertyCalculatorBase;
                        calc.DefineDependencies();
                        _calculators.Add(calc);
                    }
                }
            }

            foreach (TreeWoodPropertyCalculatorBase calc in _calculators) {
                calc.AddChainDependencies();
            }
            _calculators.Sort(new DependencySorter());
        }

        /// <summary>
        /// Sections start at height 1.0 and advance by sectionLength until the tree height is
        /// reached or the previous top diameter falls below 5. The section whose top first drops
        /// below 5 is still kept. Example: a height of 173 with sectionLength 50 gives sections
        /// starting at 1, 51, 101 and 151, and the last is shortened to 22 so its upper end is 173.
        /// </summary>
        public void GenerateTreeSections(int sectionLength, double pSpruce, int coast) {

            int treatmentOperation = _tree.PredictionUnit.TreatmentUnit.CurrentPeriod;

            // Trees under 8 get no sections, and SectionCount is left unchanged.
            if (_tree.Diameter < 8.0) {
                return;
            }
            // The crown length for the current period, scaled by 0.1, is the value
            // MaxKnotDiameterCalculator reads through CrownLength.
            _crownLength = _tree.CrownLengthArray[treatmentOperation] * 0.1;

            BarkThicknessSoderberg barkThicknessWriter = new BarkThicknessSoderberg();
            barkThicknessWriter.SetupForPredictionUnit(_tree.PredictionUnit);
            BarkThicknessCalculator btCalc = new BarkThicknessCalculator(_tree, barkThicknessWriter);
            btCalc.Calibrate();
            // Calibration must run before this is read. The value then feeds the under-bark
            // breast-height diameter given to the taper model.
            _barkThicknessAtBreastHeight = btCalc.BarkThicknessAtBreastHeight;

            _sectionCount = 0;
            double currentHeight = 1.0;
            TaperEdgrenNylinder tpEN = new TaperEdgrenNylinder(_tree.PredictionUnit.SiteData.Latitude, _tree.SpeciesGroup, _tree.Height / 10f, _tree.Diameter - _barkThicknessAtBreastHeight / 10);
            double diameterBarkedBottom = tpEN.GetDiameter(currentHeight / 10); //Cannot calculate the first section, in such a case they would be set to 0 and never used.
            double minBarkedDiameter = 5;
            double topDiametreBarkedLast = minBarkedDiameter * 2.0;
            // topDiametreBarkedLast starts at twice the minimum only so the first pass enters the
            // loop.
            while (currentHeight < _tree.Height && topDiametreBarkedLast >= minBarkedDiameter) {
                SectionLengthProperty lengthProperty = null;
                HeightFromGroundProperty heightFromGroundProperty = null;
                if (currentHeight + sectionLength > _tree.Height) {
                    lengthProperty = new SectionLengthProperty(_tree.Height - currentHeight);
                    heightFromGroundProperty = new HeightFromGroundProperty(currentHeight + (double)lengthProperty.Value, currentHeight);
                }
                else {
                    lengthProperty = new SectionLengthProperty(sectionLength);
                    heightFromGroundProperty = new HeightFromGroundProperty(currentHeight + sectionLength, currentHeight);
                }
                // currentHeight may overshoot the tree height on the last section. That is why the
                // diameter below is taken at the smaller of the two heights, and why the loop then
                // ends.
                currentHeight += sectionLength; //currentHeight in dm.
                topDiametreBarkedLast = tpEN.GetDiameter(Math.Min(currentHeight, _tree.Height) / 10); //Divide by ten has to be added, diameter calculation uses meter as basis.
                // A NaN diameter stops the stem here without adding the section, keeping all
                // earlier sections.
                if (double.IsNaN(topDiametreBarkedLast)) {
                    break;
                }
                int currentSectionIndex = _sectionCount;
                // The count must grow before the SetProperty calls, which ignore any section at or
                // beyond SectionCount.
                addSection();
                SetProperty(heightFromGroundProperty, currentSectionIndex);
                SetProperty(lengthProperty, currentSectionIndex);
                DiameterUnderBarkProperty du = new DiameterUnderBarkProperty(topDiametreBarkedLast, diameterBarkedBottom);
                SetProperty(du, currentSectionIndex);

                // The top of this section becomes the bottom of the next, so each shared boundary
                // holds one diameter.
                diameterBarkedBottom = topDiametreBarkedLast;
            }

            // Runs only after every section exists.
            btCalc.Calculate(this);
        }

        /// <summary>
        /// Meant to follow GenerateTreeSections, since the calculators read section properties such
        /// as height and diameter.
        /// </summary>
        public void CalculateTreeWoodProperties() {
            foreach (TreeWoodPropertyCalculatorBase calc in _calculators) {

                calc.Calculate(this);
            }
        }

        /// <summary>
        /// Builds a fresh property object by calling the type's constructor that matches the stored
        /// values' runtime types. Returns null if the type's direct base is neither property base,
        /// or if no matching constructor exists. A type that was never set makes the dictionary
        /// lookup throw KeyNotFoundException.
        /// </summary>
        public TreeWoodPropertyBase GetProperty(System.Type type, int section) {
            object result = null;
            Type baseType = type.BaseType;
            if (baseType == typeof(TreeWoodCrossSectionPropertyBase)) {
                // Boundary index section is the lower end and section + 1 is the upper end.
                object propertyValueLower = _treeWoodProperties[type][section];
                object propertyValueUpper = _treeWoodProperties[type][section + 1];
                ConstructorInfo ci = type.GetConstructor(new System.Type[] { propertyValueUpper.GetType(), propertyValueLower.GetType() });
                if (ci != null) {
                    result = ci.Invoke(new object[] { propertyValueUpper, propertyValueLower });
                }
            }
            if (baseType == typeof(TreeWoodWholeSectionPropertyBase)) {
                object propertyValue = _treeWoodProperties[type][section];
                ConstructorInfo ci = type.GetConstructor(new System.Type[] { propertyValue.GetType() });
                if (ci != null) {
                    result = ci.Invoke(new object[] { propertyValue });
                }
            }
            return result as TreeWoodPropertyBase;
        }
        #region Properties
        /// <summary>
        /// Returns a new list of the stored property types, so callers can change it without
        /// affecting this object.
        /// </summary>
        public List<System.Type> Properties {
            get {
                List<System.Type> properties = new List<Type>();
                foreach (System.Type type in _treeWoodProperties.Keys) {
                    properties.Add(type);
                }
                return properties;
            }
        }

        public int SectionCount {
            get { return _sectionCount; }
        }

        public Tree Tree {
            get { return _tree; }
        }


        /// <summary>
        /// Returns false and stores nothing for a section index at or beyond SectionCount. Values
        /// are meant to be set in increasing section order, since each call trims the list at the
        /// section index and then appends.
        /// </summary>
        internal bool SetProperty(TreeWoodPropertyBase property, int section) {
            if (section >= _sectionCount)
                return false;

            List<object> values;
            System.Type type = property.GetType();
            if (!_treeWoodProperties.TryGetValue(type, out values)) {
                values = new List<object>();
                _treeWoodProperties.Add(type, values);
            }
            // Missing earlier sections are padded with nulls so the appended value lands at index
            // section.
            while (values.Count < section) {
                values.Add(null);
            }
            if (values.Count > section) {
                values.RemoveAt(section);
            }
            // For cross-section values the shared boundary is overwritten. Setting section 0 gives
            // [l0, u0]; setting section 1 then removes u0 and appends l1 and u1, giving [l0, l1,
            // u1], so section 0's upper end is read back as l1.
            if (property is TreeWoodCrossSectionPropertyBase) {
                if (values.Count > section) {
                    values.RemoveAt(section); //Remove and reinsert to get correct order in list.
                }
                TreeWoodCrossSectionPropertyBase crossSection = property as TreeWoodCrossSectionPropertyBase;
                values.Add(crossSection.ValueAtLowerEnd);
                values.Add(crossSection.ValueAtUpperEnd);
            }
            else if (property is TreeWoodWholeSectionPropertyBase) {
                TreeWoodWholeSectionPropertyBase wholeSection = property as TreeWoodWholeSectionPropertyBase;
                values.Add(wholeSection.Value);
            }
            return true;
        }

        public double CrownLength {
            get {
                return _crownLength;
            }
        }

        public double BarkThicknessAtBreastHeight {
            get {
                return _barkThicknessAtBreastHeight;
            }
        }
        #endregion

        private void addSection() {
            _sectionCount++;
        }
    }
}
