// Stand-in for the application server's service: each answer is computed from what it received.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmEncarBD.ServiceReference;

namespace KNmEncarWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioKNmEncar : IKNmEncarWCF
    {
        /// <summary>
        /// Last id handed out by ProgramLogin, shared by all sessions; 0 and 1 mean failure to
        /// KNmEncar, so the first id is 2.
        /// </summary>
        static int gUltimaSesion = 1;

        /// <summary>
        /// 0 while the session has not logged in.
        /// </summary>
        int nIdSesion;

        /// <summary>
        /// Set on each call. A thread of the session's own drops it by aborting its channel when
        /// no call comes within the idle time; Mono's ServiceHost does not do it by ReceiveTimeout,
        /// and a Timer's callback can wait seconds there for a pool thread.
        /// </summary>
        AutoResetEvent gLlamada;

        /// <summary>
        /// Prints the call, restarts the idle time and, where pExigeSesion, refuses a session that
        /// has not logged in.
        /// </summary>
        void Atender(string pOperacion, bool pExigeSesion, params object[] pRecibido)
        {
            Console.WriteLine("{0} sesión {1}: {2}", pOperacion, nIdSesion, Unir(pRecibido));

            if (gLlamada == null)
            {
                var lCanal = OperationContext.Current.Channel;
                int nMilisegundos = ((ServidorKNmEncar)OperationContext.Current.Host).SegundosInactividad * 1000;

                gLlamada = new AutoResetEvent(false);
                new Thread(delegate ()
                {
                    while (gLlamada.WaitOne(nMilisegundos))
                    {
                    }
                    lCanal.Abort();
                }) { IsBackground = true }.Start();
            }
            gLlamada.Set();

            if (pExigeSesion && nIdSesion == 0)
                throw new FaultException("Sesión no iniciada");
        }

        static string Unir(object[] pValores)
        {
            if (pValores == null)
                return "";

            return string.Join(",", pValores.Select(v => v is object[] ? "[" + Unir((object[])v) + "]" : Convert.ToString(v ?? "null")));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Atender("ProgramLogin", false, new object[] { pDataIN });

            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "Usuario no indicado";
                return 1;
            }

            nIdSesion = Interlocked.Increment(ref gUltimaSesion);
            pDataOUT = pDataIN;
            pStError = "";
            return nIdSesion;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Atender("Generic", true, new object[] { pDataIN });
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Atender("BuscarFechaServidor", true);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Atender("ActualizarSalidas", true, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Atender("BuscarPathProgramaArreglo", true, pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Atender("GenerarRMT", true, new object[] { pDataIN });
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Atender("AsignaEmpresa", true, new object[] { pDataIN });
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Atender("EjecutarSQL", true, new object[] { pDataIN });
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int EnviarCorreo(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Atender("EnviarCorreo", true, new object[] { pDataIn });
            pDataOut = pDataIn;
            pStError = "";
            return pDataIn.Length;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Atender("AS_ApplyUpdates", true, ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return Delta;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Atender("AS_GetRecords", true, ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return Unir(Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Atender("AS_DataRequest", true, ProviderName, Data);
            return Unir(Data);
        }

        public object AS_GetProviderNames()
        {
            Atender("AS_GetProviderNames", true);
            return string.Join(",", ((ServidorKNmEncar)OperationContext.Current.Host).Proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Atender("AS_GetParams", true, ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Atender("AS_RowRequest", true, ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Atender("AS_Execute", true, ProviderName, CommandText, Params, OwnerData);
            OwnerData = CommandText;
        }
    }
}
