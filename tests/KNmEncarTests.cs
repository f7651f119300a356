using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using KNmEncarBD;
using KNmEncarWCF;
using Xunit;

namespace KNmEncarBD.Tests
{
    /// <summary>
    /// The stand-in's hosts, opened once for the run and never closed (closing a host with
    /// clients connected can crash Mono), and what the stand-in prints.
    /// </summary>
    public class Servidores
    {
        public readonly StringWriter gSalida = new StringWriter();
        public readonly string gPuerto, gPuertoInactivo;

        /// <summary>
        /// Every KNmEncar of the run, kept from the collector, which would close their sockets at
        /// any time: under Mono, a session closed while the host accepts the next connection can
        /// leave that connection never answered.
        /// </summary>
        public readonly List<KNmEncar> gEncars = new List<KNmEncar>();

        public Servidores()
        {
            // Synchronized because sessions write from several server threads at once. The tests
            // below search gSalida for those lines.
            Console.SetOut(TextWriter.Synchronized(gSalida));
            // 600 seconds is long enough that no ordinary test loses its session to idle time.
            gPuerto = Abrir(600);
            // The one-second host lets the idle tests wait two seconds for a drop.
            gPuertoInactivo = Abrir(1);
        }

        public static string Abrir(int pSegundosInactividad)
        {
            // Port 0 makes the system pick a free port. It is read and released so that the host
            // can bind it.
            var lLibre = new TcpListener(IPAddress.Loopback, 0);
            lLibre.Start();
            int nPuerto = ((IPEndPoint)lLibre.LocalEndpoint).Port;
            lLibre.Stop();

            // AS_GetProviderNames is expected to return these two names joined by a comma.
            ServidorKNmEncar.Abrir(nPuerto, pSegundosInactividad, new[] { "Empleados", "Nomina" });
            return nPuerto.ToString();
        }
    }

    /// <summary>
    /// The stand-in's output, which drops the session of each call but ProgramLogin once its line
    /// is written: the server has done the call, and its answer is lost.
    /// </summary>
    class SalidaSinRespuesta : StringWriter
    {
        public override void WriteLine(string pLinea)
        {
            base.WriteLine(pLinea);
            if (!pLinea.StartsWith("ProgramLogin"))
                OperationContext.Current.Channel.Abort();
        }
    }

    public class KNmEncarTests : IClassFixture<Servidores>
    {
        const string Inactividad = "El tiempo de inactividad ha sido superado";

        readonly Servidores gServidores;
        /// <summary>
        /// xUnit builds a new instance for each test, so these values never carry over between
        /// tests.
        /// </summary>
        object lSalida;
        string lError;
        int nSesion;

        public KNmEncarTests(Servidores pServidores)
        {
            gServidores = pServidores;
        }

        KNmEncar Conectar(string pPuerto)
        {
            var lEncar = new KNmEncar();
            gServidores.gEncars.Add(lEncar);
            lEncar.Set_Appserver("localhost", pPuerto);
            return lEncar;
        }

        KNmEncar Ingresar(string pUsuario = "ana", string pPuerto = null)
        {
            var lEncar = Conectar(pPuerto ?? gServidores.gPuerto);
            nSesion = lEncar.ProgramLogin(new object[] { pUsuario }, out lSalida, out lError);
            return lEncar;
        }

        /// <summary>
        /// Logs in on the host with one second of idle time and waits until it drops the sessions.
        /// </summary>
        KNmEncar[] Inactivas(params string[] pUsuarios)
        {
            var lEncars = Array.ConvertAll(pUsuarios, u => Ingresar(u, gServidores.gPuertoInactivo));
            // Two seconds leaves the host's one-second watcher time to abort every session before
            // the calls that follow.
            Thread.Sleep(2000);
            return lEncars;
        }

        [Fact]
        public void ProgramLogin_DevuelveLaSesionYLosDatos()
        {
            var lEncar = Conectar(gServidores.gPuerto);

            // Ids are shared by all sessions of the run, so only the lower bound of 2 is fixed.
            // The data comes back as sent.
            Assert.True(lEncar.ProgramLogin(new object[] { "ana", 7 }, out lSalida, out lError) >= 2);
            Assert.Equal(new object[] { "ana", 7 }, lSalida);
            Assert.Equal("", lError);
        }

