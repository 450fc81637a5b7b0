// Stand-in for CFDlibSerializer.Serializer.V40 (the maker's CFDI 4.0 reader): deserializes a cfdv40 file with XmlSerializer.
using System.IO;
using System.Xml.Serialization;
using CFDlibSerializer.Entities.Cfd40;

namespace CFDlibSerializer.Serializer
{
    public static class V40
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(Comprobante));

        public static Comprobante DeserializeFromFile(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName, System.Text.Encoding.UTF8))
            {
                return (Comprobante)serializer.Deserialize(reader);
            }
        }
    }
}
