/*
 * Declares the set of menu entries as an enum nested in the partial FormBase class, so code refers
 * to it as FormBase.MenuItemActivo.
 */
namespace FacturacionWindows
{
    public partial class FormBase
    {
        /// <summary>
        /// Ítem del menú que la pantalla abierta marca con check.
        /// </summary>
        public enum MenuItemActivo
        {
            /// <summary>
            /// As the first member, Ninguno has value 0, so it is the default of any MenuItemActivo
            /// not yet assigned.
            /// </summary>
            Ninguno,
            BuscarFacturasVenta,
            BuscarComprobantesEgreso,
            BuscarNotasCredito,
            BuscarNominasElectronicas,
            BuscarDocumentosSoporte,
            ReportarCaja,
            ReportarVentas,
            IngresarFacturaVenta,
            IngresarComprobanteIngreso,
            IngresarComprobanteEgreso,
            IngresarNotaCredito,
            IngresarNomina,
            IngresarDocumentoSoporte,
            BuscarNumeraciones,
            GestionDispositivos,
            ParametrosSistema,
            /// <summary>
            /// ReportesVentas is a separate member from ReportarVentas, with its own value.
            /// </summary>
            ReportesVentas
        }
    }
}
