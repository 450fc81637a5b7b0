// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer.CLS_TaskList: task lists
// (dbTASKLIST) and their tasks (dbTASKLIST_DET).
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer
{
    public class CLS_TaskList
    {
        public CLS_TaskList()
        {
        }

        /// <summary>Loads the list and its tasks.</summary>
        public CLS_TaskList(int id)
        {
            DataTable t = Db.Table(Db.Estuder, "SELECT * FROM dbTASKLIST WHERE ID = @ID", "@ID", id);
            if (t.Rows.Count == 0) return;
            DataRow r = t.Rows[0];
            Id = id; Code = Db.Str(r, "CODE"); Name = Db.Str(r, "NAME"); Description = Db.Str(r, "DESCRIPTION"); IsSilenceMode = Db.Bool(r, "SILENCEMODE");
            ListDetail = Db.Table(Db.Estuder, "SELECT * FROM dbTASKLIST_DET WHERE TASKLISTID = @ID ORDER BY ID", "@ID", id).Rows.Cast<DataRow>()
                           .Select(d => new CLS_TaskItemInfo { ItemTypeId = Db.Num(d, "ITEMTYPEID"), ItemParam = Db.Str(d, "ITEMPARAM"), ItemDescription = Db.Str(d, "ITEMDESCRIPTION") }).ToList();
        }

        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsSilenceMode { get; set; }
        public List<CLS_TaskItemInfo> ListDetail { get; set; }

        public List<CLS_TaskListInfo> FindBy(CLS_TaskListInfo template)
            => Db.Table(Db.Estuder, "SELECT ID, CODE FROM dbTASKLIST WHERE (@CODE IS NULL OR CODE = @CODE)", "@CODE", template.Code).Rows.Cast<DataRow>()
                 .Select(r => new CLS_TaskListInfo { Id = Db.Num(r, "ID"), Code = Db.Str(r, "CODE") }).ToList();

        /// <summary>Saves the list and replaces its tasks; returns its id.</summary>
        public int SaveTaskList()
        {
            Id = Db.Save(Db.Estuder, "dbTASKLIST", Id, "CODE", Code, "NAME", Name, "DESCRIPTION", Description, "SILENCEMODE", IsSilenceMode);
            Db.Table(Db.Estuder, "DELETE FROM dbTASKLIST_DET WHERE TASKLISTID = @ID", "@ID", Id);
            foreach (CLS_TaskItemInfo item in ListDetail ?? new List<CLS_TaskItemInfo>())
                Db.Save(Db.Estuder, "dbTASKLIST_DET", 0, "TASKLISTID", Id, "ITEMTYPEID", item.ItemTypeId, "ITEMPARAM", item.ItemParam, "ITEMDESCRIPTION", item.ItemDescription);
            return Id;
        }
    }
}
