// Stand-in for the Kactus application server (a whole business server with its database, which can't be had here).
// It hosts the library's own contract IKNmPcalaWCF over the binding that ServiceWrapper dials, and answers from what
// it is sent: records kept in memory per provider, echoes for the business operations. Run: mono KactusServer.exe HOST PORT
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmPcalaBD.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKactus : IKNmPcalaWCF
    {
        static readonly Dictionary<string, List<object>> registros = new Dictionary<string, List<object>>();
        static readonly Dictionary<string, object> parametros = new Dictionary<string, object>();

        // La sesión más reciente, para quien quiera ver lo que guardó.
        public static ServidorKactus Ultima;
        public string Usuario;
        public string Empresa;
        public readonly List<string> Salidas = new List<string>();

        public ServidorKactus() { Ultima = this; }

        public static ServiceHost Iniciar(string host, string puerto)
        {
            var servidor = new ServiceHost(typeof(ServidorKactus));
            var punto = servidor.AddServiceEndpoint(typeof(IKNmPcalaWCF), ServiceWrapper.Enlace(), string.Format("net.tcp://{0}:{1}/{2}", host, puerto, typeof(IKNmPcalaWCF).Name));
            ServiceWrapper.TiposConocidos(punto.Contract);
            servidor.Open();
            return servidor;
        }

        static void Main(string[] args)
        {
            Iniciar(args[0], args[1]);
            Console.WriteLine("Servidor Kactus (stand-in) en net.tcp://{0}:{1}/IKNmPcalaWCF", args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        void Entrar(string operacion)
        {
            Console.WriteLine(operacion);
            if (Usuario == null)
                throw new FaultException("Sesión no iniciada");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin");
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario vacío";
                return 1;
            }
            Usuario = (string)pDataIN[0];
            pDataOUT = new object[] { Usuario };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Entrar("AS_ApplyUpdates");
            lock (registros)
            {
                if (!registros.ContainsKey(ProviderName))
                    registros[ProviderName] = new List<object>();
                registros[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Entrar("AS_GetRecords");
            object[] datos;
            lock (registros)
            {
                List<object> lista;
                registros.TryGetValue(ProviderName, out lista);
                datos = (lista ?? new List<object>()).Take(Count > 0 ? Count : int.MaxValue).ToArray();
            }
            RecsOut = datos.Length;
            return datos;
        }

        public object AS_GetProviderNames()
        {
            Entrar("AS_GetProviderNames");
            lock (registros)
                return registros.Keys.ToArray<object>();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Entrar("AS_Execute");
            lock (parametros)
                parametros[ProviderName] = Params;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Entrar("AS_GetParams");
            object valor;
            lock (parametros)
                parametros.TryGetValue(ProviderName, out valor);
            return valor;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Entrar("AS_RowRequest");
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Entrar("AS_DataRequest");
            return Data;
        }

        public DateTime BuscarFechaServidor()
        {
            Console.WriteLine("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Entrar("AsignaEmpresa");
            Empresa = (string)pDataIN[0];
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Entrar("ActualizarSalidas");
            Salidas.Add(pStCodProg);
        }

        // Las demás devuelven lo que reciben, para que el cliente vea que sus datos fueron y volvieron.
        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Entrar("Generic");
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Entrar("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Entrar("GenerarRMT");
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Entrar("EjecutarSQL");
            return Eco(pDataIN, out pDataOUT, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Entrar("Procesar");
            return Eco(pDataIn, out pDataOut, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Entrar("Progreso");
            return Eco(pDataIn, out pDataOut, out pStError);
        }

        static int Eco(object[] entrada, out object[] salida, out string error)
        {
            salida = entrada;
            error = "";
            return entrada.Length;
        }
    }
}
