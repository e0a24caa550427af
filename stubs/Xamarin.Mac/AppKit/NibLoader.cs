// Stand-in for loading a nib or storyboard scene: there are no interface files here, so the root view is
// of the type the owner declares for its View, or else of the view class the program registers under the
// nib's name, and each [Outlet] property of the owner gets a new control of its declared type, named after
// the property, in the root view.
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
        /// The nib's root view: of the type the owner declares its View to be where it narrows it, else of
        /// the view class the owner's program registers under the nib's name (awoken as from the nib),
        /// else a plain view.
        /// </summary>
        public static NSView CreateRootView(object owner, string nibName, CGRect frame)
        {
            var declared = owner.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.Name == "View" && p.PropertyType != typeof(NSView) && typeof(NSView).IsAssignableFrom(p.PropertyType))
                .Select(p => p.PropertyType).FirstOrDefault();
            var registered = declared != null || nibName == null ? null : owner.GetType().Assembly.GetTypes()
                .FirstOrDefault(t => t.IsSubclassOf(typeof(NSView)) && t.GetCustomAttribute<RegisterAttribute>()?.Name == nibName);
            var view = (NSView)Create(declared ?? registered ?? typeof(NSView));
            view.Frame = frame;
            if (registered != null)
            {
                view.AwakeFromNib();
            }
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
