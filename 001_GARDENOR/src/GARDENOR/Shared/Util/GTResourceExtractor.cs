/*
 * Writes a byte resource to a file, creating the folder if needed, and can then check the file's
 * code signature. The write is skipped when the existing file has the same SHA-256 content, so
 * repeated calls leave an unchanged file untouched.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using NLog;

namespace GARDENOR.Shared.Util
{
    public static class GTResourceExtractor
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static bool Extract(byte[] resource, string dllPath, string filename, bool checkSig)
        {
            Directory.CreateDirectory(dllPath);
            bool doWrite;
            string dll_file;
            using (var sha256 = new SHA256CryptoServiceProvider())
            {
                // The hex digest has its dashes removed, and both sides use the same format, so a
                // plain string comparison decides whether the file on disk differs.
                var resoureHash = BitConverter.ToString(sha256.ComputeHash(resource)).Replace("-", string.Empty);
                dll_file = Path.Combine(dllPath, filename);
                if (File.Exists(dll_file))
                {
                    byte[] file = File.ReadAllBytes(dll_file);
                    var fileHash = BitConverter.ToString(sha256.ComputeHash(file)).Replace("-", string.Empty);
                    doWrite = resoureHash != fileHash;
                }
                else
                {
                    doWrite = true;
                }
            }

            if (doWrite)
            {
                File.WriteAllBytes(dll_file, resource);
            }

            // Checks the file as written or kept. A certificate chain that fails Verify returns
            // false. A file with no readable signature throws inside, is logged, and surfaces as
            // an AccessViolationException.
            if (checkSig)
            {
                try
                {
                    var certificate = new X509Certificate2(X509Certificate.CreateFromSignedFile(dll_file));
                    bool verify = certificate.Verify();
                    return verify;
                }
                catch
                {
                    Logger.Info(dll_file + " is not verified!. Aborting.");
                    throw new AccessViolationException("dll is corrupt.");
                }
            }

            return true;
        }
    }
}
