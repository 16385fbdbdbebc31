using FacturacionWindows.Services;
using FacturacionWindows.Utilidades;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Resultado de la confirmación de un número: el desenlace, el borrador y el documento
    /// fijados al entrar, cuántas consultas se hicieron y el resto del rastro técnico.
    /// </summary>
    public class ResultadoConfirmacionNumero
    {
        public DesenlaceNumero Desenlace { get; set; }

        // Lo que el servicio fija al entrar.
        public int IdBorrador { get; set; }
        public string NumeroBorrador { get; set; }
        public DateTime FechaBorrador { get; set; }
        public string Estado { get; set; }

        // Resolución, prefijo, número y documento, ya con el prefijo aplicado, tal como los
        // ve el usuario.
        public int IdResolucion { get; set; }
        public string Prefijo { get; set; }
        public int Numero { get; set; }
        public string Documento { get; set; }

        /// <summary>Desde el JSON conservado: no creó borrador ni consultó.</summary>
        public bool DesdeJson { get; set; }

        /// <summary>La numeración estaba vigente al consultar.</summary>
        public bool Vigente { get; set; }

        /// <summary>La numeración estaba inactiva al consultar.</summary>
        public bool NumeracionInactiva { get; set; }

        /// <summary>
        /// El identificador de la numeración ya no existe: la numeración se eliminó.
        /// </summary>
        public bool NumeracionNoExiste { get; set; }

        /// <summary>
        /// La clase de la falla de envío, para que los llamadores y los diagnósticos la lean
        /// de aquí en vez de reclasificar el motivo.
        /// </summary>
        public ClaseFallaEnvio Clase { get; set; }

        /// <summary>Cuántas veces consultó el servicio. Lo muestra el detalle técnico.</summary>
        public int Intentos { get; set; }

        /// <summary>Segundos transcurridos consultando esta vez.</summary>
        public int SegundosConsultando { get; set; }

        /// <summary>
        /// Si alguna consulta de esta llamada obtuvo respuesta legible del servidor.
        /// </summary>
        public bool AlgunaConsultaRespondio { get; set; }

        /// <summary>La última <see cref="ResultadoLogs"/> de la llamada.</summary>
        public ResultadoLogs UltimaRespuesta { get; set; }

        /// <summary>Descripción técnica del desenlace, con lo que se alcanzó a ver.</summary>
        public string Motivo { get; set; }

        /// <summary>
        /// La confirmación falló por un error propio y no por la respuesta del servidor.
        /// </summary>
        public bool ErrorAlConfirmar { get; set; }

        /// <summary>
        /// Segundos que aplican para reutilizar una aceptación sin empezar.
        /// </summary>
        public int SegundosParaReutilizar { get; set; }

        /// <summary>
        /// El número quedó libre: la fila se vio anulada.
        /// </summary>
        public bool LibreNacioAnulado { get; set; }

        /// <summary>
        /// El número quedó libre: se retiró tras los rechazos.
        /// </summary>
        public bool LibreRetiradoPorRechazos { get; set; }

        /// <summary>
        /// El borrador es más antiguo que los días que conserva /logs. Lo muestra el detalle técnico.
        /// </summary>
        public bool BorradorFueraDeLaVentanaDeLogs { get; set; }

        /// <summary>
        /// El número no está por debajo del próximo número de su numeración: no se libera.
        /// </summary>
        public bool NumeroRetenidoPorElContador { get; set; }

        /// <summary>
        /// Desenlace Aceptado de un borrador cuyo estado era Anulado.
        /// </summary>
        public bool AceptadoDeBorradorAnulado { get; set; }

        /// <summary>
        /// La aceptación corresponde a otro borrador que ya la tenía: documento duplicado.
        /// </summary>
        public bool VentaDuplicada { get; set; }

        /// <summary>
        /// La aceptación quedó ocupada y no se confirmó dentro del tope de espera.
        /// </summary>
        public bool OcupadoSinConcluir { get; set; }

        public bool DeLaRegla90 { get; set; }

        public bool EnValidacionTrasRegla90 { get; set; }

        public bool FilaEnValidacionTrasRegla90 { get; set; }

        public bool EnProcesoAclaradoEnDuda { get; set; }

        public bool EsRepesca { get; set; }

        public bool Consultado { get; set; }

        /// <summary>
        /// Minutos transcurridos desde el inserto de la fila.
        /// </summary>
        public int MinutosDesdeInserto
        {
            get;
            set;
        }

        /// <summary>
        /// Minutos que el documento lleva en vuelo.
        /// </summary>
        public int MinutosEnVuelo
        {
            get;
            set;
        }

        /// <summary>El número del comprobante leído de la fila.</summary>
        public string NumeroFactura
        {
            get;
            set;
        }

        /// <summary>El borrador dueño del documento aceptado; null en los demás desenlaces.</summary>
        public System.Nullable<int> IdDueno
        {
            get;
            set;
        }

        /// <summary>El número de borrador del dueño del documento aceptado.</summary>
        public string NumeroBorradorDueno
        {
            get;
            set;
        }

        public System.DateTime FechaDueno
        {
            get;
            set;
        }

        /// <summary>La fila del borrador dice que está ocupada.</summary>
        public bool FilaOcupada { get; set; }

        /// <summary>El borrador es raíz de su clave de confirmación.</summary>
        public bool FilaEsRaiz { get; set; }

        /// <summary>
        /// Vales de las filas descartadas que quedan por restituir: se exponen para que
        /// los llamadores los repongan en lugar de descartarlos en silencio.
        /// </summary>
        public List<ValeDeFactura> ValesPorRestituir { get; set; } = new List<ValeDeFactura>();

        /// <summary>
        /// El resultado de la promoción del borrador, si se ejecutó.
        /// </summary>
        public ResultadoPromocionBorrador Promocion { get; set; }

        /// <summary>
        /// Diagnóstico técnico del resultado: lo que el visor de errores muestra en el panel.
        /// </summary>
        public string DetalleTecnico()
        {
            // Only lines whose flag or value is set are added, so the panel grows with what the
            // confirmation actually saw; the result is trimmed at the end so no trailing newline
            // is left.
            var sb = new StringBuilder();
            sb.AppendLine("CONFIRMACIÓN DEL NÚMERO " + Documento);
            sb.AppendLine(TextosConfirmacionNumero.DescribirBorradorTecnico(NumeroBorrador, IdBorrador, FechaBorrador));
            // The state goes through EstadoReservaFactura.Normalizar before printing, so a raw or
            // differently written state still shows in one form.
            sb.AppendLine("Estado inicial: " + EstadoReservaFactura.Normalizar(Estado) + " | Clase de la falla: " + ClasesFallaEnvio.ACodigo(Clase));
            // Inactive alone prints as inactive; when Vigente is also false the line adds "vencida
            // o agotada", so the two flags together tell an inactive but valid numbering from one
            // that is past its date or range.
            if (NumeracionInactiva) sb.AppendLine("Numeración " + IdResolucion.ToString(CultureInfo.InvariantCulture) + " inactiva" + (Vigente ? "" : ", vencida o agotada"));

            // The elapsed seconds appear only when at least one query ran; with zero queries (for
            // example DesdeJson) the line ends at the count.
            sb.AppendLine("Desenlace: " + Desenlace + " | Consultas: " + Intentos.ToString(CultureInfo.InvariantCulture) + (Intentos > 0 ? " en " + SegundosConsultando.ToString(CultureInfo.InvariantCulture) + " s" : ""));
            // UltimaRespuesta is null when no query was made, so the whole block about the last
            // query is skipped.
            if (UltimaRespuesta != null)
            {
                sb.AppendLine("Última consulta: " + UltimaRespuesta.Estado + " | HTTP " + UltimaRespuesta.CodigoHttp.ToString(CultureInfo.InvariantCulture) + " | entradas " + UltimaRespuesta.CantidadEntradas.ToString(CultureInfo.InvariantCulture) + " | " + UltimaRespuesta.Milisegundos.ToString(CultureInfo.InvariantCulture) + " ms" + (string.IsNullOrEmpty(UltimaRespuesta.EstadoWeb) ? "" : " | " + UltimaRespuesta.EstadoWeb));
                if (!string.IsNullOrEmpty(UltimaRespuesta.Motivo)) sb.AppendLine("  " + UltimaRespuesta.Motivo);
            }

            if (!string.IsNullOrEmpty(Motivo)) sb.AppendLine("Motivo: " + Motivo);
            // The 30 in this text is fixed here and is not read from
            // BorradorFueraDeLaVentanaDeLogs; if the /logs window changes, this line has to change
            // with it.
            if (BorradorFueraDeLaVentanaDeLogs) sb.AppendLine("Borrador de hace más de " + 30.ToString(CultureInfo.InvariantCulture) + " días: /logs puede no conservar el documento (I-4)");
            if (NumeroRetenidoPorElContador) sb.AppendLine("El número no se liberó: no está por debajo del próximo número de su numeración (lo bajó un F2); la fila lo conserva hasta que el contador lo pase");
            // IdDueno has a value only for the accepted outcome, so the owner line shows only
            // then; FechaDueno is used only inside this branch.
            if (IdDueno.HasValue) sb.AppendLine("Dueño del documento aceptado: " + TextosConfirmacionNumero.DescribirBorradorTecnico(NumeroBorradorDueno, IdDueno.Value, FechaDueno));

            if (Promocion != null)
            {
                // A successful promotion prints OK and hides its Motivo; a failed one prints the
                // Motivo in its place.
                sb.AppendLine("Promoción: " + (Promocion.Promovido ? "OK" : Promocion.Motivo) + (string.IsNullOrEmpty(Promocion.Detalle) ? "" : " | " + Promocion.Detalle));
                foreach (var adv in Promocion.Advertencias) sb.AppendLine("  " + adv);
                // LineaCorreoNoEnviado already returns an empty string when there is no failed
                // e-mail; this check also keeps that empty case from adding an indented blank
                // line.
                if (Promocion.CorreoNoEnviado != null) sb.AppendLine("  " + Promocion.LineaCorreoNoEnviado());
                foreach (var id in Promocion.CopiasDescartadas) sb.AppendLine("  copia descartada (F): Id " + id.ToString(CultureInfo.InvariantCulture));
                foreach (var v in Promocion.ValesPorRestituir) sb.AppendLine("  vale por restituir: Id " + v.Id.ToString(CultureInfo.InvariantCulture) + " No. " + v.Numero + " (" + v.Relacion + ", copia Id " + v.IdFactura.ToString(CultureInfo.InvariantCulture) + ")");
            }
            // These vouchers are the ones from rows dropped by the confirmation itself, and they
            // print apart from Promocion.ValesPorRestituir; the same voucher is not expected in
            // both lists.
            foreach (var v in ValesPorRestituir) sb.AppendLine("Vale por restituir (fila descartada aquí): Id " + v.Id.ToString(CultureInfo.InvariantCulture) + " No. " + v.Numero + " (" + v.Relacion + ", fila Id " + v.IdFactura.ToString(CultureInfo.InvariantCulture) + ")");
            return sb.ToString().TrimEnd();
        }
    }
}
