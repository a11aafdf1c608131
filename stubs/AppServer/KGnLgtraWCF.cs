/*
 * Stand-in for the Kactus application server: not the ERP nor its sign-in, only a plain WCF service
 * for the contract ComBridge.ServiceReference.IAppServerService that answers from what it receives.
 * */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using ComBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KGnLgtraWCF : IAppServerService
    {
        private string usuario;
        private string empresa = "";
        private SortedSet<string> proveedores = new SortedSet<string>();

        public static ServiceHost Abrir(string direccion)
        {
            ServiceHost host = new ServiceHost(typeof(KGnLgtraWCF));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.Transport), direccion);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            string direccion = args.Length > 0 ? args[0] : "net.tcp://localhost:8733/KGnLgtraWCF";
            Abrir(direccion);
            Console.WriteLine("Escuchando en " + direccion + " (Ctrl+C para terminar)");
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "[" + string.Join(", ", arreglo.Select(Texto)) + "]";
        }

        private static string Eco(params object[] partes)
        {
            return string.Join(":", partes.Select(Texto));
        }

        /* Muestra la llamada y la rechaza si la sesion aun no tiene login */
        private void Registra(string operacion, params object[] args)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", args.Select(Texto)) + ")");
            if (usuario == null)
                throw new FaultException(operacion + ": la sesion no ha hecho ProgramLogin");
        }

        private void Proveedor(string operacion, string ProviderName, params object[] args)
        {
            Registra(operacion, new object[] { ProviderName }.Concat(args).ToArray());
            proveedores.Add(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Texto(pDataIN) + ")");
            pDataOUT = new object[0];
            if (Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "Usuario vacio: login rechazado";
                return 1;
            }
            usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registra("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registra("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registra("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registra("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registra("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registra("AsignaEmpresa", (object)pDataIN);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registra("EjecutarSQL", (object)pDataIN);
            pDataOUT = new object[] { empresa }.Concat(pDataIN).ToArray();
            pStError = "";
            return pDataIN.Length;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Proveedor("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Proveedor("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return Eco(ProviderName, CommandText, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Proveedor("AS_DataRequest", ProviderName, Data);
            return Eco(ProviderName, Data.Length, Data);
        }

        public object AS_GetProviderNames()
        {
            Registra("AS_GetProviderNames");
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Proveedor("AS_GetParams", ProviderName, OwnerData);
            return Eco(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Proveedor("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Eco(ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Proveedor("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = Eco(ProviderName, CommandText, Params);
        }
    }
}
