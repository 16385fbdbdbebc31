using System;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Comando para grabar un reembolso de nota crédito con medios de pago.
    /// Encapsula todos los parámetros necesarios sin acoplar a ningún formulario.
    /// </summary>
    public class ReembolsoNotaCreditoCommand
    {
        /// <summary>
        /// Carries everything needed to record a credit-note refund, so the caller does not depend
        /// on any form.
        /// </summary>
        public int IdNotaCredito { get; set; }
        public decimal Monto { get; set; }
        public int IdEmpresa { get; set; }
        public DateTime Fecha { get; set; }
        public int IdEmpleadoElaboro { get; set; }
        public int IdCliente { get; set; }
        public int IdCiudad { get; set; }
        public int IdUsuarioInserto { get; set; }
        /// <summary>
        /// Both user ids are filled in on insert so the audit columns are never empty.
        /// </summary>
        public int IdUsuarioModifico { get; set; }
        public string NumeroFactura { get; set; }
        public string NombreCliente { get; set; }
        public string NumeroNotaCredito { get; set; }
    }
}
