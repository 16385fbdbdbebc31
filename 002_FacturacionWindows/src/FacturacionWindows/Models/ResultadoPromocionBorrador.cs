using System;
using System.Collections.Generic;
using System.Globalization;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Número de filas que aporta una condición de la promoción.
    /// </summary>
    public class ResultadoPromocionFila
    {
        /// <summary>
        /// Number of rows affected by the condition; Motivo says why it stopped when the count is
        /// not the expected one.
        /// </summary>
        public int Filas { get; set; }
        public string Motivo { get; set; }

        /// <summary>
        /// El Id del borrador con el que colisionaba la clave al promover.
        /// </summary>
        public int? IdCopiaEnVuelo { get; set; }

        /// <summary>La instantánea del candado con que falló.</summary>
        public int? CodigoCandado { get; set; }
    }

    /// <summary>
    /// Resultado de promover un borrador Reservado a su factura.
    /// </summary>
    public class ResultadoPromocionBorrador
    {
        /// <summary>
        /// The lists are created here and their setters are private, so callers can add items but
        /// never get null or swap the list.
        /// </summary>
        public ResultadoPromocionBorrador()
        {
            Advertencias = new List<string>();
            CopiasDescartadas = new List<int>();
            // Vales que la fila descartada habría restituido.
            ValesPorRestituir = new List<ValeDeFactura>();
        }

        /// <summary>
        /// Las filas de comprobante que la promoción eliminó (copias del borrador).
        /// </summary>
        public List<int> CopiasDescartadas { get; private set; }

        /// <summary>Los vales que las copias descartadas tenían y que hay que restituir.</summary>
        public List<ValeDeFactura> ValesPorRestituir { get; private set; }

        public bool Promovido { get; set; }

        /// <summary>
        /// En qué condición se detuvo la promoción.
        /// </summary>
        public string Motivo { get; set; }

        public int IdFactura { get; set; }
        public string NumeroDefinitivo { get; set; }
        public string PdfBase64 { get; set; }
        public List<string> Advertencias { get; private set; }

        /// <summary>El desglose técnico para los logs y la ventana de diagnóstico.</summary>
        public string Detalle { get; set; }

        /// <summary>
        /// Una copia del mismo borrador todavía en vuelo que la promoción no pudo descartar.
        /// Null si no la hubo.
        /// </summary>
        public int? IdCopiaEnVuelo { get; set; }

        /// <summary>La instantánea del candado con que las copias seguían en vuelo. Null si no la hubo.</summary>
        public int? CodigoCandado { get; set; }

        /// <summary>
        /// La generación del PDF y el correo del cliente se difirieron a su propia tarea.
        /// </summary>
        public bool PdfYCorreoDiferidos { get; set; }

        /// <summary>El resultado del correo al cliente cuando no se envió.</summary>
        public ResultadoCorreoCliente CorreoNoEnviado { get; set; }

        public bool CorreoEnviado { get; set; }

        /// <summary>
        /// La línea del correo no enviado para el detalle técnico.
        /// </summary>
        public string LineaCorreoNoEnviado()
        {
            if (CorreoNoEnviado == null) return "";
            string c = CorreoNoEnviado.Categoria.ToString();
            // The closing parenthesis goes in both branches so the text stays balanced, e.g.
            // "(Timeout)" or "(Rechazo, HTTP 550)".
            string http = CorreoNoEnviado.CodigoHttp > 0
                ? ", HTTP " + CorreoNoEnviado.CodigoHttp.ToString(CultureInfo.InvariantCulture) + ")"
                : ")";
            return "Correo al cliente: no enviado (" + c + http;
        }
    }

    /// <summary>
    /// Un borrador cuya promoción quedó pendiente, con lo necesario para completarla
    /// (PDF y correo incluidos).
    /// </summary>
    public class PromocionPendiente
    {
        public int IdFactura { get; set; }

        /// <summary>
        /// El número que la promoción efectiva dejó.
        /// </summary>
        public string NumeroDefinitivo { get; set; }

        /// <summary>Para buscar la fila al refrescar y para la ventana.</summary>
        public string NumeroBorrador { get; set; }

        public DateTime FechaInserto { get; set; }

        public int? IdCliente { get; set; }

        public string Uuid { get; set; }

        public bool GenerarPdf { get; set; }

        public bool EnviarCorreo { get; set; }

        /// <summary>La pendiente viene de la revisión.</summary>
        public bool DeLaRevision { get; set; }
    }

    /// <summary>
    /// Las promociones diferidas pendientes de aplicar.
    /// </summary>
    public class PromocionesDiferidas
    {
        public PromocionesDiferidas()
        {
            Pendientes = new List<PromocionPendiente>();
        }

        /// <summary>Los borradores con promoción pendiente.</summary>
        public List<PromocionPendiente> Pendientes { get; private set; }

        /// <summary>¿Quedó algún borrador pendiente?</summary>
        public bool HayPendientes => Pendientes.Count > 0;

        /// <summary>
        /// Cierra el diferimiento.
        /// </summary>
        public void Cerrar()
        {
            FacturacionWindows.Services.PromocionBorradorService.CerrarDiferimiento(this);
        }
    }
}
