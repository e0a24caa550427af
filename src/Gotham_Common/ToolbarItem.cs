namespace Gotham_Common
{
    /// <summary>
    /// The items a page asks for in the window's toolbar, in the order it lists them.
    /// </summary>
    public enum ToolbarItem
    {
        Navigation,
        Home,
        Title,
        CustomSpace,
        NSToolbarSpaceItem,
        NSToolbarFlexibleSpaceItem
    }
}
