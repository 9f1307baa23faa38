/*
 * Records the outcome of an inventory import: a counter per CountedItems category, a running total
 * of reported properties, outcome flags with any exception, and a tree of ReportNode objects.
 * Treatment units are the top-level nodes, reference units hang under the current treatment unit,
 * and property nodes hang under whichever unit is current. AddReportedTreatmentUnit must be called
 * before any reference unit or treatment-unit property, because those use the current treatment
 * unit and throw NullReferenceException while it is unset.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    public class InventoryImportReport
    {
        /// <summary>
        /// The constructor gives every value of this enum a counter starting at zero.
        /// </summary>
        public enum CountedItems
        {
            TreatmentUnits,
            ReferenceUnits,
            Trees,
            TreeSamples,
            DeadTrees,
            PlantsMain,
            PlantsBi,
            SitePositions,
            CorrectionFactors
        }
        /// <summary>
        /// Counts property nodes added through either property method, across all units of the
        /// report.
        /// </summary>
        private int _reportedPropertiesCount;
        private bool _importSuccessfullyFinished;

        private bool _userAbort;
        private List<ReportNode> _reportNodes;

        private Dictionary<CountedItems, int> _itemCount;

        /// <summary>
        /// Cursors set by the two Add methods; later children attach to the most recently added
        /// unit of each kind.
        /// </summary>
        private ReportNode _currentTreatmentUnit;
        private ReportNode _currentReferenceUnit;

        private Exception _exceptionRaised;

        public InventoryImportReport()
        {
            _itemCount = new Dictionary<CountedItems, int>();
            _reportNodes = new List<ReportNode>();
            // Seeding every enum value means the indexer increments and reads below never hit a
            // missing key, which would otherwise throw KeyNotFoundException.
            foreach (CountedItems item in Enum.GetValues(typeof(CountedItems)))
            {
                _itemCount.Add(item, 0);
            }
        }

        /// <summary>
        /// The current reference unit is not cleared here, so reference-unit properties added
        /// before the next AddReportedReferenceUnit still attach to the previous treatment unit's
        /// last reference unit.
        /// </summary>
        public void AddReportedTreatmentUnit(string name)
        {
            _currentTreatmentUnit = new ReportNode(name);
            _reportNodes.Add(_currentTreatmentUnit);
        }

        /// <summary>
        /// Needs a current treatment unit; without one the AddChild call throws
        /// NullReferenceException.
        /// </summary>
        public void AddReportedReferenceUnit(string name)
        {
            _currentReferenceUnit = new ReportNode(name);
            _currentTreatmentUnit.AddChild(_currentReferenceUnit);
        }

        public void AddReportedTreatmentUnitProperty(string propertyName)
        {
            addReportedProperty(propertyName, _currentTreatmentUnit);
        }

        public void AddReportedReferenceUnitProperty(string propertyName)
        {
            addReportedProperty(propertyName, _currentReferenceUnit);
        }

        /// <summary>
        /// Marks the node as a property and bumps the shared property total, so ReportedProperties
        /// equals the number of nodes created here.
        /// </summary>
        private void addReportedProperty(string propertyName, ReportNode parent)
        {
            ReportNode item = new ReportNode(propertyName, true);
            parent.AddChild(item);
            _reportedPropertiesCount++;
        }

        public void IncreaseItemCount(CountedItems item)
        {
            _itemCount[item]++;
        }

        /// <summary>
        /// The count is not checked: adding 3 to a counter at 2 gives 5, and a negative count
        /// lowers it.
        /// </summary>
        public void IncreaseItemCount(CountedItems item, int count)
        {
            _itemCount[item] += count;
        }

        public int GetItemCount(CountedItems item)
        {
            return _itemCount[item];
        }

        public int ReportedProperties
        {
            get { return _reportedPropertiesCount;  }
        }

        public Exception ExceptionRaised
        {
            get
            {
                return _exceptionRaised;
            }
            set
            {
                _exceptionRaised = value;
            }
        }

        public bool SuccessfullyFinished
        {
            get
            {
                return _importSuccessfullyFinished;
            }
            set
            {
                _importSuccessfullyFinished = value;
            }
        }

        public bool UserAbort
        {
            get
            {
                return _userAbort;
            }
            set
            {
                _userAbort = value;
            }
        }

        /// <summary>
        /// Returns the report's own list, so changes made by callers alter the report itself.
        /// </summary>
        public List<InventoryImportReport.ReportNode> ReportNodes
        {
            get
            {
                return _reportNodes;
            }
        }

        /// <summary>
        /// Tree node whose Parent is set only through AddChild; nodes built but never added have a
        /// null Parent.
        /// </summary>
        public class ReportNode
        {
            private string _nodeText;
            private bool _isProperty;
            private List<ReportNode> _children;
            private ReportNode _parent;

            public List<ReportNode> Children
            {
                get { return _children; }
            }

            public ReportNode Parent
            {
                get { return _parent; }
            }

            public ReportNode(string text)
                : this(text, false)
            {
            }

            public ReportNode(string text, bool isProperty)
            {
                _children = new List<ReportNode>();
                _nodeText = text;
                _isProperty = isProperty;
            }

            public string Text
            {
                get
                {
                    return _nodeText;
                }
            }

            public bool IsProperty
            {
                get
                {
                    return _isProperty;
                }
            }

            /// <summary>
            /// The node is not removed from any earlier parent, so adding it twice leaves it in
            /// both Children lists while Parent points at the last one.
            /// </summary>
            public void AddChild(ReportNode node)
            {
                this.Children.Add(node);
                node._parent = this;
            }
        }


    }
}
