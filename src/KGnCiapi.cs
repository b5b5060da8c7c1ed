/*
 * Exposes a session-based WCF service to COM clients through one COM-visible class that forwards
 * the IKGnCiapi and IAppServer calls to an IKGnCiapiWCF channel, turning COM variants such as
 * DBNull or single values into the object arrays the contract expects. Set_Appserver must run
 * first, because it creates the channel every call uses, and ProgramLogin saves its input so
 * InicializaServer can later rebuild the channel and log in again. Some methods answer a
 * CommunicationException or TimeoutException by reconnecting and repeating the call once, while
 * others report it as a COMException carrying the fixed Message text. Service faults reach COM as
 * a COMException with the service's message, and Dispose closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
using KGnCiapiBD.ServiceReference;


namespace KGnCiapiBD
{
    /// <summary>
    /// The fixed Guid gives COM clients a stable interface ID; the AS_ members the class also
    /// serves come from IAppServer, not from this interface.
    /// </summary>
    [ComVisible(true), Guid("D3098659-6633-42C0-9801-2C314191AD6B")]
    public interface IKGnCiapi
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual makes the class interface usable both early- and late-bound, and the ProgId is the
    /// name a COM client uses to create the object.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("C6899716-ADE6-4EFB-B307-587F402AF57E"), ProgId("KGnCiapiBD.KGnCiapi")]
    public class KGnCiapi : IKGnCiapi, IAppServer, IDisposable
    {
        /// <summary>
        /// Stays null until Set_Appserver runs; a call made before that dereferences null, and
        /// inside a try block the resulting NullReferenceException reaches the client through the
        /// generic catch as a COMException.
        /// </summary>
        IKGnCiapiWCF com;
        /// <summary>
        /// Input of the most recent ProgramLogin, replayed by InicializaServer when a session has
        /// to be rebuilt.
        /// </summary>
        Object g_data_in;
        /// <summary>
        /// Filled only by the replayed login inside InicializaServer; g_Txterror supplies the
        /// exception text when that login returns 1.
        /// </summary>
        Object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver so a reconnect can reuse it.
        /// </summary>
        string g_host;
        string g_port;


        /// <summary>
        /// Fixed text put after the exception type name when a communication or timeout failure is
        /// reported instead of retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Builds no channel; Set_Appserver must be called before any forwarding method.
        /// </summary>
        public KGnCiapi()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the endpoint values saved by Set_Appserver and repeats the
        /// last login with the input saved by ProgramLogin. This lets a call that lost its session
        /// retry once. A login result of 1 is raised as a COMException carrying the login's error
        /// text.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_host, this.g_port);
            // ProgramLogin turns communication and timeout failures into a return of 1 instead of
            // throwing, so a failed re-login ends here as one COMException and does not start
            // another reconnect.
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
            {
                throw new COMException(this.g_Txterror);
            }
        }

        /// <summary>
        /// The two values are kept so that InicializaServer can rebuild the channel later without
        /// the COM client supplying them again. Each call aborts the current channel and replaces it
        /// with a new one.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            this.g_host = host;
            this.g_port = port;
            // Abort ends the old channel at once without the close exchange, which also works when
            // that channel is already faulted.
            if (this.com != null)
            {
                ((IClientChannel)this.com).Abort();
            }
            // The contract requires a session, so a new channel starts a new server session with
            // no login; InicializaServer therefore logs in straight after calling this.
            com = new ServiceWrapper<IKGnCiapiWCF>(host, port).Channel;
            
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// A null result is returned as DBNull.Value so the COM caller gets a Null variant rather
        /// than an Empty one. On a communication or timeout failure the call is repeated once after
        /// InicializaServer; an exception from that second attempt is thrown inside a catch block,
        /// so the sibling catches do not handle it and it leaves unwrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object retVal;
            try
            {
                retVal = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retVal == null)
                {
                    return DBNull.Value;
                }
                return retVal;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                retVal = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retVal == null)
                {
                    return DBNull.Value;
                }
                return retVal;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                retVal = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retVal == null)
                {
                    return DBNull.Value;
                }
                return retVal;
            }
            catch(Exception e)
            {
                // The type name and message are joined with no separator, so an
                // InvalidCastException shows as its full type name run straight into its message.
                throw new COMException(e.GetType().FullName+e.Message);
            }
        }

        /// <summary>
        /// Inputs are normalized before the call: a null CommandText becomes "", a DBNull Params
        /// becomes { "" }, an object[] is sent as it is, and any other single value is wrapped, so
        /// Params = 5 is sent as { 5 }.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // Replacing DBNull with "" first lets the wrapping branch below produce { "" }.
            if (Params is DBNull)
            {
                Params = "";
            }
            Object[] param;
            if (Params is Object[])
            {
                param = (Object[])Params;
            }
            else
            {
                param = new object[1];
                param[0] = Params;
            }

            Object retVal;

            try
            {

                retVal = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                // The values that the service writes back into param are returned to the COM caller.
                Params = param;
                return retVal;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Repeats the call once on the rebuilt session with the same normalized param
                // array.
                this.InicializaServer();
                retVal = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = param;
                return retVal;
            }

            catch (TimeoutException)
            {
                this.InicializaServer();
                retVal = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = param;
                return retVal;
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName+e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] param;
            // Anything other than DBNull is cast directly to object[]. A scalar therefore fails the
            // cast before the try block and reaches COM as a .NET exception; a null passes the cast
            // and is sent as null. DBNull is sent as { "" }.
            if (!(Data is DBNull))
            {
                param = (Object[])Data;
            }
            else
            {
                param = new object[1];
                param[0] = "";
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, param);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // Only communication failures are retried here; a timeout is reported with the
                // fixed Message text instead.
                return this.com.AS_DataRequest(ProviderName, param);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName+e.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest: one retry after a communication failure, fixed text on
        /// timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName+e.Message);
            }
        }

        /// <summary>
        /// OwnerData passes by reference both ways, so the retried call can replace what the first
        /// attempt wrote.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref  OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref  OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName+e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded without conversion, unlike the array parameters of AS_GetRecords and
        /// AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName+e.Message);
            }
        }

        /// <summary>
        /// Makes no reconnect attempt: a communication failure reaches COM with its own message,
        /// and a timeout with the fixed Message text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName+e.Message);
            }
        }




        /// <summary>
        /// Communication and timeout failures come back as return value 1 with the error text in
        /// p_txtError, the result InicializaServer tests. Service faults and anything else,
        /// including an InvalidCastException when the input is not an object[], are thrown as
        /// COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so the input is kept for a later reconnect
                // even when this login fails.
                this.g_data_in = p_data_in;
                Object[] pDataIN = (Object[])p_data_in;
                Object[] pDataOut;
                int retVal = this.com.ProgramLogin(pDataIN, out pDataOut, out p_txtError);
                p_data_out = pDataOut;
                return retVal;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Out parameters must be set on every return path; the boxed 0 fills p_data_out
                // when no service reply exists.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull is sent as { "" } and anything else is cast to object[]; the cast runs before the
        /// try block, so a single value reaches COM as an uncaught InvalidCastException. No retry
        /// is made.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] pDataIN2;
            if (pDataIN is DBNull)
            {
                pDataIN2 = new Object[1];
                pDataIN2[0] = "";
            }
            else
            {
                pDataIN2 = (Object[])pDataIN;
            }

            try
            {
                Object[] pDataOut;
                int retVal = this.com.Generic(pDataIN2, out pDataOut);
                pDataOUT = pDataOut;
                return retVal;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName+e.Message);
            }
        }

        /// <summary>
        /// From here on, messages put two spaces between the exception type name and the text;
        /// communication and timeout failures both use the fixed Message text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName+"  "+e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName+"  "+e.Message);
            }
        }

        /// <summary>
        /// The cast sits inside the try block, so input that is not an object[] is reported as a
        /// COMException by the generic catch.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] pArrPrograma2 = (Object[])pArrPrograma;
                Object[] pOut;
                this.com.BuscarPathProgramaArreglo(pArrPrograma2, pStParams, pStTipUsua, pStCodUsua, out pOut);
                pDataOUT = pOut;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName+"  "+e.Message);
            }

        }

        /// <summary>
        /// Same error handling as BuscarFechaServidor; the service's integer result is returned
        /// unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] pDataIN2 = (Object[])pDataIN;
                return this.com.GenerarRMT(pDataIN2);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName+"  "+e.Message);
            }

        }

        /// <summary>
        /// The input must be an object[]; any other value fails the cast inside the try and becomes
        /// a COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] pDataIN2 = (Object[])pDataIN;
                this.com.AsignaEmpresa(pDataIN2);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName+"  "+e.Message);
            }

        }

        /// <summary>
        /// On a communication or timeout failure the session is rebuilt and the call repeated once.
        /// The cast is repeated in each catch because pDataIN2 exists only inside the try block,
        /// and the retried call assigns pStError and pDataOUT as the out parameters require.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] pDataIN2 = (Object[])pDataIN;
                Object[] pDataOut;
                int retVal = this.com.EjecutarSQL(pDataIN2, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return retVal;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                Object[] pDataIN2 = (Object[])pDataIN;
                Object[] pDataOut;
                int retVal = this.com.EjecutarSQL(pDataIN2, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return retVal;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                Object[] pDataIN2 = (Object[])pDataIN;
                Object[] pDataOut;
                int retVal = this.com.EjecutarSQL(pDataIN2, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return retVal;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName+"  "+e.Message);
            }

        }

        /// <summary>
        /// Close on a faulted channel throws CommunicationObjectFaultedException, so a faulted
        /// channel is aborted and any other is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                IClientChannel channel = (IClientChannel)this.com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
    }
}
