/*
 * Holds static and instance helpers for a satellite program. The static part reads Projects.sys
 * from the application base directory and decrypts it when its text parses as base64. It loads the
 * project elements through a DataSet and, for each project, turns the decrypted server, user,
 * password and database fields into one SQL Server connection string per store, for three stores.
 * Other members append timestamped lines to daily log files and get or create help and filter
 * records. They also read and write the ROWS_PER_PAGE project variable, pad and unpad base64 text
 * with random characters counted by weekday, and hash text with MD5.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones
{
	using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
	using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
	using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
	using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
	using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
	using LORVAVEX.PROCNASA.BusinessLayer;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SqlClient;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Security.Cryptography;
	using System.Text;
	using System.Web;
	

	public class CLS_Funciones
	{
		/// <summary>
		/// These file names are combined with AppDomain.CurrentDomain.BaseDirectory, not the
		/// working directory, so the marker files must sit next to the binaries.
		/// </summary>
		private const string ProjectsSysFileName = "Projects.sys";

		private const string LorvavexSysFileName = "Lorvavex.sys";

		private const string MinetraCorpSysFileName = "MinetraCorp.sys";

		public static string ExecPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>
		/// Multi-company mode is signalled only by MinetraCorp.sys sitting in the application base
		/// directory.
		/// </summary>
		public static bool EsMultiEmpresaByMinetraCorpSys()
		{
			try
			{
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, MinetraCorpSysFileName);
				return File.Exists(path);
			}
			catch (System.Exception ex)
			{
				// Wraps any I/O failure with the method name, keeping only the message text of the
				// original exception.
				throw new System.Exception("EsMultiEmpresaByMinetraCorpSys: " + ex.Message);
			}
		}

		/// <summary>
		/// Same presence check as the MinetraCorp.sys variant, but for the file that the three
		/// GetProjects...ByProjectSys methods parse.
		/// </summary>
		public static bool EsMultiEmpresaByProjectsSys()
		{
			try
			{
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ProjectsSysFileName);
				return File.Exists(path);
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("EsMultiEmpresaByProjectsSys: " + ex.Message);
			}
		}

		/// <summary>
		/// Builds the EBookConnections table with PROJECTID, PROJECTNAME and ConnectionString from
		/// the Ebook* columns of each project row. Each stored value passes through
		/// CLS_Encryption.Decrypt before use.
		/// </summary>
		public static DataTable GetProjectsEBookInfoByProjectSys()
		{
			try
			{
				string xml = GetXmlDataFromSys(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ProjectsSysFileName));
				DataTable dt = XmlToTable(xml, "project");
				DataTable dt2 = new DataTable("EBookConnections");
				dt2.Columns.Add(new DataColumn
				{
					ColumnName = "PROJECTID",
					DataType = typeof(string)
				});
				dt2.Columns.Add(new DataColumn
				{
					ColumnName = "PROJECTNAME",
					DataType = typeof(string)
				});
				dt2.Columns.Add(new DataColumn
				{
					ColumnName = "ConnectionString",
					DataType = typeof(string)
				});
				// One output row per project element, in file order. Its Ebook* fields are
				// combined into the connection string.
				foreach (DataRow dr in dt.Rows)
				{
					DataRow dataRow = dt2.NewRow();
					dataRow["PROJECTID"] = GetValueByRow(dr, "ProjectId");
					dataRow["PROJECTNAME"] = GetValueByRow(dr, "ProjectName");
					dataRow["ConnectionString"] = GenerateConnectionString(GetValueByRow(dr, "EbookServer"), GetValueByRow(dr, "EbookUser"), GetValueByRow(dr, "EbookPassword"), GetValueByRow(dr, "EbookDatabase"));
					dt2.Rows.Add(dataRow);
				}
				return dt2;
			}
			catch (System.Exception)
			{
				// A bare throw rethrows the exception with its stack trace unchanged, so callers
				// see the original failure from reading, parsing or decrypting.
				throw;
			}
		}

		/// <summary>
		/// Same pipeline as the eBook variant, but reads the Password* columns and names the table
		/// PasswordConnections.
		/// </summary>
		public static DataTable GetProjectsPasswordInfoByProjectSys()
		{
			try
			{
				string xml = GetXmlDataFromSys(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ProjectsSysFileName));
				DataTable dt = XmlToTable(xml, "project");
				DataTable dt2 = new DataTable("PasswordConnections");
				dt2.Columns.Add(new DataColumn
				{
					ColumnName = "PROJECTID",
					DataType = typeof(string)
				});
				dt2.Columns.Add(new DataColumn
				{
					ColumnName = "PROJECTNAME",
					DataType = typeof(string)
				});
				dt2.Columns.Add(new DataColumn
				{
					ColumnName = "ConnectionString",
					DataType = typeof(string)
				});
				foreach (DataRow dr in dt.Rows)
				{
					DataRow dataRow = dt2.NewRow();
					dataRow["PROJECTID"] = GetValueByRow(dr, "ProjectId");
					dataRow["PROJECTNAME"] = GetValueByRow(dr, "ProjectName");
					dataRow["ConnectionString"] = GenerateConnectionString(GetValueByRow(dr, "PasswordServer"), GetValueByRow(dr, "PasswordUser"), GetValueByRow(dr, "PasswordPassword"), GetValueByRow(dr, "PasswordDatabase"));
					dt2.Rows.Add(dataRow);
				}
				return dt2;
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Same pipeline again, reading the Estuder* columns into EstuderConnections. The three
		/// methods differ only in column prefix and table name.
		/// </summary>
		public static DataTable GetProjectsEstuderInfoByProjectSys()
		{
			try
			{
				string xml = GetXmlDataFromSys(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ProjectsSysFileName));
				DataTable dt = XmlToTable(xml, "project");
				DataTable dt2 = new DataTable("EstuderConnections");
				dt2.Columns.Add(new DataColumn
				{
					ColumnName = "PROJECTID",
					DataType = typeof(string)
				});
				dt2.Columns.Add(new DataColumn
				{
					ColumnName = "PROJECTNAME",
					DataType = typeof(string)
				});
				dt2.Columns.Add(new DataColumn
				{
					ColumnName = "ConnectionString",
					DataType = typeof(string)
				});
				foreach (DataRow dr in dt.Rows)
				{
					DataRow dataRow = dt2.NewRow();
					dataRow["PROJECTID"] = GetValueByRow(dr, "ProjectId");
					dataRow["PROJECTNAME"] = GetValueByRow(dr, "ProjectName");
					dataRow["ConnectionString"] = GenerateConnectionString(GetValueByRow(dr, "EstuderServer"), GetValueByRow(dr, "EstuderUser"), GetValueByRow(dr, "EstuderPassword"), GetValueByRow(dr, "EstuderDatabase"));
					dt2.Rows.Add(dataRow);
				}
				return dt2;
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Uses SqlConnectionStringBuilder rather than concatenation, so the builder quotes values
		/// containing separators such as ';' or '='.
		/// </summary>
		private static string GenerateConnectionString(string server, string user, string pass, string db)
		{
			SqlConnectionStringBuilder ConnectionStringBuilder = new SqlConnectionStringBuilder();
			ConnectionStringBuilder.DataSource = server;
			ConnectionStringBuilder.UserID = user;
			ConnectionStringBuilder.Password = pass;
			ConnectionStringBuilder.InitialCatalog = db;
			return ConnectionStringBuilder.ConnectionString;
		}

		/// <summary>
		/// A plain XML file fails the base64 test because '&lt;' is not a base64 character, so it
		/// is returned as read. Only base64-looking content goes through AES256_Decrypt.
		/// </summary>
		private static string GetXmlDataFromSys(string sysFileName)
		{
			string content = File.ReadAllText(sysFileName);
			if (IsBase64String(content))
			{
				content = CLS_Encryption.AES256_Decrypt(content);
			}
			return content;
		}

		/// <summary>
		/// Validity is decided only by whether Convert.FromBase64String throws. The decoded bytes
		/// are discarded.
		/// </summary>
		private static bool IsBase64String(string str)
		{
			try
			{
				Convert.FromBase64String(str);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the DataSet table inferred for the given element name, or null when the XML has
		/// no such element.
		/// </summary>
		private static DataTable XmlToTable(string xml, string tableName)
		{
			DataSet dataSet = new DataSet();
			using (StringReader reader = new StringReader(xml))
			{
				dataSet.ReadXml(reader);
				return dataSet.Tables[tableName];
			}
		}

		/// <summary>
		/// Reads the cell as text and passes it through CLS_Encryption.Decrypt. The
		/// null-conditional operators only cover a null row or a null cell object.
		/// </summary>
		private static string GetValueByRow(DataRow row, string columnName)
		{
			string strEncrypt = row?[columnName]?.ToString();
			return CLS_Encryption.Decrypt(strEncrypt);
		}

		/// <summary>
		/// Finds the highest-Version referenced assembly whose name starts with dll + ".v" inside
		/// programCode.exe in this assembly's directory. For example, with references Foo.v1 (1.0)
		/// and Foo.v2 (2.0) and dll "Foo", it returns "Foo.v2.dll". Any failure, including a
		/// missing exe or no match, returns null.
		/// </summary>
		public string GetReferenceVersionDll(string programCode, string dll)
		{
			try
			{
				string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
				// CodeBase is a file URI, and this strips the "file:\" prefix that is left after
				// GetDirectoryName so the path can be used with File.Exists.
				directoryName = directoryName.Replace("file:\\", "");
				if (!File.Exists(directoryName + "\\" + programCode + ".exe"))
				{
					throw new System.Exception("No existe el ejecutable '" + programCode + "'");
				}
				// Ordering is by AssemblyName.Version, not by name. First throws when nothing
				// matches, and the catch turns that into null.
				string dllName = (from a in Assembly.LoadFile(directoryName + "\\" + programCode + ".exe").GetReferencedAssemblies()
					where a.Name.StartsWith(dll + ".v")
					orderby a.Version descending
					select a).First().Name.ToString();
				if (!string.IsNullOrEmpty(dllName))
				{
					dllName += ".dll";
				}
				return dllName;
			}
			catch (System.Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Appends one line to Log\LOG_yyyyMMdd.txt under the current working directory, creating
		/// the folder on first use. Each line is prefixed with a timestamp to the millisecond.
		/// </summary>
		public static void Log(string msg, bool setEmptyLine = false)
		{
			try
			{
				string logDirectory = Path.Combine(Directory.GetCurrentDirectory(), "Log");
				if (!Directory.Exists(logDirectory))
				{
					Directory.CreateDirectory(logDirectory);
				}
				string fileName = string.Format("LOG_{0}.txt", DateTime.Now.ToString("yyyyMMdd"));
				string filePath = Path.Combine(logDirectory, fileName);
				string contents = string.Format("{0} - {1}{2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"), msg, Environment.NewLine);
				File.AppendAllText(filePath, contents);
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("LOG : " + ex.Message);
			}
		}

		public static string GetLogPathAndSave(string msg, string title = "")
		{
			try
			{
				string logDirectory = Path.Combine(Directory.GetCurrentDirectory(), "Log");
				if (!Directory.Exists(logDirectory))
				{
					Directory.CreateDirectory(logDirectory);
				}
				// The interpolated string escapes {{0}} so that {0} survives for string.Format.
				// Title "Sync" yields "LOG_Sync_yyyyMMdd.txt" with the date filled in.
				string format = ((!string.IsNullOrEmpty(title)) ? $"LOG_{title}_{{0}}.txt" : "LOG_{0}.txt");
				string fileName = string.Format(format, DateTime.Now.ToString("yyyyMMdd"));
				string filePath = Path.Combine(logDirectory, fileName);
				string contents = string.Format("{0} - {1}{2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"), msg, Environment.NewLine);
				File.AppendAllText(filePath, contents);
				return filePath;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("LOG : " + ex.Message);
			}
		}

		/// <summary>
		/// Looks up the help id by description "AYUDA-" + bookName + sufix. When helpInfo is given
		/// and the book exists with Id &gt; 0, it saves a record under that id and returns Save's
		/// result. Otherwise it returns the looked-up id unchanged.
		/// </summary>
		public int GetOrCreateHelpId(string bookName, CLS_TabEstInfo helpInfo = null, string sufix = "")
		{
			try
			{
				int helpId = new CLS_HELP().GetHelpId("AYUDA-" + bookName + sufix);
				if (bookName != null && helpInfo != null)
				{
					CLS_BookInfo bookInfo = new CLS_Book().GetBook(bookName);
					if (bookInfo != null && bookInfo.Id > 0)
					{
						int result = new CLS_HELP().Save(new CLS_TabEstInfo
						{
							Id = helpId,
							Header1 = helpInfo.Header1,
							Field1 = helpInfo.Field1,
							Header2 = helpInfo.Header2,
							Field2 = helpInfo.Field2,
							Code = "AF4-" + bookInfo.Id + sufix,
							Description = "AYUDA-" + bookName + sufix,
							TableName = bookInfo.HeaderTableName,
							FilterId = helpInfo.FilterId
						});
						return result;
					}
				}
				return helpId;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception(string.Format($"{ex.TargetSite.Name}(): {ex.Message}"));
			}
		}

		/// <summary>
		/// Creates a filter only when no filter has that name (id 0) and both templateName and
		/// filterData are supplied. Otherwise it returns the existing id, or 0.
		/// </summary>
		public int GetOrCreateFilterId(string filterName, string templateName = null, List<CLS_TemplateFilters_Detail> filterData = null)
		{
			try
			{
				int filterId = CLS_TemplateFilters.GetFilterId(filterName);
				if (templateName != null && filterData != null && filterId == 0)
				{
					int variableIndex = 1;
					List<CLS_TemplateFilters_Detail> list = new List<CLS_TemplateFilters_Detail>();
					foreach (CLS_TemplateFilters_Detail filterDetail in filterData)
					{
						list.Add(new CLS_TemplateFilters_Detail
						{
							VariableName = $"@ftro{variableIndex++}",
							Concatena = filterDetail.Concatena,
							FieldName = filterDetail.FieldName,
							FieldDescription = filterDetail.FieldDescription,
							FieldBookType = filterDetail.FieldBookType,
							SectionType = filterDetail.SectionType,
							Operator = filterDetail.Operator,
							DefValue = filterDetail.DefValue
						});
					}
					return new CLS_TemplateFilters
					{
						FilterDescription = filterName,
						FilterSelection = CLS_TemplateFilters.GenerateFilterString(list, fixedPeriod: true),
						TemplateId = new CLS_Template(templateName).Id,
						FilterCollection = list,
						FilterId = filterId
					}.Save();
				}
				return filterId;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception(string.Format($"{ex.TargetSite.Name}(): {ex.Message}"));
			}
		}

		/// <summary>
		/// The filter id is resolved first, as an argument, and then used in the help record. The
		/// help record is named "AYUDA-gOrigenFiltradoSinNomina" and filters Nombre = Clientes O
		/// Nombre = Proveedores.
		/// </summary>
		public void AyudaOrigenFiltradoSinNomina()
		{
			GetOrCreateHelpId("gOrigen", new CLS_TabEstInfo
			{
				Header1 = "ORIGEN",
				Field1 = "Nombre",
				Header2 = "DESCRIPCION",
				Field2 = "Descripcion",
				FilterId = GetOrCreateFilterId("FiltroAOrigenSN", "gOrigen", new List<CLS_TemplateFilters_Detail>
				{
					new CLS_TemplateFilters_Detail
					{
						FieldName = "Nombre",
						FieldDescription = "Nombre",
						FieldBookType = "TEXTO",
						DefValue = "Clientes",
						SectionType = "E",
						Concatena = "O",
						Operator = "="
					},
					new CLS_TemplateFilters_Detail
					{
						FieldName = "Nombre",
						FieldDescription = "Nombre",
						FieldBookType = "TEXTO",
						DefValue = "Proveedores",
						SectionType = "E",
						Concatena = "O",
						Operator = "="
					}
				})
			}, "FiltradoSinNomina");
		}

		public int CreateVarEnvRowsPerPage()
		{
			try
			{
				CLS_ProjectVariableBAL variableBal = new CLS_ProjectVariableBAL();
				CLS_ProjectVariableInfo projectVariable = variableBal.GetProjectVariable("Common", "Common", "ROWS_PER_PAGE");
				int variableId = 0;
				// Default used when the variable does not exist; an existing value is kept
				// (truncated to an int, as GetVarEnvRowsPerPage reads it).
				int rowsPerPage = 10000;
				if (projectVariable != null)
				{
					variableId = projectVariable.Id;
					rowsPerPage = (int)projectVariable.NumeroValue;
				}
				// A negative stored Id is made positive before saving. For example, -7 becomes 7.
				if (variableId <= -1)
				{
					variableId *= -1;
				}
				return variableBal.Save(new CLS_ProjectVariableInfo
				{
					Id = variableId,
					ProgramName = "Common",
					SectionName = "Common",
					ClaveValue = "ROWS_PER_PAGE",
					VariableName = "ROWS_PER_PAGE",
					NumeroValue = (float)rowsPerPage
				});
			}
			catch (System.Exception ex)
			{
				throw new System.Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
			}
		}

		/// <summary>
		/// Returns 0 when the variable does not exist. The stored float is truncated, so 25.9 reads
		/// as 25.
		/// </summary>
		public int GetVarEnvRowsPerPage()
		{
			try
			{
				CLS_ProjectVariableBAL variableBal = new CLS_ProjectVariableBAL();
				CLS_ProjectVariableInfo projectVariable = variableBal.GetProjectVariable("Common", "Common", "ROWS_PER_PAGE");
				int result = 0;
				if (projectVariable != null)
				{
					result = (int)projectVariable.NumeroValue;
				}
				return result;
			}
			catch (System.Exception ex)
			{
				throw new System.Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
			}
		}

		/// <summary>
		/// Like CreateVarEnvRowsPerPage, but always writes the given value over whatever was
		/// stored.
		/// </summary>
		public int SetVarEnvRowsPerPage(int rowsPerPage)
		{
			try
			{
				CLS_ProjectVariableBAL variableBal = new CLS_ProjectVariableBAL();
				CLS_ProjectVariableInfo projectVariable = variableBal.GetProjectVariable("Common", "Common", "ROWS_PER_PAGE");
				int variableId = 0;
				if (projectVariable != null)
				{
					variableId = projectVariable.Id;
				}
				if (variableId <= -1)
				{
					variableId *= -1;
				}
				return variableBal.Save(new CLS_ProjectVariableInfo
				{
					Id = variableId,
					ProgramName = "Common",
					SectionName = "Common",
					ClaveValue = "ROWS_PER_PAGE",
					VariableName = "ROWS_PER_PAGE",
					NumeroValue = (float)rowsPerPage
				});
			}
			catch (System.Exception ex)
			{
				throw new System.Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
			}
		}

		/// <summary>
		/// end is exclusive and a negative end means the end of the text. Slice("abcdef", 2) gives
		/// "cdef", and Slice("abcdef", 0, 2) gives "ab".
		/// </summary>
		public string Slice(string text, int start, int end = -1)
		{
			if (end < 0)
			{
				end = text.Length;
			}
			return text.Substring(start, end - start);
		}

		/// <summary>
		/// Sunday is 0 and Saturday is 6. This is the number of random characters GetDimStringSAT
		/// inserts.
		/// </summary>
		public int GetKeySAT()
		{
			return (int)DateTime.Today.DayOfWeek;
		}

		public char GetCharacterB64SAT()
		{
			string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz012345679";
			Random random = new Random();
			return alphabet.ElementAt(random.Next(0, alphabet.Length));
		}

		/// <summary>
		/// URL-encodes the text, takes its UTF-8 bytes as base64 and inserts limitChars random
		/// characters at startIndex. For "ab" with start 2 and three random characters xyz, "YWI="
		/// becomes "YWxyzI=".
		/// </summary>
		public string GetDimSAT(string text, int startIndex, int limitChars)
		{
			if (string.IsNullOrEmpty(text))
			{
				return "";
			}
			string randomChars = "";
			string encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(HttpUtility.UrlEncode(text)));
			for (int i = 0; i < limitChars; i++)
			{
				randomChars += GetCharacterB64SAT();
			}
			return Slice(encoded, 0, startIndex) + randomChars + Slice(encoded, startIndex);
		}

		/// <summary>
		/// Reverses GetDimSAT by removing limitChars characters at startIndex, then decoding. It
		/// accepts the result only if re-encoding reproduces the same base64, and returns "" on any
		/// failure.
		/// </summary>
		public string GetUndimSAT(string textDimmed, int startIndex, int limitChars)
		{
			try
			{
				if (limitChars > textDimmed.Length - startIndex)
				{
					throw new System.Exception("LimiteRandomChar no hace posible la inversa");
				}
				byte[] bytes = Convert.FromBase64String(Slice(textDimmed, 0, startIndex) + Slice(textDimmed, startIndex + limitChars));
				string decoded = HttpUtility.UrlDecode(Encoding.UTF8.GetString(bytes)).ToString();
				if (Convert.ToBase64String(Encoding.UTF8.GetBytes(HttpUtility.UrlEncode(decoded))) != Convert.ToBase64String(bytes))
				{
					throw new System.Exception("No es el texto inverso");
				}
				return decoded;
			}
			catch (System.Exception)
			{
				return "";
			}
		}

		/// <summary>
		/// Tries padding counts 0 through 6 in order and returns the first that GetUndimSAT
		/// accepts, or "" if none does. This lets text padded on any weekday be read back.
		/// </summary>
		public string GetUnDimStringSAT(string textDimmed)
		{
			string result = "";
			for (int i = 0; i < 7; i++)
			{
				result = GetUndimSAT(textDimmed, 2, i);
				if (!string.IsNullOrEmpty(result))
				{
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Uses a fixed start index of 2 with today's weekday as the count, so text produced on a
		/// Sunday gets no padding.
		/// </summary>
		public string GetDimStringSAT(string text)
		{
			return GetDimSAT(text, 2, GetKeySAT());
		}

		/// <summary>
		/// Returns the 16-byte MD5 of the UTF-8 text as 32 lowercase hex characters with the dashes
		/// removed.
		/// </summary>
		public string ComputeMD5(string text)
		{
			using (MD5 md5 = MD5.Create())
			{
				return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
			}
		}
	}
}
