using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Finds first parent in visual tree.
        /// </summary>
        /// <typeparam name="T">Type of the parent element to find.</typeparam>
        /// <param name="child">Child.</param>
        /// <returns>Returns first parent</returns>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            return FindParent<T>(child, o => true);
        }

        /// <summary>
        /// Finds first parent in visual tree.
        /// </summary>
        /// <typeparam name="T">Type of the parent element to find.</typeparam>
        /// <param name="child">Child.</param>
        /// <param name="predicate">Returns true to stop search.</param>
        /// <returns>Returns first parent</returns>
        public static T FindParent<T>(this DependencyObject child, Predicate<DependencyObject> predicate) where T : DependencyObject
        {
            // Walks up one step at a time. The predicate is tested only on parents already of type
            // T, and the search returns null once the root is passed.
            var parentObject = child.GetParentObject();
            T parent = parentObject as T;

            //check if the parent matches the type we're looking for
            if (parent == null || !predicate(parent))
            {
                if (parentObject == null)
                {
                    return null;
                }

                return FindParent<T>(parentObject, predicate);
            }

            return parent;
        }

        public static DependencyObject GetParentObject(this DependencyObject child)
        {
            DependencyObject result = null;

            if (child != null)
            {
                // Content elements such as text runs have no visual parent, so the content parent
                // is tried first, then the logical parent.
                if (child is ContentElement contentElement)
                {
                    result = ContentOperations.GetParent(contentElement);
                    if (result == null)
                    {
                        if (contentElement is FrameworkContentElement fce)
                        {
                            result = fce.Parent;
                        }
                    }
                }
                else
                {
                    // The logical parent is preferred, with the visual parent as fallback, for
                    // example for elements created by a template.
                    if (child is FrameworkElement frameworkElement)
                    {
                        result = frameworkElement.Parent;
                    }
                    
                    if (result == null)
                    {
                        result = VisualTreeHelper.GetParent(child);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a list of all the children in the visual tree. If the source is not
        /// a parent, then the list will be empty and not null.
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject source) where T : DependencyObject
        {
            
            if (source != null)
            {
                // Depth-first: each match is yielded before the matches nested inside it. Results
                // are produced lazily as the caller enumerates.
                var childs = GetChildObjects(source);
                foreach (DependencyObject child in childs)
                {
                    //Analyze if the current child is of the requested type and thrill it
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    //After thrill the item, analyze it childrens
                    foreach (var item in FindChildren<T>(child))
                    {
                        yield return item;
                    }
                }
            }
        }

        public static IEnumerable<DependencyObject> GetChildObjects(this DependencyObject parent)
        {
            if (parent == null) yield break;

            if (parent is ContentElement)
            {
                //use the logical tree for content elements
                foreach (object obj in LogicalTreeHelper.GetChildren(parent))
                {
                    // Logical children can be plain objects such as strings, so only
                    // DependencyObjects are yielded.
                    if (obj is DependencyObject)
                    {
                        yield return (DependencyObject)obj;
                    }
                }
            }
            else
            {
                //use the visual tree per default
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    yield return VisualTreeHelper.GetChild(parent, i);
                }
            }
        }

        public static T TryFindFromPoint<T>(UIElement reference, Point point)
            where T : DependencyObject
        {
            // The point is relative to reference, and a point that hits nothing gives null.
            DependencyObject element = reference.InputHitTest(point) as DependencyObject;

            if (element is null)
            {
                return null;
            }
            else if (!(element is T))
            {
                // When the hit element is not a T, the nearest ancestor of type T is returned, or
                // null if there is none.
                element = (DependencyObject)FindParent<T>(element);
            }

            return element as T;
        }
    }
}
