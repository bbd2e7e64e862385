/*
 * A trigger action that sets one property on a target object when invoked, by one of two routes.
 * If PropertyName is non-empty, the property is found by reflection on the target's runtime type
 * and assigned directly. Otherwise Property names a dependency property, which is set through
 * DependencyObject.SetValue after converting the value when its type does not match. TargetObject
 * chooses the target and falls back to the element the action is attached to.
 */
using System.Reflection;
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interaction
{
    public class SetPropertyAction : Microsoft.Xaml.Behaviors.TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register("PropertyName", typeof(string), typeof(SetPropertyAction));
        public static readonly DependencyProperty PropertyProperty = DependencyProperty.Register("Property", typeof(DependencyProperty), typeof(SetPropertyAction));
        public static readonly DependencyProperty PropertyValueProperty = DependencyProperty.Register("PropertyValue", typeof(object), typeof(SetPropertyAction));
        public static readonly DependencyProperty TargetObjectProperty = DependencyProperty.Register("TargetObject", typeof(object), typeof(SetPropertyAction));

        // Gets and sets the name of the property that this action will set
        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        // Gets and sets the name of the property that this action will set
        public DependencyProperty Property
        {
            get { return (DependencyProperty)GetValue(PropertyProperty); }
            set { SetValue(PropertyProperty, value); }
        }

        // Gets and sets the value to set the property top
        public object PropertyValue
        {
            get { return GetValue(PropertyValueProperty); }
            set { SetValue(PropertyValueProperty, value); }
        }

        // Gets or sets the target object that the PropertyName relates to. If unset, this will default to the AssociatedObject.
        public object TargetObject
        {
            get { return GetValue(TargetObjectProperty); }
            set { SetValue(TargetObjectProperty, value); }
        }


        protected override void Invoke(object parameter)
        {
            // TargetObject takes precedence, and the attached element is used only when
            // TargetObject is null.
            object target = TargetObject ?? AssociatedObject;

            // A non-empty PropertyName wins, so Property is ignored even if both are set.
            if (!string.IsNullOrEmpty(PropertyName))
            {
                // The lookup covers public and non-public instance properties of the runtime type,
                // so a property declared only on a subclass is still found.
                PropertyInfo propInfo = target.GetType().GetProperty(PropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod);

                // An unknown name or a null PropertyValue leaves the target untouched. No
                // conversion is done on this route, so the value must already be assignable to the
                // property.
                if (propInfo != null && PropertyValue != null)
                {
                    propInfo.SetValue(target, PropertyValue);
                }
            }
            else
            {
                DependencyObject targetDependencyObject = target as DependencyObject;

                // Nothing happens when the target is not a DependencyObject or no Property is
                // given.
                if (targetDependencyObject != null && Property != null)
                {
                    object convertedValue = null;
                    // Null and values already of the property's type pass through unchanged. For
                    // example, the string "Collapsed" for a Visibility property goes to the
                    // converter instead.
                    if (PropertyValue == null || Property.PropertyType.IsInstanceOfType(PropertyValue))
                    {
                        convertedValue = PropertyValue;
                    }
                    else
                    {
                        // This uses the TypeDescriptor converter for the property type, which
                        // throws when it cannot convert from the value's type.
                        convertedValue = System.ComponentModel.TypeDescriptor.GetConverter(Property.PropertyType).ConvertFrom(PropertyValue);
                    }

                    targetDependencyObject.SetValue(Property, convertedValue);
                }
            }
        }
    }
}
