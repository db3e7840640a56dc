using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MelsaRa.Shared.Lib.UI.Support;

public static class TextBlockHelper
{
    private static readonly Regex Tag = new Regex("<(/?)(b|i|u|hl)>", RegexOptions.IgnoreCase);

    /// <summary>
    /// Replaces the text of the block with runs built from simple markup: &lt;b&gt;, &lt;i&gt;,
    /// &lt;u&gt; and &lt;hl&gt; (highlight, as Filter.HighlightTextWithPattern marks matches),
    /// each closed by its &lt;/..&gt; tag and nestable. Other text, line breaks included, stays as
    /// it is.
    /// </summary>
    public static void SetFormattedText(TextBlock textBlock, string text)
    {
        textBlock.Inlines.Clear();
        text = text ?? string.Empty;
        int bold = 0, italic = 0, underline = 0, highlight = 0, position = 0;

        foreach (Match match in Tag.Matches(text))
        {
            AddRun(text.Substring(position, match.Index - position));
            position = match.Index + match.Length;

            int step = match.Groups[1].Length == 0 ? 1 : -1;
            switch (match.Groups[2].Value.ToLowerInvariant())
            {
                case "b": bold += step; break;
                case "i": italic += step; break;
                case "u": underline += step; break;
                default: highlight += step; break;
            }
        }

        AddRun(text.Substring(position));

        void AddRun(string part)
        {
            if (part.Length == 0)
            {
                return;
            }

            var run = new Run(part);
            if (bold > 0) run.FontWeight = FontWeights.Bold;
            if (italic > 0) run.FontStyle = FontStyles.Italic;
            if (underline > 0) run.TextDecorations = TextDecorations.Underline;
            if (highlight > 0)
            {
                run.Background = SystemColors.HighlightBrush;
                run.Foreground = SystemColors.HighlightTextBrush;
            }

            textBlock.Inlines.Add(run);
        }
    }
}
