// Stand-in for macOS Foundation: names the Objective-C base class (and the class name) of a binding definition.
using System;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class BaseTypeAttribute : Attribute
    {
        public BaseTypeAttribute(Type type)
        {
            BaseType = type;
        }

        public Type BaseType { get; }

        public string Name { get; set; }
    }
}
