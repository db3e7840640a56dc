using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class TextBlockHelper
{
    private static readonly Regex Tag = new Regex("<(/?)hl>", RegexOptions.IgnoreCase);

    /// <summary>
    /// Replaces the text of the block with runs built from &lt;hl&gt; markup (highlight, as
    /// Filter.HighlightTextWithPattern marks matches), closed by &lt;/hl&gt;. Other text, line
    /// breaks included, stays as it is.
    /// </summary>
    public static void SetFormattedText(TextBlock textBlock, string text)
    {
        textBlock.Inlines.Clear();
        text = text ?? string.Empty;
        int highlight = 0, position = 0;

        foreach (Match match in Tag.Matches(text))
        {
            AddRun(text.Substring(position, match.Index - position));
            position = match.Index + match.Length;

            highlight += match.Groups[1].Length == 0 ? 1 : -1;
        }

        AddRun(text.Substring(position));

        void AddRun(string part)
        {
            if (part.Length == 0)
            {
                return;
            }

            var run = new Run(part);
            if (highlight > 0)
            {
                run.Background = SystemColors.HighlightBrush;
                run.Foreground = SystemColors.HighlightTextBrush;
            }

            textBlock.Inlines.Add(run);
        }
    }
}
