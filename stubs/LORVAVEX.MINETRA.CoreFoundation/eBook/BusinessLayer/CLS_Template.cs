// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_Template: the field
// template of a book; by name it is looked up in the platform table dbTEMPLATES.
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_Template
    {
        public CLS_Template()
        {
        }

        /// <summary>A template by name; its Id is looked up in dbTEMPLATES when first read, so building a book structure needs no database.</summary>
        public CLS_Template(string templateName)
        {
            Description = templateName;
            templateNameToFind = templateName;
        }

        private string templateNameToFind;
        private int? id;

        /// <summary>
        /// The template of a book by its id (CLS_BookInfo.TemplateId): the fields are the columns of the book's header table.
        /// </summary>
        public CLS_Template(int templateId, string connectionString)
        {
            Id = templateId;
            ConnectionString = connectionString;
            DataTable columns = Db.Table(connectionString, "SELECT C.COLUMN_NAME, C.DATA_TYPE, C.CHARACTER_MAXIMUM_LENGTH FROM dbMAESTRA M INNER JOIN INFORMATION_SCHEMA.COLUMNS C ON C.TABLE_NAME = M.TAB_ENC WHERE M.CVE_BLOQ = @ID ORDER BY C.ORDINAL_POSITION", "@ID", templateId);
            foreach (DataRow r in columns.Rows)
            {
                string type = Db.Str(r, "DATA_TYPE");
                Fields.Add(new CLS_Template_Fields
                {
                    FieldName = Db.Str(r, "COLUMN_NAME"), Description = Db.Str(r, "COLUMN_NAME"), Length = Db.Num(r, "CHARACTER_MAXIMUM_LENGTH"),
                    FieldType = type == "datetime" || type == "date" ? "FECHA" : type == "bit" ? "SINO" : type == "decimal" || type == "numeric" || type == "float" || type == "int" ? "NUMERO" : "TEXTO"
                });
            }
        }

        public string ConnectionString { get; set; } = Db.System;
        public int Id
        {
            get { return id ?? (id = templateNameToFind == null ? 0 : Db.Int(Db.System, "SELECT TOP 1 ID FROM dbTEMPLATES WHERE NAME = @NAME", "@NAME", templateNameToFind)).Value; }
            set { id = value; }
        }
        public string Version { get; set; }
        public string Description { get; set; }
        public CLS_Template_Field_Collection Fields { get; set; } = new CLS_Template_Field_Collection();
    }
}
