using System.IO;
using System.Reflection;

namespace Lorraria.DMM.Properties
{
    /// <summary>
    /// Resources embedded in the program.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The soft-key menu tree (menu.xml) as text.
        /// </summary>
        internal static string menu
        {
            get
            {
                using (Stream pStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Lorraria.DMM.menu.xml"))
                using (StreamReader pReader = new StreamReader(pStream))
                {
                    return pReader.ReadToEnd();
                }
            }
        }
    }
}
