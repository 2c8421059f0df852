using System.Drawing;

namespace CyneVex.Properties
{
    /// <summary>
    /// Images of CyneVex's forms. The original image files are not in the project, so each one is
    /// a blank placeholder bitmap.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap locked => new Bitmap(32, 32);
        internal static Bitmap unlocked => new Bitmap(32, 32);
        internal static Bitmap _000550_folder_document_import => new Bitmap(32, 32);
        internal static Bitmap delete_a_file => new Bitmap(32, 32);
        internal static Bitmap new_487543 => new Bitmap(32, 32);
        internal static Bitmap Copy_512 => new Bitmap(32, 32);
    }
}
