// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_TemplateFilters:
// saved filters over a book template (dbFILTROS with conditions in dbFILTROS_DET).
using System.Collections.Generic;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks
{
    public class CLS_TemplateFilters
    {
        public int FilterId { get; set; }
        public int TemplateId { get; set; }
        public string FilterDescription { get; set; }
        public string FilterSelection { get; set; }
        public List<CLS_TemplateFilters_Detail> FilterCollection { get; set; } = new List<CLS_TemplateFilters_Detail>();

        /// <summary>0 when no filter has that description.</summary>
        public static int GetFilterId(string filterDescription) => Db.Int(Db.System, "SELECT TOP 1 ID FROM dbFILTROS WHERE DESCRIPTION = @DESCRIPTION", "@DESCRIPTION", filterDescription);

        /// <summary>The WHERE text of the conditions, e.g. "Nombre = @ftro1 OR Nombre = @ftro2".</summary>
        public static string GenerateFilterString(List<CLS_TemplateFilters_Detail> details, bool fixedPeriod)
            => string.Concat(details.Select((d, i) => (i == 0 ? "" : d.Concatena == "O" ? " OR " : " AND ") + $"{d.FieldName} {d.Operator} {d.VariableName}"));

        public int Save()
        {
            FilterId = Db.Save(Db.System, "dbFILTROS", FilterId, "DESCRIPTION", FilterDescription, "SELECTION", FilterSelection, "TEMPLATEID", TemplateId);
            Db.Table(Db.System, "DELETE FROM dbFILTROS_DET WHERE FILTERID = @ID", "@ID", FilterId);
            foreach (CLS_TemplateFilters_Detail d in FilterCollection)
                Db.Save(Db.System, "dbFILTROS_DET", 0, "FILTERID", FilterId, "VARIABLENAME", d.VariableName, "CONCATENA", d.Concatena, "FIELDNAME", d.FieldName, "FIELDDESCRIPTION", d.FieldDescription,
                        "FIELDBOOKTYPE", d.FieldBookType, "SECTIONTYPE", d.SectionType, "OPERATOR", d.Operator, "DEFVALUE", d.DefValue);
            return FilterId;
        }
    }
}
