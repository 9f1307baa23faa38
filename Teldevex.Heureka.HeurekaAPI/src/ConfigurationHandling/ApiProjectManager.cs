/*
 * Reads control categories from a saved project. The private helper loads the project and keeps
 * only ControlCategory items whose category type is ControlCategory. This excludes, for example,
 * domain settings categories. When loading returns null, the helper returns an empty array. The
 * public methods return all matches as an array, or the first match marked Default, or null when
 * none is.
 */
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.HeurekaAPI.ConfigurationHandling
{
    public static class ApiProjectManager
    {
        public static IControlCategory GetDefaultControlCategoryFromProject(string path)
        {
            return getControlCategoriesFromProject(path).FirstOrDefault(c => c.Default);
        }

        public static IControlCategory[] GetControlCategoriesFromProject(string path)
        {
            return getControlCategoriesFromProject(path).Cast<IControlCategory>().ToArray();
        }


        private static IEnumerable<ControlCategory> getControlCategoriesFromProject(string path)
        {
            var project = Project.LoadProject(path, true, true, null);
            if (project != null)
            {
                return project.GetItems(typeof(ControlCategory)).OfType<ControlCategory>().Where(c => c.CategoryType == ControlCategoryType.ControlCategory);
            }

            // A null project gives an empty result, not an exception, so the callers get an empty
            // array or null.
            return new ControlCategory[0];
        }
    }
}
