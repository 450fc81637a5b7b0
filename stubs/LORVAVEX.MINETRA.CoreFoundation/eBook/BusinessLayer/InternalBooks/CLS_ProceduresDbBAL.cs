// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_ProceduresDbBAL:
// platform procedures in dbPROCEDURES; UpdateBaseStoredProcedure installs one as [dbo].[usp_&lt;Name&gt;].
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks
{
    public class CLS_ProceduresDbBAL
    {
        private static CLS_ProceduresDbInfo Find(string where, params object[] args)
            => Db.Table(Db.System, "SELECT * FROM dbPROCEDURES WHERE " + where, args).Rows.Cast<DataRow>()
                 .Select(r => new CLS_ProceduresDbInfo { Id = Db.Num(r, "ID"), Code = Db.Str(r, "CODE"), Name = Db.Str(r, "NAME"), Description = Db.Str(r, "DESCRIPTION"), StoredProcedure = Db.Str(r, "STOREDPROCEDURE") })
                 .FirstOrDefault();

        /// <summary>Null when no procedure has that name.</summary>
        public CLS_ProceduresDbInfo GetEntityObjectsByName(string name) => Find("NAME = @NAME", "@NAME", name);

        /// <summary>By name or code; null when there is none.</summary>
        public CLS_ProceduresDbInfo GetEntityObjects(string name) => Find("NAME = @NAME OR CODE = @NAME", "@NAME", name);

        public CLS_ProceduresDbInfo GetEntityObjects(int id) => Find("ID = @ID", "@ID", id);

        public int Save(CLS_ProceduresDbInfo info)
            => info.Id = Db.Save(Db.System, "dbPROCEDURES", info.Id, "CODE", info.Code, "NAME", info.Name, "DESCRIPTION", info.Description, "STOREDPROCEDURE", info.StoredProcedure);

        /// <summary>Creates or alters usp_&lt;Name&gt; with the procedure's saved parameters (SALIDA ones as OUTPUT) and its body.</summary>
        public void UpdateBaseStoredProcedure(CLS_ProceduresDbInfo info)
        {
            var parameters = new CLS_ProgramParametersBAL().GetEntityObjectsList(info.Id)
                .Select(p => $"{p.Name} {Db.SqlType(p.FieldType)} = {(p.DefaultValue == null ? "NULL" : "N'" + p.DefaultValue.Replace("'", "''") + "'")}{(p.Type == "SALIDA" ? " OUTPUT" : "")}");
            SqlHelper.ExecuteNonQuery($"CREATE OR ALTER PROCEDURE [dbo].[usp_{info.Name}] {string.Join(", ", parameters)} AS\r\nBEGIN\r\n{info.StoredProcedure}\r\nEND", Db.System);
        }
    }
}
