/*
 * Gives an alert button either a primary or a secondary look.
 */
namespace Gotham_CustomControls
{
    public enum AlertButtonStyle
    {
        Primary,
        Secondary
    }
}
