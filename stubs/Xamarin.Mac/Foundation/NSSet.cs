// Stand-in for macOS Foundation: an immutable set of objects, equal objects kept once.
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
    public class NSSet : NSObject
    {
        private readonly List<NSObject> _objects = new List<NSObject>();

        public NSSet(params NSObject[] objs)
        {
            _objects.AddRange(objs.Distinct());
        }

        public nuint Count => (nuint)_objects.Count;

        public T[] ToArray<T>() where T : NSObject
        {
            return _objects.OfType<T>().ToArray();
        }
    }
}
