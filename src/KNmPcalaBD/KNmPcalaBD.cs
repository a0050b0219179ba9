/*
 * Exposes a remote application server to COM clients. Each public method unpacks the COM variant
 * arguments into object arrays, forwards the call over the WCF channel held in com, and turns
 * failures into COMException. Set_Appserver must run first, because it builds com and records the
 * server and port; ProgramLogin records its input in g_data_in. On a communication error or
 * timeout, several methods call InicializaServer, which rebuilds the channel from those saved
 * values and replays the saved login before the call is retried once. The other methods report the
 * failure straight away, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmPcalaBD.ServiceReference;

namespace KNmPcalaBD
{
    /// <summary>
    /// AutoDual gives COM clients a class interface carrying every public member, the IAppServer
    /// calls as well as IKNmPcala. The ProgId is the name they use to create an instance.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmPcalaBD.KNmPcala")]
    [ComVisible(true)]
    [Guid("22D33929-FE70-42EB-8731-AB98E4113E5E")]
    public class KNmPcala : IKNmPcala, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Forwards the update delta to the service. A null result becomes DBNull.Value, so the COM
        /// caller receives a Null variant rather than an empty reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return res == null ? DBNull.Value : res;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of the next one. Otherwise a fault returned by the service would be
                // treated as a lost connection and would trigger a reconnect and login replay.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and replays the saved login, then repeats the call once.
                // The repeat sits outside the try, so if it fails again the exception reaches the
                // caller as WCF raised it.
                InicializaServer();
                var res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return res == null ? DBNull.Value : res;
            }
            catch (TimeoutException)
            {
                // TimeoutException is not a CommunicationException, so it needs its own handler;
                // here it gets the same reconnect and retry.
                InicializaServer();
                var res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return res == null ? DBNull.Value : res;
            }
            catch (Exception ex)
            {
                // Any other error is rethrown with its type's full name placed directly in front
                // of the message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the COM arguments before calling the service: a null CommandText becomes an
        /// empty string, and Params is always sent as an object array. For example, Params = DBNull
        /// becomes "" and is wrapped as [""], a single string "x" becomes ["x"], and an object[] is
        /// passed through unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            if (Params is DBNull) { Params = ""; }
            Object[] Parametros;
            if (Params is object[] && !(Params is DBNull))
                Parametros = (Object[])Params;
            else
            {
                Parametros = new object[1];
                Parametros[0] = Params;
            }

            try
            {
                // After the call, Params is reset to an empty string, so whatever the service
                // writes into Parametros is not returned to the COM caller. RecsOut and OwnerData
                // are passed back.
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData); Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same reconnect-and-retry path as AS_ApplyUpdates, sending the already normalised
                // arguments again.
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData); Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData); Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object array; DBNull is sent as a one-element array holding an
        /// empty string. The cast runs before the try, so a value of any other type raises
        /// InvalidCastException directly instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, System.Object Data)
        {
            Object[] Datos;
            if (!(Data is DBNull))
                Datos = (Object[])Data;
            else
            {
                Datos = new object[1];
                Datos[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only a lost connection is retried here. A timeout is reported to the caller with
                // the inactivity message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once on a communication error, but turns a timeout into a
        /// COMException carrying the inactivity message. AS_GetParams and AS_RowRequest below
        /// follow the same pattern.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference, so whatever the service writes into it comes
                // back to the COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row and RequestType go to the service unchanged; unlike the array-based calls,
                // Row is neither wrapped nor cast.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never reconnects: every failure, including a dropped connection, is thrown back as a
        /// COMException, so recovery is left to the caller.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Proxy for the remote contract. It is null until Set_Appserver runs and is replaced each
        /// time Set_Appserver or InicializaServer is called.
        /// </summary>
        private IKNmPcalaWCF com;
        /// <summary>
        /// Appended to the exception type name when a timeout or dropped connection is reported to
        /// the caller instead of being retried.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        //Variables globales
        Object g_data_in;
        /// <summary>
        /// g_data_in keeps the last login input for InicializaServer to replay. g_data_out and
        /// g_Txterror receive the results of that replay, and only g_Txterror is read, as the text
        /// of the exception thrown when the replay returns 1.
        /// </summary>
        Object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Server and port from the last Set_Appserver call, used to rebuild the channel.
        /// </summary>
        string g_servidor;
        string g_puerto;

        /// <summary>
        /// Stores the raw input before casting it, so that InicializaServer can replay the same
        /// login later. Unlike most methods, it does not throw on a dropped connection or timeout:
        /// it returns 0, puts the exception message in p_txtError and sets p_data_out to a boxed 0.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] data_in = (object[])p_data_in;
                object[] result;
                int r = com.ProgramLogin(data_in, out result, out p_txtError);
                p_data_out = result;
                return r;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// Called only from the catch handlers of the retrying methods. It rebuilds the channel and
        /// replays the saved login; a result of 1 is taken as failure and thrown with the service's
        /// error text. Because ProgramLogin returns 0 on a dropped connection or timeout, a replay
        /// that fails that way does not throw here, and the caller's retry then runs against the
        /// new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        /// <summary>
        /// Records the address for later reconnects and builds a new channel through
        /// ServiceWrapper, replacing whatever com held before.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            com = new ServiceWrapper<IKNmPcalaWCF>(pStServidor, pStPuerto).Channel;
        }

        /// <summary>
        /// A DBNull argument is sent as a one-element array holding an empty string; anything else
        /// must be an object array, and this cast also runs outside the try. There is no retry: a
        /// lost connection or timeout becomes a COMException with the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] DatosIN;
            if (pDataIN is DBNull)
            {
                DatosIN = new object[1];
                DatosIN[0] = "";
            }
            else
                DatosIN = (Object[])pDataIN;

            try
            {
                Object[] result;
                int r = com.Generic(DatosIN, out result);
                pDataOUT = result;
                return (r);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's date and time. This call and the ones after it up to AsignaEmpresa
        /// do not retry, and their messages put two spaces between the exception type name and the
        /// text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object array, and the service's output array is handed back as
        /// pDataOUT. The cast is inside the try, so a wrong type becomes a COMException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (Object[])pArrPrograma;
                object[] result;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out result);
                pDataOUT = result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged. The input cast sits inside the try, so a
        /// wrong argument type becomes a COMException that names InvalidCastException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] DatosIN = (Object[])pDataIN;
                return com.GenerarRMT(DatosIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same shape as GenerarRMT, but the service returns no result.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] DatosIN = (Object[])pDataIN;
                com.AsignaEmpresa(DatosIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after reconnecting on a dropped connection or timeout. The handler casts
        /// pDataIN again because the try block's locals are out of scope there.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] DatosIN = (Object[])pDataIN;
                object[] result;
                int r = com.EjecutarSQL(DatosIN, out result, out pStError);
                pDataOUT = result;

                return r;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] DatosIN = (Object[])pDataIN;
                object[] result;
                int r = com.EjecutarSQL(DatosIN, out result, out pStError);
                pDataOUT = result;

                return r;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] DatosIN = (Object[])pDataIN;
                object[] result;
                int r = com.EjecutarSQL(DatosIN, out result, out pStError);
                pDataOUT = result;

                return r;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like ProgramLogin, it reports a dropped connection or timeout through a return value of
        /// 0, the message in pStError and a boxed 0 in pDataOut, without reconnecting.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                Object[] DatosIN = (Object[])pDataIn;
                object[] DatosOut;
                int r = com.Procesar(DatosIN, out DatosOut, out pStError);
                pDataOut = DatosOut;
                return r;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same reconnect-and-retry handling as EjecutarSQL, including casting the input again
        /// inside each handler.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                Object[] DatosIN = (Object[])pDataIn;
                object[] result;
                int r = com.Progreso(DatosIN, out result, out pStError);
                pDataOut = result;
                return r;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] DatosIN = (Object[])pDataIn;
                object[] result;
                int r = com.Progreso(DatosIN, out result, out pStError);
                pDataOut = result;
                return r;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object[] DatosIN = (Object[])pDataIn;
                object[] result;
                int r = com.Progreso(DatosIN, out result, out pStError);
                pDataOut = result;
                return r;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {}

        /// <summary>
        /// Closes the channel, or aborts it when it is already faulted, because Close on a faulted
        /// WCF channel throws. Nothing happens if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if ((com as IClientChannel).State == CommunicationState.Faulted)
                {
                    (com as IClientChannel).Abort();
                }
                else
                {
                    (com as IClientChannel).Close();
                }
            }
        }

    }
}
