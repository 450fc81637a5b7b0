// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_ProgramParametersBAL:
// procedure parameters in the platform table dbPROGRAMPARAMETERS.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks
{
    public class CLS_ProgramParametersBAL
    {
        private static CLS_ProgramParametersInfo Map(DataRow r) => new CLS_ProgramParametersInfo
        {
            Id = Db.Num(r, "ID"), ProcedureId = Db.Num(r, "PROCEDUREID"), IdHelp = Db.Num(r, "IDHELP"), EnvironmentVariable = Db.Num(r, "ENVIRONMENTVARIABLE"),
            Name = Db.Str(r, "NAME"), Description = Db.Str(r, "DESCRIPTION"), FieldType = Db.Str(r, "FIELDTYPE"), Comparator = Db.Str(r, "COMPARATOR"),
            DefaultValue = Db.Str(r, "DEFAULTVALUE"), Type = Db.Str(r, "TYPE"), Mandatory = Db.Bool(r, "MANDATORY"), Read_Only = Db.Bool(r, "READ_ONLY")
        };

        /// <summary>Null when the procedure has no parameter of that name.</summary>
        public CLS_ProgramParametersInfo GetEntityObjects(string name, int procedureId)
            => Db.Table(Db.System, "SELECT * FROM dbPROGRAMPARAMETERS WHERE NAME = @NAME AND PROCEDUREID = @ID", "@NAME", name, "@ID", procedureId).Rows.Cast<DataRow>().Select(Map).FirstOrDefault();

        /// <summary>Parameters of the procedure, in the order they were saved.</summary>
        public List<CLS_ProgramParametersInfo> GetEntityObjectsList(int procedureId)
            => Db.Table(Db.System, "SELECT * FROM dbPROGRAMPARAMETERS WHERE PROCEDUREID = @ID ORDER BY ID", "@ID", procedureId).Rows.Cast<DataRow>().Select(Map).ToList();

        public int Save(CLS_ProgramParametersInfo info)
            => Db.Save(Db.System, "dbPROGRAMPARAMETERS", info.Id, "PROCEDUREID", info.ProcedureId, "IDHELP", info.IdHelp, "ENVIRONMENTVARIABLE", info.EnvironmentVariable,
                       "NAME", info.Name, "DESCRIPTION", info.Description, "FIELDTYPE", info.FieldType, "COMPARATOR", info.Comparator, "DEFAULTVALUE", info.DefaultValue,
                       "TYPE", info.Type, "MANDATORY", info.Mandatory, "READ_ONLY", info.Read_Only);
    }
}
