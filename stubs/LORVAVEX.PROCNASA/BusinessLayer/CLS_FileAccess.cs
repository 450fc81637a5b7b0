// Stand-in for LORVAVEX.PROCNASA.BusinessLayer.CLS_FileAccess of the maker's framework: file writes.
using System.IO;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public static class CLS_FileAccess
    {
        /// <summary>Writes (or replaces) the file with the data, creating its folder if needed.</summary>
        public static void WriteFile(string path, byte[] data)
        {
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            File.WriteAllBytes(path, data);
        }
    }
}
