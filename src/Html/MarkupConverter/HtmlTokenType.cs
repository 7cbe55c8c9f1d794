using System.Linq;

namespace MovieMaker.Common.Html.MarkupConverter
{
    /// <summary>
    /// Types of tokens retrieved from HTML XamlText.
    /// </summary>
    public enum HtmlTokenType
    {
        OpeningTagStart,        // =  '<'
        ClosingTagStart,        // = '</'
        TagEnd,                 // = '>'
        /// <summary>
        /// Elements that are empty by definition can end with only '&gt;'.
        /// </summary>
        EmptyTagEnd,            // = '/>' or just '>' for some elements (e.g. <img>, <hr>, <br>, etc. )
        EqualSign,              // = '='
        Name,                   // = [a-zA-Z][_a-zA-Z0-9]*   0r   [0-9]+
        Atom,                   // = ["]AnyNonQuoteSymbol*["]
        Text,                   // = AnyChar*
        Comment,                // = !-- AnyChar AnyChar-- >

        EOF,                    // No more tokens
    }
}
