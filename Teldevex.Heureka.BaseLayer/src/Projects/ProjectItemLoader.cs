/*
 * Typed wrapper over IProject lookups. Each method queries the project by typeof(T) and casts with
 * "as", so an item of a different type comes back as null instead of throwing. Instance methods
 * use the project bound in the constructor, which rejects null; the static overloads take the
 * project on each call and do not check it.
 */
using System;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Projects
{
    public class ProjectItemLoader<T> where T : class 
    {

        private readonly IProject _project;

        public ProjectItemLoader(IProject project)
        {
            ArgumentNullException.ThrowIfNull(project, nameof(project));
            _project = project;
        }

        public T GetItem()
        {
            return _project.GetItem(typeof(T)) as T;
        }
        public T GetItem(string name)
        {
            return _project.GetItem(typeof(T), name) as T;
        }
        public T GetItem(Guid guid)
        {
            return _project.GetItem(typeof(T), guid) as T;
        }
        public T[] GetItems()
        {
            // OfType drops returned items that are null or not T, so the array can be shorter than
            // the project's result.
            return _project.GetItems(typeof(T)).OfType<T>().ToArray();
        }
        public T FindItem(string property, object value)
        {
            return _project.FindItem(typeof(T), property, value) as T;
        }
        
        public static T GetItem(IProject project)
        {
            return project.GetItem(typeof(T)) as T;
        }
        public static T GetItem(IProject project, string name)
        {
            return project.GetItem(typeof(T), name) as T;
        }
        public static T GetItem(IProject project, Guid guid)
        {
            return project.GetItem(typeof(T), guid) as T;
        }
        public static T[] GetItems(IProject project)
        {
            return project.GetItems(typeof(T)).OfType<T>().ToArray();
        }
        public static T FindItem(IProject project, string property, object value)
        {
            return project.FindItem(typeof(T), property, value) as T;
        }
    }
}
