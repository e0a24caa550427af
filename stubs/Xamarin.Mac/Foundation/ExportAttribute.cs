// Stand-in for macOS Foundation: exports a member to the Objective-C runtime under a selector.
using System;
using ObjCRuntime;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute()
        {
        }

        public ExportAttribute(string selector)
        {
            Selector = selector;
        }

        public ExportAttribute(string selector, ArgumentSemantic semantic)
        {
            Selector = selector;
            ArgumentSemantic = semantic;
        }

        public string Selector { get; set; }

        public ArgumentSemantic ArgumentSemantic { get; set; }
    }
}
