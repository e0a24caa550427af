// Stand-in for macOS Foundation: the kind of change key-value observing reports for an unordered
// to-many property.
namespace Foundation
{
    public enum NSKeyValueSetMutationKind : ulong
    {
    }
}
