/*
 * Exposes a COM-creatable object that forwards each call from a COM client to a session-based WCF
 * service channel held in com, and turns WCF errors into COMException so the client sees a COM
 * error. Set_Appserver must run first, since it builds the channel and saves the server and
 * service. ProgramLogin saves its input so that InicializaServer can later rebuild the channel and
 * replay the login. On a CommunicationException several methods reconnect this way and call the
 * service once more, and three also do so on TimeoutException; the others raise a COMException, or
 * return 0 in ProgramLogin's case. Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;

namespace ComBridge
{
    /// <summary>
    /// AutoDual makes COM expose a class interface with the public methods for both late-bound and
    /// vtable calls. COM clients create the object by the ProgId and Guid, so changing either
    /// breaks existing registrations.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]    
    [ProgId("KGnLgtraBD.KGnLgtra")]
    [Guid("521A2041-6F91-4E66-B96E-8F1004888573")]
    public class ComAppServer : IComAppServer, IAppServer, IDisposable
    {
        /// <summary>
        /// Sends a delta of changes to the named provider. On a lost connection or timeout it calls
        /// InicializaServer and then repeats the call once. That second call is outside the try, so
        /// any exception it throws leaves the method without being wrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // variant rather than an empty one.
                return result == null ? DBNull.Value : result;
            }
            catch (FaultException ex) { 
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) { 
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? DBNull.Value : result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? DBNull.Value : result;
            }
            catch (Exception e) {
                // Other errors carry the full type name joined to the message with no separator,
                // e.g. "System.InvalidCastException" followed directly by the message text.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        
        /// <summary>
        /// Fetches records from the provider. The service takes its parameters as object[], so
        /// Params is normalized before the call.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            // A null command text is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // DBNull becomes "" here and then the one-element array {""} below. An object[] passes
            // through unchanged, and any other value is wrapped in a one-element array.
            if (Params is DBNull)
                Params = "";
            object[] o;
            if (Params is object[] && !(Params is DBNull))
            {
                o = (object[])Params;
            }
            else
            {
                o = new object[] { Params };
            }
            try
            {
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o, ref OwnerData);
                // Params is replaced by an empty string after the call, so whatever the service
                // wrote back into o is not returned to the caller.
                Params = "";
                return obj;
            }
            catch (FaultException ex) { 
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) { 
                // Reconnects and replays the login, then repeats the request with the array that
                // was already normalized.
                InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Any Data that is not DBNull must already be an object[]. The cast runs before the try,
        /// so another type raises InvalidCastException rather than a COMException. Only a
        /// CommunicationException leads to a reconnect and a second call.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] o;
            if (!(Data is DBNull))            
                o = (object[])Data;            
            else            
                o = new object[] { "" };            

            try
            {
                return com.AS_DataRequest(ProviderName, o);                                
            }
            catch (FaultException ex) { 
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) { 
                InicializaServer();
                return com.AS_DataRequest(ProviderName, o);
            }
            catch (TimeoutException e)
            {
                // The message is the type name followed directly by MensajeInactividad, which
                // tells the user the idle time was exceeded and asks them to log in again.
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }            
        }
 
        /// <summary>
        /// Follows the same pattern as AS_DataRequest: it reconnects on a lost connection and
        /// reports a timeout as inactivity.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {                
                return  com.AS_GetProviderNames();  
            }
            catch (FaultException ex) { 
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) { 
                InicializaServer();
                return com.AS_GetProviderNames();  
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {                
                // OwnerData is passed by reference, so the service's changes to it reach the COM
                // caller.
                return com.AS_GetParams(ProviderName, ref  OwnerData);     
            }
            catch (FaultException ex) { 
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) { 
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref  OwnerData);   
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        } 

        /// <summary>
        /// Reconnects once on a lost connection. Row is sent as given, with no normalization.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); 
            }
            catch (FaultException ex) { 
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) { 
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); 
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        
        /// <summary>
        /// Runs a command on the provider without ever reconnecting; a communication error becomes
        /// a COMException that carries its message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); 
            }
            catch (FaultException ex) { 
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex) { 
                throw new COMException(ex.Message); 
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /*
         * Este es el servicio que necesitamos para el login
         * */
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            // g_data_in is saved before the cast so that InicializaServer can replay this login.
            // The input must be an object[], otherwise the InvalidCastException becomes a
            // COMException that carries only its message.
            try
            {
                g_data_in = p_data_in;
                object[] o = (object[])p_data_in;
                object[] oo;
                int valor = com.ProgramLogin(o, out oo, out p_txtError);
                p_data_out = oo;
                return valor;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex) {
                // A lost connection is not thrown. The caller gets 0, a boxed 0 in p_data_out and
                // the exception message in p_txtError. InicializaServer treats only 1 as a failed
                // login, so after this case the original call is still retried.
                p_data_out = 0;
                p_txtError =  ex.Message;
                return 0  ;    
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0; 
            }
            catch (Exception ex) {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// This text is appended to the exception type name when the service is unreachable or
        /// times out.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// The WCF channel that Set_Appserver creates. It is null until then, so every service
        /// method needs Set_Appserver to have run first. Dispose casts it to IClientChannel.
        /// </summary>
        private ComBridge.ServiceReference.IAppServerService com;

        /*para volver a iniciar el server en caso de que se pierda la conexion*/
        private object g_data_in;
        /// <summary>
        /// These receive the output and error text of a replayed login. Only g_Txterror is read,
        /// for the COMException raised when the replay returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Set_Appserver saves these so that InicializaServer can build a new channel to the same
        /// endpoint.
        /// </summary>
        private string g_server;
        private string g_service;


        /*
         * En caso de que la conexion al servidor se pierda es necesario reiniciarla para que la aplicacion continue su funcionamiento
         * */
        private void InicializaServer()
        {
            // Builds a fresh channel, then logs in again with the input saved by the last
            // ProgramLogin. The order matters because the login has to go over the new channel.
            Set_Appserver(g_server, g_service);
            // A result of 1 stops the retry and raises a COMException with the service's error
            // text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);            
        }
        
        public void Set_Appserver(string server, string service)
        {
            /*para volver a inicializar el server de arriba */
            g_server = server;
            g_service = service;
            // Each call assigns a new channel, and InicializaServer also comes through here on
            // every reconnect.
            com = new KactusDiscovery.ServiceWrapper<ComBridge.ServiceReference.IAppServerService>(server,service).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Does nothing if Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
                // instead.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }

        #region IComAppServer Members


        /// <summary>
        /// DBNull is sent as {""}; any other value must be an object[] and is cast before the try.
        /// There is no reconnect: a lost connection and a timeout both become a COMException with
        /// the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] o;
            if (pDataIN is DBNull)
                o = new object[] { "" };
            else
                o = (object[])pDataIN;

            object[] oo;
            try
            {
                int valor = com.Generic(o, out oo);
                pDataOUT = oo;
                return valor;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {                
                throw new COMException(e.GetType().FullName + MensajeInactividad); 
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }         
        }

        #endregion

        #region IComAppServer Members


        /// <summary>
        /// Returns the server's date and time with no reconnect. From here on, the messages put two
        /// spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {                
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);              
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }             
        }

        #endregion

        #region IComAppServer Members


        /// <summary>
        /// Passes the program code to the service, with errors handled as in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {                
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);             
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }             
            
        }

        #endregion

        #region IComAppServer Members


        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument comes back as a COMException
                // that names System.InvalidCastException.
                object[] o = (object [])pArrPrograma;
                object[] oo;
                com.BuscarPathProgramaArreglo(o,  pStParams,pStTipUsua,pStCodUsua, out oo);
                pDataOUT = oo;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {                
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);              
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }           
        }

        #endregion

        #region IComAppServer Members


        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast is inside the try here as well, so a wrong type surfaces as a
                // COMException rather than a raw cast error.
                object[] o = (object[])pDataIN;
                return com.GenerarRMT(o);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {                
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);                
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }  
        }

        #endregion

        #region IComAppServer Members


        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The input must be an object[]. The service returns nothing, so success is
                // silent.
                object[] o = (object[])pDataIN;
                com.AsignaEmpresa(o);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {                
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);               
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }  
            
        }

        #endregion

        #region IComAppServer Members


        /// <summary>
        /// Returns the service's result code, together with an output array and error text. On a
        /// lost connection or timeout it reconnects through InicializaServer and calls the service
        /// once more.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] o = (object[])pDataIN;
                object[] oo;
                int valor = com.EjecutarSQL(o, out oo, out pStError);
                pDataOUT = oo;
                return valor;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because the locals from the try are out of scope in this
                // handler.
                object[] o = (object[])pDataIN;
                object[] oo;
                int valor = com.EjecutarSQL(o, out oo, out pStError);
                pDataOUT = oo;
                return valor;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] o = (object[])pDataIN;
                object[] oo;
                int valor = com.EjecutarSQL(o, out oo, out pStError);
                pDataOUT = oo;
                return valor;                
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }  
        }

        #endregion
    }
}
