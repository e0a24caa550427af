// Stand-in for macOS ObjCRuntime: marks a protocol member of a binding definition as required.
using System;

namespace ObjCRuntime
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class AbstractAttribute : Attribute
    {
    }
}
