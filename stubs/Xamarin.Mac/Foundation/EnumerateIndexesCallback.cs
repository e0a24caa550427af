// Stand-in for macOS Foundation: the block NSIndexSet.EnumerateIndexes calls with each index.
namespace Foundation
{
    public delegate void EnumerateIndexesCallback(nuint idx, ref bool stop);
}
