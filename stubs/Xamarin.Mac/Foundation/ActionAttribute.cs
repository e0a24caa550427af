// Stand-in for macOS Foundation: marks a method a nib or storyboard control calls; the stand-in screen's
// "click" runs it by name.
using System;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ActionAttribute : Attribute
    {
        public ActionAttribute(string selector)
        {
            Selector = selector;
        }

        public string Selector { get; }
    }
}
