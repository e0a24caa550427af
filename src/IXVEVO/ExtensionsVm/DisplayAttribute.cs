using System;

namespace IXVEVO.ExtensionsVm
{
    /// <summary>
    /// Names the resource id of the text shown for an enum member.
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
