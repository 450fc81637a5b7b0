// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_Button: buttons in dbBUTTONS.
using System;
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks
{
    public class CLS_Button
    {
        /// <summary>Null when the program section has no button with that prompt.</summary>
        public CLS_ButtonInfo GetEntityObject(string programName, string programSectionName, string prompt)
        {
            DataTable t = Db.Table(Db.System, "SELECT TOP 1 * FROM dbBUTTONS WHERE PROGRAMNAME = @P AND SECTIONNAME = @S AND PROMPT = @PROMPT", "@P", programName, "@S", programSectionName, "@PROMPT", prompt);
            if (t.Rows.Count == 0) return null;
            DataRow r = t.Rows[0];
            return new CLS_ButtonInfo
            {
                Id = Db.Num(r, "ID"), IdConfiguracion = Db.Num(r, "IDCONFIGURACION"), ProgramName = programName, ProgramSectionName = programSectionName, Prompt = prompt,
                Description = Db.Str(r, "DESCRIPTION"), OptionTypeId = Db.Str(r, "OPTIONTYPEID"), ProcessType = (CLS_ButtonInfo.eType)Enum.Parse(typeof(CLS_ButtonInfo.eType), Db.Str(r, "PROCESSTYPE")),
                MinetraOptionType = (CLS_OptionTypeInfo.eMinetraElement)Enum.Parse(typeof(CLS_OptionTypeInfo.eMinetraElement), Db.Str(r, "MINETRAOPTIONTYPE")),
                UpdateAfterExecution = Db.Bool(r, "UPDATEAFTER"), Enabled = Db.Bool(r, "ENABLED")
            };
        }

        public int Save(CLS_ButtonInfo info)
            => info.Id = Db.Save(Db.System, "dbBUTTONS", info.Id, "PROGRAMNAME", info.ProgramName, "SECTIONNAME", info.ProgramSectionName, "PROMPT", info.Prompt, "DESCRIPTION", info.Description,
                                 "OPTIONTYPEID", info.OptionTypeId, "PROCESSTYPE", info.ProcessType.ToString(), "MINETRAOPTIONTYPE", info.MinetraOptionType.ToString(),
                                 "UPDATEAFTER", info.UpdateAfterExecution, "ENABLED", info.Enabled, "IDCONFIGURACION", info.IdConfiguracion);

        /// <summary>Get-or-create of a button on a subset or integrator section.</summary>
        public int GetOrCreate(CLS_ButtonInfo info)
            => GetEntityObject(info.ProgramName, info.ProgramSectionName, info.Prompt)?.Id ?? Save(info);
    }
}
