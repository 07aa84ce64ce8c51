/*
 * Opens the reference card PDF. It picks the German card when the configured language is "de" in
 * any case, and the English one otherwise. It writes the card to a fixed file name in the temp
 * folder and starts it with the shell's default handler.
 */
using System.Diagnostics;
using System.IO;
using Properties = GT_Material_Browser.Properties;
using RENNELIO;

namespace GT_Material_Browser.ViewModel.Base {
    internal static class GTHelp {
        public static void StartHelp() {
            try {
                byte[] reference = Properties.Resources.Material_Browser_Reference_Card_EN;
                string lang = GTGlobals.Config.Get("lang");
                if (lang.ToLower() == "de")
                    reference = Properties.Resources.Material_Browser_Reference_Card_DE;

                string tempFile = Path.Combine(Path.GetTempPath(), "GENIUS_TOOLS_Material_Browser_Reference_Card.pdf");

                if (File.Exists(tempFile))
                    File.Delete(tempFile);

                File.WriteAllBytes(tempFile, reference);
                Process.Start(tempFile);
            } catch {}
        }
    }
}
