// Stand-in for the application server: it hosts the IKGnCiapiWCF service over net.tcp, one instance
// a session, so that KGnCiapi has something to talk to. The real server, with its database and data
// providers, is not rebuilt: after a login each operation answers from what it received and from
// the session (its user, company and program code). Mono sends a fault's text to the client only
// with IncludeExceptionDetailInFaults set.
using System;
using System.Linq;
using System.ServiceModel;
using KGnCiapiBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKGnCiapiWCF
    {
        string user;
        string company = "";
        string program = "";

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKGnCiapiWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/IKGnCiapiWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("AppServer listening on " + host.Description.Endpoints[0].Address);
            Console.In.ReadToEnd();
            host.Close();
        }

        void CheckLogin(string operation)
        {
            if (this.user == null)
            {
                throw new FaultException(operation + ": a login is needed first");
            }
        }

        static string Show(object value)
        {
            object[] items = value as object[];
            if (items != null)
            {
                return "[" + string.Join(", ", items.Select(Show)) + "]";
            }
            return value is string ? "\"" + value + "\"" : value == null ? "null" : value.ToString();
        }

        // The operation, each value received, then the session: "Op(v1, v2) user=... empresa=... programa=..."
        string Answer(string operation, params object[] values)
        {
            this.CheckLogin(operation);
            return operation + "(" + string.Join(", ", values.Select(Show)) + ") user=" + this.user + " empresa=" + this.company + " programa=" + this.program;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            OwnerData = this.Answer("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return this.Answer("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return this.Answer("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            return this.Answer("AS_GetProviderNames");
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return this.Answer("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return this.Answer("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = this.Answer("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string password = pDataIN.Length > 1 ? pDataIN[1] as string : null;
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
            {
                pDataOUT = new object[0];
                pStError = "Login refused: user and password are required";
                return 1;
            }
            this.user = name;
            pDataOUT = new object[] { name };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { this.Answer("Generic", (object)pDataIN) };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            this.CheckLogin("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            this.CheckLogin("ActualizarSalidas");
            this.program = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[] { this.Answer("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua) };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.CheckLogin("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.CheckLogin("AsignaEmpresa");
            this.company = Show(pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[] { this.Answer("EjecutarSQL", (object)pDataIN) };
            pStError = "";
            return pDataIN.Length;
        }
    }
}
