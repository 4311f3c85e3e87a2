/*
 * Exposes a remote service to COM clients by forwarding each call to a service channel and turning
 * most failures into a COMException. Set_Appserver stores the host and port and builds the
 * channel, and ProgramLogin stores its input, so Set_Appserver has to run first and ProgramLogin
 * before any call that may reconnect. On a CommunicationException several methods call
 * InicializaServer, which rebuilds the channel from the stored host and port, replays the stored
 * login and then repeats the original call once. COM-side values such as DBNull and non-array
 * arguments are reshaped into the object[] arguments the channel contract expects, and Dispose
 * closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using AppServerBridge.ServiceReference;

using KactusDiscovery;

namespace AppServerBridge
{
            /// <summary>
            /// Registered for COM under a fixed class GUID and ProgId; AutoDual makes COM generate
            /// a class interface callable both by dispatch and through its vtable, next to
            /// IAppServerBridge and Midas.IAppServer.
            /// </summary>
            [Guid("F6C1E750-7F6B-4029-A7A4-5628F223F228")]
            [ClassInterface(ClassInterfaceType.AutoDual)]
            [ComVisible(true)]
            [ProgId("AppServerBridge.AppServerBridge")]
    public class AppServerBridge : IAppServerBridge, Midas.IAppServer, IDisposable
    {   
        /// <summary>
        /// Channel to the remote service; null until Set_Appserver runs, and replaced with a new
        /// one each time InicializaServer reconnects.
        /// </summary>
        private ServiceReference.IAppServerWcf com;
      
        /// <summary>
        /// Input of the last ProgramLogin call, kept so InicializaServer can log in again with the
        /// same data after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output data of the login that InicializaServer replays.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text of the replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Fixed text put after the exception type name when a call times out, and in some methods
        /// when communication fails, in place of the exception's own message.
        /// </summary>
        private const string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente" ;

        /// <summary>
        /// Host and port last passed to Set_Appserver, reused by InicializaServer to rebuild the
        /// channel.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Applies a delta through the provider; on a CommunicationException it reconnects and
        /// repeats the call once, while a timeout is reported rather than retried.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object AS_ApplyUpdatesRes = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so a COM caller receives a Null
                // variant rather than an empty one.
                return AS_ApplyUpdatesRes == null ? DBNull.Value : AS_ApplyUpdatesRes;
            }
            catch (FaultException AC)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // first: a fault raised by the service is reported with its own message instead of
                // triggering a reconnect.
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and logs in again; if that login returns 1 it throws, and
                // the retry below does not run.
                InicializaServer();
                object AS_ApplyUpdatesRes = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return AS_ApplyUpdatesRes == null ? DBNull.Value : AS_ApplyUpdatesRes;
            }
            catch (TimeoutException Tm)
            {
                // TimeoutException is not a CommunicationException, so it needs its own catch and
                // is not retried here.
                throw new System.Runtime.InteropServices.COMException(Tm.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Fetches records; the arguments are normalised first because the channel needs a non-null
        /// command text and an object[] parameter list.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull parameter becomes an empty string, which is then wrapped below, giving the
            // array { "" }.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] pParams;

            // An array is passed as it is; any other value is wrapped in a one-element array, so
            // Params = 5 is sent as { 5 }.
            if (Params is object[])
            {
                pParams = (object[])Params;
            }
            else
            {
                pParams = new object[] { Params };
            }

            try
            {
                object AS_GetRecordsRes = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                // The caller's Params is reset to an empty string after the call, so whatever the
                // service sends back in pParams is not handed to the COM caller.
                Params = "";
                return AS_GetRecordsRes;
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object AS_GetRecordsRes = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return AS_GetRecordsRes;
            }
            catch (TimeoutException)
            {
                // Unlike the other methods, a timeout here is handled like a lost connection: the
                // bridge reconnects and repeats the fetch once.
                InicializaServer();
                object AS_GetRecordsRes = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return AS_GetRecordsRes;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Sends a data request; a non-DBNull Data is cast to object[] before the try block, so a
        /// value of any other type fails with an InvalidCastException instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pDatos;
            if (!(Data is DBNull))
            {
                pDatos = (object[])Data;
            }
            else
            {
                // DBNull is replaced by the one-element array { "" } so the service always
                // receives an array.
                pDatos = new object[] { "" };
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pDatos);
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pDatos);
            }
            catch (TimeoutException Tm)
            {
                throw new System.Runtime.InteropServices.COMException(Tm.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Lists the provider names, with the same single reconnect-and-retry on a
        /// CommunicationException.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException Tm)
            {
                throw new System.Runtime.InteropServices.COMException(Tm.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reads provider parameters; OwnerData travels both ways, so the value the service returns
        /// replaces the caller's.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return  com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException Tm)
            {
                throw new System.Runtime.InteropServices.COMException(Tm.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Requests a row operation; Row and RequestType pass through unchanged, with the same
        /// reconnect-and-retry rule as the other AS_ calls.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException Tm)
            {
                throw new System.Runtime.InteropServices.COMException(Tm.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Executes a command with no retry: a lost connection is reported at once with the
        /// exception's message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException Cm)
            {
                throw new System.Runtime.InteropServices.COMException(Cm.Message);
            }
            catch (TimeoutException Tm)
            {
                throw new System.Runtime.InteropServices.COMException(Tm.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Logs in to the remote service and returns the service's result code; this is also the
        /// call InicializaServer replays on each reconnect.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast so a later reconnect replays exactly what the caller
                // passed, even if this attempt fails.
                this.g_data_in = p_data_in;
                // The cast runs inside the try, so a non-array input surfaces as a COMException
                // carrying the InvalidCastException message.
                object[] paramIn = (object[])p_data_in;
                object[] paramOut;
                int res = com.ProgramLogin(paramIn, out paramOut, out p_txtError);
                p_data_out = paramOut;
                return res;
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException Cm)
            {
                // Connection and timeout failures do not throw: the method returns 0, sets the
                // output to a boxed 0 and puts the message in p_txtError; because 0 is not 1,
                // InicializaServer does not throw in this case and its caller goes on to retry.
                p_data_out = 0;
                p_txtError = Cm.Message;
                return 0;
            }
            catch (TimeoutException Tm)
            {
                p_data_out = 0;
                p_txtError = Tm.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// Runs the service's general-purpose call; DBNull input is sent as { "" }, and any other
        /// value is cast to object[] outside the try, so a wrong type raises InvalidCastException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDatosIN;
            if (pDataIN is DBNull)
            {
                pDatosIN = new object[] { "" };
            }
            else
            {
                pDatosIN = (object[])pDataIN;
            }
            try
            {
                object[] pDatosOut;
                int res = com.Generic(pDatosIN, out pDatosOut);
                pDataOUT = pDatosOut;
                return res;
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException Cm)
            {
                // No retry here: a lost connection is reported as the exception type name followed
                // by Message.
                throw new System.Runtime.InteropServices.COMException(Cm.GetType().FullName + Message);
            }
            catch (TimeoutException Tm)
            {
                throw new System.Runtime.InteropServices.COMException(Tm.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time; failures are reported as the type name, two spaces
        /// and then Message or the exception's message, with no retry.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException Cm)
            {
                throw new System.Runtime.InteropServices.COMException(Cm.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tm)
            {
                throw new System.Runtime.InteropServices.COMException(Tm.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a program code to the service; errors are converted the same way as in
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException Cm)
            {
                throw new System.Runtime.InteropServices.COMException(Cm.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tm)
            {
                throw new System.Runtime.InteropServices.COMException(Tm.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The program array is cast inside the try, so a wrong type is reported as a COMException;
        /// the resulting array comes back through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pLsArrPrograma = (object[])pArrPrograma;
                object[] pDatos;
                com.BuscarPathProgramaArreglo(pLsArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDatos);
                pDataOUT = pDatos;
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException Cm)
            {
                throw new System.Runtime.InteropServices.COMException(Cm.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tm)
            {
                throw new System.Runtime.InteropServices.COMException(Tm.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Sends an object[] input and returns the service's integer result, with no reconnect on
        /// failure.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pDatosIN = (object[])pDataIN;

                return com.GenerarRMT(pDatosIN);
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException Cm)
            {
                throw new System.Runtime.InteropServices.COMException(Cm.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tm)
            {
                throw new System.Runtime.InteropServices.COMException(Tm.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same shape as GenerarRMT, but with no result.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pDatosIN = (object[])pDataIN;

                com.AsignaEmpresa(pDatosIN);
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException Cm)
            {
                throw new System.Runtime.InteropServices.COMException(Cm.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tm)
            {
                throw new System.Runtime.InteropServices.COMException(Tm.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Of the IAppServerBridge methods, this is the only one that reconnects and retries once
        /// on a CommunicationException; the result code comes from the service and pStError carries
        /// its error text.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDatosIN = (object[])pDataIN;
                object[] pDatosOut;
                int res = com.EjecutarSQL(pDatosIN, out pDatosOut, out pStError);
                pDataOUT = pDatosOut;
                return res;
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because the variables declared in the try block are out of
                // scope in the catch.
                object[] pDatosIN = (object[])pDataIN;
                object[] pDatosOut;
                int res = com.EjecutarSQL(pDatosIN, out pDatosOut, out pStError);
                pDataOUT = pDatosOut;
                return res;
            }
            catch (TimeoutException Tm)
            {
                throw new System.Runtime.InteropServices.COMException(Tm.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends mail data to the service and returns its result code, error text and output array;
        /// failures become a COMException with no retry.
        /// </summary>
        public int EnviaCorreo(object pDataIn, out object pDataOut, out string pStError)
        {

            try
            {
                object[] pDatosEntrada = (object[])pDataIn;
                object[] pDatosOut;
                int res = com.EnviaCorreo(pDatosEntrada, out pDatosOut, out pStError);
                pDataOut = pDatosOut;
                return res;
            }
            catch (FaultException AC)
            {
                throw new System.Runtime.InteropServices.COMException(AC.Message);
            }
            catch (CommunicationException Cm)
            {
                throw new System.Runtime.InteropServices.COMException(Cm.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tm)
            {
                throw new System.Runtime.InteropServices.COMException(Tm.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the stored host and port and replays the stored login; it
        /// throws only when that login returns 1, so a login that returns 0 after another
        /// connection failure still lets the caller retry.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_host, this.g_port);
            int codLog = this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror);

            if (codLog == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the endpoint for later reconnects and builds a new channel through
        /// ServiceWrapper; it must run before any other member, because com is null until then.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;
            var wrapper = new ServiceWrapper<IAppServerWcf>(valueA, valueB);
            com = wrapper.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Releases the channel: a faulted channel is aborted because closing it would throw, and
        /// any other channel is closed gracefully.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }

        }
    }
}
