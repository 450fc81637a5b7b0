// Stand-in for LicenseCore.CLS_StatisticalService, the client of the maker's usage-statistics web
// service. The service and its address are not known: calls go as JSON over HTTP POST to
// ServiceUrl/<operation> with the credentials as Basic authorization. ServiceUrl comes from
// appSettings StatisticalServiceUrl; without it every call fails into the caller's error path.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Text;
using LORVAVEX.PROCNASA.BusinessLayer;

namespace LicenseCore
{
    public class CLS_StatisticalService
    {
        public static string ServiceUrl { get; set; } = ConfigurationManager.AppSettings["StatisticalServiceUrl"];

        private readonly string User;
        private readonly string Password;

        public class CLS_ProductCheck_Info
        {
            /// <summary>
            /// Set by the service for each stored check; 0 means it was not stored.
            /// </summary>
            public int Id { get; set; }
            public string Hash { get; set; }
            public string Producto { get; set; }
            public string LicenciaMinetra { get; set; }
            public string LicenciaProducto { get; set; }
            public DateTime FechaVerificacion { get; set; }
            public string Referencia { get; set; }
            public int Reintentos { get; set; }
            public bool isNew { get; set; }
        }

        public CLS_StatisticalService(string User, string Password)
        {
            this.User = User;
            this.Password = Password;
        }

        public List<CLS_ProductCheck_Info> SubmitCheck(List<CLS_ProductCheck_Info> ProductsCheck)
        {
            return Post("SubmitCheck", ProductsCheck, typeof(List<CLS_ProductCheck_Info>)) as List<CLS_ProductCheck_Info>;
        }

        public DateTime GetLastProductVerification(string ProgramCode, string Hash)
        {
            return (DateTime)Post("GetLastProductVerification", new { ProgramCode, Hash }, typeof(DateTime));
        }

        private object Post(string Operation, object Body, Type ResultType)
        {
            if (string.IsNullOrWhiteSpace(ServiceUrl))
            {
                throw new Exception("No se configuró la dirección del servicio de estadísticas.");
            }
            using (WebClient Client = new WebClient { Encoding = Encoding.UTF8 })
            {
                Client.Headers[HttpRequestHeader.ContentType] = "application/json";
                Client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{User}:{Password}"));
                string Result = Client.UploadString($"{ServiceUrl.TrimEnd('/')}/{Operation}", CLS_Json.SerializeObject(Body));
                return CLS_Json.DeserializeObject(Result, ResultType);
            }
        }
    }
}
