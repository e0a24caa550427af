/*
 * Two plain data holders that pair display text with an ICommand: a dropdown item that adds a
 * glyph and an attention flag, and event args that carry a title.
 */
using System.Windows.Input;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public class BellIconDropdownListItem
    {
        public string Text { get; set; } = string.Empty;
        public string Glyph { get; set; } = string.Empty;
        public bool AttentionFlag { get; set; }
        public ICommand NavigateTo { get; set; } 
    }

    public class BellIconItemEventArgs : System.EventArgs
    {
        public string Title;
        public ICommand NavigateTo;

    }
}
