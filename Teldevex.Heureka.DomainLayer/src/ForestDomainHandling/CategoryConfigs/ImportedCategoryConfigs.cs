/*
 * The project item that keeps the control category configurations imported from files, which
 * forest domains assigned from file take their treatment units' categories from. Adding or
 * removing a configuration marks the item changed and tells the project.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs
{
    /// <summary>
    /// Keeps an ordered list of category configurations with a name and a guid, written to the
    /// stream as name, guid, then list, and read back in that same order by the private
    /// constructor. AddConfig, RemoveConfig and the Name setter all go through onItemChanged, which
    /// sets the changed flag and raises ItemChanged; SetSaved clears the flag.
    /// </summary>
    [Serializable, Description("Imported category configurations")]
    public class ImportedCategoryConfigs : IProjectItem, ISerializable
    {
        private readonly List<ICategoryConfig> _configurations = new List<ICategoryConfig>();
        private string _name = "Imported category configurations";
        private readonly Guid _guid;
        private bool _changed;

        /// <summary>
        /// A new item starts as changed, so IsChanged reports it as unsaved until SetSaved is
        /// called.
        /// </summary>
        public ImportedCategoryConfigs()
        {
            _guid = Guid.NewGuid();
            _changed = true;
        }

        /// <summary>
        /// Leaves _changed false, so a loaded item counts as saved; the reads must keep the order
        /// GetObjectData writes.
        /// </summary>
        private ImportedCategoryConfigs(SerializationInfo info, StreamingContext context)
        {
            using (var reader = SerializationReader.GetReader(info))
            {
                _name = reader.ReadString();
                _guid = reader.ReadGuid();
                _configurations.AddRange(reader.ReadList<ICategoryConfig>());
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var writer = SerializationWriter.GetWriter())
            {
                writer.Write(_name);
                writer.Write(_guid);
                writer.Write(_configurations);
                writer.AddToInfo(info);
            }
        }

        /// <summary>
        /// The configurations in the order they were imported.
        /// </summary>
        public IList<ICategoryConfig> ConfigurationList => _configurations.AsReadOnly();

        /// <summary>
        /// Returns null when no configuration has the guid, and the first imported one if several
        /// share it.
        /// </summary>
        public ICategoryConfig GetConfig(Guid guid) => _configurations.FirstOrDefault(c => c.Guid == guid);

        public void AddConfig(ICategoryConfig config)
        {
            // A null config throws before the list or the changed flag is touched.
            _configurations.Add(config ?? throw new ArgumentNullException(nameof(config)));
            onItemChanged();
        }

        public void RemoveConfig(ICategoryConfig config)
        {
            // Removing a configuration that is not in the list changes nothing and raises no
            // event.
            if (_configurations.Remove(config))
            {
                onItemChanged();
            }
        }

        public string Name
        {
            get { return _name; }
            // Marks the item changed even when the new name equals the old one.
            set { _name = value; onItemChanged(); }
        }

        public Guid Guid => _guid;

        public event EventHandler ItemChanged;

        public bool IsChanged() => _changed;

        public void SetSaved() => _changed = false;

        public void ProjectLoaded(IProject project)
        {
        }

        private void onItemChanged()
        {
            // The flag is set before the event, so handlers already see IsChanged return true.
            _changed = true;
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
