/*
 * Maps numeric help context ids to help page paths by parsing hmcontextids.js files under the help
 * root, once for English and once for the current language. Resolve prefers the current language's
 * entry as long as its file exists on disk, and otherwise uses the English entry. ReadIds runs in
 * the constructor; calling it again rereads both files for whatever language is current at that
 * time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using Shared.i18n;

namespace Shared.Util {
    public class GTHelpIdFinder {
        private readonly string _helpRootFolder;
        private Dictionary<int, string> _currentLangHelpId;
        private string _currentLangPath;
        private Dictionary<int, string> _fallBackHelpId;
        private string _fallBackPath;

        public GTHelpIdFinder() {
            _helpRootFolder = GTAppUtil.GetHelpRootFolder();
            ReadIds();
        }

        public void ReadIds() {
            _fallBackPath = Path.Combine(_helpRootFolder, "en");
            _currentLangPath = Path.Combine(_helpRootFolder, GTLangUtil.CurrentLang ?? "en");
            var fallBackId = Path.Combine(_fallBackPath, "hmcontextids.js");
            var currentLangId = Path.Combine(_currentLangPath, "hmcontextids.js");
            _fallBackHelpId = EvalIds(fallBackId);
            _currentLangHelpId = EvalIds(currentLangId);
        }

        /// <summary>
        /// An id found in neither map makes the English lookup throw KeyNotFoundException.
        /// </summary>
        public string Resolve(int id) => _currentLangHelpId.ContainsKey(id)
            ? EvaluatePath(id)
            : Path.Combine(_helpRootFolder, "en", _fallBackHelpId[id]);

        /// <summary>
        /// Keeps lines starting with hmContextIds, removes brackets and double quotes, and splits
        /// on '='. For example, hmContextIds[42]="topic.htm" becomes key 42 with value topic.htm.
        /// Values containing '=' give more than two parts and are dropped, keys that fail to parse
        /// are skipped, and a later duplicate key overwrites an earlier one. An unreadable file
        /// yields an empty map.
        /// </summary>
        private static Dictionary<int, string> EvalIds(string fallBackId) {
            var result = new Dictionary<int, string>();
            string[] lines;
            try {
                lines = File.ReadAllLines(fallBackId);
                foreach (var splitted in lines.Where(s => s.StartsWith("hmContextIds"))
                                             .Select(s => s.Replace("hmContextIds[", "").Replace("]", "").Replace("\"", "").Split('='))
                                             .Where(splitted => splitted.Length == 2))
                    try {
                        result[int.Parse(splitted[0].Trim())] = splitted[1].Trim();
                    } catch { }
            } catch (Exception e) {
                Logger.Debug(e);
            }

            return result;
        }

        private string EvaluatePath(int id) {
            var helpPath = Path.Combine(_helpRootFolder, GTLangUtil.CurrentLang ?? "en", _currentLangHelpId[id]);
            // Only the part before '#' is checked on disk, so page.htm#sec counts as present when
            // page.htm exists.
            return File.Exists(helpPath.Split('#')[0]) ? helpPath : Path.Combine(_helpRootFolder, "en", _fallBackHelpId[id]);
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
