/*
 * Connects a forest domain to a control category: the category treatment units of the domain get
 * in the first generation, the categories they may get in the second generation (by guid), and
 * the target share of the domain's area in percent for each span of periods of the domain. The
 * second generation categories are looked up in the domain's project, or in the active project
 * when the connection has no domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    [Serializable]
    public class ControlCategoryConnection : IControlCategoryPerGeneration, ISerializable
    {
        private ControlCategory _controlCategory;
        private Guid _controlCategoryGuid;

        public ControlCategoryConnection(ControlCategory controlCategory, ForestDomain forestDomain, List<Guid> generation2CategoriesGuids)
            : this(controlCategory, forestDomain, new List<double> { 0 }, generation2CategoriesGuids)
        {
        }

        public ControlCategoryConnection(ControlCategory controlCategory, ForestDomain forestDomain, IList<double> targetAreaList, List<Guid> generation2CategoriesGuids)
        {
            ControlCategory = controlCategory;
            ForestDomain = forestDomain;
            TargetAreaList = new List<double>(targetAreaList);
            Generation2CategoriesGuids = generation2CategoriesGuids ?? new List<Guid>();
        }

        private ControlCategoryConnection(SerializationInfo info, StreamingContext context)
        {
            using (var reader = SerializationReader.GetReader(info))
            {
                _controlCategoryGuid = reader.ReadGuid();
                TargetAreaList = reader.ReadList<double>().ToList();
                Generation2CategoriesGuids = reader.ReadList<Guid>().ToList();
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = SerializationWriter.GetWriter())
            {
                writer.Write(ControlCategoryGuid);
                writer.Write(TargetAreaList);
                writer.Write(Generation2CategoriesGuids);
                writer.AddToInfo(info);
            }
        }

        /// <summary>
        /// The domain; set by the domain when it is read from a project.
        /// </summary>
        public ForestDomain ForestDomain { get; internal set; }

        /// <summary>
        /// The first generation category.
        /// </summary>
        public ControlCategory ControlCategory
        {
            get
            {
                if (_controlCategory == null && _controlCategoryGuid != Guid.Empty)
                {
                    _controlCategory = (ControlCategory)project()?.GetItem(typeof(ControlCategory), _controlCategoryGuid);
                }
                return _controlCategory;
            }
            set
            {
                _controlCategory = value;
                _controlCategoryGuid = value?.Guid ?? Guid.Empty;
            }
        }

        public Guid ControlCategoryGuid => _controlCategoryGuid;

        public List<Guid> Generation2CategoriesGuids { get; set; }

        /// <summary>
        /// Target share of the domain's area in percent, one value a span of periods.
        /// </summary>
        public List<double> TargetAreaList { get; private set; }

        /// <summary>
        /// Gives TargetAreaList one value a span, new spans 0.
        /// </summary>
        public void SetNumPeriods(int numPeriods)
        {
            while (TargetAreaList.Count < numPeriods)
            {
                TargetAreaList.Add(0);
            }
            if (TargetAreaList.Count > numPeriods)
            {
                TargetAreaList.RemoveRange(numPeriods, TargetAreaList.Count - numPeriods);
            }
        }

        public IControlCategory Generation1Category => ControlCategory;

        public ICollection<IControlCategory> Generation2Categories
        {
            get
            {
                var p = project();
                return Generation2CategoriesGuids
                    .Select(g => p?.GetItem(typeof(ControlCategory), g) as IControlCategory)
                    .Where(c => c != null)
                    .ToList();
            }
        }

        private IProject project()
        {
            return ForestDomain?.Template?.Project ?? Service<IProjectService>.Get().ActiveProject;
        }

        internal ControlCategoryConnection Clone(ForestDomain forestDomain)
        {
            return new ControlCategoryConnection(_controlCategory, forestDomain, TargetAreaList, new List<Guid>(Generation2CategoriesGuids))
            {
                _controlCategoryGuid = _controlCategoryGuid
            };
        }

        public override string ToString()
        {
            var generation2 = string.Join(", ", Generation2Categories.Select(c => c.Name));
            return (ControlCategory?.Name ?? string.Empty)
                   + (generation2.Length > 0 ? " -> " + generation2 : string.Empty)
                   + ": " + string.Join("; ", TargetAreaList.Select(a => a.ToString("0.##") + " %"));
        }
    }
}
