/*
 * Declares the COM-visible methods that ComAppServer forwards to the WCF service, beyond the
 * IAppServer set.
 */
using System;
using System.Runtime.InteropServices;

namespace ComBridge
{
    [ComVisible(true)]
    [Guid("B1486755-FCB6-4FCF-8235-AE15DE24AB2A")]
    public interface IComAppServer
    {
        /// <summary>
        /// Creates the service channel; every other method here needs this call to have run first.
        /// </summary>
        void Set_Appserver(string server, string service);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
