using System;
using System.Runtime.InteropServices;
namespace KNmRcmmaBD
{
    /// <summary>
    /// COM clients bind to this interface by its GUID. The member order sets the dispatch layout,
    /// so members are added only at the end.
    /// </summary>
    [ComVisible(true)]
    [Guid("B424E0D9-95C6-4D10-91FE-A813D0E7F528")]
    public interface IAppServerProxy
    {
        /// <summary>
        /// This must be the first call. It sets the server endpoint values that every other member
        /// and each reconnect depend on.
        /// </summary>
        void Set_Appserver(String pStServidor, String pStServicio);

        /// <summary>
        /// Realiza un inicio de sesión en el programa.
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);

        /// <summary>
        /// Invoca el método genérico del servidor de aplicaciones.
        /// </summary>
        int Generic(Object pDataIN, out Object pDataOUT);

        
        /// <summary>
        /// This returns the date as reported by the server, not the local clock.
        /// </summary>
        DateTime BuscarFechaServidor();
        
         void ActualizarSalidas(string pStCodProg);
         void BuscarPathProgramaArreglo(Object  pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object  pDataOUT);
         int GenerarRMT(Object pDataIN);
         void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);

    }
}
