namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones
{
    using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
    using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
    using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
    using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
    using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
    using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
    using LORVAVEX.PROCNASA;
    using LORVAVEX.PROCNASA.DataAccess;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Operaciones comunes de los libros del módulo: estructura (plantilla de campos), campos e índices faltantes,
    /// registros predeterminados, reportes, subconjuntos, botones y procedimientos.
    /// </summary>
    public static class CLS_Libros
    {
        public static string ConnectionString => GLOBAL.CONFIG?.SystemConnectionString;

        #region Estructura
        /// <summary>
        /// Estructura de un libro. bookName es el nombre o "Nombre|TABLA" cuando la tabla de encabezado se llama distinto;
        /// cada campo es "TIPO:Nombre:Longitud" (encabezado) o "D:TIPO:Nombre:Longitud" (detalle).
        /// </summary>
        public static CLS_BookStructure Libro(string assemblyName, string bookName, string description, params string[] fields)
        {
            try
            {
                string[] names = bookName.Split('|');
                string headerTable = names.Length > 1 ? names[1] : names[0];
                CLS_Template template = new CLS_Template { Version = "1.0.0.0", Description = names[0] };
                int e = 0, d = 0;
                foreach (string spec in fields)
                {
                    string[] p = spec.Split(':');
                    bool detail = p.Length == 4;
                    int i = detail ? ++d : ++e, o = detail ? 1 : 0;
                    template.Fields.Add(new CLS_Template_Fields
                    {
                        SectionType = detail ? 'D' : 'E', FieldType = p[o], FieldName = p[o + 1], Description = p[o + 1], Length = Convert.ToInt32(p[o + 2]),
                        Coord_X = 5, Coord_Y = 5 + 25 * i, BaseField = i + 1, Width = 112, TabIndex = 4 * i, ActualizaChecka = true
                    });
                }
                CLS_BookInfo info = new CLS_BookInfo
                {
                    Name = names[0], Description = description, IsForModule = true, Status = CLS_BookInfo.eStatus.Activo,
                    HeaderTableName = headerTable, DetailTableName = headerTable.EndsWith("ENC") ? headerTable.Substring(0, headerTable.Length - 3) + "DET" : headerTable + "DET"
                };
                return new CLS_BookStructure(assemblyName, info, description, template);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Libro: {0}", ex.Message));
            }
        }

        public static string Tabla(string bookName) => new CLS_MAESTRA().GetHeaderTableName(bookName);

        /// <summary>Agrega al encabezado del libro las columnas ("NOMBRE TIPO") que aún no tiene.</summary>
        public static void AgregaCampos(string bookName, params string[] columns)
        {
            string table = Tabla(bookName);
            foreach (string column in columns)
            {
                string name = column.Split(' ')[0];
                SqlHelper.ExecuteNonQuery($"IF COL_LENGTH(N'{table}', N'{name}') IS NULL ALTER TABLE [{table}] ADD {column} NULL", ConnectionString);
            }
        }

        /// <summary>Cambia el tipo de columnas ("NOMBRE TIPO") que ya existen en el encabezado del libro.</summary>
        public static void CambiaCampos(string bookName, params string[] columns)
        {
            string table = Tabla(bookName);
            foreach (string column in columns)
                SqlHelper.ExecuteNonQuery($"IF COL_LENGTH(N'{table}', N'{column.Split(' ')[0]}') IS NOT NULL ALTER TABLE [{table}] ALTER COLUMN {column} NULL", ConnectionString);
        }

        /// <summary>Crea el índice (columnas "A, B") sobre el encabezado del libro si no existe.</summary>
        public static void CreaIndice(string bookName, string indexName, string columns, string include = null)
        {
            string table = Tabla(bookName);
            SqlHelper.ExecuteNonQuery($"IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = N'{indexName}' AND object_id = OBJECT_ID(N'{table}')) " +
                                      $"CREATE NONCLUSTERED INDEX [{indexName}] ON [{table}] ({columns}){(include == null ? "" : $" INCLUDE ({include})")}", ConnectionString, 3600);
        }
        #endregion

        #region Datos
        /// <summary>Agrega al libro los registros cuya llave (primera columna) no existe todavía.</summary>
        public static int InsertaRegistros(string bookName, string[] columns, params object[][] rows)
        {
            CLS_BookDataset book = new CLS_BookDataset(bookName, "NUM_DOC > 0");
            int added = 0;
            foreach (object[] values in rows)
            {
                if (book.HeaderTable.Rows.Cast<DataRow>().Any(r => Equals(r[columns[0]]?.ToString(), values[0]?.ToString()))) continue;
                DataRow row = book.HeaderTable.NewRow();
                for (int i = 0; i < columns.Length; i++) row[columns[i]] = values[i] ?? DBNull.Value;
                book.HeaderTable.Rows.Add(row);
                added++;
            }
            if (added > 0) book.Update();
            return added;
        }

        /// <summary>Crea o reemplaza el procedimiento [dbo].[name] con los parámetros y el cuerpo dados.</summary>
        public static void Procedimiento(string name, string parameters, string body)
            => SqlHelper.ExecuteNonQuery($"CREATE OR ALTER PROCEDURE [dbo].[{name}] {parameters}\r\nAS\r\nBEGIN\r\n{body}\r\nEND", ConnectionString);
        #endregion

        #region Reportes, subconjuntos y botones
        public static CLS_ReportQuestionInfo Pregunta(string name, string prompt, string fieldType, bool mandatory = true)
            => new CLS_ReportQuestionInfo { FilterName = name, FilterPrompt = prompt, FieldType = fieldType, CompareOperator = "Igual a", Obligatorio = mandatory };

        /// <summary>Crea o actualiza el reporte (procedimiento usp_RPT_&lt;name&gt;); regresa su id.</summary>
        public static int Reporte(string name, string description, string sql, params CLS_ReportQuestionInfo[] questions)
            => new CLS_ReportsDAL().GetOrCreateReport(name, sql, questions.ToList(), description);

        /// <summary>Subconjunto (por código) sobre un libro o un reporte; lo crea si no existe.</summary>
        public static CLS_SubsetInfo Subset(string code, string title, int sourceId, CLS_SubsetInfo.eSubSetSourceType sourceType, bool readOnly = false)
        {
            CLS_SubSet bal = new CLS_SubSet();
            CLS_SubsetInfo info = bal.GetSubSetConfiguration(code);
            if (info != null) return info;
            info = new CLS_SubsetInfo
            {
                Code = code, Title = title, SourceId = sourceId, SourceType = sourceType, ReadOnly = readOnly, AllowEdit = !readOnly, AllowNew = !readOnly,
                DisplayExcelButton = true, DisplayPreviewButton = true
            };
            bal.Save(info);
            return info;
        }

        public static CLS_SubsetInfo SubsetLibro(string code, string title, string bookName) => Subset(code, title, new CLS_Book().GetBookId(bookName), CLS_SubsetInfo.eSubSetSourceType.BOOK);

        /// <summary>Botón (por programa, sección y texto) de un subconjunto o integrador; lo crea si no existe.</summary>
        public static int Boton(int configurationId, CLS_ButtonInfo.eProgramName program, CLS_ButtonInfo.eSectionProgramName section, string prompt, string description,
                                CLS_ButtonInfo.eType type, string option)
        {
            if (configurationId <= 0) return 0;
            CLS_Button bal = new CLS_Button();
            CLS_ButtonInfo info = bal.GetEntityObject(program.ToString(), section.ToString(), prompt);
            if (info != null && info.IdConfiguracion == configurationId) return info.Id;
            return bal.Save(new CLS_ButtonInfo
            {
                ProgramName = program.ToString(), ProgramSectionName = section.ToString(), Prompt = prompt, Description = description, ProcessType = type,
                OptionTypeId = option, IdConfiguracion = configurationId, Enabled = true, UpdateAfterExecution = true
            });
        }
        #endregion
    }
}
