// Stand-in for plpf_status.exe, the licence status tool in Creo's "Common Files\x86e_win64\obj",
// which the licence analyzers of GARDENOR start as "plpf_status.exe -a -f" with the server in
// PTC_D_LICENSE_FILE. No PTC licence server can be had here: every server named there (port@host or
// a licence file, several separated by ';') answers, and serves each licence that the installation
// knows (the FEATURE entries of "Common Files\text\licensing\license.res") with no seat free. The
// output has the lines the analyzers read: a "License server:" header, a dashed rule and one
// "name used free" line per licence.
using System;
using System.IO;
using System.Linq;

namespace PlpfStatus
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var servers = (Environment.GetEnvironmentVariable("PTC_D_LICENSE_FILE") ?? string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            var licRes = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "text", "licensing", "license.res");
            var features = File.Exists(licRes)
                ? File.ReadAllLines(licRes).Select(l => l.Trim()).Where(l => l.StartsWith("FEATURE", StringComparison.OrdinalIgnoreCase))
                    .Select(l => l.Substring("FEATURE".Length).Trim()).Where(l => l.Length > 0).Distinct().ToList()
                : new System.Collections.Generic.List<string>();

            foreach (var server in servers)
            {
                Console.WriteLine("License server: " + server.Trim());
                Console.WriteLine(new string('-', 40));
                foreach (var feature in features)
                    Console.WriteLine(feature + " 0 0");
                Console.WriteLine();
            }

            return 0;
        }
    }
}
