// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_AssemblyStructure: base of a
// module's structure check. The host names the module from it and creates the books it lists: catalog entry
// (dbCONF_BLOQ + dbMAESTRA), header table (platform columns + the template's 'E' fields) and detail table ('D' fields),
// adding the fields that an existing table lacks.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public abstract class CLS_AssemblyStructure
    {
        protected string m_AssemblyName;

        public abstract string GetAssemblyName();
        public abstract string GetAssemblyDescription();
        public abstract Image GetAssemblyIcon();
        public abstract string GetAssemblyUrl();
        public abstract List<CLS_BookStructure> GetDefaultBookStruct();

        private static string SqlType(EntityObjects.CLS_Template_Fields f)
            => f.FieldType == "NUMERO" ? "DECIMAL(28, 6)" : f.FieldType == "FECHA" ? "DATETIME" : f.FieldType == "LOGICO" || f.FieldType == "SINO" ? "BIT"
             : f.FieldType == "IMAGEN" ? "VARBINARY(MAX)" : f.Length > 0 && f.Length <= 4000 ? $"NVARCHAR({f.Length})" : "NVARCHAR(MAX)";

        private static void CreateTable(string table, string keyColumns, IEnumerable<EntityObjects.CLS_Template_Fields> fields)
        {
            SqlHelper.ExecuteNonQuery($"IF OBJECT_ID(N'{table}', N'U') IS NULL CREATE TABLE [{table}] ({keyColumns})", Db.System);
            foreach (var f in fields)
                SqlHelper.ExecuteNonQuery($"IF COL_LENGTH(N'{table}', N'{f.FieldName}') IS NULL ALTER TABLE [{table}] ADD [{f.FieldName}] {SqlType(f)} NULL", Db.System);
        }

        /// <summary>Creates or completes every book the module lists; returns how many books it processed.</summary>
        public virtual int ExecuteAssemblyBookStructure()
        {
            int count = 0;
            foreach (CLS_BookStructure book in GetDefaultBookStruct().Where(b => b != null))
            {
                var info = book.BookInfo;
                int id = Db.Int(Db.System, "SELECT TOP 1 CVE_BLOQ FROM dbCONF_BLOQ WHERE DES_BLOQ = @BOOK", "@BOOK", info.Name);
                if (id == 0)
                {
                    id = Db.Int(Db.System, "INSERT INTO dbCONF_BLOQ (DES_BLOQ, DESCRIPCION, ESTATUS, FOL_ACT, ASSEMBLY) VALUES (@BOOK, @DESC, 'A', 1, @ASM); SELECT CAST(SCOPE_IDENTITY() AS INT)",
                                "@BOOK", info.Name, "@DESC", info.Description, "@ASM", book.AssemblyName);
                    Db.Table(Db.System, "INSERT INTO dbMAESTRA (CVE_BLOQ, TAB_ENC, TAB_DET) VALUES (@ID, @ENC, @DET)", "@ID", id, "@ENC", info.HeaderTableName, "@DET", info.DetailTableName);
                }
                var fields = book.Template?.Fields ?? new EntityObjects.CLS_Template_Field_Collection();
                CreateTable(info.HeaderTableName, "CVE_ENC INT IDENTITY(1,1) NOT NULL, CVE_BLOQ INT NULL, NUM_DOC NUMERIC(18, 0) NOT NULL PRIMARY KEY, FHA_ALTA DATETIME NULL, FHA_CAMBIO DATETIME NULL, " +
                            "USUARIO NVARCHAR(50) NULL, ULTIMOUSR NVARCHAR(50) NULL, ACTUALIZADO DATETIME NULL, NUMDOCPADRE NUMERIC(18, 0) NULL, BLQPADRE INT NULL, CONT_ENC INT NULL",
                            fields.Where(f => f.SectionType != 'D'));
                if (fields.Any(f => f.SectionType == 'D'))
                    CreateTable(info.DetailTableName, "CVE_DET INT IDENTITY(1,1) NOT NULL PRIMARY KEY, NUM_DOC NUMERIC(18, 0) NOT NULL, CONT_DET INT NULL", fields.Where(f => f.SectionType == 'D'));
                count++;
            }
            return count;
        }
    }
}
