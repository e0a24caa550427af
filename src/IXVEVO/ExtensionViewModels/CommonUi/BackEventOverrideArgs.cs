/*
 * Carries one settable Cancel flag for a back-event handler to set.
 */
namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public class BackEventOverrideArgs 
    {
        public bool Cancel { get; set; }
    }
}
