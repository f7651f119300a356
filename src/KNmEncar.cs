/*
 * Exposes a COM-visible object that forwards each IAppServer and IKNmEncar call to a WCF channel
 * built from a server host and port. Set_Appserver must run first to create the channel, and
 * ProgramLogin is normally next: it records its input so that a later reconnect can log in again
 * with the same data. Most methods call the channel and turn a FaultException,
 * CommunicationException, TimeoutException or any other exception into a COMException for the COM
 * caller. Some methods instead handle a lost connection by rebuilding the channel through
 * InicializaServer and repeating the call once: AS_ApplyUpdates, AS_GetRecords, AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams, AS_RowRequest and EjecutarSQL. AS_GetRecords does the same
 * after a timeout. Dispose closes the channel, or aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;
using KactusDiscovery;
using KNmEncarBD.ServiceReference;



namespace KNmEncarBD
{
    /// <summary>
    /// AutoDual exposes this class's own public members to COM callers through both early and late
    /// binding, in addition to the two interfaces it implements.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("90B8ECE7-BDCE-4160-B913-B5FE2C6F1CE8")]
    [ProgId("KNmEncarBD.KNmEncar")]
    public class KNmEncar : IKNmEncar, IAppServer, IDisposable
    {
	    /// <summary>
	    /// Shared by every method. It stays null until Set_Appserver runs, and InicializaServer
	    /// replaces it after a lost connection.
	    /// </summary>
	    IKNmEncarWCF com = null;
        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer when it logs in again
        /// on a new channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output and error text of a re-login done by InicializaServer. The error text
        /// becomes the COMException message if that login fails.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Kept by Set_Appserver so that InicializaServer can rebuild the channel without the
        /// caller.
        /// </summary>
        string g_Servidor, g_Puerto;

        /// <summary>
        /// Appended directly after an exception's full type name when a call times out, and in some
        /// methods when the connection is lost. The IAppServer methods add no separator, and the
        /// later methods add two spaces.
        /// </summary>
        const string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        

        public KNmEncar()
        {
        }  

        /// <summary>
        /// Called only from catch blocks. It needs a channel from an earlier Set_Appserver call and
        /// login data from an earlier ProgramLogin call.
        /// </summary>
        private void InicializaServer()
        {
                // Replaces com with a fresh channel; the old one is aborted first.
                ((IClientChannel)com).Abort();
                // Reuses the stored host and port, so the new channel points at the same server as
                // before.
                Set_Appserver(g_Servidor, g_Puerto );

                // A login result of 1, or 0 for a lost connection or timeout, counts as failure
                // here, and the error text is passed on to the caller.
                if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) <= 1)
                    throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            try
            {
                // Stored before the channel is built, so the values are kept even if building the
                // channel throws.
                g_Servidor = pStServidor;  g_Puerto = pStPuerto;

                // Only the Channel of the wrapper is kept; all later calls go through this proxy.
                com = new ServiceWrapper<IKNmEncarWCF>(pStServidor, pStPuerto).Channel;
            }
            catch
            {
                throw;
            }
        }

        #region IAppServer Members

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object oResult;

            try
            {
                oResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is mapped to DBNull.Value, so the COM caller receives a null
                // variant rather than an empty reference.
                return oResult == null ? DBNull.Value : oResult;
            }
            catch (FaultException Fx)
            {
                throw new COMException(Fx.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and logs in again, then repeats the call once. If
                // InicializaServer or the repeated call fails, that exception leaves this method
                // without being wrapped.
                InicializaServer();
                oResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return oResult == null ? DBNull.Value : oResult;
            }
            catch (System.TimeoutException TEx)
            {
                // The server may have applied the delta before the reply timed out, so it is not
                // sent again.
                throw new COMException(TEx.GetType().FullName + Message);
            }
            catch (Exception gEx)
            {
                throw new COMException(gEx.GetType().FullName + gEx.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {


            // The contract call receives an empty string instead of a null CommandText.
            if (CommandText == null)
                CommandText = "";

            // A DBNull Params becomes "", which the else branch below wraps as {""}.
            if (Params is DBNull)
                Params = "";

            object[] oParams;

            // The contract needs object[]. An array passes through unchanged, and any single value
            // is wrapped, for example Params = 5 becomes {5}.
            if (Params is object[] && !(Params is DBNull))
                oParams = (object[])Params;
            else
            {
                oParams = new object[1];
                oParams[0] = Params;
            }

            object oResult;

            try
            {
                oResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParams, ref OwnerData);
                // After the call the caller's Params is reset to "", so whatever the server wrote
                // into oParams is not returned through Params.
                Params  = "";
                return oResult;
            }
            catch (FaultException Fx)
            {
                throw new COMException(Fx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                oResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParams, ref OwnerData);
                Params = "";
                return oResult;

            }
            catch (System.TimeoutException)
            {
                // Unlike the other IAppServer methods, a timeout here is treated like a lost
                // connection: the channel is rebuilt and the read is repeated once.
                InicializaServer();
                oResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParams, ref OwnerData);
                Params = "";
                return oResult;
            }
            catch (Exception gEx)
            {
                throw new COMException(gEx.GetType().FullName + gEx.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] oData;

            // Data must be DBNull or an object[]. This cast runs outside the try block, so any
            // other type raises InvalidCastException directly to the caller instead of a
            // COMException. DBNull becomes {""}.
            if (!(Data is DBNull))
                oData = (object[])Data;
            else
            {
                oData = new object[1];
                oData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, oData);
            }
            catch (FaultException Fx)
            {
                throw new COMException(Fx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Same reconnect and single retry as in AS_ApplyUpdates.
                return com.AS_DataRequest(ProviderName, oData);
            }
            catch (System.TimeoutException TEx)
            {
                throw new COMException(TEx.GetType().FullName + Message);
            }
            catch (Exception gEx)
            {
                throw new COMException(gEx.GetType().FullName + gEx.Message);
            }

        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException Fx)
            {
                throw new COMException(Fx.Message);
            }
            catch (CommunicationException)
            {
                // Same reconnect and single retry as in AS_ApplyUpdates.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException TEx)
            {
                throw new COMException(TEx.GetType().FullName + Message);
            }
            catch (Exception gEx)
            {
                throw new COMException(gEx.GetType().FullName + gEx.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (FaultException Fx)
            {
                throw new COMException(Fx.Message);
            }
            catch (CommunicationException)
            {
                // Same reconnect and single retry as in AS_ApplyUpdates.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (System.TimeoutException TEx)
            {
                throw new COMException(TEx.GetType().FullName + Message);
            }
            catch (Exception gEx)
            {
                throw new COMException(gEx.GetType().FullName + gEx.Message);
            }

        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (FaultException Fx)
            {
                throw new COMException(Fx.Message);
            }
            catch (CommunicationException)
            {
                // Same reconnect and single retry as in AS_ApplyUpdates.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (System.TimeoutException TEx)
            {
                throw new COMException(TEx.GetType().FullName + Message);
            }
            catch (Exception gEx)
            {
                throw new COMException(gEx.GetType().FullName + gEx.Message);
            }

        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException Fx)
            {
                throw new COMException(Fx.Message);
            }
            catch (CommunicationException CEx)
            {
                // No reconnect here: a lost connection only becomes a COMException carrying the
                // exception's message.
                throw new COMException(CEx.Message);
            }
            catch (System.TimeoutException TEx)
            {
                throw new COMException(TEx.GetType().FullName + Message);
            }
            catch (Exception gEx)
            {
                throw new COMException(gEx.GetType().FullName + gEx.Message);
            }

        }



        #endregion



        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the server call, so the input is already stored even if the login
                // fails.
                g_data_in = p_data_in;

                // A non-array input throws InvalidCastException. The general catch reports it with
                // the message only, without the type name.
                var lParams = (object[])p_data_in;

                object[] lParams2;

                int nIdSesion = com.ProgramLogin(lParams, out lParams2, out p_txtError);

                p_data_out = lParams2;

                 // InicializaServer treats any result of 1 or less as a failed login.
                 return nIdSesion; 
            }
            catch (FaultException Fx)
            {
                throw new COMException(Fx.Message);
            }
            catch (CommunicationException CEx)
            {
                // On a communication failure or timeout the method returns 0 with the error text
                // instead of throwing.
                p_data_out = 0; p_txtError = CEx.Message;

                return 0;

            }
            catch (System.TimeoutException TEx)
            {
                p_data_out = 0; p_txtError = TEx.Message;
                return 0;
            }
            catch (Exception gEx)
            {
                throw new COMException(gEx.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] oParams;

            // DBNull is sent as {""}. Any other input must be an object[]; the cast runs before
            // the try block, so a wrong type is not wrapped in a COMException.
            if (pDataIN is DBNull)
            {
                oParams = new object[1];
                oParams[0] = "";
            }
            else
                oParams = (object[])pDataIN;

            try
            {
                object[] lParams2;
                int i = com.Generic(oParams, out lParams2);
                pDataOUT = lParams2;
                return i;
            }
            catch (FaultException Fx)
            {
                throw new COMException(Fx.Message);
            }
            catch (CommunicationException CEx)
            {
                // No reconnect for Generic: a lost connection is reported with the same text as a
                // timeout.
                throw new COMException(CEx.GetType().FullName + Message);
            }
            catch (TimeoutException TEx)
            {
                throw new COMException(TEx.GetType().FullName + Message);
            }
			catch (Exception gEx)
			{
                throw new COMException(gEx.GetType().FullName + gEx.Message);
			}


        }

        public DateTime BuscarFechaServidor()
        {
            try
			{
				return com.BuscarFechaServidor();
			}	
			catch(FaultException Fx)
			{
				throw new COMException(Fx.Message);
			}
			catch(CommunicationException CEx)
			{
                // From here to the end of the class, the text is joined to the type name with two
                // spaces.
                throw new COMException(CEx.GetType().FullName + "  " + Message);
			}
            catch (TimeoutException TEx)
			{
                throw new COMException(TEx.GetType().FullName + "  " + Message);
			}
			catch (Exception gEx)
			{
                throw new COMException(gEx.GetType().FullName + "  " + gEx.Message);
			}
        }

		public void ActualizarSalidas(string pStCodProg)
		{
			try
			{
				com.ActualizarSalidas(pStCodProg );
			}	
			catch(FaultException Fx)
			{
				throw new COMException(Fx.Message);
			}
			catch(CommunicationException CEx)
			{
                throw new COMException(CEx.GetType().FullName + "  " + Message);
			}
			catch(TimeoutException TEx)
			{
                throw new COMException(TEx.GetType().FullName + "  " + Message);
			}
			catch (Exception gEx)
			{
                throw new COMException(gEx.GetType().FullName + "  " + gEx.Message);
			}
		}

		public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
		{
			try
			{
				// A non-array argument throws InvalidCastException, which the last catch wraps
				// with its type name.
				var oParamsArr = (object[])pArrPrograma;

                object[] lParamOut;
				
				com.BuscarPathProgramaArreglo(oParamsArr, pStParams, pStTipUsua, pStCodUsua, out lParamOut);

                pDataOUT = lParamOut;

			}	
			catch(FaultException Fx)
			{
				throw new COMException(Fx.Message);
			}
			catch(CommunicationException CEx)
			{
                throw new COMException(CEx.GetType().FullName + "  " + Message);
			}
			catch(TimeoutException TEx)
			{
                throw new COMException(TEx.GetType().FullName + "  " + Message);
			}
			catch (Exception gEx)
			{
                throw new COMException(gEx.GetType().FullName + "  " + gEx.Message);
			}
		}

		public int GenerarRMT(object pDataIN)
		{
			try
			{
				// Same cast rule as in BuscarPathProgramaArreglo.
				var oParamsArr = (object[])pDataIN;
				
				return com.GenerarRMT(oParamsArr );

			}	
			catch(FaultException Fx)
			{
				throw new COMException(Fx.Message);
			}
			catch(CommunicationException CEx)
			{
                throw new COMException(CEx.GetType().FullName + "  " + Message);
			}
			catch(TimeoutException TEx)
			{
                throw new COMException(TEx.GetType().FullName + "  " + Message);
			}
			catch (Exception gEx)
			{
                throw new COMException(gEx.GetType().FullName + "  " + gEx.Message);
			}
		}

		public void AsignaEmpresa(object pDataIN)
		{
			try
			{
				// Same cast rule as in BuscarPathProgramaArreglo.
				var oParamsArr = (object[])pDataIN;
				
				com.AsignaEmpresa(oParamsArr );

			}	
			catch(FaultException Fx)
			{
				throw new COMException(Fx.Message);
			}
			catch(CommunicationException CEx)
			{
                throw new COMException(CEx.GetType().FullName + "  " + Message);
			}
			catch(TimeoutException TEx)
			{
                throw new COMException(TEx.GetType().FullName + "  " + Message);
			}
			catch (Exception gEx)
			{
                throw new COMException(gEx.GetType().FullName + "  " + gEx.Message);
			}
		}

		public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
		{
			try
			{
                var oParamsArr = (object[])pDataIN;

                object[] lParamOut;
				
				int lRetorno = com.EjecutarSQL(oParamsArr, out lParamOut, out pStError);

                pDataOUT = lParamOut;
				
                return lRetorno;
			}	
			catch(FaultException Fx)
			{
				throw new COMException(Fx.Message);
			}
			catch(CommunicationException)
			{
                // Reconnects and logs in again, then runs the statement once more.
                InicializaServer();

                // The cast is repeated because the local variable from the try block is not in
                // scope in this catch block.
                var oParamsArr = (object[])pDataIN;

                object[] lParamOut;

                int lRetorno = com.EjecutarSQL(oParamsArr, out lParamOut, out pStError);

                pDataOUT = lParamOut;

                return lRetorno;

			}
			catch(TimeoutException TEx)
			{
                // The statement may have run on the server before the reply timed out, so it is
                // not run again.
                throw new COMException(TEx.GetType().FullName + "  " + Message);
			}
			catch (Exception gEx)
			{
                throw new COMException(gEx.GetType().FullName + "  " + gEx.Message);
			}
		}

		public int EnviarCorreo(object pDataIn, out object pDataOut, out string pStError)
		{
			try
			{
				// Same cast rule as in BuscarPathProgramaArreglo. A lost connection is not retried
				// here.
				var oParamsArr = (object[])pDataIn;
				
                object[] lParamOut;
				int lRetorno = com.EnviarCorreo(oParamsArr, out lParamOut, out pStError);

                pDataOut = lParamOut;
				
                return lRetorno;
			}	
			catch(FaultException Fx)
			{
				throw new COMException(Fx.Message);
			}
			catch(CommunicationException CEx)
			{
                throw new COMException(CEx.GetType().FullName + "  " + Message);
			}
			catch(TimeoutException TEx)
			{
                throw new COMException(TEx.GetType().FullName + "  " + Message);
			}
			catch (Exception gEx)
			{
                throw new COMException(gEx.GetType().FullName + "  " + gEx.Message);
			}
		}



        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }



        /// <summary>
        /// Does nothing if Set_Appserver never ran, because com is still null in that case.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
                // instead. Any other state gets a normal Close.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                else
                    ((System.ServiceModel.IClientChannel)com).Close();
            }// if
        }
    }
}
