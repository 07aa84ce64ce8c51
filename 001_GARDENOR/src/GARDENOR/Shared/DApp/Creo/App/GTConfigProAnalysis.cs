using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.Shared.DApp.Creo.App
{
    /// <summary>
    /// Analysis of config.pro
    /// </summary>
    internal class GTConfigProAnalysis
    {
        /// <summary>
        /// The storage type;
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, List<int>>> _storage;

        /// <summary>
        /// Constructor
        /// </summary>
        public GTConfigProAnalysis()
        {
            _storage = new Dictionary<string, Dictionary<string, List<int>>>();
        }

        /// <summary>
        /// Get the count of a word over all cpro
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
        public int GetCountWord(string word)
        {
            // Counts the config files that hold the word, not how often it appears. A word stored
            // on lines 3 and 9 of one file and line 2 of another gives 2. A word never stored
            // gives 0.
            return _storage.Sum(kvp => kvp.Value.Count(x => x.Key == word));
        }

        /// <summary>
        /// Store
        /// </summary>
        /// <param name="word"></param>
        /// <param name="lineNumber"></param>
        /// <param name="cpro"></param>
        public void Store(string word, int lineNumber, string cpro)
        {
            // The first word stored for a file creates that file's inner dictionary. File names
            // are matched with the default string comparer, so they are case-sensitive.
            if (!_storage.ContainsKey(cpro))
                _storage.Add(cpro, new Dictionary<string, List<int>>());

            var subDict = _storage[cpro];
            if (!subDict.ContainsKey(word))
                subDict.Add(word, new List<int>());

            // Line numbers are appended in call order and never deduplicated. Storing the same
            // word and line twice records it twice.
            subDict[word].Add(lineNumber);
        }
    }
}
