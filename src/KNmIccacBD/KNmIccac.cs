/*
 * Exposes a WCF session service to COM clients. Each call on this COM interface and on IAppServer
 * is forwarded to a channel proxy, after COM-style arguments such as DBNull or untyped variants
 * are turned into the object[] shapes the service contract expects. Set_Appserver must run first,
 * then ProgramLogin. ProgramLogin records the login data that InicializaServer replays after
 * rebuilding the channel; several methods do this once when a call hits a communication failure or
 * timeout, then retry. Most other failures are rethrown as COMException, so the COM caller sees an
 * error carrying the message text.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
using System.ServiceModel;
using KNmIccacBD.ServiceReference;

namespace KNmIccacBD
{
    /// <summary>
    /// AutoDual publishes a class interface for early and late binding, and the ProgId lets scripts
    /// create the object by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("93232CAB-B11C-4430-A376-F0C94E759F49")]
    [ProgId("KNmIccacBD.KNmIccac")]
    public class KNmIccac : IKNmIccac, IAppServer, IDisposable
    {
        /// <summary>
        /// Proxy for the current session. It is null until Set_Appserver runs, so a call made
        /// before that fails with a NullReferenceException, which the catch-all blocks rethrow as a
        /// COMException.
        /// </summary>
        private IKNmIccacWCF com;
        /// <summary>
        /// User-facing text reported for timeouts and, in some methods, for communication failures.
        /// It asks the user to log in again because inactivity time was exceeded.
        /// </summary>
        string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login input saved by ProgramLogin so that InicializaServer can replay the same login on
        /// a fresh channel.
        /// </summary>
        private Object g_data_in = null;
        /// <summary>
        /// Receives the outputs of the replayed login. g_Txterror becomes the exception message
        /// when that login reports failure.
        /// </summary>
        private Object g_data_out = null;
        private string g_Txterror = null;
        /// <summary>
        /// Kept so that InicializaServer can rebuild the channel to the same endpoint.
        /// </summary>
        private string g_servidor = null;
        private string g_puerto = null;

        /// <summary>
        /// COM needs a public parameterless constructor to create the class through its ProgId. No
        /// channel exists until Set_Appserver is called.
        /// </summary>
        public KNmIccac()
        {
            
        }

        /// <summary>
        /// Rebuilds the channel and logs in again with the last data passed to ProgramLogin. It
        /// relies on both Set_Appserver and ProgramLogin having run earlier in this object's life.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // A return of 1 from the login means failure, and that aborts the retry with the error
            // text the service returned.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the endpoint and creates a new channel each time it is called. Later calls go
        /// through the channel made by the most recent call.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;

            com = new ServiceWrapper<IKNmIccacWCF>(servidor, puerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IAppServer members

        /// <summary>
        /// Sends a delta of changes to the named provider. A communication failure or a timeout
        /// triggers one reconnect and one retry.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object com_out;

            try
            {
                com_out = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, so COM receives a null variant
                // instead of an empty one.
                if (com_out == null)
                    return DBNull.Value;
                else
                    return com_out;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException and is caught first. Errors
                // reported by the service are therefore passed on with their own message and do
                // not trigger a reconnect.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs inside the catch block. A second failure therefore leaves the
                // method as the raw WCF exception, not as a COMException.
                InicializaServer();
                object R = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (R == null)
                    return DBNull.Value;
                else
                    return R;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object R = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (R == null)
                    return DBNull.Value;
                else
                    return R;
            }
            catch (Exception ex)
            {
                // The full type name comes right before the message, with no separator, for
                // example "System.InvalidOperationException" followed by the text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Fetches records for the named provider. Params is sent as an object[], and a
        /// communication failure or timeout is retried once after reconnecting.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives an empty string rather than a null CommandText.
            if (CommandText == null)
                CommandText="";
            // DBNull becomes "" before wrapping. A COM null is therefore sent as { "" }.
            if (Params is System.DBNull)
                Params = "";
            object[] Parametros;
            // An array is passed through unchanged. Any other single value, such as 5, is wrapped
            // as { 5 }.
            if (Params is System.Object[] && !(Params is System.DBNull))
                Parametros = (object[])Params;
            else
            {
                Parametros = new object[1];
                Parametros[0] = Params;
            }
            try
            {
                object pOut = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                // The parameter array updated by the service is not copied back. The caller's
                // Params always returns as an empty string.
                Params = "";
                return pOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object pOut = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = "";
                return pOut;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object pOut = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = "";
                return pOut;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Data must be an object[] or DBNull. Any other value fails the cast before the try and is
        /// not turned into a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Dato;
            if (!(Data is System.DBNull))
                Dato = (object[])Data;
            else
            {
                // DBNull is sent as a one-element array holding "".
                Dato = new object[1];
                Dato[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, Dato);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only communication failures are retried here. Timeouts are reported to the user
                // as inactivity.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Dato);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Reconnects and retries once on communication failure. A timeout is reported with the
        /// inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Same error handling as AS_GetProviderNames. OwnerData is passed by reference, so the
        /// service's changes reach the caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Same reconnect-once rule on communication failure. Row and RequestType pass through
        /// without conversion.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Unlike the other IAppServer members, this one is never retried. A communication failure
        /// is rethrown with its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Logs in through the current channel. It returns the service's code, and InicializaServer
        /// treats 1 as failure.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so a later reconnect replays this exact
                // input even if this login fails.
                g_data_in = p_data_in;
                // p_data_in must be an object[]. Any other value raises InvalidCastException,
                // which is rethrown as a COMException.
                object[] pDataIN = (object[])(p_data_in);
                int RetDevuelto;
                object[] pDataOUT;
                RetDevuelto = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;

                return RetDevuelto;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures and timeouts return 0 instead of throwing. p_data_out is
                // a boxed 0 and p_txtError holds the exception message.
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
                throw new COMException(ex.Message);
            }
        }
        /// <summary>
        /// Forwards a generic request. It is never retried, and both communication failures and
        /// timeouts are reported with the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] Datoin;
            // DBNull is sent as { "" }. Any other value must be an object[], because the cast sits
            // outside the try.
            if (pDataIN is System.DBNull)
            {
                Datoin = new object[1];
                Datoin[0] = "";
            }
            else
                Datoin = (object[])pDataIN;

            try
            {
                object[] ADatoOut;
                int RetDevuelto;
                RetDevuelto = com.Generic(Datoin, out ADatoOut);
                pDataOUT = ADatoOut;
                return RetDevuelto;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's current date and time. Failures are rethrown with the type name
        /// and text separated by two spaces.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Sends the program code to the service. No reconnect is attempted, and the error handling
        /// matches BuscarFechaServidor.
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
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Sends a program array and user details and returns the service's array through pDataOUT.
        /// No reconnect is attempted on failure.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so an argument that is not an array is reported as a
                // COMException naming InvalidCastException.
                object[] DatoArrPrograma = (object[])pArrPrograma;
                object[] ADatoOut;
                com.BuscarPathProgramaArreglo(DatoArrPrograma,pStParams,pStTipUsua,pStCodUsua, out  ADatoOut);
                pDataOUT = ADatoOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service's integer result for the given array. The cast and all failures are
        /// handled as in BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] Datoin = (object[])pDataIN;
                return com.GenerarRMT(Datoin);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Passes the array to the service with no result. The error handling is the same as in
        /// GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] Datoin = (object[])pDataIN;
                com.AsignaEmpresa(Datoin);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Runs the request through the service and returns its code, output array and error text.
        /// A communication failure or timeout is retried once after reconnecting.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] Datoin = (object[])pDataIN;
                int RetDevuelto;
                object[] DatoOut;
                RetDevuelto = com.EjecutarSQL(Datoin, out DatoOut, out pStError);
                pDataOUT = DatoOut;
                return RetDevuelto;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because variables declared inside the try are out of scope
                // in the catch.
                object[] Datoin = (object[])pDataIN;
                int RetDevuelto;
                object[] DatoOut;
                RetDevuelto = com.EjecutarSQL(Datoin, out DatoOut, out pStError);
                pDataOUT = DatoOut;
                return RetDevuelto;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] Datoin = (object[])pDataIN;
                int RetDevuelto;
                object[] DatoOut;
                RetDevuelto = com.EjecutarSQL(Datoin, out DatoOut, out pStError);
                pDataOUT = DatoOut;
                return RetDevuelto;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the channel when it exists. This does nothing if Set_Appserver was never
        /// called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted WCF channel throws if it is closed, so it is aborted instead. A
                // healthy channel is closed normally.
                if (((ICommunicationObject)com).State == CommunicationState.Faulted)
                {
                    ((ICommunicationObject)com).Abort();
                }
                else
                {
                    ((ICommunicationObject)com).Close();
                }
            }
        }

        #endregion
    }
}
