/*
 * Exposes a COM object that forwards each call to a sessionful WCF channel held in com, casting
 * array arguments from object to object[], and turns service errors into COMException.
 * Set_Appserver must run first, since every call goes through com, and ProgramLogin saves its
 * input in g_data_in. InicializaServer uses those saved values to rebuild the channel and replay
 * the login. Some methods respond to a CommunicationException, and AS_GetRecords also to a
 * TimeoutException, by calling InicializaServer and sending the request once more; the others only
 * report the error, often with the inactivity text in Message. Dispose closes or aborts the
 * current channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KEd3pcopBD
{
    /// <summary>
    /// AutoDual gives COM clients a dual class interface over the public members, including the
    /// IAppServer ones, and the ProgId lets late-bound clients create the object by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KEd3pcopBD.KEd3pcop")]
    [ComVisible(true)]
    [Guid("2AD6F0F6-E9D3-4349-A568-48A798B884C6")]
    public class KEd3pcop : IKEd3pcop, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Used in place of the exception text in most timeout handlers and in several
        /// communication-error handlers, always after the exception's full type name.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation through the ProgId needs this public parameterless constructor; no
        /// channel exists until Set_Appserver is called.
        /// </summary>
        public KEd3pcop() : base()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the arguments of the latest Set_Appserver call and repeats the
        /// latest ProgramLogin with the input saved in g_data_in. A nonzero login result becomes a
        /// COMException carrying the server's error text, so the resend that would follow in the
        /// caller never runs.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_valueA, g_valueB);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
                throw new COMException(g_Txterror);
        }
        #region IAppServer Members
        /// <summary>
        /// The current channel to the service, replaced on every Set_Appserver call and null before
        /// the first one.
        /// </summary>
        ServiceReference.IKEd3pcopWCF com;

        /// <summary>
        /// Input of the latest ProgramLogin, stored even if that login then fails, so that
        /// InicializaServer can replay it.
        /// </summary>
        object g_data_in;

        /// <summary>
        /// Receives the output of a replayed login; only the error text in g_Txterror is read, as
        /// the COMException message.
        /// </summary>
        object g_data_out;

        string g_Txterror;

        /// <summary>
        /// Arguments of the latest Set_Appserver call, reused when InicializaServer rebuilds the
        /// channel.
        /// </summary>
        string g_valueA;

        string g_valueB;

        /// <summary>
        /// Sends a delta to the service. A communication error leads to one reconnect, one login
        /// replay and one resend; a timeout gets the reconnect but is then reported without a
        /// resend.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;

            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value so the COM caller receives a null
                // variant instead of an empty one.
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (FaultException exp)
            {
                // FaultException derives from CommunicationException, so its handler must stay
                // ahead of the reconnect handler; a server fault is reported with the server's
                // message and nothing is retried.
                throw new COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                // Anything thrown by the reconnect or the resend leaves this handler directly, so
                // it reaches the caller without the type-name wrapping of the last handler.
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (TimeoutException tim)
            {
                // WCF raises TimeoutException separately from CommunicationException. The server
                // may still have applied the updates, so the session is rebuilt but they are not
                // sent again.
                InicializaServer();
                throw new COMException(tim.GetType().FullName + tim.Message);
            }
            catch (Exception ex)
            {
                // Any other exception is reported as its full type name followed directly by its
                // message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull parameter becomes an empty string, which the next step wraps into a
            // one-element array. Example: Params = DBNull gives arr_Params = {""}; Params = 5
            // gives {5}; null gives {null}; an object[] is passed unchanged.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] arr_Params;
            if (Params is object[] && !(Params is DBNull))
            {
                arr_Params = (object[])Params;
            }
            else
            {
                arr_Params = new object[1];
                arr_Params[0] = Params;
            }
            object result;
            try
            {
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr_Params, ref OwnerData);
                // Whatever the service writes back into arr_Params is dropped: after a successful
                // call the caller's Params always comes back as an empty string.
                Params = "";
                return result;
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr_Params, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here is handled like a communication error:
                // reconnect, login replay and the same request once more.
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr_Params, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            // The conversion runs before the try, so a Data value that is neither DBNull nor an
            // object array throws an InvalidCastException that is not turned into a COMException;
            // null passes through as a null array.
            if (!(Data is DBNull))
            {
                arrData = (object[])Data;
            }
            else
            {
                arrData = new object[1];
                arrData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (TimeoutException tim)
            {
                // A timeout is not retried and the channel is kept; the caller gets the type name
                // joined directly to the inactivity text.
                throw new COMException(tim.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException tim)
            {
                throw new COMException(tim.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same recovery as AS_DataRequest: one reconnect, login replay and resend on a
        /// communication error, none on a timeout.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException tim)
            {
                throw new COMException(tim.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException tim)
            {
                throw new COMException(tim.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AppServer methods, a communication error here is reported with its raw
        /// message and the command is not resent.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException tim)
            {
                throw new COMException(tim.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region IKEd3pcop Members
        /// <summary>
        /// Sends the login data and returns the service's result code, which InicializaServer
        /// treats as failed when nonzero. The input is saved before anything else so that a later
        /// reconnect replays this login.
        /// </summary>
        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // A non-array input throws here and is reported through the last handler with its
                // message only, without the type name.
                object[] pData = (object[])p_data_in;
                object[] pDataOut;
                int result = com.ProgramLogin(pData, out pDataOut, out p_txtError);

                p_data_out = pDataOut;

                return result;
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException ex)
            {
                if (((IClientChannel)com).State != CommunicationState.Opened)
                    throw new COMException(ex.Message);
                else
                    throw new COMException(ex.Message);
            }
            catch (TimeoutException tim)
            {
                throw new COMException(tim.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes a one-element array holding an empty string; any other non-array
        /// value fails the cast outside the try. No handler reconnects, and communication errors
        /// and timeouts both carry the inactivity text.
        /// </summary>
        public Int32 Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrData;
            if (pDataIN is DBNull)
            {
                arrData = new object[1];
                arrData[0] = "";
            }
            else
            {
                arrData = (object[])pDataIN;
            }
            try
            {
                object[] pDataOut;
                int result = com.Generic(arrData, out pDataOut);
                pDataOUT = pDataOut;
                return result;
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException tim)
            {
                throw new COMException(tim.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time. In this method and the IKEd3pcop methods after it,
        /// the handlers put two spaces between the type name and the message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {

                return com.BuscarFechaServidor();
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tim)
            {
                throw new COMException(tim.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {

                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tim)
            {
                throw new COMException(tim.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The out value is assigned only after the service call returns; every failure path ends
        /// in a COMException, so the caller never reads an unset pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] pPrograma = (object[])pArrPrograma;
                object[] pDataOut;
                com.BuscarPathProgramaArreglo(pPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOut);
                pDataOUT = pDataOut;
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tim)
            {
                throw new COMException(tim.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public Int32 GenerarRMT(Object pDataIN)
        {
            try
            {
                // The cast is inside the try, so a non-array input is reported as a COMException
                // naming InvalidCastException.
                object[] arrData = (object[])pDataIN;
                return com.GenerarRMT(arrData);
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tim)
            {
                throw new COMException(tim.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] arrData = (object[])pDataIN;
                com.AsignaEmpresa(arrData);
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tim)
            {
                throw new COMException(tim.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's result code with its output rows and error text passed through
        /// unchanged.
        /// </summary>
        public Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            object[] arrData;
            object[] pDataOut;
            int result;

            try
            {
                arrData = (object[])pDataIN;
                result = com.EjecutarSQL(arrData, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return result;
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because C# does not treat the assignment made inside the
                // try as definite within the catch.
                arrData = (object[])pDataIN;
                result = com.EjecutarSQL(arrData, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return result;
            }
            catch (TimeoutException tim)
            {
                // The server may still have run the statement, so it is not sent again.
                InicializaServer();
                throw new COMException(tim.GetType().FullName + "  " + tim.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public Int32 Procesar(Object pDataIn, out Object pDataOut, out String pStError)
        {
            try
            {
                object[] pData = (object[])pDataIn;
                object[] pDataOUT;
                int result = com.Procesar(pData, out pDataOUT, out pStError);
                pDataOut = pDataOUT;
                return result;
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication errors are not retried here; like timeouts, they end with the
                // inactivity text.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tim)
            {
                throw new COMException(tim.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same handling as Procesar: no reconnect, and both communication errors and timeouts
        /// carry the inactivity text.
        /// </summary>
        public Int32 Progreso(Object pDataIn, out Object pDataOut, out String pStError)
        {
            try
            {
                object[] pData = (object[])pDataIn;
                object[] pDataOUT;
                int result = com.Progreso(pData, out pDataOUT, out pStError);
                pDataOut = pDataOUT;
                return result;
            }
            catch (FaultException exp)
            {
                throw new COMException(exp.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tim)
            {
                throw new COMException(tim.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #region Dataset Members

        /// <summary>
        /// Each call aborts the previous channel and replaces com with a new one. The arguments are
        /// kept so InicializaServer can rebuild the same channel later.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // On the first call com is still null, so there is no previous channel to abort.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The contract requires a session, so each new channel starts a new server session;
            // this is why InicializaServer repeats the login right after calling this method.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKEd3pcopWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(Object sender, EventArgs e)
        {
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted because closing it would throw; otherwise Close ends the
        /// session normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
        }

        #endregion
    }
}
