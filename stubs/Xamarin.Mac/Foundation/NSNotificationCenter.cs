// Stand-in for macOS Foundation: the notification centre. An observer is called when a notification of
// its name (and, where it gave one, from its object) is posted: a handler directly, a selector through
// the observer's method exported under it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ObjCRuntime;

namespace Foundation
{
    public class NSNotificationCenter : NSObject
    {
        private readonly List<(string Name, NSObject Object, Action<NSNotification> Handler)> _observers = new List<(string, NSObject, Action<NSNotification>)>();
        private readonly List<(NSObject Observer, Action<NSNotification> Handler)> _selectorHandlers = new List<(NSObject, Action<NSNotification>)>();

        public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter();

        public NSObject AddObserver(NSString aName, Action<NSNotification> notify, NSObject fromObject = null)
        {
            lock (_observers)
            {
                _observers.Add((aName, fromObject, notify));
            }
            return null;
        }

        public void AddObserver(NSObject observer, Selector aSelector, NSString aName, NSObject anObject)
        {
            var method = observer.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.GetCustomAttribute<ExportAttribute>()?.Selector == aSelector.Name);
            Action<NSNotification> handler = n => method.Invoke(observer, new object[] { n });
            lock (_observers)
            {
                _selectorHandlers.Add((observer, handler));
            }
            AddObserver(aName, handler, anObject);
        }

        public void PostNotificationName(string aName, NSObject anObject)
        {
            var notification = new NSNotification(aName, anObject);
            List<Action<NSNotification>> handlers;
            lock (_observers)
            {
                handlers = _observers.Where(o => o.Name == aName && (o.Object == null || o.Object == anObject)).Select(o => o.Handler).ToList();
            }
            foreach (var handler in handlers)
            {
                handler(notification);
            }
        }

        /// <summary>
        /// The observer's selectors are no longer called for notifications of the name (from the
        /// object, where one is given).
        /// </summary>
        public void RemoveObserver(NSObject observer, NSString aName, NSObject anObject)
        {
            lock (_observers)
            {
                var handlers = _selectorHandlers.Where(o => o.Observer == observer).Select(o => o.Handler).ToList();
                _observers.RemoveAll(o => handlers.Contains(o.Handler) && o.Name == aName && (anObject == null || o.Object == anObject));
            }
        }
    }
}
