using System;
using System.Data;

namespace FacturacionWindows.Utilidades
{
    /// <summary>
    /// Redondeo de la factura electrónica de contado: el total a pagar del documento es el total
    /// guardado de la venta (TotalNeto, ya redondeado en caja) y la diferencia con el total con
    /// impuestos va en payable_rounding_amount. Sirve solo para diferencias de redondeo (hasta 50
    /// pesos); cualquier otra diferencia deja el documento como estaba.
    /// </summary>
    public static class RedondeoFeContado
    {
        private const decimal MAXIMO_REDONDEO = 50m;

        public static void Aplicar(Logica.JSON_FE_SOENAC modelo, DataRow factura, DataTable detalle)
        {
            if (modelo?.legal_monetary_totals == null || factura == null) return;
            if (Convert.ToString(factura["IdFormaPago"]) != Convert.ToInt32(Enumeradores.FormasPago.Contado).ToString()) return;
            if (!factura.Table.Columns.Contains("TotalNeto") || factura["TotalNeto"] == DBNull.Value) return;
            decimal guardado = Convert.ToDecimal(factura["TotalNeto"]);
            decimal diferencia = guardado - modelo.legal_monetary_totals.tax_inclusive_amount;
            if (diferencia == 0 || Math.Abs(diferencia) > MAXIMO_REDONDEO) return;
            modelo.legal_monetary_totals.payable_rounding_amount = diferencia;
            modelo.legal_monetary_totals.payable_amount = guardado;
        }
    }
}
