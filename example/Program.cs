// A calling program's part: mono Example.exe <server> <port> <user>
using System;
using KNmEncarBD;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (var lEncar = new KNmEncar())
            {
                object lDatosSalida;
                string lTxtError;

                // Takes the host and the port as the text of the first two arguments.
                lEncar.Set_Appserver(args[0], args[1]);

                // The user is optional. With no third argument an empty text is sent, which the
                // login is expected to refuse.
                int nIdSesion = lEncar.ProgramLogin(new object[] { args.Length > 2 ? args[2] : "" }, out lDatosSalida, out lTxtError);
                Console.WriteLine("ProgramLogin: sesión {0}, salida [{1}], error \"{2}\"", nIdSesion, Unir(lDatosSalida), lTxtError);
                // An id below 2 means the login failed, so nothing that needs a session is called.
                if (nIdSesion < 2)
                    return;

                Console.WriteLine("BuscarFechaServidor: {0}", lEncar.BuscarFechaServidor());
                Console.WriteLine("AS_GetProviderNames: {0}", lEncar.AS_GetProviderNames());

                int nFilas = lEncar.EjecutarSQL(new object[] { "SELECT COD_EMPR FROM GN_EMPRE WHERE COD_EMPR = ?", 1 }, out lDatosSalida, out lTxtError);
                Console.WriteLine("EjecutarSQL: {0}, salida [{1}], error \"{2}\"", nFilas, Unir(lDatosSalida), lTxtError);
            }
        }

        /// <summary>
        /// Joins an array's items with ", ". Any other value, null included, goes through
        /// Convert.ToString, which gives an empty text for null.
        /// </summary>
        static string Unir(object pValores)
        {
            var lArreglo = pValores as object[];
            return lArreglo == null ? Convert.ToString(pValores) : string.Join(", ", lArreglo);
        }
    }
}
