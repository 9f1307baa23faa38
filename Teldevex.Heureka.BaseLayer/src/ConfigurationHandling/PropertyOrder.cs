using System;
using System.ComponentModel;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    /// <summary>
    /// This is a helper class used to sort properties in the property
    /// window by their PropertyOrderAttribute.
    /// </summary>
    public class PropertySorter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Properties with no PropertyOrder count as order 0 and sort by name among others of equal
        /// order.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection pdcol = TypeDescriptor.GetProperties(value, attributes);
                
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            
            foreach (PropertyDescriptor pd in pdcol)
            {
                // if order attribute is found push it into the array
                Attribute attr = pd.Attributes[typeof(PropertyOrderAttribute)];
                if (attr != null)
                {
                    PropertyOrderAttribute porder = (PropertyOrderAttribute)attr;
                    list.Add(new PropertyOrderPair(pd.Name, porder.Order));
                }
                else
                {
                    // use 0 as default value
                    list.Add(new PropertyOrderPair(pd.Name, 0));
                }
            }
            // sort by the Order property If a normal String array is passed to PropertyDescriptorCollection
            // sorting is only occurring (alphabetically) within categories. If properties belong to different
            // categories sorting is not working.
            // That is why the String array contains the pre-sorted propertynames.
            // PropertyOrderPair supports the IComparable interface
            // and can compare those objects based on the Order property.
            // Then every property is pre-sorted and the Name is taken from the class to build the sorted String array
            list.Sort();
            System.Collections.ArrayList arrOrder = new System.Collections.ArrayList();
            foreach(PropertyOrderPair pop in list)
            {
                arrOrder.Add(pop.Name);
            }
            // Sorting by a name array keeps the order across categories, which a plain sort would
            // not.
            return pdcol.Sort((string[])arrOrder.ToArray(typeof(string) ));
        }
    }
    
    /// <summary>
    /// Attribute for custom property sorting purpose
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        private int _order;

        public PropertyOrderAttribute(int order)
        {
            _order = order;
        }

        public int Order
        {
            get
            {
                return _order;
            }
        }
    }


    /// <summary>
    /// This is a simple helper class used by the PropertySorter helper class for property sorting
    /// in the property window. The class looks strange but it works :)
    /// </summary>
    public class PropertyOrderPair : IComparable
    {
        private int _order;
        private string _name;

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public PropertyOrderPair(string name, int order)
        {
            _order = order;
            _name = name;
        }

        /// <summary>
        /// Lower order first; equal orders fall back to a culture-aware name comparison. Anything
        /// other than a PropertyOrderPair fails the cast.
        /// </summary>
        public int CompareTo(object obj)
        {
            int iOtherOrder = ((PropertyOrderPair)obj)._order;

            if (iOtherOrder == _order)
            {
                string sOtherName = ((PropertyOrderPair)obj)._name;
                return string.Compare(_name, sOtherName);
            }
            else if (iOtherOrder > _order)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
    }
}
