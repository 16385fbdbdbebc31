using System;
using System.Collections.Generic;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Comando para crear una nota crédito manual con líneas personalizadas
    /// </summary>
    public class NotaCreditoManualCommand
    {
        /// <summary>ID de la factura a la que se aplica la nota crédito</summary>
        public int IdFactura { get; set; }

        /// <summary>Fecha de la nota crédito</summary>
        public DateTime Fecha { get; set; }

        /// <summary>ID del empleado que elaboró</summary>
        public int IdEmpleadoElaboro { get; set; }

        /// <summary>ID del empleado que revisó (opcional).</summary>
        public int? IdEmpleadoReviso { get; set; }

        /// <summary>ID del empleado que aprobó (opcional).</summary>
        public int? IdEmpleadoAprobo { get; set; }

        /// <summary>ID del empleado que contabilizó (opcional).</summary>
        public int? IdEmpleadoContabilizo { get; set; }

        /// <summary>Observaciones de la nota crédito</summary>
        public string Observaciones { get; set; }

        /// <summary>Total de la nota crédito (suma de líneas)</summary>
        public decimal Total { get; set; }

        /// <summary>ID del usuario que crea la nota crédito</summary>
        public int IdUsuario { get; set; }

        /// <summary>Bloque técnico compartido con Kardex para cambiar a anulada la factura reemplazada parcialmente.</summary>
        public string TextoFacturaKardex { get; set; }

        /// <summary>Empresa vigente usada por el reembolso del excedente.</summary>
        public int IdEmpresa { get; set; }

        /// <summary>Ciudad vigente usada por el comprobante de egreso.</summary>
        public int IdCiudad { get; set; }

        /// <summary>Empleado que elabora y contabiliza el comprobante de egreso del excedente.</summary>
        public int IdEmpleadoComprobanteEgreso { get; set; }

        /// <summary>Monto confirmado por la vendedora. Si al guardar difiere, se bloquea para nuevo cálculo.</summary>
        public decimal ExcedenteConfirmado { get; set; }

        /// <summary>Líneas de la nota crédito</summary>
        public List<NotaCreditoManualLinea> Lineas { get; set; }

        /// <summary>
        /// Starts with an empty list so callers can add lines without first checking for null.
        /// </summary>
        public NotaCreditoManualCommand()
        {
            Lineas = new List<NotaCreditoManualLinea>();
        }
    }

    /// <summary>
    /// Línea de nota crédito manual
    /// </summary>
    public class NotaCreditoManualLinea
    {
        /// <summary>Índice en la grilla para correlacionar las líneas generadas</summary>
        public int Posicion { get; set; }

        /// <summary>Concepto o descripción de la línea</summary>
        public string Concepto { get; set; }

        /// <summary>Valor monetario sin signo; el signo se aplica durante el guardado.</summary>
        public decimal Valor { get; set; }

        /// <summary>Indica si la línea actualiza existencias</summary>
        public bool MovProductos { get; set; }

        /// <summary>ID del detalle de factura original (si aplica)</summary>
        public int? IdFacturasVentaDetalle { get; set; }

        /// <summary>ID del producto (si aplica)</summary>
        public int? IdProducto { get; set; }

        /// <summary>Cantidad para productos</summary>
        public decimal? Cantidad { get; set; }
    }

    /// <summary>
    /// Estado operativo de la factura original antes de crear una nota crédito.
    /// Distinto de StatusList: este reconoce el estado interno anulado=-1.
    /// </summary>
    public class EstadoFacturaParaNotaCredito
    {
        /// <summary>
        /// Snapshot of the original invoice that credit note calculations are based on.
        /// </summary>
        public int IdFactura { get; set; }
        public string Numero { get; set; }
        public int IdCliente { get; set; }
        public string NombreCliente { get; set; }
        public bool Anulado { get; set; }
        /// <summary>Documento marcado como cotización u orden de producción.</summary>
        public bool EsCotizacionOBorrador { get; set; }
        /// <summary>Resoluciones.TipoResolucion de la factura; -1 si no se conoce.</summary>
        public int TipoResolucion { get; set; }
        public string StatusCode { get; set; }
        /// <summary>El total de la grilla FacturasVenta ya incluye IVA e impoconsumo.</summary>
        public decimal TotalNeto { get; set; }
        public decimal TotalIva { get; set; }
        public decimal TotalImpuestoConsumo { get; set; }
        /// <summary>Recargo UPC adicional de la factura.</summary>
        public decimal TotalImpuestoSaludable { get; set; }
        /// <summary>
        /// Removes every tax from the gross total. For example, a total of 119 with 19 of VAT gives
        /// a subtotal of 100.
        /// </summary>
        public decimal SubtotalFactura {
            get { return TotalNeto - TotalIva - TotalImpuestoConsumo - TotalImpuestoSaludable; }
        }

        // Retenciones de la factura original. SaldoFacturaEncabezado ya las ha
        // descontado; por eso para “lo que quedó en la factura” se restauran.
        public decimal ReteIva { get; set; }
        public decimal ReteIca { get; set; }
        public decimal ReteRenta { get; set; }

        // Retenciones ya reversadas por notas crédito exitosas anteriores.
        public decimal ReteIvaNotasCreditoPrevias { get; set; }
        public decimal ReteIcaNotasCreditoPrevias { get; set; }
        public decimal ReteRentaNotasCreditoPrevias { get; set; }

        /// <summary>Lo que todavía queda en la factura; nunca puede ser negativo.</summary>
        public decimal RemanenteReteIva {
            // Limited at zero so that previous notes which reversed more than the original
            // retention never produce a negative remainder.
            get { return Math.Max(0m, ReteIva - ReteIvaNotasCreditoPrevias); }
        }
        public decimal RemanenteReteIca {
            get { return Math.Max(0m, ReteIca - ReteIcaNotasCreditoPrevias); }
        }
        public decimal RemanenteReteRenta {
            get { return Math.Max(0m, ReteRenta - ReteRentaNotasCreditoPrevias); }
        }
        public decimal SumaNotasDebito { get; set; }

        /// <summary>Valor bruto de las notas crédito exitosas anteriores.</summary>
        public decimal SumaNotasCreditoBrutas { get; set; }
        /// <summary>Base bruta todavía reconocida después de las notas previas. No es el
        /// saldo final de la factura.</summary>
        public decimal NetoVigente {
            // The gross base still in force after earlier notes. For example, a total of 1000 plus
            // 50 in debit notes minus 200 in credit notes gives 850.
            get { return TotalNeto + SumaNotasDebito - SumaNotasCreditoBrutas; }
        }
        /// <summary>Base aplicable para un nuevo cálculo, considerando las retenciones que
        /// estaban incluidas en el total pero ya quedaron absorbidas por notas previas.</summary>
        public decimal NetoPendiente {
            get {
                // Retentions included in previous credit notes are added back to those notes. For
                // example, total 1000, ReteIva 10, ReteIca 0, ReteRenta 0, no debit notes, and
                // previous credit notes of 200 with 10 of retention give 1000 − 10 − (200 − 10) =
                // 800.
                return TotalNeto - ReteIva - ReteIca - ReteRenta +
                       SumaNotasDebito - (SumaNotasCreditoBrutas -
                           ReteIvaNotasCreditoPrevias - ReteIcaNotasCreditoPrevias -
                           ReteRentaNotasCreditoPrevias);
            }
        }
        public decimal SaldoFactura { get; set; }
        /// <summary>
        /// A negative saldo, such as from an overpayment, shows as zero pending.
        /// </summary>
        public decimal SaldoPendiente { get { return Math.Max(0m, SaldoFactura); } }

        /// <summary>Pagos reales registrados en la operación original.</summary>
        public decimal SumaAbonos { get; set; }

        /// <summary>Reembolsos exitosos ya realizados por notas crédito anteriores.</summary>
        public decimal SumaReembolsosPrevios { get; set; }

        /// <summary>Dinero efectivamente recibido y todavía no reembolsado.</summary>
        public decimal PlataRecibida {
            // This can be negative if previous refunds exceed the recorded payments. Unlike the
            // other remainders, it is not limited at zero.
            get { return SumaAbonos - SumaReembolsosPrevios; }
        }

        public Dictionary<int, DetalleFacturaParaNotaCredito> Detalles { get; set; }

        public EstadoFacturaParaNotaCredito()
        {
            Detalles = new Dictionary<int, DetalleFacturaParaNotaCredito>();
            StatusCode = string.Empty;
            // -1 means the resolution type is unknown until it has been loaded.
            TipoResolucion = -1;
        }
    }
    public class DetalleFacturaParaNotaCredito
    {
        public int Id { get; set; }
        public decimal Cantidad { get; set; }
        public decimal ValorIva { get; set; }
        public decimal ValorImpuestoConsumo { get; set; }
        public decimal ValorImpuestoSaludable { get; set; }
    }

    /// <summary>
    /// Resultado del cálculo de una nota crédito manual
    /// </summary>
    public class CalculoNotaCreditoManual
    {
        public string MensajeBloqueo { get; set; }
        /// <summary>Causa técnica sólo en la salida de diagnóstico; el mensaje ciudadano no se divide.</summary>
        public string DetalleTecnicoBloqueo { get; set; }
        /// <summary>
        /// Any non-empty block message blocks the note. DetalleTecnicoBloqueo alone does not.
        /// </summary>
        public bool Bloqueada { get { return !string.IsNullOrEmpty(MensajeBloqueo); } }

        /// <summary>Neto reconocido antes de este cálculo. NO es saldo.</summary>
        public decimal NetoVigente { get; set; }

        /// <summary>Lo que realmente se le debe al cliente hoy. Es el tope del reembolso.</summary>
        public decimal SaldoPendiente { get; set; }

        public decimal SumaAbonos { get; set; }
        public decimal SumaReembolsosPrevios { get; set; }

        /// <summary>Plata efectivamente recibida y no reembolsada todavía.</summary>
        public decimal PlataRecibida { get; set; }

        public decimal IvaNotaCredito { get; set; }
        public decimal ImpoconsumoNotaCredito { get; set; }
        public decimal SaludableNotaCredito { get; set; }
        public decimal SubtotalNotaCredito { get; set; }
        public decimal ReteIva { get; set; }
        public decimal ReteIca { get; set; }
        public decimal ReteRenta { get; set; }
        public decimal TotalRetenciones { get { return ReteIva + ReteIca + ReteRenta; } }

        /// <summary>Valor neto de la nota crédito.</summary>
        public decimal NotaCreditoNeta { get; set; }

        /// <summary>Valor que no pudo ser absorbido para reembolsarse dentro del límite del saldo.</summary>
        public decimal Excedente { get; set; }
        public bool HayLineasPorConcepto { get; set; }
        public List<string> DetalleCalculo { get; set; }

        public CalculoNotaCreditoManual()
        {
            DetalleCalculo = new List<string>();
        }
    }

    /// <summary>
    /// Resultado de la creación de una nota crédito manual
    /// </summary>
    public class NotaCreditoManualResult
    {
        /// <summary>ID de la nota crédito creada</summary>
        public int IdNotaCredito { get; set; }

        /// <summary>Número de la nota crédito</summary>
        public string Numero { get; set; }

        /// <summary>Datos del comprobante de egreso; vacío si no fue creado.</summary>
        public ReembolsoNotaCreditoResult Reembolso { get; set; }
        public CalculoNotaCreditoManual Calculo { get; set; }

        /// <summary>Número de la factura original para mensajes y correo.</summary>
        public string NumeroFactura { get; set; }

        /// <summary>TipoResolucion de la factura original.</summary>
        public int TipoResolucion { get; set; }

        /// <summary>Estado DIAN de la factura original antes de aplicar esta NC.</summary>
        public string StatusCodeFactura { get; set; }

        public NotaCreditoManualResult() {
            // Refund is never null. An IdCe of 0 with an amount of 0 means no expense voucher was
            // created.
            Reembolso = new ReembolsoNotaCreditoResult { IdCe = 0, Numero = null, Monto = 0m };
        }
    }
}
