/*
 * Holds the importer's settings in one static string dictionary whose keys are fixed by the
 * constructor's defaults, and merges key=value cfg files and single overrides into it. Callers
 * reach it through getInstance, load main.cfg and optionally more cfg files, may override single
 * keys, and finally call the parameterless GetConfigoptions. That call logs the merged result and
 * resolves the encrypted login values into Program.creds. Path-valued keys are normalised with
 * Path.GetFullPath whenever they are set, and typed getters convert the stored strings on demand,
 * throwing on unknown keys or unconvertible values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.XPath;

namespace DataImporter
{
    /// <summary>
    /// One instance is created lazily by getInstance behind a private constructor. The options
    /// dictionary is static, so every reader sees the same settings.
    /// </summary>
    public class CfgParser
    {
        /// <summary>
        /// Used both as the PBKDF2 key length in bits and as the Rijndael block size. Keysize / 8 =
        /// 32 is the byte length of the salt, the IV and the derived key in Decrypt.
        /// </summary>
        private const int Keysize = 256;

        /// <summary>
        /// PBKDF2 iteration count passed to Rfc2898DeriveBytes. Decryption only succeeds with the
        /// same count that was used when the value was encrypted.
        /// </summary>
        private const int DerivationIterations = 1000;

        /// <summary>
        /// Stays null until the first getInstance call.
        /// </summary>
        private static CfgParser instanz = null;

        /// <summary>
        /// Scratch field shared by the typed getters. Each getter overwrites it with the raw option
        /// before converting, so its value only has meaning inside the current call.
        /// </summary>
        private string typeValue;

        /// <summary>
        /// The constructor registers every valid key here. readConfigfile throws and
        /// setConfigoption returns false for any key not already present, so a new option needs a
        /// default in the constructor.
        /// </summary>
        private static Dictionary<string, string> configOptions { get; } = new Dictionary<string, string>();
        /// <summary>
        /// Starts as the entry assembly's file path. The constructor replaces it with that file's
        /// directory, which is the base for the default data folders and for main.cfg.
        /// </summary>
        private string path { get; } = Assembly.GetEntryAssembly().Location;

        /// <summary>
        /// Runs the constructor, and with it the default registration, on the first call only.
        /// </summary>
        public static CfgParser getInstance()
        {
            if (instanz == null)
            {
                instanz = new CfgParser();
            }
            return instanz;
        }

        private CfgParser()
        {
            // If Main's own logger("-") call did not set Program.wait, the constructor makes the
            // same call and stores its result there.
            if (!Program.wait)
            {
                Program.wait = sharedMethods.logger("-");
            }

            // GetParent turns the executable's file path into its directory. The default folders
            // below and main.cfg are located from this directory.
            path = Directory.GetParent(path).FullName;
            // Empty defaults mean unset. Main refuses to run without gtl_dataimporter_db_path, and
            // RunImport skips features whose keys stay empty.
            configOptions["gtl_dataimporter_db_path"] = "";
            configOptions["gtl_dataimporter_log_dir"] = Path.GetFullPath(path + @"..\..\..\data\log");
            configOptions["gtl_dataimporter_polling_dir"] = Path.GetFullPath(path + @"..\..\..\data\polling").ToString();
            configOptions["gtl_dataimporter_success_dir"] = Path.GetFullPath(path + @"..\..\..\data\success").ToString();
            configOptions["gtl_dataimporter_error_dir"] = Path.GetFullPath(path + @"..\..\..\data\error").ToString();
            // Stored as a string like every option. GetConfigoptionAsInt puts this 2000 back if
            // the key is later set to an empty value.
            configOptions["gtl_dataimporter_sleeptime_int"] = "2000";
            configOptions["gtl_dataimporter_change_parameter"] = "";
            configOptions["gtl_dataimporter_db_thumbnail_path"] = "";

            // The plain and _encrypted login pairs are alternatives. wcCredentials overwrites the
            // plain values when decryption of the encrypted ones succeeds.
            configOptions["gtl_dataimporter_wc_server"] = "";
            configOptions["gtl_dataimporter_wc_login_name"] = "";
            configOptions["gtl_dataimporter_wc_login_password"] = "";
            configOptions["gtl_dataimporter_wc_login_name_encrypted"] = "";
            configOptions["gtl_dataimporter_wc_login_password_encrypted"] = "";
            configOptions["gtl_dataimporter_wc_rest_xslt"] = "";
            configOptions["gtl_dataimporter_rest_select"] = "";
            configOptions["gtl_dataimporter_wcSearch_name"] = "";
            configOptions["gtl_dataimporter_wc_rest_query"] = "";
            configOptions["gtl_dataimporter_rest_query_int"] = "";
            configOptions["gtl_dataimporter_rest_query_days"] = "";
            configOptions["gtl_dataimporter_wc_webapi_xslt"] = "";

            configOptions["gtl_dataimporter_xml_rule_file"] = "";

            configOptions["gtl_dataimporter_csv_rule_file"] = "";
            configOptions["gtl_dataimporter_csv_header_bool"] = "";
            // Read through GetConfigoptionsAsChar, which accepts one character or the
            // two-character text \t for a tab.
            configOptions["gtl_dataimporter_csv_separator_char"] = "";
            configOptions["gtl_dataimporter_reverse_lookup_parameter"] = "";
        }

        /// <summary>
        /// Loads conf\main.cfg from a path derived from the executable directory. Any failure,
        /// including an unknown key or a malformed line inside the file, is rethrown with a leading
        /// "No Main.cfg" message, and Main's catch then logs it and stops.
        /// </summary>
        public void readConfigfile()
        {
            string _path = Path.GetFullPath(path + @"..\..\conf\main.cfg");
            try
            {
                readConfigfile(_path);
            }
            catch (Exception e)
            {
                throw new Exception("ERROR: No Main.cfg\r\n" + e);
            }
        }

        /// <summary>
        /// Parses one cfg file line by line into the options dictionary. The key is the trimmed
        /// text before the first '=' and the value is the trimmed rest, so "k = a=b" yields key k
        /// and value a=b. Blank lines and lines starting with ';' are skipped. Any other line
        /// without '=', or an unregistered key, throws and aborts the rest of the file, leaving
        /// earlier lines applied.
        /// </summary>
        public void readConfigfile(string _path)
        {
            string filename = Path.GetFileName(_path);
            // Collects only keys whose value actually changed, so the log lists what this file
            // altered relative to the defaults or earlier files.
            List<string> changedSettings = new List<string>();

            using (StreamReader file = new StreamReader(_path))
            {
                string line;
                while ((line = file.ReadLine()) != null)
                {
                    // Contains is checked first, so the line is known to be non-empty before
                    // First() runs. A ';' must be the very first character, so an indented ';'
                    // line counts as a setting or an error.
                    if (line.Contains("=") && line.First() != ';')
                    {
                        string key = line.Substring(0, line.IndexOf("=")).Trim();
                        string value = line.Substring(line.IndexOf("=") + 1).Trim().ToString();

                        try
                        {
                            // Empty values skip normalisation but are still stored below, so a cfg
                            // line such as "key=" clears a default.
                            if (!string.IsNullOrWhiteSpace(value))
                            {
                                if (key == "gtl_dataimporter_log_dir" || key == "gtl_dataimporter_polling_dir" || key == "gtl_dataimporter_success_dir" ||
                                    key == "gtl_dataimporter_error_dir" || key == "gtl_dataimporter_db_path" || key == "gtl_dataimporter_db_thumbnail_path" ||
                                    key == "gtl_dataimporter_wc_rest_xslt" || key == "gtl_dataimporter_wc_webapi_xslt" ||
                                    key == "gtl_dataimporter_xml_rule_file" || key == "gtl_dataimporter_csv_rule_file")
                                {
                                    // Relative paths resolve against the process's current
                                    // directory, not the cfg file's folder.
                                    value = Path.GetFullPath(value);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // A path that GetFullPath rejects is logged and stored unnormalised;
                            // it does not abort the file.
                            sharedMethods.logger("ERROR: It seems " + key + " contains an invalid path\r\n" + e);
                        }

                        if (configOptions.ContainsKey(key))
                        {
                            // Example: gtl_dataimporter_sleeptime_int = 5000 differs from the
                            // default 2000, so it is stored and listed. Repeating 2000 changes
                            // nothing and is not listed.
                            if (configOptions[key] != value)
                            {
                                configOptions[key] = value;
                                changedSettings.Add(key);
                            }
                        }
                        else
                        {
                            throw new Exception("ERROR: Key \"" + key + "\" from file\"" + filename + "\" does not exist");
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(line) && line.First() != ';')
                    {
                        throw new Exception("ERROR: Line \"" + line + "\" has an invalid format");
                    }
                }
            }

            // Once a log directory is known, an empty log call is made. setConfigoption does the
            // same when the log directory is set.
            if (!string.IsNullOrWhiteSpace(getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir")))
            {
                sharedMethods.logger("");
            }

            if (changedSettings.Any())
            {
                sharedMethods.logger("\r\n#####Configuration settings as found in: " + string.Format("{0}", filename) + "#######\r\n");
                // Lists only the changed keys, masking credentials the same way as the full
                // listing.
                GetConfigoptions(changedSettings);
            }
            else
            {
                sharedMethods.logger("\r\nNo changed settings from cfg: " + string.Format("{0}", filename) + "\r\n");
            }

            changedSettings.Clear();
        }

        /// <summary>
        /// Fills the plain login name and password from their encrypted variants where possible. An
        /// encrypted name must contain '-' and an encrypted password '!' to be tried. Otherwise, or
        /// when decryption throws, an error is logged and any plain value already configured is
        /// kept. Each encrypted value is split by ascend into cipher text and key text, decrypted,
        /// then reduced by dePepper.
        /// </summary>
        private bool wcCredentials()
        {
            if (!string.IsNullOrWhiteSpace(GetConfigoptionAsString("gtl_dataimporter_wc_login_name_encrypted")))
            {
                if (GetConfigoptionAsString("gtl_dataimporter_wc_login_name_encrypted").Contains("-"))
                {
                    try
                    {
                        string[] keys = ascend(GetConfigoptionAsString("gtl_dataimporter_wc_login_name_encrypted"));
                        configOptions["gtl_dataimporter_wc_login_name"] = dePepper(Decrypt(keys[0], keys[1]));
                    }
                    catch (Exception e)
                    {
                        sharedMethods.logger("ERROR: Could not decrypt username\r\n" + e + "\r\nTrying to use unencrypted username\r\n");
                    }
                }
                else
                {
                    sharedMethods.logger("ERROR: Encrypted Value is not a username\r\nTrying to use unencrypted username\r\n");
                }
            }

            if (!string.IsNullOrWhiteSpace(GetConfigoptionAsString("gtl_dataimporter_wc_login_password_encrypted")))
            {
                if (GetConfigoptionAsString("gtl_dataimporter_wc_login_password_encrypted").Contains("!"))
                {
                    try
                    {
                        string[] keys = ascend(GetConfigoptionAsString("gtl_dataimporter_wc_login_password_encrypted"));
                        configOptions["gtl_dataimporter_wc_login_password"] = dePepper(Decrypt(keys[0], keys[1]));
                    }
                    catch (Exception e)
                    {
                        sharedMethods.logger("ERROR: Could not decrypt password\r\n" + e + "\r\nTrying to use unencrypted password\r\n");
                    }
                }
                else
                {
                    sharedMethods.logger("ERROR: Encrypted Value is not a password\r\nTrying to use unencrypted password\r\n");
                }
            }
            // True only when both the plain name and the plain password are non-empty, whether
            // they came from the cfg directly or from decryption.
            return string.IsNullOrWhiteSpace(configOptions["gtl_dataimporter_wc_login_name"]) || string.IsNullOrWhiteSpace(configOptions["gtl_dataimporter_wc_login_password"]) ? false : true;
        }

        /// <summary>
        /// Splits a scrambled value into two parts. Characters outside A-Z, a-z, 0-9, '+', '/' and
        /// '=' are removed, and counter counts them. Of what remains, characters at odd positions
        /// below length (remaining length minus counter) go to the second part and all others to
        /// the first. Example: "Ab-Cd" loses '-', counter is 1, leaving "AbCd" with length 3. A, C
        /// and d go to the first part and b to the second, giving ["ACd", "b"].
        /// </summary>
        private static string[] ascend(string ver)
        {
            int counter = 0;
            // Strings are immutable, so the loop keeps walking the original characters even though
            // ver is reassigned. Replace drops every copy of a character at its first occurrence,
            // while counter still rises for each later copy.
            foreach (char c in ver)
            {
                if (c == '+' || (c >= '/' && c <= '9') || c == '=' || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
                {
                }
                else
                {
                    ver = ver.Replace(c.ToString(), "");
                    counter++;
                }
            }
            int length = ver.Count() - counter;
            string pver = "";
            string uver = "";
            for (int i = 0; i < ver.Count(); i++)
            {
                if (i % 2 != 0 && i < length)
                {
                    uver += ver[i];
                }
                else
                {
                    pver += ver[i];
                }
            }
            // wcCredentials passes the first part to Decrypt as Base64 cipher text and the second
            // as the passphrase.
            ver = pver;
            return new string[] { ver, uver };
        }

        /// <summary>
        /// Keeps the characters at even indexes and drops the rest. For example, "aXbYc" becomes
        /// "abc", and an empty string stays empty.
        /// </summary>
        private static string dePepper(string enc)
        {
            string ver = "";
            for (int i = 0; i < enc.Count(); i++)
            {
                if (i % 2 == 0)
                {
                    ver += enc[i];
                }
            }
            return ver;
        }

        /// <summary>
        /// Applies one override, as used for -c start arguments, normalising path keys as
        /// readConfigfile does. Unlike readConfigfile, it records no changes and returns false
        /// instead of throwing for an unregistered key, leaving the dictionary untouched.
        /// </summary>
        public bool setConfigoption(string key, string value)
        {
            if (configOptions.ContainsKey(key))
            {
                try
                {
                    if (key == "gtl_dataimporter_log_dir" || key == "gtl_dataimporter_polling_dir" || key == "gtl_dataimporter_success_dir" ||
                        key == "gtl_dataimporter_error_dir" || key == "gtl_dataimporter_db_path" || key == "gtl_dataimporter_db_thumbnail_path" ||
                        key == "gtl_dataimporter_wc_rest_xslt" || key == "gtl_dataimporter_wc_webapi_xslt" ||
                        key == "gtl_dataimporter_xml_rule_file" || key == "gtl_dataimporter_csv_rule_file")
                    {
                        value = Path.GetFullPath(value);
                    }
                }
                catch (Exception e)
                {
                    sharedMethods.logger("ERROR: It seems " + key + "contains an invalid path\r\n" + e);
                }

                configOptions[key] = value;

                if (!string.IsNullOrEmpty(configOptions[key]) && key == "gtl_dataimporter_log_dir")
                {
                    sharedMethods.logger("");
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The single lookup behind every typed getter. An unregistered key throws instead of
        /// returning a default, so a misspelt key name fails at its first read.
        /// </summary>
        public string GetConfigoptionAsString(string _keyName)
        {
            if (configOptions.TryGetValue(_keyName, out typeValue))
            {
                return typeValue;
            }
            else
            {
                throw new Exception("\nERROR: Chosen key " + _keyName + " does not exist\r\n");
            }
        }

        /// <summary>
        /// Maps the two-character text \t (backslash, t) to a real tab, so a tab separator can be
        /// written in a cfg file. Convert.ToChar needs a string of exactly one character, so an
        /// empty or longer value throws. The message always names
        /// gtl_dataimporter_csv_separator_char, whichever key was asked for.
        /// </summary>
        public char GetConfigoptionsAsChar(string _keyName)
        {
            if (GetConfigoptionAsString(_keyName) == "\\t")
            {
                typeValue = "\t";
            }
            else
            {
                typeValue = GetConfigoptionAsString(_keyName);
            }

            try
            {
                return Convert.ToChar(typeValue);
            }
            catch (Exception e)
            {
                throw new Exception("\nERROR: gtl_dataimporter_csv_separator_char must not contain more than one character\r\n" + e);
            }
        }

        /// <summary>
        /// Converts with Convert.ToInt32 under the current culture. For
        /// gtl_dataimporter_sleeptime_int, an empty value is first replaced by 2000 through
        /// setConfigoption, so later reads see 2000 too. For other keys an empty value fails
        /// conversion, and errors are rethrown with a cfg-specific message for the sleep time.
        /// </summary>
        public int GetConfigoptionAsInt(string _keyName)
        {
            typeValue = GetConfigoptionAsString(_keyName);
            try
            {
                if (_keyName == "gtl_dataimporter_sleeptime_int" && string.IsNullOrWhiteSpace(typeValue))
                {
                    setConfigoption("gtl_dataimporter_sleeptime_int", "2000");
                    typeValue = GetConfigoptionAsString(_keyName);
                }
                return Convert.ToInt32(typeValue);
            }
            catch (Exception e)
            {
                if (_keyName == "gtl_dataimporter_sleeptime_int")
                {
                    throw new Exception("\nERROR in cfg-File: \"gtl_dataimporter_sleeptime_int\"\"" + typeValue + "\" cannot be converted to int\r\n" + e);
                }
                else
                {
                    throw new Exception("\nERROR: Value \"" + typeValue + "\" cannot be converted to int\r\n");
                }
            }
        }

        /// <summary>
        /// Accepts True or False in any letter case, and also 1 or 0 by text substitution: a '0'
        /// anywhere is replaced first, otherwise a '1'. "1" becomes "True" and "0" becomes "False".
        /// "10" becomes "1False" and throws, and an empty value throws too.
        /// </summary>
        public bool GetConfigoptionAsBool(string _keyName)
        {
            typeValue = GetConfigoptionAsString(_keyName);
            if (typeValue.Contains("0"))
            {
                typeValue = typeValue.Replace("0", "False");
            }
            else if (typeValue.Contains("1"))
            {
                typeValue = typeValue.Replace("1", "True");
            }

            try
            {
                return Convert.ToBoolean(typeValue);
            }
            catch (Exception e)
            {
                if (_keyName == "gtl_dataimporter_csv_header_bool")
                {
                    throw new Exception("ERROR in cfg-File: \"gtl_dataimporter_csv_header_bool\": Value has to be:True/False/1/0)\r\n" + e);
                }
                else
                {
                    throw new Exception("\nERROR: Value \"" + typeValue + "\" cannot be converted to bool\r\n" + e);
                }
            }
        }

        public double GetConfigoptionAsDouble(string _keyName)
        {
            typeValue = GetConfigoptionAsString(_keyName);
            if (typeValue.Contains("."))
            {
                typeValue = typeValue.Replace(".", ",");
            }

            try
            {
                return Convert.ToDouble(typeValue);
            }
            catch (Exception e)
            {
                throw new Exception("\nERROR: Value \"" + typeValue + "\" cannot be converted to double\r\n" + e);
            }
        }

        /// <summary>
        /// Logs every non-empty option. If a server is configured, it then resolves credentials
        /// through wcCredentials and stores the outcome in Program.creds, which RunImport checks
        /// before contacting the server. Main calls this after all cfg files and start arguments
        /// are applied, so decryption sees the final values. When no server is set, Program.creds
        /// keeps its previous value.
        /// </summary>
        public void GetConfigoptions()
        {
            foreach (var item in configOptions)
            {
                if (!string.IsNullOrWhiteSpace(item.Value))
                {
                    // The plain password is always masked, and the encrypted password is masked
                    // whenever it is set. The plain and encrypted names are masked only when an
                    // encrypted name is set, so a plain name alone is logged in clear.
                    if (item.Key == "gtl_dataimporter_wc_login_password" ||
                        !string.IsNullOrWhiteSpace(GetConfigoptionAsString("gtl_dataimporter_wc_login_password_encrypted")) &&
                        (item.Key == "gtl_dataimporter_wc_login_password" || item.Key == "gtl_dataimporter_wc_login_password_encrypted") ||
                        (item.Key == "gtl_dataimporter_wc_login_name_encrypted" || item.Key == "gtl_dataimporter_wc_login_name") && !string.IsNullOrWhiteSpace(GetConfigoptionAsString("gtl_dataimporter_wc_login_name_encrypted")))
                    {
                        sharedMethods.logger("Key: " + item.Key + " Value: [encrypted]");
                    }
                    else
                    {
                        sharedMethods.logger("Key: " + item.Key + " Value: " + item.Value);
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(GetConfigoptionAsString("gtl_dataimporter_wc_server")))
            {
                if (wcCredentials())
                {
                    Program.creds = true;
                }
                else
                {
                    Program.creds = false;
                }
            }
        }

        /// <summary>
        /// Produces the same masked listing as the parameterless overload, limited to keys in
        /// changes, and does not resolve credentials.
        /// </summary>
        public void GetConfigoptions(List<string> changes) //only called when config-Options were found in cfg-File
        {
            foreach (var item in configOptions)
            {
                if (changes.Contains(item.Key))
                {
                    if (!string.IsNullOrWhiteSpace(item.Value))
                    {
                        if (item.Key == "gtl_dataimporter_wc_login_password" ||
                                !string.IsNullOrWhiteSpace(GetConfigoptionAsString("gtl_dataimporter_wc_login_password_encrypted")) &&
                                (item.Key == "gtl_dataimporter_wc_login_password" || item.Key == "gtl_dataimporter_wc_login_password_encrypted") ||
                                (item.Key == "gtl_dataimporter_wc_login_name_encrypted" || item.Key == "gtl_dataimporter_wc_login_name") && !string.IsNullOrWhiteSpace(GetConfigoptionAsString("gtl_dataimporter_wc_login_name_encrypted")))
                        {
                            sharedMethods.logger("Key: " + item.Key + " Value: [encrypted]");
                        }
                        else
                        {
                            sharedMethods.logger("Key: " + item.Key + " Value: " + item.Value);
                        }
                    }
                }
            }
        }

        #region Crypto

        /// <summary>
        /// Rfc2898DeriveBytes (PBKDF2) turns User and the stored salt into a 32-byte key. With a
        /// 256-bit block size, the Rijndael IV is also 32 bytes. Wrong key text or altered cipher
        /// text normally surfaces as a CryptographicException, which wcCredentials catches and
        /// logs.
        /// </summary>
        public static string Decrypt(string cipherText, string User)
        {
            // Get the complete stream of bytes that represent:
            // [32 bytes of Salt] + [32 bytes of IV] + [n bytes of CipherText]
            var cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);

            // Get the saltbytes by extracting the first 32 bytes from the supplied cipherText bytes.
            var saltStringBytes = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();

            // Get the IV bytes by extracting the next 32 bytes from the supplied cipherText bytes.
            var ivStringBytes = cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();

            // Get the actual cipher text bytes by removing the first 64 bytes from the cipherText string.
            var cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip((Keysize / 8) * 2).Take(cipherTextBytesWithSaltAndIv.Length - ((Keysize / 8) * 2)).ToArray();

            using (var password = new Rfc2898DeriveBytes(User, saltStringBytes, DerivationIterations))
            {
                var keyBytes = password.GetBytes(Keysize / 8);

                using (var symmetricKey = new RijndaelManaged())
                {
                    // 256 is not an AES block size, so this depends on RijndaelManaged. The value
                    // must have been encrypted with the same block size, CBC mode and PKCS7
                    // padding.
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;
                    using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
                    {
                        using (var memoryStream = new MemoryStream(cipherTextBytes))
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                            {
                                // Padded cipher text is never shorter than its plain text, so this
                                // buffer is large enough. decryptedByteCount trims it before UTF-8
                                // decoding.
                                var plainTextBytes = new byte[cipherTextBytes.Length];
                                var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

                                memoryStream.Close();
                                cryptoStream.Close();
                                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                            }
                        }
                    }
                }
            }
        }

        #endregion Crypto
    }
}
