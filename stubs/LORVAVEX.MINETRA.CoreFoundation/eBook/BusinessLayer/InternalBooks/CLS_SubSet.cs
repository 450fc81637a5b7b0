// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_SubSet: subsets in dbSUBSETS.
using System;
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks
{
    public class CLS_SubSet
    {
        /// <summary>Null when no subset has that code.</summary>
        public CLS_SubsetInfo GetSubSetConfiguration(string code)
        {
            DataTable t = Db.Table(Db.System, "SELECT TOP 1 * FROM dbSUBSETS WHERE CODE = @CODE", "@CODE", code);
            if (t.Rows.Count == 0) return null;
            DataRow r = t.Rows[0];
            return new CLS_SubsetInfo
            {
                Id = Db.Num(r, "ID"), Code = Db.Str(r, "CODE"), Title = Db.Str(r, "TITLE"), SourceId = Db.Num(r, "SOURCEID"),
                SourceType = (CLS_SubsetInfo.eSubSetSourceType)Enum.Parse(typeof(CLS_SubsetInfo.eSubSetSourceType), Db.Str(r, "SOURCETYPE")),
                AllowEdit = Db.Bool(r, "ALLOWEDIT"), AllowNew = Db.Bool(r, "ALLOWNEW"), ReadOnly = Db.Bool(r, "READONLY"),
                DisplayEmailButton = Db.Bool(r, "EMAILBUTTON"), DisplayExcelButton = Db.Bool(r, "EXCELBUTTON"), DisplayPreviewButton = Db.Bool(r, "PREVIEWBUTTON")
            };
        }

        public int Save(CLS_SubsetInfo info)
            => info.Id = Db.Save(Db.System, "dbSUBSETS", info.Id, "CODE", info.Code, "TITLE", info.Title, "SOURCEID", info.SourceId, "SOURCETYPE", info.SourceType.ToString(),
                                 "ALLOWEDIT", info.AllowEdit, "ALLOWNEW", info.AllowNew, "READONLY", info.ReadOnly, "EMAILBUTTON", info.DisplayEmailButton,
                                 "EXCELBUTTON", info.DisplayExcelButton, "PREVIEWBUTTON", info.DisplayPreviewButton);
    }
}
