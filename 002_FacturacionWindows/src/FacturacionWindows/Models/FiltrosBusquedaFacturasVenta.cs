using System;
using System.Collections.Generic;

namespace FacturacionWindows.Models
{
    /// <summary>
    /// Modelo para los filtros aplicados en la búsqueda de facturas de venta.
    /// </summary>
    public class FiltrosBusquedaFacturasVenta
    {
        /// <summary>Número exacto de factura a buscar</summary>
        public string NumeroExacto { get; set; }

        /// <summary>Fecha inicial del rango de búsqueda</summary>
        public DateTime? FechaInicial { get; set; }

        /// <summary>Fecha final del rango de búsqueda</summary>
        public DateTime? FechaFinal { get; set; }

        /// <summary>Fecha inicial de vencimiento</summary>
        public DateTime? FechaInicialVencimiento { get; set; }

        /// <summary>Fecha final de vencimiento</summary>
        public DateTime? FechaFinalVencimiento { get; set; }

        /// <summary>ID del cliente</summary>
        public int? IdCliente { get; set; }

        /// <summary>ID de la forma de pago</summary>
        public int? IdFormaPago { get; set; }

        /// <summary>ID del empleado que elaboró</summary>
        public int? IdEmpleadoElaboro { get; set; }

        /// <summary>Resoluciones de facturación seleccionadas; vacío equivale a todas</summary>
        public List<int> IdResoluciones { get; set; }

        /// <summary>True para anuladas, False para no anuladas, null para todas</summary>
        public bool? Anulado { get; set; }

        /// <summary>True para aceptadas por DIAN, False para no aceptadas, null para todas</summary>
        public bool? EstadoDian { get; set; }

        /// <summary>Total mínimo</summary>
        public decimal? TotalInicial { get; set; }

        /// <summary>Total máximo</summary>
        public decimal? TotalFinal { get; set; }
    }
}
