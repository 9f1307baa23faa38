/*
 * Contract for a project that holds items looked up by type, name, Guid or property value, saves
 * itself and reports item additions, removals and changes through events. It also supports undo
 * marking, property-change notification, cloning and disposal.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.BaseLayer.Projects
{
    public interface IProject : IUndoablePropertyChanged, INotifyPropertyChanged, ICloneable, IDisposable
    {
        string Name { get; }

        Guid ProjectGuid { get; }

        string FileName { get; }

        bool ReadOnly { get; }

        DateTime LastModified { get; }

        void AddItem(IProjectItem item);

        void Save();

        void RemoveItem(IProjectItem item);

        IProjectItem GetItem(Type type, string name);

        /// <summary>
        /// Lookup by Guid, next to the lookup by name above.
        /// </summary>
        IProjectItem GetItem(Type type, Guid guid);

        T GetItem<T>() where T : IProjectItem;

        IProjectItem GetItem(Type type);

        IProjectItem[] GetItems(Type type);

        IEnumerable<T> GetItems<T>() where T : IProjectItem;

        /// <summary>
        /// Finds an item of the given type whose named property has the given value.
        /// </summary>
        IProjectItem FindItem(Type type, string property, object value);

        Type[] GetProjectItemTypes();

        void Initialize();

        event EventHandler<ProjectItemEventArgs> ItemAdded;

        event EventHandler<ProjectItemEventArgs> ItemRemoved;

        event EventHandler<ProjectItemEventArgs> ItemChanged;
    }
}