        [Fact]
        public void ProgramLogin_SinUsuarioEsRechazado()
        {
            Ingresar("");

            Assert.Equal(1, nSesion);
            Assert.Equal("Usuario no indicado", lError);
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMException()
        {
            var lEx = Assert.Throws<COMException>(() => Conectar(gServidores.gPuerto).BuscarFechaServidor());

            Assert.Contains("Sesión no iniciada", lEx.Message);
        }

        [Fact]
        public void Generic()
        {
            Assert.Equal(2, Ingresar().Generic(new object[] { "NM", 3 }, out lSalida));
            Assert.Equal(new object[] { "NM", 3 }, lSalida);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Assert.InRange(Ingresar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_y_AsignaEmpresa()
        {
            var lEncar = Ingresar();

            lEncar.ActualizarSalidas("NM001");
            lEncar.AsignaEmpresa(new object[] { "EMP", 9 });

            // Both calls return nothing, so the test reads the printed lines. AsignaEmpresa's
            // array prints in brackets, and ActualizarSalidas's text prints as it is.
            Assert.Contains("ActualizarSalidas sesión " + nSesion + ": NM001", gServidores.gSalida.ToString());
            Assert.Contains("AsignaEmpresa sesión " + nSesion + ": [EMP,9]", gServidores.gSalida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Ingresar().BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "P", "A", "ana", out lSalida);

            Assert.Equal(new object[] { "NM001", "NM002" }, lSalida);
        }

        [Fact]
        public void GenerarRMT()
        {
            Assert.Equal(3, Ingresar().GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL()
        {
            Assert.Equal(2, Ingresar().EjecutarSQL(new object[] { "SELECT NOM_EMPL FROM BI_EMPLE WHERE COD_EMPL = ?", 5 }, out lSalida, out lError));
            Assert.Equal(new object[] { "SELECT NOM_EMPL FROM BI_EMPLE WHERE COD_EMPL = ?", 5 }, lSalida);
            Assert.Equal("", lError);
        }

        [Fact]
        public void EnviarCorreo()
        {
            Assert.Equal(1, Ingresar().EnviarCorreo(new object[] { "ana@localhost" }, out lSalida, out lError));
            Assert.Equal(new object[] { "ana@localhost" }, lSalida);
            Assert.Equal("", lError);
        }

        [Fact]
        public void AS_GetProviderNames()
        {
            Assert.Equal("Empleados,Nomina", Ingresar().AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetRecords()
        {
            int nRegistros;
            object lParams = new object[] { "a", 1 }, lOwnerData = null;

            // RecsOut is the length of Params as the server received it, here 2. The ref Params
            // comes back as an empty text.
            Assert.Equal("a,1", Ingresar().AS_GetRecords("Empleados", -1, out nRegistros, 0, "SELECT", ref lParams, ref lOwnerData));
            Assert.Equal(2, nRegistros);
            Assert.Equal("", lParams);
        }

        [Fact]
        public void AS_GetRecords_ConvierteLosParametros()
        {
            var lEncar = Ingresar();
            int nRegistros;
            object lParams = DBNull.Value, lOwnerData = null;

            // DBNull is expected to arrive as a one-item array holding an empty text, which prints
            // as [], counts 1 and joins to "". A null CommandText prints as empty rather than as
            // null, so it arrives as an empty text.
            Assert.Equal("", lEncar.AS_GetRecords("Empleados", -1, out nRegistros, 0, null, ref lParams, ref lOwnerData));
            Assert.Equal(1, nRegistros);
            Assert.Contains("AS_GetRecords sesión " + nSesion + ": Empleados,-1,0,,[]", gServidores.gSalida.ToString());

            // A single value is expected to be wrapped in a one-item array: 7 arrives as {7},
            // which gives "7" and a count of 1.
            lParams = 7;
            Assert.Equal("7", lEncar.AS_GetRecords("Empleados", -1, out nRegistros, 0, "", ref lParams, ref lOwnerData));
            Assert.Equal(1, nRegistros);
        }

        [Fact]
        public void DBNull_LlegaComoUnTextoVacio()
        {
            var lEncar = Ingresar();

            // Generic returns the length it received, so 1 shows that DBNull became one item.
            Assert.Equal(1, lEncar.Generic(DBNull.Value, out lSalida));
            Assert.Equal(new object[] { "" }, lSalida);
            Assert.Equal("", lEncar.AS_DataRequest("Empleados", DBNull.Value));
        }

        [Fact]
        public void AS_ApplyUpdates()
        {
            int nErrores;
            object lOwnerData = null;

            Assert.Equal(new byte[] { 1, 2 }, Ingresar().AS_ApplyUpdates("Empleados", new byte[] { 1, 2 }, 0, out nErrores, ref lOwnerData));
            Assert.Equal(0, nErrores);
        }

        [Fact]
        public void AS_ApplyUpdates_RespuestaNulaEsDBNull()
        {
            int nErrores;
            object lOwnerData = null;

            Assert.Equal(DBNull.Value, Ingresar().AS_ApplyUpdates("Empleados", null, 0, out nErrores, ref lOwnerData));
        }

        [Fact]
        public void AS_DataRequest()
        {
            Assert.Equal("x,2", Ingresar().AS_DataRequest("Empleados", new object[] { "x", 2 }));
        }

        [Fact]
        public void AS_GetParams()
        {
            object lOwnerData = "o";

            Assert.Equal("Nomina", Ingresar().AS_GetParams("Nomina", ref lOwnerData));
        }

        [Fact]
        public void AS_RowRequest()
        {
            object lOwnerData = null;

            Assert.Equal("fila", Ingresar().AS_RowRequest("Empleados", "fila", 1, ref lOwnerData));
        }

        [Fact]
        public void AS_Execute()
        {
            object lParams = "5", lOwnerData = null;

            Ingresar().AS_Execute("Empleados", "DELETE FROM NM_TEMPO WHERE COD_EMPL = ?", ref lParams, ref lOwnerData);

            Assert.Equal("DELETE FROM NM_TEMPO WHERE COD_EMPL = ?", lOwnerData);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            var lEncar = Ingresar();

            lEncar.Dispose();

            Assert.Throws<COMException>(() => lEncar.BuscarFechaServidor());
        }

        [Fact]
        public void TrasInactividad_ReconectaConElUltimoIngreso()
        {
            // The second login, with an empty user, fails. After the sleep, both sessions have
            // been dropped.
            var lEncars = Inactivas("ana", "");
            int nRegistros;
            object lParams = "a", lOwnerData = null;

            // The first client is expected to log in again as ana by itself and then run the call.
            Assert.Equal("a", lEncars[0].AS_GetRecords("Empleados", -1, out nRegistros, 0, "", ref lParams, ref lOwnerData));

            // Reset because the previous call wrote through ref Params, which comes back as an
            // empty text.
            lParams = "a";
            var lEx = Assert.Throws<COMException>(() => lEncars[1].AS_GetRecords("Empleados", -1, out nRegistros, 0, "", ref lParams, ref lOwnerData));
            Assert.Equal("Usuario no indicado", lEx.Message);
        }

        [Fact]
        public void TrasInactividad_SinReconexion()
        {
            var lEncars = Inactivas("ana", "ana");

            // Unlike AS_GetRecords, AS_GetProviderNames is expected to report the idle drop. A new
            // ProgramLogin on a dropped client is expected to return 0 with an error.
            Assert.Contains(Inactividad, Assert.Throws<COMException>(() => lEncars[0].AS_GetProviderNames()).Message);
            Assert.Equal(0, lEncars[1].ProgramLogin(new object[] { "ana" }, out lSalida, out lError));
            Assert.NotEqual("", lError);
        }

        /// <summary>
        /// On a host of its own, where no login follows the drops.
        /// </summary>
        [Fact]
        public void RespuestaPerdida_NoReenviaLaActualizacion()
        {
            // A fresh host, so the lines counted below come only from these two clients.
            string lPuerto = Servidores.Abrir(600);
            var lEncars = new[] { Ingresar("ana", lPuerto), Ingresar("ana", lPuerto) };
            var lSinRespuesta = new SalidaSinRespuesta();
            int nErrores;
            object lOwnerData = null;
            var lSalidaAnterior = Console.Out;

            Console.SetOut(lSinRespuesta);
            try
            {
                Assert.Contains(Inactividad, Assert.Throws<COMException>(() => lEncars[0].EjecutarSQL(new object[] { "INSERT INTO NM_TEMPO VALUES (1)" }, out lSalida, out lError)).Message);
                Assert.Contains(Inactividad, Assert.Throws<COMException>(() => lEncars[1].AS_ApplyUpdates("Empleados", "d", 0, out nErrores, ref lOwnerData)).Message);
            }
            finally
            {
                Console.SetOut(lSalidaAnterior);
            }

            // One printed line each means the server received each update once: the client did not
            // send it again after the answer was lost.
            Assert.Single(Regex.Matches(lSinRespuesta.ToString(), "EjecutarSQL sesión"));
            Assert.Single(Regex.Matches(lSinRespuesta.ToString(), "AS_ApplyUpdates sesión"));
        }
    }
}
