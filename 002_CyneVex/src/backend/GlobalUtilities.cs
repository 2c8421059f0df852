using System.IO;
using System.Reflection;

namespace CyneVex.backend
{
    public static class GlobalUtilities
    {
        /// <summary>The program's folder followed by pathToAdd (e.g. "\\Stock Sets\\").</summary>
        public static string getCurrentPath(string pathToAdd)
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + pathToAdd;
        }
    }
}
