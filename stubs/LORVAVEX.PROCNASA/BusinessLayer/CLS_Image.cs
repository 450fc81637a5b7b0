// Stand-in for LORVAVEX.PROCNASA.BusinessLayer.CLS_Image of the maker's framework: image conversions.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public static class CLS_Image
    {
        /// <summary>The image encoded in the given format; null for a null image.</summary>
        public static byte[] ConvertImageToByteArray(Image image, ImageFormat format)
        {
            if (image == null) return null;
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, format);
                return ms.ToArray();
            }
        }
    }
}
