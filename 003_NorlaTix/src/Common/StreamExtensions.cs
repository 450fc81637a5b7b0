/*
 * Turns a stream into a byte array. A MemoryStream yields all its contents whatever its position,
 * while other streams are copied from their current position to the end.
 */
using System.IO;

namespace NorlaTix.Common
{
    static class StreamExtensions
    {
        public static byte[] ToByteArray(this Stream stream)
        {
            if (stream is MemoryStream memoryStream)
            {
                return memoryStream.ToArray();
            }
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }
    }
}
