/*
 * Turns configuration values into file-system paths by expanding %name% placeholders. PathChecker
 * reads a configuration value, expands its placeholders through AmperCenter, puts a bare file name
 * under a configuration folder and collapses repeated backslashes. AmperCenter fills the shared
 * percents table through PercentToObj, which looks up each name with ValuesToObj. It then flattens
 * nested placeholders inside those values with ValueDeAmpercenter, substitutes them into the path
 * and reports blank or unresolved names through EnvVarning. The percents and doubles collections
 * are static state shared by all of these methods and are cleared when each AmperCenter call ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using cyrevo.Properties;
using cyrevo.UI;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO.Messages;
using RENNELIO.i18n;
using MahApps.Metro.Controls.Dialogs;
using static cyrevo.GTConfigHandler;

namespace cyrevo
{
    public static class GTPathBuilder
    {
        /// <summary>
        /// Maps each lowercase "%name%" token to its lowercased value. PercentToObj fills it,
        /// ValueDeAmpercenter rewrites its values in place, and EnvVarning reads it before
        /// AmperCenter clears it.
        /// </summary>
        private static readonly Dictionary<string, string> percents = new Dictionary<string, string>();
        /// <summary>
        /// Holds the lowercase tokens already substituted while one key is being flattened.
        /// EnvVarning reuses it to collect tokens that have a value but are still in the finished
        /// path.
        /// </summary>
        private static readonly List<string> doubles = new List<string>();
        /// <summary>
        /// The lazy match makes "%a%\%b%" yield the two tokens "%a%" and "%b%" rather than a single
        /// match that spans both.
        /// </summary>
        private static readonly Regex r = new Regex("%(.+?)%");

        /// <summary>
        /// For example, if the value for "gt_x_log" is "out.txt", it has no backslash, so the
        /// result is the resource folder followed by "configuration\log\out.txt", with "log" taken
        /// from the last underscore part of the source name. "gt_conf_app" never gets this prefix.
        /// </summary>
        public static string PathChecker(string source)
        {
            var pathToCheck = CfgValReader(source);

            if (!string.IsNullOrWhiteSpace(pathToCheck))
            {
                // The value is lowercased only when it holds a placeholder; otherwise its casing
                // is kept.
                if (pathToCheck.Contains('%')) pathToCheck = AmperCenter(pathToCheck.ToLower());

                if (!pathToCheck.Contains("\\") && source != "gt_conf_app")
                {
                    pathToCheck = System.IO.Path.Combine(AmperCenter("%gt_resource_folder%"), "configuration", source.Split('_').Last()) + "\\" + pathToCheck;
                }

                // Runs of two or more backslashes become one. A leading double backslash gets one
                // backslash put back, so "\\\\srv\\\\a" ends as "\\srv\a".
                if (pathToCheck.StartsWith("\\\\"))
                    pathToCheck = "\\" + Regex.Replace(pathToCheck, "\\\\{2,}", @"\");
                else
                    pathToCheck = Regex.Replace(pathToCheck, "\\\\{2,}", @"\");
            }

            return pathToCheck;
        }

        /// <summary>
        /// Returns the path lowercased with its placeholders replaced. On any exception it clears
        /// the shared state, asks the user through a GTAskUserMessage and returns the path as far
        /// as substitution got.
        /// </summary>
        public static string AmperCenter(string value)
        {
            var path = value.ToLower();

            try
            {
                MatchCollection mc;
                // Collects tokens segment by segment and skips blank segments.
                foreach (var item in path.Split(System.IO.Path.DirectorySeparatorChar))
                {
                    mc = r.Matches(item);
                    if (!string.IsNullOrWhiteSpace(item)) PercentToObj(mc);
                }

                // Iterates over a snapshot of the keys because ValueDeAmpercenter writes new
                // values into the dictionary during the loop.
                foreach (var key in percents.Keys.ToList())
                {
                    if (!string.IsNullOrWhiteSpace(percents[key]))
                    {
                        mc = r.Matches(percents[key]);
                        // Resetting doubles for each key lets every key substitute each referenced
                        // name once.
                        doubles.Clear();
                        ValueDeAmpercenter(mc, key);
                    }
                }

                // Substitutes the flattened values into the path. Tokens whose value is blank stay
                // in the path so that EnvVarning can report them.
                mc = r.Matches(path);
                foreach (Match item in mc)
                {
                    if (!string.IsNullOrWhiteSpace(percents[item.ToString()]))
                        path = path.Replace(item.ToString(), percents[item.ToString()].ToLower());
                }

                if (path.StartsWith("\\\\"))
                    path = "\\" + Regex.Replace(path, "\\\\{2,}", @"\");
                else
                    path = Regex.Replace(path, "\\\\{2,}", @"\");

                // Cleared so that EnvVarning fills doubles only from tokens found in the final
                // path.
                doubles.Clear();

                // Must run before percents is cleared, because it looks up the values of the
                // tokens.
                EnvVarning(path);

                percents.Clear();
            }
            catch 
            {
                percents.Clear();
                doubles.Clear();
                Messenger.Default.Send(
                new GTAskUserMessage(
                    GTLangUtil.GetTranslation("GTPathBuilder_EnvVarFailStart") +
                    "\r\n" +
                    path +
                    "\r\n" +
                    GTLangUtil.GetTranslation("GTPathBuilder_EnvVarFail"),
                    GTLangUtil.GetTranslation("GTPathBuilder_EnvVarFailAdvice"),
                    MessageDialogStyle.Affirmative));
            }

            return path;
        }

        /// <summary>
        /// Builds one message for tokens still left in the path. Those with a blank value go to
        /// empties. Those that have a value but were not replaced, as with values that refer to
        /// each other, go to doubles, deduplicated without regard to case.
        /// </summary>
        private static void EnvVarning(string path)
        {
            string spath = path.ToLower();
            StringBuilder sb = new StringBuilder();
            var originpath = false;
            string mp = string.Empty;
            List<string> empties = new List<string>();

            foreach (Match item in r.Matches(spath))
            {
                if (string.IsNullOrWhiteSpace(percents[item.ToString()]))
                {
                    if (!empties.Contains(item.ToString())) empties.Add(item.ToString());
                }
                else
                {
                    if (!doubles.Contains(item.ToString(), StringComparer.OrdinalIgnoreCase)) doubles.Add(item.ToString().ToLower());
                }
            }

            if (empties.Count > 0)
            {
                sb.AppendFormat("{0}", GTLangUtil.GetTranslation("GTPathBuilder_EnvVarEmpty"));

                foreach (var empty in empties)
                {
                    sb.AppendFormat("\r\n- {0}", empty);

                    // Other names are listed only when some value equals the blank token exactly.
                    // Names whose value merely contains it are then listed under it.
                    if (percents.Values.Contains(empty))
                    {
                        sb.Append("\r\nAuch enthalten in:");

                        foreach (var per in percents.Keys)
                        {
                            if (percents[per] != null && percents[per].Contains(empty))
                            {
                                sb.AppendFormat("\r\n\t - {0}", per);
                            }
                        }
                    }
                }

                sb.Append("\r\n\r\n");
                originpath = true;
            }

            if (doubles.Count > 0)
            {
                sb.AppendFormat("{0}", GTLangUtil.GetTranslation("GTPathBuilder_EnvVarDouble"));

                foreach (var dub in doubles)
                {
                    sb.AppendFormat("\r\n- {0}", dub);

                    if (percents.Values.Any(x => x.Contains(dub)))
                    {
                        sb.Append("\r\nAuch enthalten in:");

                        foreach (var per in percents.Keys)
                        { 
                            // Lists the other keys whose values contain the token and leaves out
                            // the token's own key.
                            if (percents[per] != null && percents[per].Contains(dub.ToLower()) && dub.ToLower() != per.ToLower())
                            {
                                sb.AppendFormat("\r\n\t - {0}", per);
                            }
                        }
                    }
                }

                sb.Append("\r\n\r\n");
                originpath = true;
                doubles.Clear();
            }

            mp = sb.ToString();

            sb.Clear();

            // A message is sent only if at least one of the two sections was written.
            if (originpath) Messenger.Default.Send(
                new GTAskUserMessage(
                    mp,
                    GTLangUtil.GetTranslation("GTPathBuilder_EnvVarAdvice"), 
                    MessageDialogStyle.Affirmative));
        }

        /// <summary>
        /// Flattens percents[key] in place by replacing each referenced token with its current
        /// value. It recurses while the working copy, once already-used tokens are removed, still
        /// holds a token. For example, with %log%="%root%\log" and %root%="c:\gt", one pass gives
        /// "c:\gt\log", doubles becomes {%root%} and the recursion stops.
        /// </summary>
        private static void ValueDeAmpercenter(MatchCollection mc, string key)
        {
            var mpath = percents[key].ToLower();
            //circular reference stuff
            if (percents[key].ToLower().Contains(key.ToLower()) && !doubles.Contains(key.ToLower())) doubles.Add(key.ToLower());
            foreach (Match m in mc)
            {
                // Each name is substituted at most once per key. Marking it here is
                // what stops cycles like a=%b%, b=%a%.
                if (!doubles.Contains(m.ToString().ToLower()))
                {
                    if (!string.IsNullOrWhiteSpace(percents[m.ToString()]))
                        percents[key] = percents[key].Replace(m.ToString(), percents[m.ToString()].ToLower());
                    doubles.Add(m.ToString().ToLower());
                    mpath = percents[key].ToLower();
                }
            }

            // Stripping the tokens already used means the recursion check sees only new names, and
            // each pass adds names to doubles.
            foreach (var value in doubles)
            {
                mpath = mpath.Replace(value, string.Empty);
            }

            if (r.Matches(mpath).Count > 0)
            {
                mc = r.Matches(mpath);
                ValueDeAmpercenter(mc, key.ToLower());
            }
        }

        /// <summary>
        /// Registers every new token together with its looked-up value, then recurses into the
        /// tokens inside that value so nested names are registered too. The ContainsKey check stops
        /// repeated lookups and cycles.
        /// </summary>
        private static void PercentToObj(MatchCollection mc)
        {
            var mpath = string.Empty;
            foreach (Match item in mc)
            {
                if (!percents.ContainsKey(item.ToString().ToLower()))
                {
                    mpath = ValuesToObj(item.ToString());
                    percents.Add(item.ToString().ToLower(), mpath.ToLower());
                    if (!string.IsNullOrWhiteSpace(mpath))
                    {
                        // A value with several token-bearing segments repeats the recursive call
                        // on the whole value, but the repeats add nothing because their keys
                        // already exist.
                        foreach (var s in mpath.Split(System.IO.Path.DirectorySeparatorChar))
                        {
                            if (r.Matches(s).Count > 0)
                            {
                                PercentToObj(r.Matches(mpath));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks a value up by its name without percent signs, so "%Temp%" becomes "temp". The
        /// configuration is tried first. If that is blank, the first GTEnvVarView.EnvVars entry
        /// with that exact name is used, and a blank entry gives an empty string. If no entry
        /// exists, GTEnvVarReader.EnvVarRead is used. Any exception is logged and gives an empty
        /// string.
        /// </summary>
        private static string ValuesToObj(string obj)
        {
            var variableName = obj.Trim('%').ToLower();
            var value = CfgValReader(variableName)?.Trim();
            if (string.IsNullOrWhiteSpace(value))
            {
                try
                {
                    if (GTEnvVarView.EnvVars.Any(l => l.Name == variableName))
                    {
                        if (!string.IsNullOrWhiteSpace(GTEnvVarView.EnvVars.Where(l => l.Name == variableName).ElementAt(0).Value?.Trim()))
                            value = GTEnvVarView.EnvVars.Where(l => l.Name == variableName).ElementAt(0).Value.Trim();
                        else value = string.Empty;
                    }
                    else value = GTEnvVarReader.EnvVarRead(variableName)?.Trim();
                }
                catch
                {
                    GTLog.Logger("Environmental Variable: " + variableName + " is not defined");
                    value = string.Empty;
                }
            }
            return value;
        }
    }
}
