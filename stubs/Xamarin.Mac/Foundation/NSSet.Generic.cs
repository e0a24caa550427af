// Stand-in for macOS Foundation: a set of objects of one kind.
namespace Foundation
{
    public class NSSet<TKey> : NSSet where TKey : NSObject
    {
        public NSSet(params TKey[] objs)
            : base(objs)
        {
        }

        public TKey[] ToArray()
        {
            return ToArray<TKey>();
        }
    }
}
