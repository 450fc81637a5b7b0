// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_OLAPCube: OLAP
// cubes in the platform table dbOLAPCUBES.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks
{
    public class CLS_OLAPCube
    {
        /// <summary>Cubes whose name matches the filter's name (all cubes when it has none).</summary>
        public List<CLS_OLAPCubeInfo> FindBy(CLS_OLAPCubeInfo filter)
            => Db.Table(Db.System, "SELECT * FROM dbOLAPCUBES WHERE (@NAME IS NULL OR NAME = @NAME)", "@NAME", filter?.Name).Rows.Cast<DataRow>()
                 .Select(r => new CLS_OLAPCubeInfo
                 {
                     Id = Db.Num(r, "ID"), Name = Db.Str(r, "NAME"), Description = Db.Str(r, "DESCRIPTION"), ReportSourceId = Db.Num(r, "REPORTSOURCEID"),
                     AllowExportExcel = Db.Bool(r, "ALLOWEXPORTEXCEL"), AllowPrintPreview = Db.Bool(r, "ALLOWPRINTPREVIEW")
                 }).ToList();

        public int Save(CLS_OLAPCubeInfo info)
            => Db.Save(Db.System, "dbOLAPCUBES", info.Id, "NAME", info.Name, "DESCRIPTION", info.Description, "REPORTSOURCEID", info.ReportSourceId,
                       "ALLOWEXPORTEXCEL", info.AllowExportExcel, "ALLOWPRINTPREVIEW", info.AllowPrintPreview);
    }
}
