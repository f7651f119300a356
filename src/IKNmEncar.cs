using Midas;
using System.Runtime.InteropServices;

namespace KNmEncarBD
{
    /// <summary>
    /// Add generic functionality to the IAppServer interface
    /// </summary>
    [ComVisible(true),Guid("1186CAF3-7F16-453C-B747-5C880812E3F9")]
    public interface IKNmEncar
    {
        /// <summary>
        /// Must be called before any other member; it builds the service channel to the server's
        /// host and port.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);

        /// <summary>
        /// The returned session id, output array and error text come straight from the service.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        /// <summary>
        /// Reconnects and retries once on a communication failure or timeout.
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int EnviarCorreo(object pDataIn, out object pDataOut, out string pStError);
    }
}
