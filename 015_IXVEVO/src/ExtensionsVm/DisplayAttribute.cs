using System;

namespace IXVEVO.ExtensionsVm
{
    /// <summary>
    /// The display name of an enum member: a string resource id, or the text itself where it is not
    /// localized.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DisplayAttribute : Attribute
    {
        public DisplayAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
