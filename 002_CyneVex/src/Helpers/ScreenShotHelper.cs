using System.IO;
using CyneVex.backend;

namespace CyneVex.Helpers
{
    /// <summary>Keeps the Results folder beside the program, where runs save their results and charts.</summary>
    public class ScreenShotHelper
    {
        public static ScreenShotHelper Instance { get; } = new ScreenShotHelper();

        public string ResultsFolder => GlobalUtilities.getCurrentPath("\\Results\\");

        /// <summary>Removes every file and folder inside the Results folder.</summary>
        public void ClearResultsFolder()
        {
            var folder = new DirectoryInfo(ResultsFolder);
            if (!folder.Exists) return;
            foreach (var file in folder.GetFiles()) file.Delete();
            foreach (var dir in folder.GetDirectories()) dir.Delete(true);
        }
    }
}
