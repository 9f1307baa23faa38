/*
 * Declares a project as a container of typed, named items that can be added, removed, looked up
 * and saved, with events raised for each item change. It inherits BeginUndo and EndUndo
 * bracketing, property notification, cloning and disposal. Each item tracks its own unsaved
 * changes and is told when its project has loaded.
 */
using System;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.BaseLayer.Projects
{
    public interface IProject : IUndoablePropertyChanged, INotifyPropertyChanged, ICloneable, IDisposable
    {
        string Name { get; }
        Guid ProjectGuid { get; }
        string FileName { get; }
        bool ReadOnly { get; }
        DateTime LastModified { get; }

        event EventHandler<ProjectItemEventArgs> ItemAdded;
        event EventHandler<ProjectItemEventArgs> ItemRemoved;
        event EventHandler<ProjectItemEventArgs> ItemChanged;
        void AddItem(IProjectItem item);
        void Save();
        void RemoveItem(IProjectItem item);

        /// <summary>
        /// Items are found by type together with a name or a Guid. The generic and single-type
        /// overloads take only a type.
        /// </summary>
        IProjectItem GetItem(Type type, string name);
        IProjectItem GetItem(Type type, Guid guid);

        T GetItem<T>() where T : IProjectItem;

        /// <summary>
        /// Retreive the specific item that describes the type. Usage: IControlCategory ctrlCat = (IControlCategory)project.GetItem(typeof(ControlCategory));
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        IProjectItem GetItem(Type type);
        IProjectItem[] GetItems(Type type);
        
        IProjectItem FindItem(Type type, string property, object value);

        Type[] GetProjectItemTypes();

        void Initialize();
    }

    public interface IProjectItem
    {
        event EventHandler ItemChanged;
        string Name { get; set; }
        Guid Guid { get; }

        bool IsChanged();
        void SetSaved();
        void ProjectLoaded(IProject project);
    }
}
