using System.Net;
using System.Text.RegularExpressions;
using AppKit;

namespace Oobe
{
    /// <summary>
    /// A page's formatted text, given as HTML, with the links it holds.
    /// </summary>
    public class EmbeddedLinksWebView : NSView
    {
        private string _text = string.Empty;

        public override string ScreenKind => "web";

        public override string ScreenText => _text;

        /// <summary>
        /// Shows the content: HTML as the text it reads as (a line break for each break), plain text
        /// as it is. scrolls does not change what the text reads.
        /// </summary>
        public void SetWebViewContent(string content, bool isHtml, bool scrolls)
        {
            content = content ?? string.Empty;
            _text = isHtml ? WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(content, "<br\\s*/?>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", string.Empty)) : content;
        }
    }
}
