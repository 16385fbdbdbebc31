using System;
using System.Collections.Generic;
using Logica;

namespace FacturacionWindows.Utilidades
{
    // Si la respuesta válida de Soenac trae un CUFE que ya pertenece a otra factura, se reemplaza por una
    // respuesta de error marcada, para que el número duplicado no quede guardado como bueno. Si no se puede
    // consultar, la respuesta también se reemplaza, con una marca distinta.
    public static class GuardaCufeUnico
    {
        public const string MARCA_CUFE_DUPLICADO = "CUFE_DUPLICADO";

        public const string MARCA_CUFE_NO_VERIFICADO = "CUFE_NO_VERIFICADO";

        public static RespuestaSoenacModel ReemplazarSiDuplicado(RespuestaSoenacModel objRespuesta, int intIdFactura)
        {
            // Only a valid response with a non-blank uuid is checked. Null, invalid or uuid-less
            // responses are returned unchanged.
            if (objRespuesta == null || objRespuesta.is_valid != true || string.IsNullOrWhiteSpace(objRespuesta.uuid))
                return objRespuesta;

            int? intQueLoTiene;
            try
            {
                var objRepo = new FacturacionWindows.Repositories.SqlServerFacturaVentaBorradorRepository(null, null);
                intQueLoTiene = objRepo.ObtenerIdOtraFilaConUuid(objRespuesta.uuid, intIdFactura);
            }
            catch (Exception ex)
            {
                // No se pudo averiguar: no se presume ni único ni duplicado, se marca como no verificado.
                LogBradavel.Escribir("ERROR", "CUFE_NO_VERIFICADO: la factura Id " + intIdFactura +
                    " recibió el uuid " + objRespuesta.uuid + " y no se pudo consultar si ya existía: " + ex.Message);
                // Neither uuid nor number is carried into the replacement. Callers can tell this
                // case from a duplicate only by the mark in errors_messages.
                return RespuestaDeError(MARCA_CUFE_NO_VERIFICADO);
            }

            // A null result means no other row was found with this uuid, so the original response
            // stays.
            if (!intQueLoTiene.HasValue)
                return objRespuesta;

            LogBradavel.Escribir("ERROR", "CUFE_DUPLICADO: la factura Id " + intIdFactura +
                " recibió de Soenac el uuid " + objRespuesta.uuid + " que ya tiene la factura Id " +
                intQueLoTiene.Value + " (number devuelto: " + objRespuesta.number + ")");

            return RespuestaDeError(MARCA_CUFE_DUPLICADO);
        }

        /// <summary>
        /// is_valid is false so the response is treated like any rejection. The single message is
        /// the mark string and nothing else.
        /// </summary>
        private static RespuestaSoenacModel RespuestaDeError(string strMarca)
        {
            return new RespuestaSoenacModel
            {
                is_valid = false,
                errors_messages = new List<object> { strMarca }
            };
        }
    }
}
