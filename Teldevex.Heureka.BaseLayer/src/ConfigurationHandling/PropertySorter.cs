/*
 * Type converter that makes an object expandable in a property grid and returns its properties
 * ordered by PropertyOrderAttribute. A property without the attribute counts as order 0, and ties
 * are ordered by name. For example, Width (2), Name (no attribute) and Height (2) come out as
 * Name, Height, Width.
 */
using System;
using System.ComponentModel;
using System.Collections;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    public class PropertySorter : ExpandableObjectConverter
    {
        public override Boolean GetPropertiesSupported(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext? context, Object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection unorderedPds = TypeDescriptor.GetProperties(value, attributes);
            ArrayList orderedProperties = new ArrayList();
            foreach (PropertyDescriptor pd in unorderedPds)
            {
                Attribute? attribute = pd.Attributes[typeof(PropertyOrderAttribute)];
                if (attribute != null)
                {
                    PropertyOrderAttribute enumPositionAttribute = (PropertyOrderAttribute)attribute;
                    orderedProperties.Add(new PropertyOrderPair(pd.Name, enumPositionAttribute.Order));
                }
                else
                {
                    orderedProperties.Add(new PropertyOrderPair(pd.Name, 0));
                }
            }

            orderedProperties.Sort();
            ArrayList propertyNames = new ArrayList();
            foreach (PropertyOrderPair pop in orderedProperties)
            {
                propertyNames.Add(pop.Name);
            }

            // The array holds every property name, so it alone fixes the order of the returned
            // collection.
            return unorderedPds.Sort((String[])propertyNames.ToArray(typeof(String)));
        }
    }
}
