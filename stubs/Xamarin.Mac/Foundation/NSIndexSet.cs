// Stand-in for macOS Foundation: an immutable set of indexes, kept in ascending order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
    public class NSIndexSet : NSObject, IEnumerable<nuint>
    {
        /// <summary>
        /// What IndexGreaterThanOrEqual gives when no index is that large.
        /// </summary>
        public static readonly nuint NotFound = (nuint)nint.MaxValue;

        private readonly nuint[] _indexes;

        private NSIndexSet(IEnumerable<nuint> indexes)
        {
            _indexes = indexes.Distinct().OrderBy(i => i).ToArray();
        }

        public nuint Count => (nuint)_indexes.Length;

        public static NSIndexSet FromArray(nuint[] items)
        {
            return new NSIndexSet(items);
        }

        /// <summary>
        /// The smallest index at least as large as the one given, else NotFound.
        /// </summary>
        public nuint IndexGreaterThanOrEqual(nuint index)
        {
            foreach (var i in _indexes)
            {
                if (i >= index)
                {
                    return i;
                }
            }
            return NotFound;
        }

        /// <summary>
        /// Calls the block with each index in order until it sets stop.
        /// </summary>
        public void EnumerateIndexes(EnumerateIndexesCallback enumeratorBlock)
        {
            var stop = false;
            foreach (var i in _indexes)
            {
                enumeratorBlock(i, ref stop);
                if (stop)
                {
                    break;
                }
            }
        }

        public IEnumerator<nuint> GetEnumerator()
        {
            return ((IEnumerable<nuint>)_indexes).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
