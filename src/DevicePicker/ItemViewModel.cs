namespace DevicePicker
{
    /// <summary>
    /// An item of a picker collection: the model it shows and the view model of its cell.
    /// </summary>
    public class ItemViewModel<TModel, TViewModel>
    {
    }
}
