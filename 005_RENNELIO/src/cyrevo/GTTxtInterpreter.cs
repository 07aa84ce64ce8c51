/*
 * Loads language strings from each "*message.txt" file in the given folder into the configuration,
 * tagged with the source "Language". The prefix is the part of the file name before its first
 * underscore. A line equal to "<prefix>_LANG" picks the topic, and the line right after it is
 * passed to GTConfigHandler.FillConfig as that topic's value.
 */
using System.IO;
using System.Linq;

namespace cyrevo
{
    public class GTTxtInterpreter
    {
        public const string LangSource = "Language";

        public void TxtReader(string lang)
        {
            var found = false;
            var topic = "";
            var databases = new[] { "gtm", "gtqa" };

            foreach (var file in Directory.GetFiles(lang, "*message.txt"))
            {
                var fileparts = Path.GetFileNameWithoutExtension(file).Split('_');

                foreach (var line in File.ReadAllLines(file))
                {
                    // For "gtm_message.txt" the marker is "gtm_LANG" and the topic is
                    // "gtm_db_lang". For "abc_message.txt" the topic is the lowercased marker,
                    // "abc_lang".
                    if (line.Equals(fileparts[0] + "_LANG"))
                    {
                        found = true;
                        if (databases.Contains(fileparts[0]))
                        {
                           topic = fileparts[0] + "_db_lang";
                        }
                        else topic = line.ToLower();
                    }
                    else if (found)
                    {
                        // Only the single line after a marker is stored; later lines are ignored
                        // until the next marker.
                        found = false;

                        GTConfigHandler.FillConfig(topic, line, Path.Combine(lang, Path.GetFileName(file)), LangSource);
                    }
                }
            }
        }
    }
}
