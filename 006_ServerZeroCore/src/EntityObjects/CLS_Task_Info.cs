/*
 * Holds the definition of one task: its type and description, a path and parameters, server, user,
 * password and database settings, an email template key, and fields such as AppId, Title, Message,
 * Index, ProjectId and Priority, along with timeout and remote-execution options. The nested
 * FieldName class gives a field name for each property, with a further TaskList class for the
 * entries of TasksList. Clone produces a copy whose TasksList holds cloned entries.
 */
using ServerZeroCore.Global;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServerZeroCore.EntityObjects
{
    public class CLS_Task_Info : ICloneable
    {
        public class FieldName
        {
            /// <summary>
            /// Id maps to NUM_DOC in both FieldName and FieldName.TaskList; every other constant
            /// matches the name of its property.
            /// </summary>
            public const string Id = "NUM_DOC";
            public const string Key = "Key";
            public const string TaskType = "TaskType";
            public const string TaskDescription = "TaskDescription";
            public const string Path = "Path";
            public const string Parameters = "Parameters";
            public const string Server = "Server";
            public const string User = "User";
            public const string Password = "Password";
            public const string DataBase = "DataBase";
            public const string EmailTemplateKey = "EmailTemplateKey";
            public const string Authorization = "Authorization";
            public const string AppId = "AppId";
            public const string Title = "Title";
            public const string Message = "Message";
            public const string Description = "Description";
            public const string BackgroundApp = "BackgroundApp";
            public const string Index = "Index";
            public const string ProjectId = "ProjectId";
            public const string Priority = "Priority";
            public const string TimeOut = "TimeOut";
            public const string KillOnTimeOut = "KillOnTimeOut";
            public const string RemoteExecution = "RemoteExecution";

            public const string URL = "URL";

            public class TaskList
            {
                public const string Id = "NUM_DOC";
                public const string Key = "Key";
                public const string TaskListKey = "TaskListKey";
                public const string TaskKey = "TaskKey";
            }
        }

        /// <summary>
        /// Backing field for TimeOut, which is clamped to zero or more on set and get, so setting
        /// -10 stores 0 and reads back 0.
        /// </summary>
        private int m_TimeOut;

        public int Id { get; set; }

        public string Key { get; set; }

        public Enumeradores.eTipoTarea TaskType { get; set; }
        public string TaskDescription { get; set; }

        public string Path { get; set; }
        public string Parameters { get; set; }

        public string Server { get; set; }

        public string User { get; set; }
        public string Password { get; set; }

        public string DataBase { get; set; }
        public string EmailTemplateKey { get; set; }

        public string Authorization { get; set; }
        public string AppId { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string Description { get; set; }
        public bool BackgroundApp { get; set; }
        public int Index { get; set; }
        public int ProjectId { get; set; }
        public int Priority { get; set; }

        public int TimeOut
        {
            get { return m_TimeOut < 0 ? 0 : m_TimeOut; }
            set { m_TimeOut = value < 0 ? 0 : value; }
        }
        public bool KillOnTimeOut { get; set; }

        public bool RemoteExecution { get; set; }
        public string URL { get; set; }

        public List<CLS_TaskList_Info> TasksList { get; set; }

        /// <summary>
        /// One entry of TasksList, linking a Key to a TaskKey with an Id; its members are ints and
        /// strings, so its memberwise Clone shares nothing mutable.
        /// </summary>
        public class CLS_TaskList_Info : ICloneable
        {
            public int Id { get; set; }
            public string Key { get; set; }
            public string TaskKey { get; set; }

            public object Clone()
            {
                return this.MemberwiseClone();
            }
        }

        public object Clone()
        {
            var obj = this.MemberwiseClone() as CLS_Task_Info;
            // The list is rebuilt only when it has entries, so an empty list stays shared between
            // the original and the copy, and null stays null. All other reference members are
            // copied by reference.
            if ((obj.TasksList != null) && (obj.TasksList.Count > 0))
                obj.TasksList = obj.TasksList.Select(x => x.Clone() as CLS_TaskList_Info).ToList();
            return obj;
        }
    }
}
