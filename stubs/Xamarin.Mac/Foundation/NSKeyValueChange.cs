// Stand-in for macOS Foundation: the kind of change key-value observing reports for an ordered to-many
// property.
namespace Foundation
{
    public enum NSKeyValueChange : ulong
    {
    }
}
