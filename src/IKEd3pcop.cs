using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.ServiceModel.Channels;
using System.Xml.Serialization;
using System.ComponentModel.Design.Serialization;

namespace KEd3pcopBD
{
    /// <summary>
    ///  <c>Interfaz</c> COM que reenvía las llamadas al servicio remoto.
    ///  <para>
    ///   Utiliza WCF para la comunicación con el servidor.
    ///  </para>
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("B3398187-6363-40D2-B1FE-4143256D0CF6")]
    public interface IKEd3pcop
    {

        /// <summary>
        /// Genera el canal de servicio para comunicarse con el servidor
        /// </summary>
        /// <param name="valueA">
        ///   Primer valor de configuración del canal.
        /// </param>
        /// <param name="valueB">
        ///   Segundo valor de configuración del canal.
        /// </param>
        /// <returns>
        ///   Void
        /// </returns>
        [ComVisible(true)]
        void Set_Appserver(String valueA, String valueB);

        /// <summary>
        /// Returns 0 on success. The reconnect logic treats any other value as a failed login and
        /// uses p_txtError as the message.
        /// </summary>
        [ComVisible(true)]
        Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);

        /// <summary>
        /// A DBNull input is sent to the server as the one-element array {""}.
        /// </summary>
        [ComVisible(true)]
        Int32 Generic(Object pDataIN, out Object pDataOUT);

        [ComVisible(true)]
        DateTime BuscarFechaServidor();

        [ComVisible(true)]
        void ActualizarSalidas(String pStCodProg);

        [ComVisible(true)]
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);

        [ComVisible(true)]
        Int32 GenerarRMT(Object pDataIN);

        [ComVisible(true)]
        void AsignaEmpresa(Object pDataIN);

        /// <summary>
        /// Communication errors get one reconnect, one login replay and one retry. A timeout gets
        /// the reconnect and the login replay, but the statement is not sent again.
        /// </summary>
        [ComVisible(true)]
        Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);

        /// <summary>
        /// A timeout raises a COM error with the inactivity message.
        /// </summary>
        [ComVisible(true)]
        Int32 Procesar(Object pDataIn, out Object pDataOut, out String pStError);

        [ComVisible(true)]
        Int32 Progreso(Object pDataIn, out Object pDataOut, out String pStError);
    }
}
