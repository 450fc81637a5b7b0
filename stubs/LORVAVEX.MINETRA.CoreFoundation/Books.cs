// Part of the stand-in for the host platform LORVAVEX.MINETRA.CoreFoundation: book structures of the platform's default
// books from short field lists ("TYPE:Name:Length"; "D:TYPE:Name:Length" for detail fields).
using System;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation
{
    internal static class Books
    {
        internal static CLS_BookStructure Create(string assemblyName, string bookName, string description, params string[] fields)
        {
            CLS_Template template = new CLS_Template { Version = "1.0.0.0", Description = bookName };
            int e = 0, d = 0;
            foreach (string spec in fields)
            {
                string[] p = spec.Split(':');
                bool detail = p.Length == 4;
                int i = detail ? ++d : ++e, o = detail ? 1 : 0;
                template.Fields.Add(new CLS_Template_Fields
                {
                    SectionType = detail ? 'D' : 'E', FieldType = p[o], FieldName = p[o + 1], Description = p[o + 1], Length = Convert.ToInt32(p[o + 2]),
                    Coord_X = 5, Coord_Y = 5 + 25 * i, BaseField = i + 1, Width = 112, TabIndex = 4 * i, ActualizaChecka = true
                });
            }
            return new CLS_BookStructure(assemblyName, new CLS_BookInfo { Name = bookName, Description = description, HeaderTableName = bookName, DetailTableName = bookName + "DET" }, description, template);
        }

        internal const string Direccion = "TEXTO:CALLE:200,TEXTO:NOEXTERIOR:50,TEXTO:COLONIA:100,TEXTO:MUNICIPIO:100,TEXTO:ESTADO:100,TEXTO:PAIS:50,TEXTO:CODIGOPOSTAL:10";
    }
}
