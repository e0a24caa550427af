// Stand-in for macOS Foundation: marks a property a nib or storyboard connects to a control. Loading a
// view controller's or window controller's nib fills each such property with a new control of its type.
using System;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OutletAttribute : Attribute
    {
        public OutletAttribute()
        {
        }

        public OutletAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
