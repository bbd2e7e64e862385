/*
 * Supplies an object's properties to TypeDescriptor consumers, ordered by the DisplayAttribute
 * Order value. Properties without the attribute, or without an Order, get order 0.
 * PropertyOrderPair holds each name with its order and defines the comparison that ArrayList.Sort
 * uses. The sorted names then drive PropertyDescriptorCollection.Sort.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RENVINIX.Atlas.Api.Presentation
{
    internal class PropertyOrderPair : IComparable
    {
        private readonly int order; 

        public PropertyOrderPair(string name, int order) 
        {
            this.order = order; 
            this.Name = name; 
        } 
        
        public string Name { get; private set; }

        /// <summary>
        /// Ties on order fall back to ordinal name comparison, which gives a stable,
        /// culture-independent result.
        /// </summary>
        public int CompareTo(object obj) 
        {
            var compareOrder = ((PropertyOrderPair) obj).order; 
            
            if (compareOrder == this.order)
            {
                var compareName = ((PropertyOrderPair) obj).Name; 
                return string.CompareOrdinal(this.Name, compareName);
            }
            
            // A lower order sorts first. Comparing order 1 with order 2 returns -1.
            if (compareOrder > this.order)
            {
                return -1;
            }

            return 1;
        }
    }

    public sealed class PropertySorter : ExpandableObjectConverter 
    { 
        public override PropertyDescriptorCollection GetProperties(
            ITypeDescriptorContext context, 
            object value, 
            Attribute[] attributes) 
        { 
            var collection = TypeDescriptor.GetProperties(value, attributes); 
            
            var orderedList= new ArrayList(); 
            
            foreach (PropertyDescriptor descriptor in collection)
            {
                var attribute = descriptor.Attributes[typeof(DisplayAttribute)];
                
                if (attribute != null)
                {
                    var displayAttribute = (DisplayAttribute) attribute;
                    // GetOrder returns null when Order is unset, so such properties sort together
                    // with unattributed ones at 0, by name.
                    orderedList.Add(new PropertyOrderPair(descriptor.Name, displayAttribute.GetOrder() ?? 0));
                }
                else
                {
                    orderedList.Add(new PropertyOrderPair(descriptor.Name, 0));
                }
            } 

            orderedList.Sort(); 
                    
            var propertyNamesByOrder = new ArrayList();            
                    
            foreach (PropertyOrderPair pair in orderedList) 
            {
                propertyNamesByOrder.Add(pair.Name);
            }
            
            // The string array gives the order in which the returned collection lists the
            // descriptors.
            return collection.Sort((string[]) propertyNamesByOrder.ToArray(typeof(string))); 
        } 
        
        public override bool GetPropertiesSupported( 
            ITypeDescriptorContext context) 
        { 
            return true; 
        } 
    }
}
