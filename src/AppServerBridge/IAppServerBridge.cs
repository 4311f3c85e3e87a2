/*
 * Declares the COM-visible interface, under a fixed GUID, for the bridge's login, server-date and
 * other service calls; the AS_ methods are not part of it.
 */
using System;
using System.Runtime.InteropServices;

namespace AppServerBridge
{
    [ComVisible(true)]
    [Guid("2521E44F-E9D9-4C21-91DD-E90999517F88")]
    public interface IAppServerBridge
    {
        /// <summary>
        /// Must be called before any other member, since it builds the channel that every call goes
        /// through.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int EnviaCorreo(object pDataIn, out object pDataOut, out string pStError);
    }
}
