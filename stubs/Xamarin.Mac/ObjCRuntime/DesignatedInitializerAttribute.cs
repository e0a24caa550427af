// Stand-in for macOS ObjCRuntime: marks the designated initializer of a binding definition.
using System;

namespace ObjCRuntime
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DesignatedInitializerAttribute : Attribute
    {
    }
}
