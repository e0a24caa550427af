/*
 * Lists four button kinds, with values 0 to 3 in declaration order.
 */
namespace IXVEVO.ExtensionsVm.MainPage
{
    #region user defined enumerations
    public enum BUTTON
    {
        INSTANT_INK,
        MANAGE_SUPPLIES,
        ORDER_SUPPLIES,
        SPECIAL_OFFERS
    };
    #endregion
}
