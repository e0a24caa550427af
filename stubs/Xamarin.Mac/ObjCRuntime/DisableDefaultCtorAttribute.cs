// Stand-in for macOS ObjCRuntime: a class of a binding definition without a default constructor.
using System;

namespace ObjCRuntime
{
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class DisableDefaultCtorAttribute : Attribute
    {
    }
}
