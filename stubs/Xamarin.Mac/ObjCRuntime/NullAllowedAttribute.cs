// Stand-in for macOS ObjCRuntime: marks a value of a binding definition that may be null.
using System;

namespace ObjCRuntime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class NullAllowedAttribute : Attribute
    {
    }
}
