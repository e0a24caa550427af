namespace DevicePicker
{
    /// <summary>
    /// The cell of a recently used printer in the picker.
    /// </summary>
    public class RecentCollectionViewItemViewModel
    {
    }
}
