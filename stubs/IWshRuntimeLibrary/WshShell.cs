// Stand-in for the Windows Script Host object model (COM interop IWshRuntimeLibrary; not served
// here): WshShell's special folders and shortcuts. Saving a shortcut writes its properties to its
// file, one "Name=value" line each.
using System;
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshCollection
    {
        object Item(ref object index);
    }

    public interface IWshShortcut
    {
        string Arguments { get; set; }

        string Description { get; set; }

        string Hotkey { get; set; }

        string IconLocation { get; set; }

        string TargetPath { get; set; }

        string WorkingDirectory { get; set; }

        void Save();
    }

    public class WshShell
    {
        public IWshCollection SpecialFolders { get; } = new SpecialFolderCollection();

        /// <summary>
        /// A shortcut to be saved at pathLink; its properties start empty.
        /// </summary>
        public object CreateShortcut(string pathLink)
        {
            return new Shortcut(pathLink);
        }

        /// <summary>
        /// The folders by name (Desktop, Startup, ...); an unknown name gives an empty string.
        /// </summary>
        private sealed class SpecialFolderCollection : IWshCollection
        {
            public object Item(ref object index)
            {
                return Enum.TryParse(Convert.ToString(index), true, out Environment.SpecialFolder folder)
                    ? Environment.GetFolderPath(folder)
                    : string.Empty;
            }
        }

        private sealed class Shortcut : IWshShortcut
        {
            public Shortcut(string fullName)
            {
                FullName = fullName;
            }

            public string Arguments { get; set; } = string.Empty;

            public string Description { get; set; } = string.Empty;

            public string FullName { get; }

            public string Hotkey { get; set; } = string.Empty;

            public string IconLocation { get; set; } = string.Empty;

            public string TargetPath { get; set; } = string.Empty;

            public string WorkingDirectory { get; set; } = string.Empty;

            public void Save()
            {
                File.WriteAllLines(FullName, new[]
                {
                    "TargetPath=" + TargetPath,
                    "Arguments=" + Arguments,
                    "WorkingDirectory=" + WorkingDirectory,
                    "Description=" + Description,
                    "Hotkey=" + Hotkey,
                    "IconLocation=" + IconLocation
                });
            }
        }
    }
}
