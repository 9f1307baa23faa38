/*
 * A named project item with a Guid, change tracking that SetSaved resets, and a hook called when
 * its project is loaded.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Projects
{
    public interface IProjectItem
    {
        string Name { get; set; }
        Guid Guid { get; }
        bool IsChanged();
        void SetSaved();
        void ProjectLoaded(IProject project);
        event EventHandler? ItemChanged;
    }
}
