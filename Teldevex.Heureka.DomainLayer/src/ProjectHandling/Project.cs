/*
 * A project: the items of one planning job (analysis area, result configuration, control
 * categories, price lists, models ...) kept in one project file. The file stays open while the
 * project is loaded, so a second user can only open it read-only. Save and load go through
 * SerializeManager, which also keeps the list of recent project files; the project itself writes
 * its Guid, modification time and items with the SerializationWriter, each item through its own
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
    /// <summary>
    /// The concrete project; IProjectService creates and loads it.
    /// </summary>
    [Serializable]
    public class Project : UndoablePropertyChangedBase, IProject, ISerializable
    {
        private readonly List<IProjectItem> _items = new List<IProjectItem>();
        private Guid _projectGuid;
        private DateTime _lastModified;
        private string _fileName;
        private bool _readOnly;
        /// <summary>
        /// Set by adding or removing items; changes inside an item are reported by the item itself.
        /// </summary>
        private bool _isChanged;
        /// <summary>
        /// Held open from creation or load until Dispose; null for a project without a file and
        /// while CloseFileStream has released it.
        /// </summary>
        private FileStream _fileStream;

        /// <summary>
        /// A new project; with a file name the file is created and held open at once.
        /// </summary>
        public Project(string fileName)
        {
            _projectGuid = Guid.NewGuid();
            _lastModified = DateTime.Now;
            _fileName = fileName;
            _isChanged = true;
            if (fileName != null)
                OpenFileStream();
        }

        /// <summary>
        /// Reads in the order GetObjectData writes: Guid, modification time, items.
        /// </summary>
        private Project(SerializationInfo info, StreamingContext context)
        {
            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                _projectGuid = reader.ReadGuid();
                _lastModified = reader.ReadDateTime();
                foreach (IProjectItem item in reader.ReadList<IProjectItem>())
                {
                    _items.Add(item);
                    item.ItemChanged += item_ItemChanged;
                    listen(item, true);
                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                writer.Write(_projectGuid);
                writer.Write(_lastModified);
                writer.Write<IProjectItem>(_items);
                writer.AddToInfo(info);
            }
        }

        #region Properties

        /// <summary>
        /// The file name without its extension; empty for a project that has no file yet.
        /// </summary>
        public string Name => _fileName == null ? string.Empty : Path.GetFileNameWithoutExtension(_fileName);

        public Guid ProjectGuid => _projectGuid;

        public string FileName => _fileName;

        /// <summary>
        /// The folder of the project file, where the project keeps its databases and models.
        /// </summary>
        public string Directory => _fileName == null ? null : Path.GetDirectoryName(_fileName);

        public bool ReadOnly => _readOnly;

        public DateTime LastModified => _lastModified;

        public bool IsDisposed { get; private set; }

        #endregion

        #region Items

        public event EventHandler<ProjectItemEventArgs> ItemAdded;

        public event EventHandler<ProjectItemEventArgs> ItemRemoved;

        public event EventHandler<ProjectItemEventArgs> ItemChanged;

        public void AddItem(IProjectItem item)
        {
            _items.Add(item);
            item.ItemChanged += item_ItemChanged;
            listen(item, true);
            _isChanged = true;
            ItemAdded?.Invoke(this, new ProjectItemEventArgs(item));
            NotifyPropertyChanged("Items");
        }

        public void RemoveItem(IProjectItem item)
        {
            if (!_items.Remove(item))
                return;
            item.ItemChanged -= item_ItemChanged;
            listen(item, false);
            _isChanged = true;
            ItemRemoved?.Invoke(this, new ProjectItemEventArgs(item));
            NotifyPropertyChanged("Items");
        }

        /// <summary>
        /// An item's property changes reach the project's PropertyChanged with the item as sender
        /// (the managers watch the analysis area's ForestDb there).
        /// </summary>
        private void listen(IProjectItem item, bool start)
        {
            if (item is INotifyPropertyChanged notifying)
            {
                if (start)
                    notifying.PropertyChanged += NotifyPropertyChanged;
                else
                    notifying.PropertyChanged -= NotifyPropertyChanged;
            }
        }

        private void item_ItemChanged(object sender, EventArgs e)
        {
            ItemChanged?.Invoke(this, new ProjectItemEventArgs((IProjectItem)sender));
            NotifyPropertyChanged("Items");
        }

        public IProjectItem GetItem(Type type, string name) => _items.FirstOrDefault(i => type.IsInstanceOfType(i) && i.Name == name);

        public IProjectItem GetItem(Type type, Guid guid) => _items.FirstOrDefault(i => type.IsInstanceOfType(i) && i.Guid == guid);

        public T GetItem<T>() where T : IProjectItem => _items.OfType<T>().FirstOrDefault();

        public IProjectItem GetItem(Type type) => _items.FirstOrDefault(type.IsInstanceOfType);

        public IProjectItem[] GetItems(Type type) => _items.Where(type.IsInstanceOfType).ToArray();

        public IEnumerable<T> GetItems<T>() where T : IProjectItem => _items.OfType<T>().ToArray();

        /// <summary>
        /// All items, in the order they were added.
        /// </summary>
        public IProjectItem[] GetItems() => _items.ToArray();

        public IProjectItem FindItem(Type type, string property, object value)
        {
            return _items.FirstOrDefault(i => type.IsInstanceOfType(i) &&
                Equals(i.GetType().GetProperty(property)?.GetValue(i, null), value));
        }

        public Type[] GetProjectItemTypes() => _items.Select(i => i.GetType()).Distinct().ToArray();

        /// <summary>
        /// Hands the project to every item, so items that keep references to other items or to
        /// databases can resolve them.
        /// </summary>
        public void Initialize()
        {
            foreach (IProjectItem item in _items.ToArray())
                item.ProjectLoaded(this);
        }

        /// <summary>
        /// Resolves references that items could not resolve at load, for example when a database
        /// they need has become available since.
        /// </summary>
        public void ResolvePendingReferences()
        {
            Initialize();
        }

        public bool IsChanged() => _isChanged || _items.Any(i => i.IsChanged());

        #endregion

        #region File handling

        /// <summary>
        /// Writes the project to its file and marks it and its items as saved.
        /// </summary>
        public void Save()
        {
            if (_fileStream == null)
                OpenFileStream();
            _lastModified = DateTime.Now;
            SerializeManager<Project>.Save(this, _fileName, _fileStream);
            foreach (IProjectItem item in _items)
                item.SetSaved();
            _isChanged = false;
            NotifyPropertyChanged("ProjectSaved");
        }

        /// <summary>
        /// Moves the project to a new file and saves it there; the old file is left as it was.
        /// </summary>
        public void SaveAs(string fileName, bool changeGuid)
        {
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            CloseFileStream();
            _fileName = fileName;
            _readOnly = false;
            if (changeGuid)
                _projectGuid = Guid.NewGuid();
            OpenFileStream();
            Save();
            NotifyPropertyChanged("Name");
        }

        /// <summary>
        /// Releases the project file, for example while it is zipped.
        /// </summary>
        public void CloseFileStream()
        {
            _fileStream?.Dispose();
            _fileStream = null;
        }

        /// <summary>
        /// Takes the project file again: for writing, shared only for reading, unless the project
        /// is read-only.
        /// </summary>
        public void OpenFileStream()
        {
            if (_fileStream != null)
                return;
            _fileStream = _readOnly
                ? new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
                : new FileStream(_fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
        }

        /// <summary>
        /// Loads a project file. It opens read-only when asked to, when the file is write-protected
        /// or when someone else has it open; unless silent, the user is told so.
        /// </summary>
        public static Project LoadProject(string fileName, bool silent, bool onlyRead, IProgressReporter progressReporter = null)
        {
            progressReporter?.Message("Loading project " + Path.GetFileNameWithoutExtension(fileName));
            bool readOnly = onlyRead || (File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0 || PathValidator.IsFileOpen(fileName);
            if (readOnly && !onlyRead && !silent)
            {
                MessageBox.Show("The project is write-protected or opened by another user and will be opened read-only.",
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            FileStream stream = readOnly
                ? new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
                : new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
            try
            {
                // Only a project opened for work goes into the recent list.
                Project project = onlyRead ? Serializer<Project>.Load(stream) : SerializeManager<Project>.Load(fileName, stream);
                project._fileName = fileName;
                project._readOnly = readOnly;
                project._fileStream = stream;
                progressReporter?.Message("Project loaded");
                return project;
            }
            catch
            {
                stream.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Deletes a project file, and its folder when the folder is the project's own (named like
        /// the project); false when the file is still there afterwards.
        /// </summary>
        public static bool Delete(string fileName)
        {
            string directory = Path.GetDirectoryName(fileName);
            if (Path.GetFileName(directory) == Path.GetFileNameWithoutExtension(fileName))
                System.IO.Directory.Delete(directory, true);
            else
                File.Delete(fileName);
            return !File.Exists(fileName);
        }

        /// <summary>
        /// The place of an item's own file in a project folder: a sub folder named after the item
        /// type, the item name and, when asked for, the type as extension.
        /// </summary>
        public static string GetItemFileName(string projectDirectory, IProjectItem item, bool createDirectory, bool withExtension)
        {
            string typeName = item.GetType().Name;
            string directory = Path.Combine(projectDirectory, typeName);
            if (createDirectory)
                System.IO.Directory.CreateDirectory(directory);
            return Path.Combine(directory, withExtension ? item.Name + "." + typeName : item.Name);
        }

        #endregion

        /// <summary>
        /// A copy sharing the items, without the file.
        /// </summary>
        public object Clone()
        {
            var clone = (Project)MemberwiseClone();
            clone._fileStream = null;
            return clone;
        }

        /// <summary>
        /// Releases the file and disposes the items that hold resources.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
                return;
            CloseFileStream();
            foreach (IDisposable item in _items.OfType<IDisposable>())
                item.Dispose();
            IsDisposed = true;
        }
    }
}
