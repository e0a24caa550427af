// Stand-in for macOS Foundation: an immutable array of objects, read by index through their handles.
using System;
using System.Linq;

namespace Foundation
{
    public class NSArray : NSObject
    {
        private readonly NSObject[] _items;

        private NSArray(NSObject[] items)
        {
            _items = items;
        }

        public nuint Count => (nuint)_items.Length;

        public static NSArray FromStrings(params string[] items)
        {
            return new NSArray(items.Select(item => (NSObject)new NSString(item)).ToArray());
        }

        /// <summary>
        /// The handle of the object at the index.
        /// </summary>
        public IntPtr ValueAt(nuint index)
        {
            return _items[index].Handle;
        }

        public T GetItem<T>(nuint index) where T : NSObject
        {
            return (T)_items[index];
        }
    }
}
