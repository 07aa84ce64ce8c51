/*
 * Parses license status output the same way as GTLicAnalyzerWithoutUser and also attaches users:
 * feature lines create entries in Context, and user lines add a GTPtcLicUser to the feature they
 * name. Requested names missing from the output become NotFound placeholders, and parsing goes
 * through the UI dispatcher.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight.Threading;
using NLog;
using Shared;
using Shared.Extensions;

namespace GARDENOR.Shared.DApp.Creo.License.impl
{
    public class GTLicUserAnalyzer : GTAbstractLicAnalyzer
    {
        #region Logging before Class Constructor

        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        protected override void ProcessResult(string output)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() => DoWork(output));
        }

        private void DoWork(string output)
        {
            var result = output.Split(new[] {"\n", "\r\n"}, StringSplitOptions.RemoveEmptyEntries).ToList();
            var triadServers = string.Empty;
            foreach (var line in result.Select(x => x.Trim()))
            {
                try
                {
                    // An error line ends parsing and skips the placeholders too.
                    if (line.Contains("FlexNet Licensing error")) return;
                    if (line.Contains("Redundant"))
                    {
                        triadServers = GetTriadServers(result);
                        continue;
                    }
                    // Lines starting with "(" are not skipped here because they list users.
                    if (line.StartsWith("---") || line.StartsWith("License") || line.StartsWith("Server name") || line.StartsWith("available at") || line.ToUpper().Contains("POOLED"))
                    {
                        continue;
                    }
                    var parts = line.Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries);
                    // A user line's first word is "(user@computer)", optionally prefixed with '^',
                    // and its second word is the feature. Example: "^(u1@pc1) featX" adds user u1
                    // on pc1 to featX.
                    if (line.StartsWith("(") || line.StartsWith("^("))
                    {
                        // Users attach only to features already parsed, so a user line that comes
                        // before its feature line is dropped.
                        if (!Context.ContainsKey(parts[1]))
                        {
                            continue;
                        }

                        var user = parts[0].Replace("^", "").Replace("(","").Replace(")", "");
                        // A word without a computer part gives one element, so userParts[1] throws
                        // and the line is logged and skipped.
                        var userParts = user.Split(new[] { "@" }, StringSplitOptions.RemoveEmptyEntries);
                        // Each user line queries the application database through the GTPtcLicUser
                        // constructor.
                        Context[parts[1]].User.Add(new GTPtcLicUser(userParts[0], userParts[1]));
                    }
                    else
                    {
                        // Feature lines have exactly three words: name (with '*' for an
                        // extension), used count, free count.
                        if (parts.Length != 3)
                        {
                            continue;
                        }
                        var isExtension = parts[0].Contains("*");
                        var featureName = parts[0].Replace("*", "");
                        var isBase = BaseLic.Contains(featureName, StringComparer.OrdinalIgnoreCase);
                        var translatedFeatureName = LicTranslate?.ContainsKey(featureName) ?? false ? LicTranslate[featureName] : featureName;
                        Context[featureName] = new GTLicServerResponse(featureName, translatedFeatureName, parts[1], parts[2], isExtension, isBase, triadServers, false);
                    }
                }
                catch (Exception e)
                {
                    Logger.Debug(e);
                }
            }

            // Placeholders for requested names the output did not list.
            foreach (var b in BaseLic)
            {
                if (Context.ContainsKey(b) || b.IsEmpty()) continue;
                var bb = LicTranslate?.ContainsKey(b) ?? false ? LicTranslate[b] : b;
                Context[b] = new GTLicServerResponse(b, bb, "0", "0", false, true, triadServers, true);
            }
            foreach (var f in Features)
            {
                if (Context.ContainsKey(f) || f.IsEmpty()) continue;
                var ff = LicTranslate?.ContainsKey(f) ?? false ? LicTranslate[f] : f;
                Context[f] = new GTLicServerResponse(f, ff, "0", "0", false, false, triadServers, true);
            }
        }
    }
}
