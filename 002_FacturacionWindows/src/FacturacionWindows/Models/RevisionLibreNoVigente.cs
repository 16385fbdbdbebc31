using System.Collections.Generic;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// El desenlace de la revisión de un número libre que ya no está vigente.
    /// </summary>
    public class RevisionLibreNoVigente
    {
        /// <summary>
        /// Carries the outcome of one free-number review; most reference fields stay null depending
        /// on Desenlace.
        /// </summary>
        public NumeroLibre Libre { get; set; }
        public string Documento { get; set; }
        public DesenlaceLibreNoVigente Desenlace { get; set; }

        public CasoLibreEnDian Caso { get; set; }

        /// <summary>La última respuesta de la consulta.</summary>
        public ResultadoLogs UltimaRespuesta { get; set; }

        /// <summary>
        /// Las filas que ya cargaron el documento.
        /// </summary>
        public List<ReservaFacturaVenta> Tenedores { get; set; }

        public ReservaFacturaVenta Candidato { get; set; }

        public ReservaFacturaVenta Dueno { get; set; }

        public bool DuenoLoTomaLaRepesca { get; set; }

        public int? IdFacturaDeLaFamilia { get; set; }
        public string NumeroFacturaDeLaFamilia { get; set; }

        public int? IdFacturaPendiente { get; set; }
        public string NumeroFacturaPendiente { get; set; }

        /// <summary>
        /// La venta que ocupa la candidata.
        /// </summary>
        public VentaDelBorrador VentaDelCandidato { get; set; }

        /// <summary>
        /// Shows whether the recovery attempt adds to the number's Intentos counter.
        /// </summary>
        public bool RepescaCuentaIntento { get; set; }

        public ReservaFacturaVenta TenedorPosible { get; set; }

        public bool TenedorPosibleEsFactura { get; set; }

        public string EstadoRenglonActual { get; set; }
        public string Motivo { get; set; }
        public string DetalleRenglon { get; set; }

        /// <summary>Los Id que toma la repesca.</summary>
        public List<int> IdsQueLaRepescaToma { get; set; } = new List<int>();

        /// <summary>
        /// Starts as an empty list so callers can add rows without a null check.
        /// </summary>
        public List<ReservaFacturaVenta> QuedanParaF8 { get; set; } = new List<ReservaFacturaVenta>();
    }
}
