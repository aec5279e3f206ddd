/*
 * Declares the COM contract for scripts and COM clients: choosing the application server, logging
 * in, generic and SQL calls, reading the server date and looking up program paths. The fixed Guid
 * is the identity COM clients bind to.
 */
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;
using System;

namespace KNmIccacBD
{
    [ComVisible(true)]
    [Guid("273F5009-2E77-4587-B1D6-79E1E74FE99F")]
    public interface IKNmIccac
    {
        /// <summary>
        /// Must be called before any other member, because it builds the channel that they all use.
        /// </summary>
        void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua , out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
