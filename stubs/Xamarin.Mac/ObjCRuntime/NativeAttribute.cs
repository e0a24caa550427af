// Stand-in for macOS ObjCRuntime: marks an enum as NSInteger-sized in a binding definition.
using System;

namespace ObjCRuntime
{
    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class NativeAttribute : Attribute
    {
    }
}
