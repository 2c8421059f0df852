// Stand-in for the COM interop assembly IWshRuntimeLibrary (Windows Script Host), which QXAutotrader uses
// to put a shortcut to itself into the Startup folder. Here the "shortcut" file holds the target path as text.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string Description { get; set; }
        string TargetPath { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new Shortcut(pathLink);
        }

        private class Shortcut : IWshShortcut
        {
            private readonly string path;

            public Shortcut(string path)
            {
                this.path = path;
            }

            public string Description { get; set; }
            public string TargetPath { get; set; }

            public void Save()
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, TargetPath);
            }
        }
    }
}
