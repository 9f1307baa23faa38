/*
 * One forest domain of a forest domain template: the conditions a treatment unit must meet to
 * belong to it (alternatives, each a list of conditions that all hold), the settings category of
 * its treatment units, and the control categories they are given, each with its target share of
 * the area per span of periods (the spans start at PeriodBreakpoints). The default domain has no
 * conditions and takes the units no other domain took. The treatment units found to belong to the
 * domain are kept from the last evaluation. Stored in the project through the template, with the
 * settings category by its guid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    [Serializable]
    public class ForestDomain : UndoablePropertyChangedBase, ISerializable
    {
        private const int VERSION = 1;

        private Guid _id;
        private string _name;
        private int _domainNo;
        private bool _isDefault;
        private bool _active = true;
        private bool _excluded;
        private Guid _domainSettingsCategoryGuid;
        private CategoryAssignmentMethod _categoryAssignmentMethod = CategoryAssignmentMethod.Default;
        private Guid? _controlCategoryConfigurationGuid;
        private List<int> _periodBreakpoints = new List<int> { 0 };
        private IDictionary<Guid, TreatmentUnitInfo> _treatmentUnits = new Dictionary<Guid, TreatmentUnitInfo>();

        public ForestDomain(ForestDomainTemplate template, bool isDefault)
        {
            _id = Guid.NewGuid();
            Template = template;
            _isDefault = isDefault;
            Conditions = new List<IList<Condition>>();
            ControlCategoryConnections = new List<ControlCategoryConnection>();
            _domainNo = template == null ? 1 : template.ForestDomains.Select(fd => fd.DomainNo).DefaultIfEmpty(0).Max() + 1;
            _name = isDefault ? "Default" : "Forest domain " + _domainNo;
            var settings = template?.Project == null ? null : ControlCategory.GetDefault(template.Project, ControlCategoryType.DomainSettingsCategory);
            if (settings != null)
            {
                _domainSettingsCategoryGuid = settings.Guid;
            }
        }

        private ForestDomain(SerializationInfo info, StreamingContext context)
        {
            using (var reader = SerializationReader.GetReader(info))
            {
                reader.ReadInt32(); // version
                _id = reader.ReadGuid();
                _name = reader.ReadString();
                _domainNo = reader.ReadInt32();
                _isDefault = reader.ReadBoolean();
                _active = reader.ReadBoolean();
                _excluded = reader.ReadBoolean();
                _domainSettingsCategoryGuid = reader.ReadGuid();
                _categoryAssignmentMethod = (CategoryAssignmentMethod)reader.ReadInt32();
                _controlCategoryConfigurationGuid = reader.ReadBoolean() ? reader.ReadGuid() : (Guid?)null;
                _periodBreakpoints = reader.ReadList<int>().ToList();
                Conditions = new List<IList<Condition>>();
                int alternatives = reader.ReadInt32();
                for (int i = 0; i < alternatives; i++)
                {
                    Conditions.Add(reader.ReadList<Condition>().ToList());
                }
                ControlCategoryConnections = reader.ReadList<ControlCategoryConnection>().ToList();
                foreach (var connection in ControlCategoryConnections)
                {
                    connection.ForestDomain = this;
                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = SerializationWriter.GetWriter())
            {
                writer.Write(VERSION);
                writer.Write(_id);
                writer.Write(_name);
                writer.Write(_domainNo);
                writer.Write(_isDefault);
                writer.Write(_active);
                writer.Write(_excluded);
                writer.Write(_domainSettingsCategoryGuid);
                writer.Write((int)_categoryAssignmentMethod);
                writer.Write(_controlCategoryConfigurationGuid.HasValue);
                if (_controlCategoryConfigurationGuid.HasValue)
                {
                    writer.Write(_controlCategoryConfigurationGuid.Value);
                }
                writer.Write(_periodBreakpoints);
                writer.Write(Conditions.Count);
                foreach (var alternative in Conditions)
                {
                    writer.Write(alternative.ToList());
                }
                writer.Write(ControlCategoryConnections);
                writer.AddToInfo(info);
            }
        }

        [Browsable(false)]
        public ForestDomainTemplate Template { get; internal set; }

        [Browsable(false)]
        public Guid Id => _id;

        public string Name
        {
            get { return _name; }
            set
            {
                if (ChangeProperty(ref _name, value))
                {
                    Template?.NotifyForestDomainUpdated(this);
                }
            }
        }

        [Browsable(false)]
        public int DomainNo => _domainNo;

        /// <summary>
        /// The number and the name, as in "2. Spruce stands".
        /// </summary>
        [Browsable(false)]
        public string NameNo => _domainNo + ". " + _name;

        [Browsable(false)]
        public bool IsDefault => _isDefault;

        public bool Active
        {
            get { return _active; }
            set
            {
                if (ChangeProperty(ref _active, value))
                {
                    Template?.NotifyForestDomainUpdated(this);
                }
            }
        }

        /// <summary>
        /// Excluded domains get no treatment programs.
        /// </summary>
        public bool Excluded
        {
            get { return _excluded; }
            set
            {
                if (ChangeProperty(ref _excluded, value))
                {
                    Template?.NotifyForestDomainUpdated(this);
                }
            }
        }

        /// <summary>
        /// Alternatives of conditions: a treatment unit belongs to the domain when all conditions
        /// of one alternative hold for it.
        /// </summary>
        [Browsable(false)]
        public IList<IList<Condition>> Conditions { get; private set; }

        /// <summary>
        /// The settings category of the domain's treatment units.
        /// </summary>
        [Browsable(false)]
        public ControlCategory DomainSettingsCategory
        {
            get
            {
                var project = Template?.Project;
                if (project == null)
                {
                    return null;
                }
                return (ControlCategory)project.GetItem(typeof(ControlCategory), _domainSettingsCategoryGuid)
                       ?? ControlCategory.GetDefault(project, ControlCategoryType.DomainSettingsCategory);
            }
            set
            {
                var old = _domainSettingsCategoryGuid;
                _domainSettingsCategoryGuid = value?.Guid ?? Guid.Empty;
                if (old != _domainSettingsCategoryGuid)
                {
                    NotifyPropertyChanged();
                    Template?.NotifyForestDomainUpdated(this);
                }
            }
        }

        public CategoryAssignmentMethod CategoryAssignmentMethod
        {
            get { return _categoryAssignmentMethod; }
            set
            {
                if (ChangeProperty(ref _categoryAssignmentMethod, value))
                {
                    Template?.NotifyForestDomainUpdated(this);
                }
            }
        }

        /// <summary>
        /// The imported category configuration of a domain assigned from file.
        /// </summary>
        [Browsable(false)]
        public Guid? ControlCategoryConfigurationGuid
        {
            get { return _controlCategoryConfigurationGuid; }
            set
            {
                if (_controlCategoryConfigurationGuid != value)
                {
                    _controlCategoryConfigurationGuid = value;
                    NotifyPropertyChanged();
                    Template?.NotifyForestDomainUpdated(this);
                }
            }
        }

        [Browsable(false)]
        public List<ControlCategoryConnection> ControlCategoryConnections { get; private set; }

        #region Periods

        /// <summary>
        /// The first period of each span of periods with its own target areas; the first is 0.
        /// </summary>
        [Browsable(false)]
        public IList<int> PeriodBreakpoints => _periodBreakpoints;

        [Browsable(false)]
        public int NumberOfPeriodsInConnections => _periodBreakpoints.Count;

        public event EventHandler PeriodBreakpointsChanged;

        /// <summary>
        /// Starts a new span at the period; each connection's target area of the span it splits
        /// is kept for both parts.
        /// </summary>
        public void AddPeriodBreakpoint(int period)
        {
            if (period <= 0 || _periodBreakpoints.Contains(period))
            {
                throw new ArgumentException("Invalid period: " + period, nameof(period));
            }
            int index = _periodBreakpoints.Count(p => p < period);
            _periodBreakpoints.Insert(index, period);
            foreach (var connection in ControlCategoryConnections)
            {
                connection.TargetAreaList.Insert(index, connection.TargetAreaList[index - 1]);
            }
            onPeriodBreakpointsChanged();
        }

        /// <summary>
        /// Removes the breakpoint at the index (1 or more); its span joins the one before it.
        /// </summary>
        public void RemovePeriodBreakpoint(int index)
        {
            if (index <= 0 || index >= _periodBreakpoints.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            _periodBreakpoints.RemoveAt(index);
            foreach (var connection in ControlCategoryConnections)
            {
                connection.TargetAreaList.RemoveAt(index);
            }
            onPeriodBreakpointsChanged();
        }

        private void onPeriodBreakpointsChanged()
        {
            PeriodBreakpointsChanged?.Invoke(this, EventArgs.Empty);
            NotifyPropertyChanged(nameof(PeriodBreakpoints));
            Template?.NotifyForestDomainUpdated(this);
        }

        #endregion

        #region Control categories

        /// <summary>
        /// Gives a domain without control categories the default ones, each with an equal share and
        /// itself as the second generation's category, as the domain editor seeds a first pick.
        /// </summary>
        internal void AddDefaultControlCategory(IEnumerable<ControlCategory> defaults)
        {
            if (ControlCategoryConnections.Count > 0)
            {
                return;
            }
            var categories = defaults.Where(cc => cc.CategoryType == ControlCategoryType.ControlCategory).ToList();
            foreach (var category in categories)
            {
                var connection = new ControlCategoryConnection(category, this, new List<Guid> { category.Guid });
                connection.SetNumPeriods(NumberOfPeriodsInConnections);
                for (int i = 0; i < connection.TargetAreaList.Count; i++)
                {
                    connection.TargetAreaList[i] = 100.0 / categories.Count;
                }
                ControlCategoryConnections.Add(connection);
                Template?.NotifyControlCategoryChanged(connection, ListChangedType.ItemAdded, this);
            }
        }

        /// <summary>
        /// Drops the connections whose control category is no longer in the project.
        /// </summary>
        internal void checkControlCategories()
        {
            var project = Template?.Project;
            if (project == null)
            {
                return;
            }
            var guids = new HashSet<Guid>(project.GetItems(typeof(ControlCategory)).Select(i => i.Guid));
            foreach (var connection in ControlCategoryConnections.ToList())
            {
                if (connection.ControlCategoryGuid != Guid.Empty && !guids.Contains(connection.ControlCategoryGuid))
                {
                    ControlCategoryConnections.Remove(connection);
                    Template?.NotifyControlCategoryChanged(connection, ListChangedType.ItemDeleted, this);
                }
                else
                {
                    connection.Generation2CategoriesGuids.RemoveAll(g => !guids.Contains(g));
                }
            }
        }

        /// <summary>
        /// Valid when the domain has control categories and, for each span of periods, their
        /// target areas add up to 100 %.
        /// </summary>
        public bool IsValid()
        {
            if (!_active)
            {
                return true;
            }
            if (_categoryAssignmentMethod == CategoryAssignmentMethod.FromFile)
            {
                return _controlCategoryConfigurationGuid.HasValue && _controlCategoryConfigurationGuid.Value != Guid.Empty;
            }
            if (ControlCategoryConnections.Count == 0 || ControlCategoryConnections.Any(c => c.ControlCategory == null))
            {
                return false;
            }
            for (int i = 0; i < NumberOfPeriodsInConnections; i++)
            {
                if (Math.Abs(ControlCategoryConnections.Sum(c => c.TargetAreaList[i]) - 100) > 0.01)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Treatment units

        /// <summary>
        /// True when the treatment unit meets all conditions of one alternative; the default
        /// domain takes every unit.
        /// </summary>
        public bool CheckCondition(TreatmentUnit tUnit, ControlCategory resultControlCategory)
        {
            if (_isDefault || Conditions.Count == 0)
            {
                return true;
            }
            var result = tUnit.GetResult(0);
            return Conditions.Any(alternative => alternative.All(condition =>
                condition.Evaluate(valueOf(result, condition.Property, condition.Species), (p, s) => valueOf(result, p, s))));
        }

        /// <summary>
        /// The value of the property in the treatment unit's initial result; a species collection
        /// gives the sum of the species asked for (all when none are).
        /// </summary>
        private static object valueOf(Result result, System.Reflection.PropertyInfo property, IList<SpeciesGroupCode> species)
        {
            var data = result.ContainsBefore(property.DeclaringType) ? result.Before(property.DeclaringType).FirstOrDefault() : null;
            if (data == null)
            {
                return null;
            }
            var value = property.GetValue(data, null);
            if (value is SpeciesCollection collection)
            {
                return species == null || species.Count == 0
                    ? collection.GetTotal()
                    : species.Sum(s => collection[s]);
            }
            return value;
        }

        /// <summary>
        /// The treatment units found in the domain by the last evaluation.
        /// </summary>
        [Browsable(false)]
        public IList<TreatmentUnitInfo> TreatmentUnitInfoList => _treatmentUnits.Values.ToList();

        [Browsable(false)]
        public IDictionary<Guid, TreatmentUnitInfo> TreatmentUnitDescriptions => _treatmentUnits;

        [Browsable(false)]
        public int TreatmentUnitCount => _treatmentUnits.Count;

        internal void SetTreatmentUnits(IEnumerable<TreatmentUnitInfo> treatmentUnits)
        {
            _treatmentUnits = treatmentUnits.GroupBy(t => t.Guid).ToDictionary(g => g.Key, g => g.First());
        }

        #endregion

        /// <summary>
        /// A copy with copied conditions and connections, in no template.
        /// </summary>
        public ForestDomain Clone()
        {
            var clone = (ForestDomain)MemberwiseClone();
            clone.ClearEventHandlers();
            clone.PeriodBreakpointsChanged = null;
            clone.Template = null;
            clone.Conditions = Conditions.Select(a => (IList<Condition>)a.Select(c => c.Clone()).ToList()).ToList();
            clone.ControlCategoryConnections = ControlCategoryConnections.Select(c => c.Clone(clone)).ToList();
            clone._periodBreakpoints = new List<int>(_periodBreakpoints);
            clone._treatmentUnits = new Dictionary<Guid, TreatmentUnitInfo>(_treatmentUnits);
            return clone;
        }

        public override string ToString() => NameNo;
    }
}
