using FacturacionWindows.Models;
using FacturacionWindows.Utilidades;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Resultado del arbitraje de un documento con código 90 (la DIAN reportó que ya existe con un CUFE que no
    /// coincide).
    /// </summary>
    public class ResultadoArbitrajeRegla90
    {
        /// <summary>
        /// The lists and the log are created here and have private setters, so DetalleTecnico can
        /// iterate them without null checks.
        /// </summary>
        public ResultadoArbitrajeRegla90()
        {
            AvisosAntesDelReintento = new List<AvisoPosterior>();
            AvisosPosteriores = new List<AvisoPosterior>();
            ValesPorRestituir = new List<ValeDeFactura>();
            Bitacora = new StringBuilder();
        }

        /// <summary>Desenlace del arbitraje.</summary>
        public DesenlaceRegla90 Desenlace { get; set; }

        /// <summary>Id de la venta que se está enviando.</summary>
        public int IdVentaNueva { get; set; }

        /// <summary>Raíz Id de la venta que se está enviando.</summary>
        public int RaizVentaNueva { get; set; }

        public string Documento { get; set; }

        /// <summary>CUFE que la DIAN dice tener bajo este documento.</summary>
        public string CufeDian { get; set; }

        /// <summary>El número es el propio de la venta en curso.</summary>
        public bool EsSuPropioNumero { get; set; }

        /// <summary>Filas que reclaman el número del documento.</summary>
        public int CantidadTenedores { get; set; }

        /// <summary>Fila identificada como dueña del documento.</summary>
        public int? IdDueno { get; set; }
        public string NumeroBorradorDueno { get; set; }
        public DateTime FechaDueno { get; set; }
        public string NumeroFacturaDueno { get; set; }

        /// <summary>Fila de la factura que registró la venta.</summary>
        public int? IdFilaFacturada { get; set; }

        /// <summary>El dueño es otra fila de la misma familia del número.</summary>
        public bool DuenoDeLaMismaFamilia { get; set; }

        /// <summary>El dueño no completó su trámite.</summary>
        public bool DuenoEnVuelo { get; set; }

        public bool AjenoProbado { get; set; }

        /// <summary>Otro envío lleva el documento sin haber concluido.</summary>
        public bool OcupadoSinConcluir { get; set; }
        /// <summary>El envío que lleva el documento sin concluir es de OTRA caja, no este envío interrumpido.</summary>
        internal bool SinConcluirPorOtraCaja { get; set; }

        /// <summary>No se soltó el número: no hubo respuesta legible de /logs.</summary>
        public bool SinRespuestaAntesDeSoltar { get; set; }

        /// <summary>No se soltó el número: la DIAN valida el documento de este mismo envío.</summary>
        public bool EnValidacionDeEsteEnvio { get; set; }

        /// <summary>No se soltó el número: la DIAN respondió sobre este mismo envío sin un estado concluyente.</summary>
        public bool PendienteDeEsteEnvioAntesDeSoltar { get; set; }

        /// <summary>Resultado de la promoción del borrador, si la hubo.</summary>
        public ResultadoPromocionBorrador Promocion { get; set; }

        /// <summary>Última respuesta de la consulta.</summary>
        public ResultadoLogs UltimaRespuesta { get; set; }

        public string Motivo { get; set; }

        /// <summary>Avisos anteriores al reintento.</summary>
        public List<AvisoPosterior> AvisosAntesDelReintento { get; private set; }
        /// <summary>Avisos posteriores.</summary>
        public List<AvisoPosterior> AvisosPosteriores { get; private set; }

        public List<ValeDeFactura> ValesPorRestituir { get; private set; }
        public StringBuilder Bitacora { get; private set; }

        /// <summary>
        /// Detalle técnico del arbitraje: venta, consulta, dueño, desenlace, promoción, vales por restituir y
        /// bitácora.
        /// </summary>
        public string DetalleTecnico()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ARBITRAJE DE LA REGLA 90 SOBRE " + Documento);
            // Ids are formatted with InvariantCulture so they print without group separators.
            sb.AppendLine("Venta nueva: Id " + IdVentaNueva.ToString(CultureInfo.InvariantCulture) +
                          " (raíz Id " + RaizVentaNueva.ToString(CultureInfo.InvariantCulture) + ") | tenedores del número: " +
                          CantidadTenedores.ToString(CultureInfo.InvariantCulture) + " | es su propio número: " +
                          (EsSuPropioNumero ? "sí" : "no"));
            if (!String.IsNullOrEmpty(CufeDian)) sb.AppendLine("CUFE que la DIAN dice tener: " + CufeDian);
            if (UltimaRespuesta != null) sb.AppendLine("Consulta: " + TextosConfirmacionNumero.DescribirRespuesta(UltimaRespuesta));
            if (IdDueno.HasValue) sb.AppendLine("Dueño identificado: " + TextosConfirmacionNumero.DescribirBorradorTecnico(
                NumeroBorradorDueno, IdDueno.Value, FechaDueno, (int?)null) +
                (String.IsNullOrEmpty(NumeroFacturaDueno) ? "" : " -> " + NumeroFacturaDueno));
            // The invoice number is shown unless the sale was accepted and the billed row is not
            // the new sale itself.
            if (IdFilaFacturada.HasValue) sb.AppendLine("Factura que registró la venta: " +
                (!String.IsNullOrEmpty(NumeroFacturaDueno) && (Desenlace != DesenlaceRegla90.VentaNuevaAceptada || IdFilaFacturada.Value == IdVentaNueva)
                    ? NumeroFacturaDueno + " · " : "") + TextosConfirmacionNumero.LineaIdFila(IdFilaFacturada.Value));
            // "(sin concluir)" is added only to the Ocupado outcome, even when OcupadoSinConcluir
            // is set with another outcome.
            sb.AppendLine("Desenlace: " + Desenlace.ToString() + (Desenlace == DesenlaceRegla90.Ocupado && OcupadoSinConcluir ? " (sin concluir)" : "") +
                          (String.IsNullOrEmpty(Motivo) ? "" : " | " + Motivo));
            if (SinRespuestaAntesDeSoltar) sb.AppendLine("No se soltó el número: sin respuesta legible de /logs");
            if (EnValidacionDeEsteEnvio) sb.AppendLine("No se soltó el número: la DIAN valida el documento de este mismo envío");
            if (PendienteDeEsteEnvioAntesDeSoltar) sb.AppendLine("No se soltó el número: la DIAN respondió sobre este mismo envío sin un estado concluyente");

            if (Promocion != null)
            {
                sb.AppendLine("Promoción: " + (Promocion.Promovido ? "OK " + Promocion.NumeroDefinitivo : Promocion.Motivo) +
                              (String.IsNullOrEmpty(Promocion.Detalle) ? "" : " | " + Promocion.Detalle));
                // When Promocion is set, its collections are iterated without null checks.
                foreach (string av in Promocion.Advertencias) sb.AppendLine("  " + av);
                if (Promocion.CorreoNoEnviado != null) sb.AppendLine("  " + Promocion.LineaCorreoNoEnviado());
                foreach (int idCopia in Promocion.CopiasDescartadas) sb.AppendLine("  copia descartada: Id " +
                    idCopia.ToString(CultureInfo.InvariantCulture));
                foreach (ValeDeFactura v in Promocion.ValesPorRestituir) sb.AppendLine("  vale por restituir: Id " +
                    v.Id.ToString(CultureInfo.InvariantCulture) + " No. " + v.Numero + " (" + v.Relacion + ", copia Id " +
                    v.IdFactura.ToString(CultureInfo.InvariantCulture) + ")");
            }
            foreach (ValeDeFactura v in ValesPorRestituir) sb.AppendLine("Vale por restituir: Id " +
                v.Id.ToString(CultureInfo.InvariantCulture) + " No. " + v.Numero + " (" + v.Relacion + ")");
            // The log is appended as is, last. TrimEnd then removes the trailing newline left by
            // AppendLine.
            if (Bitacora.Length > 0) sb.Append(Bitacora);
            return sb.ToString().TrimEnd();
        }
    }
}
