/*
 * Declares the COM-visible interface, with a fixed GUID, for the calls that KNmPcala forwards to
 * the remote service: connecting, login, and the data and processing requests. Set_Appserver has
 * to be called before the others, because it creates the channel they all use.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPcalaBD
{
     [ComVisible(true)]
     [GuidAttribute("7C1CAD76-B608-4AAB-913E-7594D31C35D3")]
    public interface IKNmPcala
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
