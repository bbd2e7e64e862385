/*
 * Resolves a lambda such as x => x.Name to the PropertyInfo it reads. It rejects bodies that are
 * not a member access, members that are fields, and properties whose reflected type is unrelated
 * to TSource.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace RENVINIX.Atlas.Api.Core.Extensions
{
    public static class ExpressionExtensions
    {
        public static PropertyInfo GetPropertyInfo<TSource, TProperty>(this Expression<Func<TSource, TProperty>> propertyExpression)
        {
            var type = typeof(TSource);

            // Only a bare member access passes, so a method call or a converted body throws here.
            if (propertyExpression.Body is not MemberExpression member)
            {
                throw new ArgumentException($"Expression '{propertyExpression}' refers to a method, not a property.");
            }

            if (member.Member is not PropertyInfo propInfo)
            {
                throw new ArgumentException($"Expression '{propertyExpression}' refers to a field, not a property.");
            }

            // ReflectedType is the type the member was looked up through, and TSource must equal
            // it or derive from it.
            if (type != propInfo.ReflectedType && !type.IsSubclassOf(propInfo.ReflectedType))
            {
                throw new ArgumentException($"Expression '{propertyExpression}' refers to a property that is not from type {type}.");
            }

            return propInfo;
        }
    }
}
