// Stand-in for ICSharpCode.AvalonEdit (not served here): the highlighting types of the config file
// editor. A definition holds its rules; the TextBox-based editor of this stand-in does not colour text.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public interface ITextRunConstructionContext
    {
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public abstract class HighlightingBrush
    {
        public abstract Brush GetBrush(ITextRunConstructionContext context);
    }

    public class HighlightingColor
    {
        public FontStyle? FontStyle { get; set; }

        public HighlightingBrush Foreground { get; set; }
    }

    public class HighlightingRule
    {
        public HighlightingColor Color { get; set; }

        public Regex Regex { get; set; }
    }

    public class HighlightingRuleSet
    {
        public IList<HighlightingRule> Rules { get; } = new List<HighlightingRule>();
    }

    public interface IHighlightingDefinition
    {
        HighlightingRuleSet MainRuleSet { get; }
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
    }

    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        public static HighlightingManager Instance { get; } = new HighlightingManager();
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        /// <summary>
        /// Reads a highlighting definition (.xshd): each Rule element (its text is the pattern)
        /// becomes a rule of the main rule set.
        /// </summary>
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            var document = new XmlDocument();
            document.Load(reader);
            var definition = new Definition();
            foreach (XmlElement rule in document.GetElementsByTagName("Rule"))
                definition.MainRuleSet.Rules.Add(new HighlightingRule { Regex = new Regex(rule.InnerText.Trim()) });
            return definition;
        }

        private sealed class Definition : IHighlightingDefinition
        {
            public HighlightingRuleSet MainRuleSet { get; } = new HighlightingRuleSet();
        }
    }
}
