// Stand-in for macOS Foundation: an immutable dictionary of objects by key (keys equal as NSObject.Equals says, so
// NSString keys by their text).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
    public class NSDictionary : NSObject
    {
        private readonly Dictionary<NSObject, NSObject> _entries;

        internal NSDictionary(Dictionary<NSObject, NSObject> entries)
        {
            _entries = entries;
        }

        public NSObject this[NSObject key] => _entries.TryGetValue(key, out var value) ? value : null;

        public NSObject this[NSString key] => this[(NSObject)key];

        public NSObject this[string key] => this[(NSObject)new NSString(key)];

        /// <summary>
        /// Pairs objects[i] with keys[i]. Strings become NSStrings; a null value is kept as null.
        /// </summary>
        public static NSDictionary FromObjectsAndKeys(object[] objects, object[] keys)
        {
            if (objects.Length != keys.Length)
            {
                throw new ArgumentException("objects and keys arrays have different sizes");
            }
            var entries = new Dictionary<NSObject, NSObject>();
            for (var i = 0; i < keys.Length; i++)
            {
                entries[ToNSObject(keys[i]) ?? throw new ArgumentNullException(nameof(keys))] = ToNSObject(objects[i]);
            }
            return new NSDictionary(entries);
        }

        /// <summary>
        /// Takes only null, an NSObject or a string and throws for any other value, whereas
        /// Xamarin.Mac's FromObjectsAndKeys also converts numbers and other values through
        /// NSObject.FromObject.
        /// </summary>
        private static NSObject ToNSObject(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case NSObject nsObject:
                    return nsObject;
                case string text:
                    return new NSString(text);
                default:
                    throw new ArgumentException($"Don't know how to convert a {value.GetType()} to an NSObject");
            }
        }

        public NSDictionary()
            : this(new Dictionary<NSObject, NSObject>())
        {
        }

        public NSObject ObjectForKey(NSObject key)
        {
            return this[key];
        }

        public NSObject[] Keys => _entries.Keys.ToArray();
    }
}
