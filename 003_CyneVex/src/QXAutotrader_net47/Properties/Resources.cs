using System.Drawing;
using System.IO;
using System.Reflection;

namespace QXAutotrader_net47.Properties
{
    /// <summary>
    /// Resources of QXAutotrader: the page of the orders compare report (CompareTemplate.html, embedded)
    /// and the image of the help buttons (blank).
    /// </summary>
    internal static class Resources
    {
        internal static string CompareTemplate
        {
            get
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("QXAutotrader_net47.Properties.CompareTemplate.html"))
                using (StreamReader reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }

        internal static Image Question_512 => new Bitmap(32, 32);
    }
}
