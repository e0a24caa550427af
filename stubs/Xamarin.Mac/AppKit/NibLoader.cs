// Stand-in for loading a nib or storyboard scene: there are no interface files here, so each [Outlet]
// property of the owner gets a new control of its declared type, named after the property, in the root
// view. The root view is of the view class the program registers under the nib's name, where it has one.
using System;
using System.Linq;
using System.Reflection;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    internal static class NibLoader
    {
        public static void FillOutlets(object owner, NSView root)
        {
            for (var type = owner.GetType(); type != null && type.Assembly != typeof(NibLoader).Assembly; type = type.BaseType)
            {
                var outlets = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(p => p.GetCustomAttribute<OutletAttribute>() != null && p.CanWrite && p.GetValue(owner) == null);
                foreach (var outlet in outlets)
                {
                    var control = Create(outlet.PropertyType);
                    if (control is NSView view)
                    {
                        view.Identifier = outlet.Name;
                        root.AddSubview(view);
                    }
                    outlet.SetValue(owner, control);
                }
            }
        }

        /// <summary>
        /// A new view of the class the owner's program registers under the nib's name, awoken as
        /// from the nib; null where it registers none.
        /// </summary>
        public static NSView CreateRootView(object owner, string nibName)
        {
            var type = nibName == null ? null : owner.GetType().Assembly.GetTypes()
                .FirstOrDefault(t => t.IsSubclassOf(typeof(NSView)) && t.GetCustomAttribute<RegisterAttribute>()?.Name == nibName);
            if (type == null)
            {
                return null;
            }
            var view = (NSView)Create(type);
            view.AwakeFromNib();
            return view;
        }

        private static object Create(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                return null;
            }
            if (type.GetConstructor(Type.EmptyTypes) != null)
            {
                return Activator.CreateInstance(type);
            }
            if (type.GetConstructor(new[] { typeof(CGRect) }) != null)
            {
                return Activator.CreateInstance(type, CGRect.Empty);
            }
            return Activator.CreateInstance(type, new NSCoder());
        }
    }
}
