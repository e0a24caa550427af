// Stand-in for macOS Foundation: marks a binding definition as an Objective-C protocol.
using System;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class ProtocolAttribute : Attribute
    {
    }
}
