/*
 * Declares the data-access contract for sale invoice drafts: a UUID check that leaves one invoice
 * out, reading an invoice summary and its reservation state, marking that state, promoting a draft
 * row, discarding copies of an origin invoice and listing an invoice's vouchers.
 */
using System;
using System.Collections.Generic;
using FacturacionWindows.Models;

namespace FacturacionWindows.Repositories
{
    /// <summary>
    /// Acceso a los borradores de factura de venta (lo implementa SqlServerFacturaVentaBorradorRepository).
    /// </summary>
    public interface IFacturaVentaBorradorRepository
    {
        bool ExisteOtraFilaConUuid(string uuid, int idFacturaExcluir);
        ResumenFacturaVenta ObtenerResumenFactura(int idFactura);
        ReservaFacturaVenta ObtenerEstadoReserva(int idFactura);
        /// <summary>
        /// respuestaCruda and numeroEsperado are optional and default to null, so a state can be
        /// marked with only the invoice, state, diagnostic and draft numbering.
        /// </summary>
        int MarcarEstadoReserva(int idFactura, string estado, string diagnostico, int idResolucionBorrador,
                                string respuestaCruda = null, int? numeroEsperado = null);
        ResultadoPromocionFila PromoverFilaSiSigueBorrador(int idFactura, int idResolucion, string prefijo, int numero, bool esFallaPropia, bool incrementarNumeracion, string uuid, string statusCode, string numeroDian, DateTime? issueDate, int? idUsuario, int minutosEnVuelo, int idResolucionBorrador);
        List<int> DescartarCopiasDelOrigen(int idResolucionBorrador, int idRaiz, int idFacturada, string documentoDelDueno);
        List<ValeDeFactura> ObtenerValesDeLaFactura(int idFactura);
    }
}
