// Stand-in for LORVAVEX.PROCNASA.Classes.CLS_GROUP (maker's framework): a group of users of the password database
// (table dbGRUPOS) with the days and hours in which it receives notifications.
using System;
using System.Collections;
using System.Data;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.PROCNASA.Classes
{
    public class CLS_GROUP
    {
        public int ID { get; set; }
        public string Clave { get; set; }
        public string Descripcion { get; set; }
        public int Nivel { get; set; }
        public int DiaInicio { get; set; }
        public int DiaFin { get; set; }
        public int HoraInicial { get; set; }
        public int MinutoInicial { get; set; }
        public int HoraFinal { get; set; }
        public int MinutoFinal { get; set; }
        public bool Lunes { get; set; }
        public bool Martes { get; set; }
        public bool Miercoles { get; set; }
        public bool Jueves { get; set; }
        public bool Viernes { get; set; }
        public bool Sabado { get; set; }
        public bool Domingo { get; set; }

        private static readonly string[] Columns = { "CLAVE", "DESCRIPCION", "NIVEL", "DIAINICIO", "DIAFIN", "HORAINICIAL", "MINUTOINICIAL", "HORAFINAL", "MINUTOFINAL", "LUNES", "MARTES", "MIERCOLES", "JUEVES", "VIERNES", "SABADO", "DOMINGO" };

        /// <summary>Inserts the group and returns its ID.</summary>
        public int Insert()
        {
            object[] values = { Clave, Descripcion, Nivel, DiaInicio, DiaFin, HoraInicial, MinutoInicial, HoraFinal, MinutoFinal, Lunes, Martes, Miercoles, Jueves, Viernes, Sabado, Domingo };
            Hashtable parameters = new Hashtable();
            for (int i = 0; i < Columns.Length; i++) parameters["@" + Columns[i]] = values[i];
            DataTable t = SqlHelper.ExecuteDatatable($"INSERT INTO dbGRUPOS ({string.Join(", ", Columns)}) VALUES (@{string.Join(", @", Columns)}); SELECT CAST(SCOPE_IDENTITY() AS INT)", parameters, GLOBAL.CONFIG?.PassConnectionString, 30);
            return ID = Convert.ToInt32(t.Rows[0][0]);
        }

        /// <summary>The group with the given code, or null.</summary>
        public static CLS_GROUP GetGroupByCode_(string clave)
        {
            DataTable t = SqlHelper.ExecuteDatatable("SELECT TOP 1 * FROM dbGRUPOS WHERE CLAVE = @CLAVE", new Hashtable { { "@CLAVE", clave ?? string.Empty } }, GLOBAL.CONFIG?.PassConnectionString, 30);
            if (t.Rows.Count == 0) return null;
            DataRow r = t.Rows[0];
            return new CLS_GROUP
            {
                ID = Convert.ToInt32(r["ID"]), Clave = r["CLAVE"].ToString(), Descripcion = r["DESCRIPCION"].ToString(), Nivel = Convert.ToInt32(r["NIVEL"]),
                DiaInicio = Convert.ToInt32(r["DIAINICIO"]), DiaFin = Convert.ToInt32(r["DIAFIN"]), HoraInicial = Convert.ToInt32(r["HORAINICIAL"]), MinutoInicial = Convert.ToInt32(r["MINUTOINICIAL"]),
                HoraFinal = Convert.ToInt32(r["HORAFINAL"]), MinutoFinal = Convert.ToInt32(r["MINUTOFINAL"]), Lunes = Convert.ToBoolean(r["LUNES"]), Martes = Convert.ToBoolean(r["MARTES"]),
                Miercoles = Convert.ToBoolean(r["MIERCOLES"]), Jueves = Convert.ToBoolean(r["JUEVES"]), Viernes = Convert.ToBoolean(r["VIERNES"]), Sabado = Convert.ToBoolean(r["SABADO"]), Domingo = Convert.ToBoolean(r["DOMINGO"])
            };
        }
    }
}
