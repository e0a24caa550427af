// Stand-in for macOS Foundation: an immutable dictionary typed by its keys and values.
using System.Linq;

namespace Foundation
{
    public class NSDictionary<TKey, TValue> : NSDictionary
        where TKey : NSObject
        where TValue : NSObject
    {
        public new TKey[] Keys => base.Keys.Cast<TKey>().ToArray();

        public TValue this[TKey key] => (TValue)base[key];
    }
}
