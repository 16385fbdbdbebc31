using Logica;
using FacturacionWindows.Utilidades;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// El resultado de un acceso a /logs.
    /// </summary>
    public class ResultadoLogs
    {
        /// <summary>
        /// El documento aceptado se puede reutilizar con el mismo número.
        /// </summary>
        public bool RecuperableConMismoNumero { get; set; }

        /// <summary>
        /// El JSON de aceptación confirmado para la recuperación.
        /// </summary>
        public string JsonConfirmadoRecuperacion { get; set; }

        /// <summary>
        /// Qué trajeron los logs.
        /// </summary>
        public EstadoLogs Estado { get; set; }

        public string Documento { get; set; }
        public RespuestaSoenacModel Entrada { get; set; }

        /// <summary>Cuántas entradas trajo /logs (para el diagnóstico).</summary>
        public int CantidadEntradas { get; set; }

        public int CodigoHttp { get; set; }
        public string EstadoWeb { get; set; }

        /// <summary>El inicio del cuerpo sin parsear.</summary>
        public string Cuerpo300 { get; set; }

        /// <summary>Descripción del estado, para el diagnóstico del panel.</summary>
        public string Motivo { get; set; }

        /// <summary>
        /// La respuesta solo difiere en la fecha y hora del documento.
        /// </summary>
        public bool SoloDifiereFechaHora { get; set; }

        /// <summary>
        /// El documento fue aceptado pero no pudo compararse con lo enviado.
        /// </summary>
        public bool AceptadoNoComparable { get; set; }

        /// <summary>
        /// Si la entrada pertenece a este envío.
        /// </summary>
        public bool EsDeEsteEnvio { get; set; }

        /// <summary>Lo que duró la llamada, para el diagnóstico.</summary>
        public long Milisegundos { get; set; }

        /// <summary>
        /// ¿Hubo alguna respuesta legible del servidor? Da igual si válida o no. No la hubo
        /// con SinConexion, Timeout ni RespuestaIlegible.
        /// </summary>
        public bool HuboRespuestaLegible => Estado != EstadoLogs.SinConexion && Estado != EstadoLogs.Timeout && Estado != EstadoLogs.RespuestaIlegible;
    }
}
