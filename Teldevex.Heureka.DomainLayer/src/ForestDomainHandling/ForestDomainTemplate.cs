/*
 * Holds a project's ordered list of forest domains and assigns treatment units to them: each unit
 * goes to the first active domain whose condition it meets, so list order decides the result. The
 * domain added at construction stays at the end of the list, because AddForestDomain inserts
 * before the last entry and the move checks never pass a default domain. Every structural or
 * control-category change goes through a Notify method, which clears the evaluation cache, marks
 * the template changed and raises ForestDomainChanged or ControlCategoryChanged and then
 * ItemChanged. EvaluateForestDomains reuses the last assignment while the cache flag is set and
 * every requested unit was evaluated, and otherwise runs a full assignment with progress events.
 * Binary serialization writes and reads fields in one fixed order, and a project must be attached
 * through AddToProject or ProjectLoaded after loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;
using System.Runtime.Serialization;
using ControlCategory = Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    /// <summary>
    /// Serialized only through GetObjectData and the private SerializationInfo constructor, so any
    /// new persisted field must be added to both in the same position.
    /// </summary>
    [Serializable]
    public class ForestDomainTemplate : UndoablePropertyChangedBase,
        ISerializable, IProjectItem, ILongRunningOperation, IBackgroundOperation
    {
        private bool _active = false;
        private Guid _guid;
        private string _name;
        /// <summary>
        /// Set only after a completed evaluation and cleared by ResetEvaluationUpToDate on any
        /// domain, category or analysis-area change; a cached result is reused only while this is
        /// true.
        /// </summary>
        private bool _treatmentUnitEvaluationUpToDate = false;
        /// <summary>
        /// Guids of the units in the last full assignment; it is replaced, not merged, so
        /// evaluating a smaller set shrinks it.
        /// </summary>
        private ISet<Guid> _evaluatedTreatmentUnits;
        /// <summary>
        /// The next four fields describe the running evaluation so that a caller arriving during it
        /// can replay the same progress count before waiting on the lock.
        /// </summary>
        private int _currentCalculationProgress;
        private int _currentCalculationMax;
        private bool _currentlyCalculating;
        private CancelEventArgs _currentCalculationCancel;
        /// <summary>
        /// Static initializers run in textual order, so Store must stay above _recentProperties,
        /// whose initializer reads from it.
        /// </summary>
        private static readonly ConfigurationStore Store = createStore();
        /// <summary>
        /// Shared by every template instance; SetRecentProperties replaces its contents for all of
        /// them.
        /// </summary>
        private static readonly ResultPropertyCollection _recentProperties = createRecentPropertiesList();

        public ForestDomainTemplate(IProject items)
        {
            // The list is created before the null check so it exists even when the constructor
            // throws.
            ForestDomains = new List<ForestDomain>();
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            _guid = Guid.NewGuid();
            ResetEvaluationUpToDate();
            Changed = true;
            // Project has to be set before generateTemplateName, which reads the other templates'
            // names from it.
            Project = items;

            //Add default node
            ForestDomain defaultNode = new ForestDomain(this, true);

            // Forwards the domain's notifications through this template's own property-change
            // events, so listeners on the template see domain edits.
            defaultNode.PropertyChanged += base.NotifyPropertyChanged;
            defaultNode.ExtendedPropertyChanged += base.NotifyExtendedPropertyChanged;
            ForestDomains.Add(defaultNode);
            generateTemplateName();

            Project.AddItem(this);

            // initializeCollection finds Project already set, so its unsubscribe step only removes
            // handlers that are not attached, and the subscriptions are made once.
            _evaluatedTreatmentUnits = new HashSet<Guid>();
            initializeCollection(items);
        }

        /// <summary>
        /// Unlike the plain constructor, the result is active and each domain gets the project's
        /// default control categories.
        /// </summary>
        internal static ForestDomainTemplate CreateDefaultTemplate(IProject items)
        {
            var template = new ForestDomainTemplate(items);
            template.Active = true;
            template.AddDefaultControlCategory();
            return template;
        }

        /// <summary>
        /// Assigns a fresh Guid so the loaded template does not share the identity stored in the
        /// file; Project remains unset until AddToProject or ProjectLoaded is called.
        /// </summary>
        public static ForestDomainTemplate Load(string filename)
        {
            var template = SerializeManager<ForestDomainTemplate>.Load(filename, SerializationFormat.Binary);
            template._guid = Guid.NewGuid();
            return template;
        }

        /// <summary>
        /// Takes the lowest free number among the other templates in the project, e.g. with "Forest
        /// Domain Template 1" and "Forest Domain Template 3" present the loop tries 1, then 2,
        /// which is free.
        /// </summary>
        private void generateTemplateName()
        {
            List<string> names =
                Project
                .GetItems(typeof(ForestDomainTemplate))
                .Where(p => p != this)
                .Select(p => p.Name)
                .ToList();
            int i = 1;
            string candidate;
            do
            {
                candidate = "Forest Domain Template " + i;
                i++;
            } while (names.Contains(candidate));

            _name = candidate;
        }

        /// <summary>
        /// Reads fields in exactly the order GetObjectData writes them: active flag, Guid, name, a
        /// presence flag, the domain count and then each domain.
        /// </summary>
        private ForestDomainTemplate(SerializationInfo info, StreamingContext context)
        {
            ForestDomains = new List<ForestDomain>();
            using (var reader = SerializationReader.GetReader(info))
            {
                //Active
                _active = reader.ReadBoolean();

                //Guid
                _guid = reader.ReadGuid();

                //Name
                _name = reader.ReadString();

                // When the presence flag is false the domain list stays empty.
                if (reader.ReadBoolean())
                {
                    ForestDomains = new List<ForestDomain>();
                    int domainCount = reader.ReadInt32();
                    for (int i = 0; i < domainCount; i++)
                    {
                        var node = (ForestDomain)reader.ReadObject();
                        // Restores each domain's back-reference and event forwarding, which are
                        // not part of the stream.
                        node.Template = this;
                        node.ExtendedPropertyChanged += base.NotifyExtendedPropertyChanged;
                        node.PropertyChanged += base.NotifyPropertyChanged;
                        ForestDomains.Add(node);
                    }
                }
            }
        }

        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                ChangeProperty(ref _active, value, "Active");
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                ChangeProperty(ref _name, value, "Name");
                // ItemChanged follows the property notification so project listeners can react to
                // the rename.
                onItemChanged();
            }
        }

        /// <summary>
        /// Order is significant: getForestDomain returns the first active match, and
        /// MoveUp/MoveDown and AddForestDomain keep the default domain at the end.
        /// </summary>
        public List<ForestDomain> ForestDomains { get; }

        [ReadOnly(true)]
        public ResultPropertyCollection RecentProperties => _recentProperties;

        internal event EventHandler<ForestDomainChangedEventArgs> ForestDomainChanged;

        internal event EventHandler<ControlCategoryChangedArgs> ControlCategoryChanged;

        /// <summary>
        /// Picks the domain using the project's default control category and returns a copy of its
        /// connections, so changing the returned list does not change the domain.
        /// </summary>
        public List<ControlCategoryConnection> GetControlCategories(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit tUnit)
        {
            var defaultControlCategory = ControlCategory.GetDefault(Project, ControlCategoryType.ControlCategory);
            ForestDomain forestDomain = GetForestDomain(tUnit, defaultControlCategory);
            if (forestDomain == null)
            {
                return new List<ControlCategoryConnection>(0);
            }
            return new List<ControlCategoryConnection>(forestDomain.ControlCategoryConnections);
        }

        /// <summary>
        /// Throws when the domain has no connections; the Default assignment method is handled by
        /// the period-based lookup in assignFromDynamic, and any other method throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void GetControlCategories(ForestDomain forestDomain, int period,
            out IDictionary<IControlCategory, double> treatmentControlCategories)
        {
            if (forestDomain.ControlCategoryConnections.Count == 0)
            {
                throw new HeurekaConfigurationErrorException("Invalid control categories defined.");
            }

            treatmentControlCategories = new Dictionary<IControlCategory, double>();
            if (forestDomain.CategoryAssignmentMethod == CategoryAssignmentMethod.Default)
            {
                treatmentControlCategories = assignFromDynamic(forestDomain, period);
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        private static IDictionary<IControlCategory, double> assignFromDefault(ForestDomain forestDomain)
        {
            Dictionary<IControlCategory, double> ccTransitions = new Dictionary<IControlCategory, double>();
            foreach (ControlCategoryConnection connection in forestDomain.ControlCategoryConnections)
            {
                double area = connection.TargetAreaList[0];
                if (area > 0 || ProgramBase.IsRegionalApplication() == false)
                {
                    ccTransitions.Add(connection.ControlCategory, area);
                }
            }

            if (ccTransitions.Count == 0)
            {
                throw new HeurekaConfigurationErrorException("Invalid control categories defined.");
            }

            return ccTransitions;
        }

        /// <summary>
        /// Finds the period segment that contains the period and takes each connection's target
        /// area for that segment. With PeriodBreakpoints [0, 3, 6] and three periods, period 4
        /// fails the check against 3, passes against 6 and uses index 1, while period 7 runs the
        /// loop out and uses index 2.
        /// </summary>
        private static IDictionary<IControlCategory, double> assignFromDynamic(ForestDomain forestDomain, int period)
        {
            Dictionary<IControlCategory, double> ccTransitions = new Dictionary<IControlCategory, double>();

            int breakpointsIndex = 0;
            for (int index = 0;
                index < forestDomain.NumberOfPeriodsInConnections - 1;
                index++)
            {
                if (period < forestDomain.PeriodBreakpoints[index + 1])
                {
                    break;
                }

                breakpointsIndex++;
            }

            foreach (ControlCategoryConnection connection in forestDomain.ControlCategoryConnections)
            {
                double area = connection.TargetAreaList[breakpointsIndex];
                // Only categories with a positive area are returned; if none qualify the
                // configuration is rejected by the throw below.
                if (area > 0)
                {
                    ccTransitions.Add(connection.ControlCategory, area);
                }
            }

            if (ccTransitions.Count == 0)
            {
                throw new HeurekaConfigurationErrorException("Invalid control categories defined.");
            }

            return ccTransitions;
        }

        /// <summary>
        /// Builds a new list on each call, keeping the order of ForestDomains.
        /// </summary>
        public List<ForestDomain> ActiveForestDomains =>
            ForestDomains.Where(forestDomain => forestDomain.Active).ToList();

        /// <summary>
        /// Subscribes to the project before adding default categories, then registers the template
        /// as a project item.
        /// </summary>
        public void AddToProject(IProject project)
        {
            initializeCollection(project);
            AddDefaultControlCategory();
            project.AddItem(this);
        }

        public void AddToProjectWithoutDefaultCategories(IProject project)
        {
            initializeCollection(project);
            project.AddItem(this);
        }

        /// <summary>
        /// True when both lists have the same count and every name appears on both sides.
        /// Multiplicity is not compared: domains named A, A, B match the names A, B, B.
        /// </summary>
        public bool MatchNames(List<string> forestDomainNames)
        {
            if (ForestDomains.Count != forestDomainNames.Count)
            {
                return false;
            }

            foreach (string name in forestDomainNames)
            {
                bool found = false;
                foreach (ForestDomain forestDomain in ForestDomains)
                {
                    if (name == forestDomain.Name)
                    {
                        found = true;
                    }
                }

                if (!found)
                {
                    return false;
                }
            }

            return ForestDomains.All(fd => forestDomainNames.Contains(fd.Name));
        }

        internal IProject Project { get; private set; }


        /// <summary>
        /// Like the other Notify methods it clears the evaluation cache and marks the template
        /// changed before raising ForestDomainChanged and then ItemChanged.
        /// </summary>
        internal void NotifyForestDomainMoved(ForestDomain forestDomain, int newIndex, int oldIndex)
        {
            var handler = ForestDomainChanged;
            ResetEvaluationUpToDate();
            Changed = true;
            if (handler != null)
            {
                handler(this, new ForestDomainChangedEventArgs(forestDomain, ListChangedType.ItemMoved, newIndex, oldIndex));
            }
            onItemChanged();
        }

        internal void NotifyForestDomainAdded(ForestDomain forestDomain)
        {
            ResetEvaluationUpToDate();
            Changed = true;
            // The index is read after the domain has been inserted, so it reports its new
            // position.
            int index = ForestDomains.IndexOf(forestDomain);
            ForestDomainChanged?.Invoke(this, new ForestDomainChangedEventArgs(forestDomain, ListChangedType.ItemAdded, index));
            onItemChanged();
        }

        internal void NotifyForestDomainUpdated(ForestDomain forestDomain)
        {
            ResetEvaluationUpToDate();
            Changed = true;
            int index = ForestDomains.IndexOf(forestDomain);
            ForestDomainChanged?.Invoke(this,
                new ForestDomainChangedEventArgs(forestDomain, ListChangedType.ItemChanged, index));
            onItemChanged();
        }

        /// <summary>
        /// The caller passes the index because the domain has already left the list and IndexOf
        /// would return -1.
        /// </summary>
        internal void NotifyForestDomainRemoved(ForestDomain forestDomain, int index)
        {
            ResetEvaluationUpToDate();
            Changed = true;
            ForestDomainChanged?.Invoke(this,
                new ForestDomainChangedEventArgs(forestDomain, ListChangedType.ItemDeleted, index));
            onItemChanged();
        }

        /// <summary>
        /// Listeners receive the event before the cache is cleared and ItemChanged is raised.
        /// </summary>
        internal void NotifyControlCategoryChanged(ControlCategoryConnection ccStrength,
            ListChangedType changedType,
            ForestDomain node)
        {
            ControlCategoryChanged?.Invoke(this,
                new ControlCategoryChangedArgs(ccStrength, changedType, node));

            ResetEvaluationUpToDate();
            Changed = true;
            onItemChanged();
        }

        /// <summary>
        /// Clears the cache and marks the template changed even when DeleteForestDomain removed
        /// nothing.
        /// </summary>
        internal void RemoveNode(ForestDomain forestDomain)
        {
            DeleteForestDomain(forestDomain);
            ResetEvaluationUpToDate();
            Changed = true;
        }

        /// <summary>
        /// Throws ApplicationException instead of returning null when no active domain matches.
        /// </summary>
        public ForestDomain GetForestDomain(TreatmentUnit tUnit, ControlCategory resultControlCategory)
        {
            return getForestDomain(tUnit, resultControlCategory);
        }

        /// <summary>
        /// Without an index the new domain goes just before the last entry, e.g. [A, Default]
        /// becomes [A, New, Default]; an explicit index is used as given, and List.Insert throws if
        /// it is out of range.
        /// </summary>
        public void AddForestDomain(ForestDomain forestDomain, int? newIndex = null)
        {
            if (ForestDomains.Count == 0)
            {
                ForestDomains.Add(forestDomain);
            }
            else if (newIndex != null)
            {
                ForestDomains.Insert(newIndex.Value, forestDomain);
            }
            else
            {
                ForestDomains.Insert(ForestDomains.Count - 1, forestDomain);
            }

            forestDomain.PropertyChanged += base.NotifyPropertyChanged;
            forestDomain.ExtendedPropertyChanged += base.NotifyExtendedPropertyChanged;

            NotifyForestDomainAdded(forestDomain);
        }

        /// <summary>
        /// Does nothing when the domain is not in the list or is a default domain; otherwise it
        /// unhooks the forwarded events and reports the removal with the old index.
        /// </summary>
        internal void DeleteForestDomain(ForestDomain forestDomain)
        {
            if (ForestDomains.Contains(forestDomain) && !forestDomain.IsDefault)
            {
                int index = ForestDomains.IndexOf(forestDomain);
                ForestDomains.Remove(forestDomain);
                forestDomain.PropertyChanged -= base.NotifyPropertyChanged;
                forestDomain.ExtendedPropertyChanged -= base.NotifyExtendedPropertyChanged;
                NotifyForestDomainRemoved(forestDomain, index);
            }
        }

        internal void DeleteAllForestDomains(bool keepDefault)
        {
            // Walks backwards so removing an entry does not shift the indices still to be visited.
            for (int index = ForestDomains.Count - 1; index >= 0; index--)
            {
                if (ForestDomains[index].IsDefault && keepDefault)
                {
                    continue;
                }

                DeleteForestDomain(ForestDomains[index]);
            }
        }

        /// <summary>
        /// Also persists the list to the configuration store under the same key it is read from at
        /// startup.
        /// </summary>
        public void SetRecentProperties(IList<ResultProperty> properties)
        {
            _recentProperties.Clear();
            _recentProperties.AddRange(properties);

            Store.SetObject("RecentForestTemplateProperties", _recentProperties);
        }

        /// <summary>
        /// Reuses each active domain's TreatmentUnitInfoList from the last evaluation, filtered to
        /// the requested units; ToDictionary throws on duplicate Guids, and every active domain
        /// gets an entry even when its list is empty.
        /// </summary>
        private IDictionary<ForestDomain, IList<TreatmentUnitInfo>> getTreatmentUnitsPerDomain(ICollection<TreatmentUnitInfo> tUnits)
        {
            Dictionary<ForestDomain, IList<TreatmentUnitInfo>> domainAssignments = new Dictionary<ForestDomain, IList<TreatmentUnitInfo>>();
            var selectedTUnits = tUnits.ToDictionary(t => t.Guid, t => t);
            foreach (var forestDomain in this.ActiveForestDomains)
            {
                domainAssignments[forestDomain] =
                    forestDomain.TreatmentUnitInfoList.Where(t => selectedTUnits.ContainsKey(t.Guid)).ToList();
            }

            return domainAssignments;
        }

        public void Delete()
        {
            Project.RemoveItem(this);
        }

        public event EventHandler ItemChanged;

        private void AddDefaultControlCategory()
        {
            var forestDomains = ForestDomains;
            // Fetches the default categories once and gives the same array to every domain.
            var defaults = ControlCategory.GetDefaultArray(Project);
            foreach (var forestDomain in forestDomains)
            {
                forestDomain.AddDefaultControlCategory(defaults);
            }
        }

        private void onItemChanged()
        {
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the handlers from the previous project before switching, so calling this again,
        /// even with the same project, never leaves handlers attached twice.
        /// </summary>
        private void initializeCollection(IProject project)
        {
            if (Project != null)
            {
                Project.ItemAdded -= project_ItemAdded;
                Project.ItemRemoved -= project_ItemRemoved;
                Project.ItemChanged -= project_ItemChanged;
            }

            Project = project;
            // The forest domains whose categories are assigned from file read them from the
            // project's imported configurations, which a project gets with its template.
            if (Project != null && Project.GetItem<CategoryConfigs.ImportedCategoryConfigs>() == null)
            {
                Project.AddItem(new CategoryConfigs.ImportedCategoryConfigs());
            }
            // Categories are checked before the new subscriptions are made.
            checkControlCategories();

            if (Project != null)
            {
                Project.ItemAdded += project_ItemAdded;
                Project.ItemRemoved += project_ItemRemoved;
                Project.ItemChanged += project_ItemChanged;
            }
        }

        /// <summary>
        /// Iterates over a copy so the loop is unaffected if ForestDomains changes while a domain
        /// is checked.
        /// </summary>
        private void checkControlCategories()
        {
            var forestDomains = ForestDomains.ToArray();
            foreach (var forestDomain in forestDomains)
            {
                forestDomain.checkControlCategories();
            }
        }

        /// <summary>
        /// Any project change revalidates every domain; changes to a category of type
        /// ControlCategory or to the analysis area invalidate the cached assignment, and changes to
        /// imported category configs trigger a recheck of categories.
        /// </summary>
        private void project_ItemChanged(object sender, ProjectItemEventArgs e)
        {
            validate();

            if (e.Item is ControlCategory controlCategory)
            {
                if (controlCategory.CategoryType == ControlCategoryType.ControlCategory)
                {
                    ResetEvaluationUpToDate();
                }
            }

            if (e.Item is AnalysisArea)
            {
                ResetEvaluationUpToDate();
            }

            if (e.Item is CategoryConfigs.ImportedCategoryConfigs)
            {
                checkControlCategories();
            }
        }

        private void project_ItemRemoved(object sender, ProjectItemEventArgs e)
        {
            checkControlCategories();
            validate();
        }

        private void project_ItemAdded(object sender, ProjectItemEventArgs e)
        {
            validate();
        }

        /// <summary>
        /// Runs IsValid on every domain, active or not.
        /// </summary>
        private void validate()
        {
            foreach (ForestDomain forestDomain in ForestDomains)
            {
                forestDomain.IsValid();
            }
        }

        /// <summary>
        /// Inactive domains are skipped, so a unit that matches only inactive domains causes the
        /// exception below.
        /// </summary>
        private ForestDomain getForestDomain(TreatmentUnit tUnit, ControlCategory resultControlCategory)
        {
            foreach (ForestDomain forestDomain in ForestDomains)
            {
                if (forestDomain.Active && forestDomain.CheckCondition(tUnit, resultControlCategory))
                {
                    return forestDomain;
                }
            }

            throw new ApplicationException("Incorrect configuration of forest domain");
        }

        /// <summary>
        /// Returns -1 when the domain is not in the list.
        /// </summary>
        public int IndexOf(ForestDomain forestDomain)
        {
            return ForestDomains.IndexOf(forestDomain);
        }

        /// <summary>
        /// Removes and reinserts one slot earlier, e.g. from index 2 to index 1, and reports new
        /// index 1 and old index 2.
        /// </summary>
        public void MoveUp(ForestDomain forestDomain)
        {
            if (!IsMoveUpAllowed(forestDomain))
            {
                throw new InvalidOperationException("Forest domain cannot be moved up");
            }

            int currentIndex = (ForestDomains.IndexOf(forestDomain));
            ForestDomains.RemoveAt(currentIndex);
            ForestDomains.Insert(currentIndex - 1, forestDomain);

            NotifyForestDomainMoved(forestDomain, currentIndex - 1, currentIndex);
        }

        public void MoveDown(ForestDomain forestDomain)
        {
            if (!IsMoveDownAllowed(forestDomain))
            {
                throw new InvalidOperationException("Forest domain cannot be moved down");
            }

            int currentIndex = (ForestDomains.IndexOf(forestDomain));
            ForestDomains.RemoveAt(currentIndex);
            ForestDomains.Insert(currentIndex + 1, forestDomain);

            NotifyForestDomainMoved(forestDomain, currentIndex + 1, currentIndex);
        }

        /// <summary>
        /// A default domain never moves, and a domain at index 0, or absent at -1, cannot move up.
        /// </summary>
        public bool IsMoveUpAllowed(ForestDomain forestDomain)
        {
            if (forestDomain.IsDefault)
            {
                return false;
            }

            return ForestDomains.IndexOf(forestDomain) > 0;
        }

        /// <summary>
        /// Besides the end of the list, the domain may not swap with a default domain below it,
        /// which keeps defaults last.
        /// </summary>
        public bool IsMoveDownAllowed(ForestDomain forestDomain)
        {
            if (forestDomain.IsDefault)
            {
                return false;
            }

            int currentIndex = (ForestDomains.IndexOf(forestDomain));
            return (currentIndex < ForestDomains.Count - 1) &&
                   (ForestDomains[currentIndex + 1].IsDefault == false);
        }

        /// <summary>
        /// The presence flag and count let the deserialization constructor tell an empty list apart
        /// and know how many domains follow.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = SerializationWriter.GetWriter())
            {
                //Active
                writer.Write(_active);

                //Guid
                writer.Write(_guid);

                //Name
                writer.Write(_name);

                writer.Write(ForestDomains != null);
                if (ForestDomains != null)
                {
                    writer.Write(ForestDomains.Count);
                    foreach (var children in ForestDomains)
                    {
                        writer.WriteObject(children);
                    }
                }

                writer.AddToInfo(info);
            }
        }

        public Guid Guid => _guid;

        /// <summary>
        /// Only active domains are checked, so a template with no active domains is valid.
        /// </summary>
        public bool IsValid()
        {
            return ActiveForestDomains.All(fd => fd.IsValid());
        }

        /// <summary>
        /// Changed is set by every Notify method and cleared by SetSaved.
        /// </summary>
        public bool IsChanged()
        {
            return Changed;
        }

        public void SetSaved()
        {
            Changed = false;
        }

        public void ProjectLoaded(IProject collection)
        {
            initializeCollection(collection);
        }

        /// <summary>
        /// Collects the selected units of all areas under the area read lock, then releases it
        /// before the check; extra units in the evaluated set do not matter, only missing ones make
        /// the result false.
        /// </summary>
        public bool ForestDomainEvalutationIsValid()
        {
            if (_treatmentUnitEvaluationUpToDate)
            {
                var areaCollection = (AnalysisArea)Project.GetItem(typeof(AnalysisArea));
                List<TreatmentUnitInfo> treatmentUnits;
                areaCollection.ReadWriteLock.EnterReadLock();
                try
                {
                    treatmentUnits =
                        areaCollection.Areas.OfType<Area>().SelectMany(a => a.SelectedTreatmentUnitInfos).ToList();
                }
                finally
                {
                    areaCollection.ReadWriteLock.ExitReadLock();
                }

                return treatmentUnits.All(t => _evaluatedTreatmentUnits.Contains(t.Guid));
            }

            return false;
        }

        public bool ForestDomainEvalutationIsValid(IEnumerable<TreatmentUnitInfo> treatmentUnits)
        {
            return _treatmentUnitEvaluationUpToDate
                && treatmentUnits.All(t => _evaluatedTreatmentUnits.Contains(t.Guid));
        }

        /// <summary>
        /// Collects selected or all units under the area read lock and delegates. cancelCheck is
        /// not passed on; it is checked only after assignment, and when it returns true the result
        /// is dropped and null returned.
        /// </summary>
        public IDictionary<ForestDomain, IList<TreatmentUnitInfo>> EvaluateForestDomains(IProject project,
            bool selected = true,
            bool generateInitialStateIfMissing = false,
            Func<bool> cancelCheck = null,
            SetText statusText = null)
        {
            var areaCollection = (AnalysisArea)project.GetItem(typeof(AnalysisArea));

            IList<TreatmentUnitInfo> tUnits;
            areaCollection.ReadWriteLock.EnterReadLock();
            try
            {
                tUnits = selected
                    ? areaCollection.Areas.OfType<Area>().SelectMany(a => a.SelectedTreatmentUnitInfos).ToList()
                    : areaCollection.Areas.OfType<Area>().SelectMany(a => a.TreatmentUnitInfos).ToList();
            }
            finally
            {
                areaCollection.ReadWriteLock.ExitReadLock();
            }

            var domainLookup = EvaluateForestDomains(project, tUnits, generateInitialStateIfMissing, null, statusText);

            if (cancelCheck?.Invoke() ?? false)
            {
                return null;
            }

            var result = new Dictionary<ForestDomain, IList<TreatmentUnitInfo>>();
            foreach (var domainLookupPair in domainLookup)
            {
                if (!result.TryGetValue(domainLookupPair.Key, out IList<TreatmentUnitInfo> list))
                {
                    result[domainLookupPair.Key] = list = new List<TreatmentUnitInfo>();
                }

                foreach (var tunit in domainLookupPair.Value)
                {
                    list.Add(tunit);
                }
            }

            return result;
        }

        /// <summary>
        /// Inverts the mapping to unit Guid to domain; if a Guid appears under several domains, the
        /// last one enumerated wins.
        /// </summary>
        public IDictionary<Guid, ForestDomain> FlipDictionary(
            IDictionary<ForestDomain, IList<TreatmentUnitInfo>> domainAssignments)
        {
            var result = new Dictionary<Guid, ForestDomain>();
            foreach (var kvp in domainAssignments)
            {
                foreach (var tunit in kvp.Value)
                {
                    result[tunit.Guid] = kvp.Key;
                }
            }

            return result;
        }

        public void ResetEvaluationUpToDate()
        {
            _treatmentUnitEvaluationUpToDate = false;
        }

        private void setEvaluationUpToDate()
        {
            _treatmentUnitEvaluationUpToDate = true;
        }

        /// <summary>
        /// Wraps each unit in a TreatmentUnitInfo, runs the info-based evaluation and maps the
        /// result back by matching TreatmentUnitGuid to the infos' Guid.
        /// </summary>
        public IDictionary<ForestDomain, IList<TreatmentUnit>> EvaluateForestDomains(
            IProject project,
            ICollection<TreatmentUnit> treatmentUnits,
            bool generateInitialStateIfMissing = false,
            Func<bool> cancelCheck = null)
        {
            var domainLookup = EvaluateForestDomains(project, 
                treatmentUnits.Select(t => new TreatmentUnitInfo(t, true)).ToList(), 
                generateInitialStateIfMissing, 
                cancelCheck);

            if (cancelCheck?.Invoke() ?? false)
            {
                return null;
            }

            var domainsPerGuid = new Dictionary<Guid, ForestDomain>();
            foreach (var domainLookupPair in domainLookup)
            {
                foreach (var tunit in domainLookupPair.Value)
                {
                    domainsPerGuid[tunit.Guid] = domainLookupPair.Key;
                }
            }

            var result = new Dictionary<ForestDomain, IList<TreatmentUnit>>();
            foreach (var tunit in treatmentUnits)
            {
                if (domainsPerGuid.TryGetValue(tunit.TreatmentUnitGuid, out var forestDomain))
                {
                    // Side effect: each matched unit's ForestDomain is overwritten; units without
                    // a match keep their previous value and are left out of the result.
                    tunit.ForestDomain = forestDomain;
                    if (result.TryGetValue(forestDomain, out IList<TreatmentUnit> list))
                    {
                        list.Add(tunit);
                    }
                    else
                    {
                        result[forestDomain] = new List<TreatmentUnit> { tunit };
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Main evaluation path: an early cancel check, optional initial-state generation, then
        /// under the instance lock either the cached assignment or a full one, after which the
        /// cache flag and evaluated Guids are updated.
        /// </summary>
        public IDictionary<ForestDomain, IList<TreatmentUnitInfo>> EvaluateForestDomains(
            IProject project,
            ICollection<TreatmentUnitInfo> treatmentUnits,
            bool generateInitialStateIfMissing = false,
            Func<bool> cancelCheck = null,
            SetText statusText = null)
        {
            if (cancelCheck?.Invoke() ?? false)
            {
                return null;
            }

            InitialStateManager stateMgr = Service<InitialStateManager>.Get();
            // The assignment depends on the initial state manager, so it is given this project
            // only if it has none yet.
            if (stateMgr.Project == null)
            {
                stateMgr.SetProject(project);
            }

            ForestDomainAssigner assigner = new ForestDomainAssigner(this);
            IDictionary<ForestDomain, IList<TreatmentUnitInfo>> domainLookup;

            if (generateInitialStateIfMissing)
            {
                // Initial state is generated only for units that lack it, and not at all when the
                // assigner sees only the default domain.
                if (!stateMgr.InitialStateExists(treatmentUnits.Select(t => t.Guid), true)
                    && !assigner.OnlyHasDefaultDomain)
                {
                    SetText text = statusText ?? (s => OnStatusChanged(s, 1));
                    new GenerateInitialStateCommand(stateMgr, text, true, true)
                    {
                        SkipRemovalAndOnlyGenerateForNewTreatmentUnits = true
                    }.Do();
                }
            }

            // If another call is already evaluating, this caller reports the same step total and
            // replays the steps done so far, then waits on the lock below.
            if (_currentlyCalculating)
            {
                OnStatusChanged("Assigning Forest Domains", _currentCalculationMax);
                for (int i = 0; i < _currentCalculationProgress; i++)
                {
                    OnStepped(_currentCalculationCancel);
                }
            }

            lock (this)
            {
                _currentlyCalculating = true;
                try
                {
                    // A fresh cancel object per run is shared with ProgressChanged listeners, so a
                    // listener setting Cancel stops the assignment just as cancelCheck does.
                    var cancel = _currentCalculationCancel = new CancelEventArgs();
                    if (ForestDomainEvalutationIsValid(treatmentUnits))
                    {
                        // The cached path counts as a single progress step.
                        _currentCalculationMax = 1;
                        OnStatusChanged("Assigning Forest Domains", 1);
                        domainLookup = this.getTreatmentUnitsPerDomain(treatmentUnits);
                        OnStepped(cancel);
                    }
                    else
                    {
                        _currentCalculationMax = treatmentUnits.Count;
                        OnStatusChanged("Assigning Forest Domains", treatmentUnits.Count);
                        // Called by the assigner for each unit; returning true asks it to stop.
                        Func<bool> addProgressAndCheckCancel = () =>
                        {
                            _currentCalculationProgress++;
                            OnStepped(cancel);
                            if (cancelCheck?.Invoke() ?? false)
                                cancel.Cancel = true;
                            return cancel.Cancel;
                        };
                        domainLookup = assigner.AssignForestDomains(treatmentUnits, addProgressAndCheckCancel);
                        if (cancel.Cancel)
                        {
                            // Throwing skips setEvaluationUpToDate, so a cancelled run leaves the
                            // cache invalid, while the finally block still clears
                            // _currentlyCalculating.
                            throw new Exception("Forest domain evaluation cancelled");
                        }

                        // Recorded only after a completed full assignment, replacing the previous
                        // set.
                        _evaluatedTreatmentUnits = new HashSet<Guid>(treatmentUnits.Select(t => t.Guid));
                    }

                    setEvaluationUpToDate();
                }
                finally
                {
                    _currentlyCalculating = false;
                }
            }

            return getResult();

            // Copies the lookup into a fresh dictionary with new lists, so callers can change the
            // result without touching the assigner's or the domains' collections.
            IDictionary<ForestDomain, IList<TreatmentUnitInfo>> getResult()
            {
                var result = new Dictionary<ForestDomain, IList<TreatmentUnitInfo>>();
                foreach (var kvp in domainLookup)
                {
                    if (!result.TryGetValue(kvp.Key, out IList<TreatmentUnitInfo> list))
                    {
                        result[kvp.Key] = list = new List<TreatmentUnitInfo>();
                    }

                    foreach (var tunit in kvp.Value)
                    {
                        list.Add(tunit);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Enumerable.First throws InvalidOperationException when no domain is both default and
        /// active.
        /// </summary>
        public ForestDomain GetDefaultDomain()
        {
            return ForestDomains.First(fd=> fd.IsDefault && fd.Active);
        }

        private static ConfigurationStore createStore()
        {
            return Configuration.Instance.GetStore("RecentForestTemplateProperties");
        }

        /// <summary>
        /// Falls back to an empty collection when nothing is stored under the key.
        /// </summary>
        private static ResultPropertyCollection createRecentPropertiesList()
        {
            return (ResultPropertyCollection)Store.GetObject("RecentForestTemplateProperties", new ResultPropertyCollection());
        }

        private void OnStatusChanged(string status, int steps)
        {
            if (StatusChanged != null)
            {
                StatusChanged(this, new StatusEventArgs(status, steps));
            }
        }

        private void OnStepped(CancelEventArgs e)
        {
            if (this.ProgressChanged != null)
            {
                this.ProgressChanged(this, e);
            }
        }

        /// <summary>
        /// The whole evaluation is reported as one big step for the long-running-operation
        /// interface.
        /// </summary>
        public int NumberOfBigSteps => 1;

        public event EventHandler<StatusEventArgs> StatusChanged;
        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;

        /// <summary>
        /// Uses the defaults: selected units only, with no initial-state generation.
        /// </summary>
        public void DoWork()
        {
            this.EvaluateForestDomains(this.Project);
        }

        /// <summary>
        /// List-change arguments that also carry the affected domain; the four-argument constructor
        /// is used for moves, the other for add, change and delete.
        /// </summary>
        internal class ForestDomainChangedEventArgs : ListChangedEventArgs
        {
            private readonly ForestDomain _forestDomain;

            internal ForestDomain ForestDomain => _forestDomain;

            internal ForestDomainChangedEventArgs(ForestDomain forestDomain,
                ListChangedType changeType, int newIndex, int oldIndex)
                : base(changeType, newIndex, oldIndex)
            {
                _forestDomain = forestDomain;
            }

            internal ForestDomainChangedEventArgs(ForestDomain forestDomain,
                ListChangedType changeType, int newIndex)
                : base(changeType, newIndex)
            {
                _forestDomain = forestDomain;
            }
        }

        /// <summary>
        /// Carries the connection, the kind of change and the owning domain for
        /// ControlCategoryChanged.
        /// </summary>
        internal class ControlCategoryChangedArgs : EventArgs
        {
            private readonly ControlCategoryConnection _ccStrength;
            private readonly ListChangedType _changedType = ListChangedType.ItemAdded;
            private readonly ForestDomain _forestDomain;

            internal ControlCategoryConnection ControlCategoryStrength => _ccStrength;

            internal ListChangedType ChangedType => _changedType;

            internal ForestDomain ForestDomain => _forestDomain;

            internal ControlCategoryChangedArgs(ControlCategoryConnection ccStrength,
                ListChangedType changedType, ForestDomain forestDomain)
            {
                _ccStrength = ccStrength;
                _changedType = changedType;
                _forestDomain = forestDomain;
            }
        }
    }
}
