/*
 * Flags a product as sold by weight when its Observaciones value is exactly "GRAMOS", matched
 * case-sensitively.
 */
using System;
using System.Data;

namespace FacturacionWindows
{
    public static class ProductoBalanzaHelper
    {
        private const string MARCA_GRAMOS = "GRAMOS";

        public static bool EsProductoBalanza(string observaciones)
        {
            return observaciones == MARCA_GRAMOS;
        }

        public static bool EsProductoBalanza(DataRow filaProducto)
        {
            if (filaProducto == null) return false;
            // A null row or a table without that column counts as not weighed.
            if (!filaProducto.Table.Columns.Contains("Observaciones")) return false;

            return EsProductoBalanza(filaProducto["Observaciones"].ToString());
        }
    }
}
