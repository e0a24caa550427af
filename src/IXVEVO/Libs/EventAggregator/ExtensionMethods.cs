/*
 * Reflection and sequence helpers: a short assembly name, typed attribute lookup, a foreach-style
 * Apply, and the member a lambda expression refers to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace IXVEVO.Libs.EventAggregator
{
    public static class ExtensionMethods
    {
        public static string GetAssemblyName(this Assembly assembly)
        {
            return assembly.FullName.Remove(assembly.FullName.IndexOf(','));
        }

        public static IEnumerable<T> GetAttributes<T>(this MemberInfo member, Boolean inherit)
        {
            return Attribute.GetCustomAttributes(member, inherit).OfType<T>();
        }

        public static void Apply<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
                action(item);
        }

        public static System.Reflection.MemberInfo GetMemberInfo(this Expression expression)
        {
            var lambda = (LambdaExpression)expression;

            MemberExpression memberExpression;

            // A conversion such as x => (object)x.Count wraps the member access in a
            // UnaryExpression, so the member comes from its operand; other body shapes fail a
            // cast.
            if (lambda.Body is UnaryExpression)
            {
                var unaryExpression = (UnaryExpression)lambda.Body;
                memberExpression = (MemberExpression)unaryExpression.Operand;
            }
            else
            {
                memberExpression = (MemberExpression)lambda.Body;
            }

            return memberExpression.Member;
        }
    }
}
