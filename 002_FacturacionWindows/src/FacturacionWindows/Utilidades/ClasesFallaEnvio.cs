using System;
using System.IO;
using System.Net;
using Logica;
using FacturacionWindows.Models;
using Newtonsoft.Json;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Pasa la respuesta de SOENAC, el codigo HTTP o la excepcion de red de un envio a su clase de falla, y de la
    /// clase saca lo que la pantalla y el soporte necesitan saber.
    /// </summary>
    public static class ClasesFallaEnvio
    {
        /// <param name="objRespuesta">Null si no hubo respuesta de ninguna clase.</param>
        /// <param name="strDocumento">Prefijo+numero del documento.</param>
        public static ClaseFallaEnvio ClasificarRespuesta(RespuestaSoenacModel objRespuesta, string strDocumento)
        {
            if (objRespuesta == null)
                return ClaseFallaEnvio.Desconocida;

            string strEste = (objRespuesta.number ?? "").Trim();
            string strDoc = (strDocumento ?? "").Trim();
            // Eco vacio o distinto del documento: la respuesta no es de estos datos.
            bool blnEsEsteDoc = string.Equals(strEste, strDoc, StringComparison.OrdinalIgnoreCase);

            // A "number already processed" reply counts for this document when its number matches
            // or comes empty; a different number means the reply belongs to other data.
            if (FirmaRespuestaSoenac.DiceNumeroYaProcesado(objRespuesta))
                return (blnEsEsteDoc || strEste.Length == 0) ? ClaseFallaEnvio.NumeroYaProcesado : ClaseFallaEnvio.Desconocida;

            // Va antes del rechazo: el documento en proceso es espera, no falla.
            if (FirmaRespuestaSoenac.EsEnProceso(objRespuesta))
                return ClaseFallaEnvio.EnProceso;

            // A final rejection is only taken as such when the reply echoes this document's
            // number; otherwise it stays unknown so that this document is not marked rejected.
            if (FirmaRespuestaSoenac.EsRechazoDefinitivo(objRespuesta))
                return blnEsEsteDoc ? ClaseFallaEnvio.RechazoDefinitivo : ClaseFallaEnvio.Desconocida;

            string strUnido = FirmaRespuestaSoenac.TextoUnido(objRespuesta);
            // The CUFE markers are checked before the class the reply already carries, so their
            // text overrides that class.
            if (strUnido.IndexOf("CUFE_DUPLICADO", StringComparison.OrdinalIgnoreCase) >= 0)
                return ClaseFallaEnvio.CufeDuplicado;

            if (strUnido.IndexOf("CUFE_NO_VERIFICADO", StringComparison.OrdinalIgnoreCase) >= 0)
                return ClaseFallaEnvio.CufeNoVerificado;

            // Si la respuesta ya trae su clase no se reclasifica por el texto.
            if (objRespuesta.ClaseFalla != ClaseFallaEnvio.Desconocida)
                return objRespuesta.ClaseFalla;

            // The slowness and out-of-service texts are the last resort, used only when the reply
            // brings no class of its own.
            if (strUnido.IndexOf("Lentitud", StringComparison.OrdinalIgnoreCase) >= 0 ||
                strUnido.IndexOf("Fuera de Servicio", StringComparison.OrdinalIgnoreCase) >= 0)
                return ClaseFallaEnvio.DianLenta;

            return ClaseFallaEnvio.Desconocida;
        }

        /// <summary>
        /// El codigo de texto de cada clase.
        /// </summary>
        public static string ACodigo(ClaseFallaEnvio clase)
        {
            switch (clase)
            {
                case ClaseFallaEnvio.NumeroYaProcesado:
                    return "NUMERO_YA_PROCESADO";
                case ClaseFallaEnvio.EnProceso:
                    return "EN_PROCESO";
                case ClaseFallaEnvio.RechazoDefinitivo:
                    return "RECHAZO_DEFINITIVO";
                case ClaseFallaEnvio.NoEnviado:
                    return "NO_ENVIADO";
                case ClaseFallaEnvio.ValidacionSoenac:
                    return "VALIDACION_SOENAC";
                case ClaseFallaEnvio.BloqueoBorde:
                    return "BLOQUEO_BORDE";
                case ClaseFallaEnvio.Origen5xx:
                    return "ORIGEN_5XX";
                case ClaseFallaEnvio.TimeoutPasarela:
                    return "TIMEOUT_PASARELA";
                case ClaseFallaEnvio.Timeout:
                    return "TIMEOUT";
                case ClaseFallaEnvio.DianLenta:
                    return "DIAN_LENTA";
                case ClaseFallaEnvio.Desfase:
                    return "DESFASE";
                case ClaseFallaEnvio.CufeDuplicado:
                    return "CUFE_DUPLICADO";
                case ClaseFallaEnvio.CufeNoVerificado:
                    return "CUFE_NO_VERIFICADO";
                case ClaseFallaEnvio.RespuestaIlegible:
                    return "RESPUESTA_ILEGIBLE";
                case ClaseFallaEnvio.Excepcion:
                    return "EXCEPCION";
                default:
                    return "DESCONOCIDA";
            }
        }

        /// <summary>
        /// Reverses ACodigo ignoring case and spaces; an unknown, empty or null code gives
        /// Desconocida.
        /// </summary>
        public static ClaseFallaEnvio DesdeCodigo(string codigo)
        {
            string strBuscado = (codigo ?? "").Trim();
            foreach (ClaseFallaEnvio clase in Enum.GetValues(typeof(ClaseFallaEnvio)))
            {
                if (string.Equals(ACodigo(clase), strBuscado, StringComparison.OrdinalIgnoreCase))
                    return clase;
            }

            return ClaseFallaEnvio.Desconocida;
        }

        /// <summary>
        /// La clase de falla que corresponde a un codigo HTTP.
        /// </summary>
        public static ClaseFallaEnvio ClasificarHttp(int codigoHttp)
        {
            // The specific codes are handled before the ranges, so 403 and 429 become BloqueoBorde
            // and 504 TimeoutPasarela instead of the general 4xx or 5xx class.
            switch (codigoHttp)
            {
                // 408/504/524: se corto por tiempo y la respuesta de SOENAC no se conoce.
                case 408:
                case 504:
                case 524:
                    return ClaseFallaEnvio.TimeoutPasarela;

                // 403/429/521/522/523: el edge/WAF o el limite de tasa.
                case 403:
                case 429:
                case 521:
                case 522:
                case 523:
                    return ClaseFallaEnvio.BloqueoBorde;
            }

            if (codigoHttp >= 400 && codigoHttp <= 499)
                return ClaseFallaEnvio.ValidacionSoenac;

            if (codigoHttp >= 500 && codigoHttp <= 599)
                return ClaseFallaEnvio.Origen5xx;

            return ClaseFallaEnvio.Desconocida;
        }

        public static ClaseFallaEnvio ClasificarEstadoWeb(WebExceptionStatus estado)
        {
            switch (estado)
            {
                case WebExceptionStatus.NameResolutionFailure:
                case WebExceptionStatus.ConnectFailure:
                case WebExceptionStatus.TrustFailure:
                case WebExceptionStatus.SecureChannelFailure:
                case WebExceptionStatus.ProxyNameResolutionFailure:
                    return ClaseFallaEnvio.BloqueoBorde;

                case WebExceptionStatus.ReceiveFailure:
                case WebExceptionStatus.SendFailure:
                case WebExceptionStatus.PipelineFailure:
                case WebExceptionStatus.RequestCanceled:
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.KeepAliveFailure:
                case WebExceptionStatus.Timeout:
                    return ClaseFallaEnvio.Timeout;

                default:
                    return ClaseFallaEnvio.Excepcion;
            }
        }
        /// <summary>
        /// La categoria de falla del servidor segun el resultado de la consulta de LOGS. Null si no hubo falla.
        /// </summary>
        public static CategoriaFallaServidor? CategoriaDeLogs(ResultadoLogs respuesta)
        {
            if (respuesta == null)
                return null;

            switch (respuesta.Estado)
            {
                case EstadoLogs.SinConexion:
                    return CategoriaFallaServidor.SinConexion;
                case EstadoLogs.Timeout:
                    return CategoriaFallaServidor.Timeout;
                case EstadoLogs.RespuestaIlegible:
                    return CategoriaDeHttp(respuesta.CodigoHttp);
                default:
                    return null;
            }
        }

        /// <summary>
        /// La categoria de falla del servidor que corresponde a un codigo HTTP.
        /// </summary>
        public static CategoriaFallaServidor CategoriaDeHttp(int codigoHttp)
        {
            // Zero or negative means there was no HTTP reply at all, so the failure is taken as
            // local.
            if (codigoHttp <= 0)
                return CategoriaFallaServidor.FallaLocal;

            switch (codigoHttp)
            {
                case 408:
                case 504:
                case 524:
                    return CategoriaFallaServidor.Timeout;

                // 429 is treated like a server that is not available rather than a rejection, so
                // it is caught before the 4xx range below.
                case 429:
                    return CategoriaFallaServidor.NoDisponible;
            }

            if (codigoHttp >= 500 && codigoHttp <= 599)
                return CategoriaFallaServidor.NoDisponible;

            if (codigoHttp >= 400 && codigoHttp <= 499)
                return CategoriaFallaServidor.Rechazo;

            // Anything outside 400 to 599, such as a 2xx or 3xx code, is counted as an unreadable
            // reply.
            return CategoriaFallaServidor.Ilegible;
        }
        /// <summary>
        /// La categoria de falla del servidor segun la clase de falla del envio. Null si no corresponde a ninguna.
        /// </summary>
        public static CategoriaFallaServidor? CategoriaDeFallaEnvio(ClaseFallaEnvio clase, int codigoHttp)
        {
            switch (clase)
            {
                case ClaseFallaEnvio.TimeoutPasarela:
                case ClaseFallaEnvio.Timeout:
                    return CategoriaFallaServidor.Timeout;

                case ClaseFallaEnvio.BloqueoBorde:
                    // Without an HTTP code the block came from the network itself; 403 is a
                    // rejection, and 429 or 521 to 523 mean not available.
                    if (codigoHttp <= 0)
                        return CategoriaFallaServidor.SinConexion;
                    return codigoHttp == 403
                        ? CategoriaFallaServidor.Rechazo
                        : CategoriaFallaServidor.NoDisponible;

                case ClaseFallaEnvio.Origen5xx:
                    // Salvo el 500.
                    return codigoHttp == 500 ? (CategoriaFallaServidor?)null : CategoriaFallaServidor.NoDisponible;

                case ClaseFallaEnvio.RespuestaIlegible:
                    return CategoriaFallaServidor.Ilegible;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Si el programa no llego a comunicarse con el servidor.
        /// </summary>
        public static bool SinComunicacionConElServidor(ClaseFallaEnvio clase, int codigoHttp)
        {
            switch (clase)
            {
                case ClaseFallaEnvio.TimeoutPasarela:
                case ClaseFallaEnvio.Timeout:
                    return true;

                case ClaseFallaEnvio.BloqueoBorde:
                    // A 403 did reach a server that answered, so only the other edge blocks count
                    // as no communication.
                    return codigoHttp != 403;

                case ClaseFallaEnvio.Origen5xx:
                    // A 500 came from the origin itself, so only the other 5xx codes count as no
                    // communication.
                    return codigoHttp != 500;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Si la pantalla debe pedir al usuario que llame a soporte.
        /// </summary>
        public static bool PideSoporte(ClaseFallaEnvio clase, int codigoHttp, bool soporteDelCatalogo)
        {
            switch (clase)
            {
                case ClaseFallaEnvio.Origen5xx:
                case ClaseFallaEnvio.TimeoutPasarela:
                case ClaseFallaEnvio.Timeout:
                case ClaseFallaEnvio.DianLenta:
                case ClaseFallaEnvio.Desfase:
                case ClaseFallaEnvio.RespuestaIlegible:
                case ClaseFallaEnvio.EnProceso:
                    return false;

                case ClaseFallaEnvio.BloqueoBorde:
                    // Among edge blocks only a 403 asks for support; rate limits and unreachable
                    // origins do not.
                    return codigoHttp == 403;

                case ClaseFallaEnvio.NoEnviado:
                case ClaseFallaEnvio.Excepcion:
                    return true;

                default:
                    // Classes not listed above use the catalogue's decision.
                    return soporteDelCatalogo;
            }
        }

        /// <summary>
        /// La falla fue un 403 con bloqueo de borde.
        /// </summary>
        public static bool EsRechazoDelServidor(ClaseFallaEnvio clase, int codigoHttp)
        {
            return clase == ClaseFallaEnvio.BloqueoBorde && codigoHttp == 403;
        }
        /// <summary>
        /// Por que no se pudo confirmar el envio de una nota credito antes de borrarla.
        /// </summary>
        public static CausaBorradoNotaCredito ClasificarBorradoNotaCredito(RespuestaSoenacModel respuesta)
        {
            if (respuesta == null)
                return CausaBorradoNotaCredito.SinConfirmar;

            if (FirmaRespuestaSoenac.EsRechazoDefinitivo(respuesta))
                return CausaBorradoNotaCredito.Rechazo;

            // 429 and 521 to 523 are the edge blocks that mean the server was unavailable; a 403
            // block falls to the next check instead.
            if (respuesta.ClaseFalla == ClaseFallaEnvio.BloqueoBorde &&
                (respuesta.CodigoHttp == 429 || (respuesta.CodigoHttp >= 521 && respuesta.CodigoHttp <= 523)))
                return CausaBorradoNotaCredito.ServidorNoDisponible;

            // These classes mean the note did not get through, in contrast to SinConfirmar, where
            // its fate is unknown.
            if (respuesta.ClaseFalla == ClaseFallaEnvio.ValidacionSoenac ||
                (respuesta.ClaseFalla == ClaseFallaEnvio.BloqueoBorde && respuesta.CodigoHttp == 403) ||
                respuesta.ClaseFalla == ClaseFallaEnvio.NoEnviado)
                return CausaBorradoNotaCredito.NoLlego;

            return CausaBorradoNotaCredito.SinConfirmar;
        }
        /// <summary>
        /// Si la falla pide revision cuando se repite: solo el 500 del origen.
        /// </summary>
        public static bool PideSoporteSiSeRepite(ClaseFallaEnvio clase, int codigoHttp)
        {
            return clase == ClaseFallaEnvio.Origen5xx && codigoHttp == 500;
        }
        /// <summary>
        /// La categoria de falla del servidor que corresponde a una excepcion de red, y el codigo HTTP si lo hubo.
        /// </summary>
        public static CategoriaFallaServidor CategoriaDeExcepcionDeRed(Exception ex, out int codigoHttp)
        {
            codigoHttp = 0;

            WebException excWeb = ex as WebException;
            if (excWeb != null)
            {
                HttpWebResponse objResp = excWeb.Response as HttpWebResponse;
                if (objResp != null)
                {
                    // La respuesta HTTP se cierra para liberar la conexion.
                    codigoHttp = (int)objResp.StatusCode;
                    try
                    {
                        objResp.Close();
                    }
                    catch (Exception exCierre)
                    {
                        // A failure to close is only logged; the classification goes on with the
                        // code already read.
                        LogBradavel.Escribir("WARN", "CategoriaDeExcepcionDeRed: no se pudo cerrar la respuesta HTTP " +
                            codigoHttp + ": " + exCierre.Message);
                    }
                    return CategoriaDeHttp(codigoHttp);
                }

                // With no HTTP response, statuses where the connection was open but the reply
                // never arrived count as timeout; all others, such as name or connection failures,
                // as no connection.
                switch (excWeb.Status)
                {
                    case WebExceptionStatus.ReceiveFailure:
                    case WebExceptionStatus.RequestCanceled:
                    case WebExceptionStatus.ConnectionClosed:
                    case WebExceptionStatus.KeepAliveFailure:
                    case WebExceptionStatus.Timeout:
                        return CategoriaFallaServidor.Timeout;
                    default:
                        return CategoriaFallaServidor.SinConexion;
                }
            }

            // An IOException is taken as a cut connection while reading, so it counts as timeout.
            if (ex is IOException)
                return CategoriaFallaServidor.Timeout;

            if (ex is JsonException)
                return CategoriaFallaServidor.Ilegible;

            return CategoriaFallaServidor.FallaLocal;
        }
    }
}
