/*
 * Parses license status output into per-feature counts without recording users, then adds NotFound
 * placeholders for requested base licenses and features the output did not list. Parsing goes
 * through the UI dispatcher, so when ProcessResult is called from another thread the work is
 * queued and runs later.
 */
using GalaSoft.MvvmLight.Threading;
using NLog;
using Shared;
using Shared.Extensions;
using System;
using System.Linq;

namespace GARDENOR.Shared.DApp.Creo.License.impl
{
    public class GTLicAnalyzerWithoutUser : GTAbstractLicAnalyzer
    {
        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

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
                    // An error line ends parsing at once, so no placeholders are added either.
                    if (line.Contains("FlexNet Licensing error")) return;
                    if (line.Contains("Redundant"))
                    {
                        // The list is taken from the whole output, but it reaches only the
                        // features parsed after the marker line.
                        triadServers = GetTriadServers(result);
                        continue;
                    }
                    // Header lines, user lines starting with "(" or "^(", and pooled entries are
                    // skipped.
                    if (line.StartsWith("(") || line.StartsWith("^(") || line.StartsWith("---") || line.StartsWith("License") || line.StartsWith("Server name") || line.StartsWith("available at") || line.ToUpper().Contains("POOLED"))
                    {
                        continue;
                    }
                    var parts = line.Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries);
                    // A feature line has exactly three words: name, used count, free count.
                    // Example: "*featX 2 3" gives extension featX with Used 2 and Free 3; base
                    // licenses are matched ignoring case.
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
                catch (Exception e)
                {
                    Logger.Debug(e);
                }
            }

            // Requested names the server did not report become NotFound entries with zero counts;
            // empty names are skipped.
            foreach (var b in BaseLic)
            {
                if (b.IsEmpty() || Context.ContainsKey(b)) continue;
                var bb = LicTranslate?.ContainsKey(b) ?? false ? LicTranslate[b] : b;
                Context[b] = new GTLicServerResponse(b, bb, "0", "0", false, true, triadServers, true);
            }

            foreach (var f in Features)
            {
                if (f.IsEmpty() || Context.ContainsKey(f)) continue;
                var ff = LicTranslate?.ContainsKey(f) ?? false ? LicTranslate[f] : f;
                Context[f] = new GTLicServerResponse(f, ff, "0", "0", false, false, triadServers, true);
            }
        }
    }
}
