// Stand-in for AhoCorasick (namespace Ganss.Text; not served here): every occurrence of each of a
// set of words in a text, found in one pass with an Aho-Corasick automaton over the given character
// comparer.
using System.Collections.Generic;
using System.Linq;

namespace Ganss.Text
{
    /// <summary>
    /// Compares characters for the word search.
    /// </summary>
    public abstract class CharComparer : IEqualityComparer<char>
    {
        public static CharComparer OrdinalIgnoreCase { get; } = new OrdinalIgnoreCaseComparer();

        public abstract bool Equals(char x, char y);

        public abstract int GetHashCode(char c);

        private sealed class OrdinalIgnoreCaseComparer : CharComparer
        {
            public override bool Equals(char x, char y)
            {
                return char.ToUpperInvariant(x) == char.ToUpperInvariant(y);
            }

            public override int GetHashCode(char c)
            {
                return char.ToUpperInvariant(c).GetHashCode();
            }
        }
    }

    /// <summary>
    /// One occurrence: where it starts in the text and the word, as it was given.
    /// </summary>
    public struct WordMatch
    {
        public WordMatch(int index, string word)
        {
            Index = index;
            Word = word;
        }

        public int Index { get; }

        public string Word { get; }
    }

    public static class AhoCorasickExtensions
    {
        /// <summary>
        /// Every occurrence of each word in text, overlapping ones included, in the order in which
        /// they end in the text (for words ending at the same place, the longer first).
        /// </summary>
        public static IEnumerable<WordMatch> Contains(this string text, CharComparer comparer, IEnumerable<string> words)
        {
            var root = Build(comparer, words);
            var node = root;
            for (var i = 0; i < text.Length; i++)
            {
                while (node != root && !node.Next.ContainsKey(text[i]))
                    node = node.Fail;
                node = node.Next.TryGetValue(text[i], out var next) ? next : root;
                foreach (var word in node.Words)
                    yield return new WordMatch(i - word.Length + 1, word);
            }
        }

        /// <summary>
        /// The trie of the words with its failure links; each node lists the words that end there,
        /// its own and those of the nodes its failure links lead to.
        /// </summary>
        private static Node Build(CharComparer comparer, IEnumerable<string> words)
        {
            var root = new Node(comparer);
            foreach (var word in words.Where(w => !string.IsNullOrEmpty(w)))
            {
                var node = root;
                foreach (var c in word)
                {
                    if (!node.Next.TryGetValue(c, out var next))
                        node.Next[c] = next = new Node(comparer);
                    node = next;
                }

                node.Words.Add(word);
            }

            var queue = new Queue<Node>();
            foreach (var child in root.Next.Values)
            {
                child.Fail = root;
                queue.Enqueue(child);
            }

            while (queue.Count > 0)
            {
                var node = queue.Dequeue();
                foreach (var pair in node.Next)
                {
                    var fail = node.Fail;
                    while (fail != root && !fail.Next.ContainsKey(pair.Key))
                        fail = fail.Fail;
                    pair.Value.Fail = fail.Next.TryGetValue(pair.Key, out var target) && target != pair.Value ? target : root;
                    pair.Value.Words.AddRange(pair.Value.Fail.Words);
                    queue.Enqueue(pair.Value);
                }
            }

            return root;
        }

        private sealed class Node
        {
            public readonly Dictionary<char, Node> Next;
            public readonly List<string> Words = new List<string>();
            public Node Fail;

            public Node(CharComparer comparer)
            {
                Next = new Dictionary<char, Node>(comparer);
            }
        }
    }
}
