// Stand-in for NVelocity (not served here): VelocityEngine.Evaluate for the Windchill server file.
// It knows the template language's references and loops:
//   $name ${name}        the context's value (its text); unknown names stay as written
//   $!name $!{name}      the same, but unknown names give nothing
//   $a.b.c ${a.b.c}      b: a dictionary's entry b, else a's property b
//   #foreach($x in $list) ... #end   the body once for each element, with $x bound to it
// A #foreach or #end alone on its line takes the whole line with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using NVelocity.Context;

namespace NVelocity.App
{
    public class VelocityEngine
    {
        private static readonly Regex Reference = new Regex(@"\G\$(!?)(\{)?([A-Za-z_]\w*(?:\.[A-Za-z_]\w*)*)(?(2)\})");
        private static readonly Regex Foreach = new Regex(@"\G#\{?foreach\}?\s*\(\s*\$!?\{?([A-Za-z_]\w*)\}?\s+in\s+\$!?\{?([A-Za-z_]\w*(?:\.[A-Za-z_]\w*)*)\}?\s*\)");
        private static readonly Regex End = new Regex(@"\G#\{?end\}?");

        public void Init()
        {
        }

        /// <summary>
        /// Writes the template read from reader with the context's values in place. A #foreach
        /// without #end, or an #end without #foreach, throws.
        /// </summary>
        public bool Evaluate(IContext context, TextWriter writer, string logTag, TextReader reader)
        {
            var template = reader.ReadToEnd();
            var position = 0;
            var nodes = Parse(template, ref position, false);
            Render(nodes, name => context.Get(name), writer);
            return true;
        }

        private static List<Node> Parse(string template, ref int position, bool inLoop)
        {
            var nodes = new List<Node>();
            var text = new StringBuilder();
            while (position < template.Length)
            {
                var c = template[position];
                Match match;
                if (c == '$' && (match = Reference.Match(template, position)).Success)
                {
                    Flush(nodes, text);
                    nodes.Add(new Node { Raw = match.Value, Quiet = match.Groups[1].Length > 0, Path = match.Groups[3].Value.Split('.') });
                    position += match.Length;
                }
                else if (c == '#' && (match = Foreach.Match(template, position)).Success)
                {
                    position = SkipLine(template, text, position, match.Length);
                    Flush(nodes, text);
                    var loop = new Node { Variable = match.Groups[1].Value, Path = match.Groups[2].Value.Split('.') };
                    loop.Body = Parse(template, ref position, true);
                    nodes.Add(loop);
                }
                else if (c == '#' && (match = End.Match(template, position)).Success)
                {
                    if (!inLoop)
                        throw new InvalidOperationException("#end without #foreach at " + position);
                    position = SkipLine(template, text, position, match.Length);
                    Flush(nodes, text);
                    return nodes;
                }
                else
                {
                    text.Append(c);
                    position++;
                }
            }

            if (inLoop)
                throw new InvalidOperationException("#foreach without #end");
            Flush(nodes, text);
            return nodes;
        }

        /// <summary>
        /// Returns the position after a directive; when the directive stands alone on its line, the
        /// line's leading blanks are dropped from text and the position is after the line break.
        /// </summary>
        private static int SkipLine(string template, StringBuilder text, int position, int length)
        {
            var after = position + length;
            var lineStart = text.ToString().LastIndexOf('\n') + 1;
            if (text.ToString(lineStart, text.Length - lineStart).Trim(' ', '\t').Length > 0)
                return after;
            var end = after;
            while (end < template.Length && (template[end] == ' ' || template[end] == '\t' || template[end] == '\r'))
                end++;
            if (end < template.Length && template[end] != '\n')
                return after;
            text.Length = lineStart;
            return Math.Min(end + 1, template.Length);
        }

        private static void Flush(List<Node> nodes, StringBuilder text)
        {
            if (text.Length == 0)
                return;
            nodes.Add(new Node { Raw = text.ToString() });
            text.Clear();
        }

        private static void Render(IEnumerable<Node> nodes, Func<string, object> lookup, TextWriter writer)
        {
            foreach (var node in nodes)
            {
                if (node.Path == null)
                {
                    writer.Write(node.Raw);
                    continue;
                }

                var value = Resolve(node.Path, lookup);
                if (node.Body == null)
                {
                    writer.Write(value?.ToString() ?? (node.Quiet ? string.Empty : node.Raw));
                    continue;
                }

                if (!(value is IEnumerable items) || value is string)
                    continue;
                foreach (var item in items)
                    Render(node.Body, name => name == node.Variable ? item : lookup(name), writer);
            }
        }

        private static object Resolve(string[] path, Func<string, object> lookup)
        {
            var value = lookup(path[0]);
            foreach (var name in path.Skip(1))
            {
                if (value == null)
                    return null;
                if (value is IDictionary dictionary)
                {
                    value = dictionary.Contains(name) ? dictionary[name] : null;
                    continue;
                }

                var property = value.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                value = property?.GetIndexParameters().Length == 0 ? property.GetValue(value) : null;
            }

            return value;
        }

        private sealed class Node
        {
            public List<Node> Body;
            public string[] Path;
            public bool Quiet;
            public string Raw;
            public string Variable;
        }
    }
}
