/*
 * The mouse states a control can track: normal, entered, exited, down and up.
 */
namespace Gotham_CustomControls
{
    public enum MouseState
    {
        MouseNormal,
        MouseEntered,
        MouseExited,
        MouseDown,
        MouseUp
    }
}
