/*
 * Property grid that shows only the properties named in BrowsableProperties (all of them while it
 * is null). The selected object is shown through a CustomVisibilityObjectWrapper that hides the
 * others; SelectedObject still gives the object itself.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI.SearchAndFiltering;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public class FilteredPropertyGrid : PropertyGrid
    {
        private string[] _browsableProperties;
        private object _selectedObject;

        /// <summary>
        /// Setting it shows the current object again with the new filter.
        /// </summary>
        public string[] BrowsableProperties
        {
            get { return _browsableProperties; }
            set
            {
                _browsableProperties = value;
                SelectedObject = _selectedObject;
            }
        }

        public new object SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                _selectedObject = value;
                if (value == null || _browsableProperties == null)
                {
                    base.SelectedObject = value;
                    return;
                }

                var wrapper = new CustomVisibilityObjectWrapper(value);
                wrapper.HiddenProperties = TypeDescriptor.GetProperties(value).Cast<PropertyDescriptor>()
                    .Select(p => p.Name).Where(n => !_browsableProperties.Contains(n)).ToHashSet();
                base.SelectedObject = wrapper;
            }
        }
    }
}
