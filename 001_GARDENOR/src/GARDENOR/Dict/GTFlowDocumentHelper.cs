/*
 * Builds styled WPF flow-document blocks: headings, paragraphs, code lines, table cells,
 * two-column tables and table-of-contents links. Every text factory starts from DefaultParagraph,
 * which fixes the font family, and then sets size, weight, alignment and margin. Heading and
 * header colours are looked up in the application resources by key, so Application.Current must
 * exist and hold those keys, or FindResource throws. The anchored H1 and H2 overloads set a Name
 * that TocEntry later searches for in the same FlowDocument, so it can scroll to that heading.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using GARDENOR.Shared.DB.DTO;

namespace GARDENOR.Dict
{
    public static class GTFlowDocumentHelper
    {
        public static Paragraph Code(string text)
        {
            var paragraph = DefaultParagraph();
            // A zero margin replaces whatever margin the paragraph would otherwise get, so
            // consecutive Code blocks sit flush like lines of a listing.
            paragraph.Margin = new Thickness(0, 0, 0, 0);
            paragraph.Inlines.Add(new Run(text));
            return paragraph;
        }

        public static TableCell ColHeaderCell(string text, TextAlignment textAlignment = TextAlignment.Left, FontWeight? fontWeight = null)
        {
            var paragraph = DefaultParagraph();
            paragraph.Inlines.Add(new Run(text));
            paragraph.FontSize = 10;
            // When no weight is given, header cells fall back to Bold, whereas the TableCell
            // factories fall back to Normal.
            paragraph.FontWeight = fontWeight ?? FontWeights.Bold;
            paragraph.TextAlignment = textAlignment;
            paragraph.BorderBrush = Brushes.White;
            paragraph.Margin = new Thickness(5, 5, 5, 5);

            var cell = new TableCell(paragraph)
            {
                BorderBrush = Brushes.White,
                Background = (Brush)Application.Current.FindResource("MahApps.Brushes.Gray4")
            };

            return cell;
        }

        public static Paragraph H1(string text)
        {
            var paragraph = DefaultParagraph();
            paragraph.Inlines.Add(new Run(text));
            paragraph.FontSize = 16;
            paragraph.FontWeight = FontWeights.Bold;
            paragraph.Foreground = (Brush)Application.Current.FindResource("MahApps.Brushes.WindowTitle");
            // Every plain H1 starts a new page when the document is paginated; the anchored
            // overload can turn this off with pageBreak.
            paragraph.BreakPageBefore = true;

            return paragraph;
        }

        public static Paragraph H1(string text, string anchor, bool pageBreak = true)
        {
            var block = H1(text);
            // TocEntry finds the heading by this Name through LogicalTreeHelper, so each anchor
            // must be unique within one document for the link to reach the intended heading.
            block.Name = anchor;
            block.BreakPageBefore = pageBreak;

            return block;
        }

        public static Paragraph H2(string text)
        {
            var paragraph = DefaultParagraph();
            paragraph.Inlines.Add(new Run(text));
            paragraph.FontSize = 14;
            paragraph.FontWeight = FontWeights.Bold;
            paragraph.BorderBrush = Brushes.White;
            paragraph.Foreground = (Brush)Application.Current.FindResource("MahApps.Brushes.WindowTitleHighlight");

            return paragraph;
        }

        public static Paragraph H2(string text, string anchor, bool pageBreak = false)
        {
            var block = H2(text);
            block.Name = anchor;
            // Unlike the H1 overload, which defaults pageBreak to true, anchored H2 headings stay
            // on the current page unless asked otherwise.
            block.BreakPageBefore = pageBreak;

            return block;
        }

        public static Block H3(string text)
        {
            var paragraph = DefaultParagraph();
            paragraph.Inlines.Add(new Run(text));
            paragraph.FontSize = 12;
            paragraph.FontWeight = FontWeights.Bold;
            paragraph.Foreground = (Brush)Application.Current.FindResource("MahApps.Brushes.Gray4");

            return paragraph;
        }

        public static Paragraph P(string text)
        {
            var paragraph = DefaultParagraph();
            paragraph.Inlines.Add(new Run(text));
            return paragraph;
        }

        public static Table Table()
        {
            var table = new Table
            {
                BorderThickness = new Thickness(0, 0, 0, 0),
                BorderBrush = Brushes.White,
                CellSpacing = 0,
            };

            return table;
        }

        public static TableCell TableCell(string text, TextAlignment textAlignment = TextAlignment.Left, FontWeight? fontWeight = null)
        {
            var paragraph = DefaultParagraph();
            paragraph.FontSize = 10;
            paragraph.Inlines.Add(new Run(text));
            paragraph.TextAlignment = textAlignment;
            paragraph.FontWeight = fontWeight ?? FontWeights.Normal;
            paragraph.Margin = new Thickness(5, 5, 5, 5);

            var cell = new TableCell(paragraph)
            {
                BorderThickness = new Thickness(0, 0, 0, 0),
                BorderBrush = Brushes.White,
            };
            return cell;
        }

        /// <summary>
        /// The caller's paragraph is changed in place and keeps its own font size and family; only
        /// alignment, weight and margin are overwritten.
        /// </summary>
        public static TableCell TableCell(Paragraph paragraph, TextAlignment textAlignment, FontWeight? fontWeight = null)
        {
            paragraph.TextAlignment = textAlignment;
            paragraph.FontWeight = fontWeight ?? FontWeights.Normal;
            paragraph.Margin = new Thickness(5, 5, 5, 5);

            var cell = new TableCell(paragraph)
            {
                BorderThickness = new Thickness(0, 0, 0, 0),
                BorderBrush = Brushes.White,
            };

            return cell;
        }

        public static TableCell TableCellCmd(string text, TextAlignment textAlignment = TextAlignment.Left, FontWeight? fontWeight = null)
        {
            var paragraph = DefaultParagraph();
            paragraph.FontSize = 10;
            // A monospace font makes command text line up by character.
            paragraph.FontFamily = new FontFamily("Courier New");
            paragraph.Inlines.Add(new Run(text));
            paragraph.TextAlignment = textAlignment;
            paragraph.FontWeight = fontWeight ?? FontWeights.Normal;
            paragraph.Margin = new Thickness(5, 5, 5, 5);
            var cell = new TableCell(paragraph)
            {
                BorderThickness = new Thickness(0, 0, 0, 0),
                BorderBrush = Brushes.White,
            };
            return cell;
        }

        public static Table TableTwoColumns(GridLength? firstColumnWidth = null, GridLength? secondColumnWidth = null)
        {
            // By default the first column is fixed at 260 pixels and the second is Auto, so the
            // second column sizes to its content.
            var firstLen = firstColumnWidth ?? new GridLength(260, GridUnitType.Pixel);
            var secondLen = secondColumnWidth ?? new GridLength(600, GridUnitType.Auto);

            // Starting from Table() gives the two-column table the same borderless, zero-spacing
            // look as other tables.
            var table = GTFlowDocumentHelper.Table();

            var firstCol = new TableColumn
            {
                Width = firstLen
            };

            var secondCol = new TableColumn
            {
                Width = secondLen
            };

            table.Columns.Add(firstCol);
            table.Columns.Add(secondCol);

            return table;
        }

        public static Paragraph TocEntry(string text, string anchor, bool hasNavigation, FlowDocument doc)
        {
            var paragraph = DefaultParagraph();
            // With navigation on, clicking the link searches doc's logical tree for the anchor at
            // that moment and scrolls there only if the match is a Paragraph; no match, or a match
            // of another type, does nothing.
            if (hasNavigation)
                paragraph.Inlines.Add(new Hyperlink(new Run(text))
                {
                    Command = new GTSimpleCommand
                    {
                        CanExecuteDelegate = x => true,
                        ExecuteDelegate = x =>
                            {
                                if (LogicalTreeHelper.FindLogicalNode(doc, anchor) is Paragraph parag)
                                    parag.BringIntoView();
                            }
                    }
                });
            else
                paragraph.Inlines.Add(new Hyperlink(new Run(text)));
            paragraph.FontSize = 10;
            paragraph.FontWeight = FontWeights.Bold;
          
            return paragraph;
        }

        private static Paragraph DefaultParagraph()
        {
            // This is the single place that sets the base font for every block these factories
            // build.
            var paragraph = new Paragraph { FontFamily = new FontFamily("Segoe UI regular") };
            return paragraph;
        }
    }
}
