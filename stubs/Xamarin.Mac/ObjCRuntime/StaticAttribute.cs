// Stand-in for macOS ObjCRuntime: marks a member of a binding definition as a class member.
using System;

namespace ObjCRuntime
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class StaticAttribute : Attribute
    {
    }
}
