namespace FacturacionWindows.Repositories
{
    // Fragmentos SQL que definen el "saldo" de una factura de venta y sus notas.
    //
    // Esta clase es la fuente unica de esas formulas: basta con cambiar el calculo
    // aqui para que luego se propague en todos los reportes donde se use.
    //
    // IMPORTANTE: cada fragmento refiere a los alias fijos de las tablas FacturasVenta
    // (F), NotasDebito (ND), NotasCredito (NC), CIDetalle (CID), CI y CED. Los reportes
    // que usan estos fragmentos deben declarar exactamente esos alias.
    //
    // Ejemplo de uso:
    //   string sql = $@"SELECT ..., {SqlFragmentosFacturaVenta.SaldoFactura()} AS Saldo
    //                   FROM FacturasVenta F ...";
    internal static class SqlFragmentosFacturaVenta
    {
        // Condicion sargable del corte por fecha (corte dia completo).
        // Equivalente a CAST(campo AS DATE) <= @FechaCorte, pero sargable.
        internal const string CorteHastaFechaCorte = "< DATEADD(DAY, 1, @FechaCorte)";

        // Base de la venta: total de la factura descontadas las retenciones.
        internal const string BaseFactura = "(F.TotalNeto - ISNULL(F.ReteIva,0) - ISNULL(F.ReteIca,0) - ISNULL(F.ReteRenta,0))";

        // Condicion que detecta cotizaciones / documentos borrador: tipos 5 y 8 de
        // resolucion. Debe aplicarse PRIMERO y producir saldo 0 (son cotizaciones,
        // no facturas de venta).
        internal const string EsCotizacionOBorrador = "EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RES WHERE RES.Id = F.IdResolucion AND RES.Tipo IN (5, 8))";

        // ---- Sumas de notas / abonos asociados a la factura ----
        // corte (opcional): condicion de fecha de corte para esa tabla. Si se omite
        // no se aplica ningun filtro de fecha.

        // Notas debito (aumentan el saldo): total.
        internal static string SumaNotasDebitoFactura(string corte = null)
        {
            // ISNULL turns an empty set into 0, so an invoice with no debit notes adds nothing
            // instead of making the whole balance NULL. Voided notes are never counted.
            return $"(SELECT ISNULL(CAST(SUM(ND.Total) AS decimal(18,2)), 0) FROM NotasDebito ND WHERE ND.IdFactura = F.Id AND ND.Anulado = 0{Corte("ND", corte)})";
        }

        // Notas credito (descuentan el saldo): total - retenciones.
        internal static string SumaNotasCreditoNetasFactura(string corte = null)
        {
            // Credit notes subtract their net value, the same way BaseFactura nets the invoice.
            // Example: Total 200 with retentions 10, 5 and 5 takes 180 off the balance.
            return $"(SELECT ISNULL(CAST(SUM(NC.Total - NC.ReteIva - NC.ReteIca - NC.ReteRenta) AS decimal(18,2)), 0) FROM NotasCredito NC WHERE NC.IdFactura = F.Id AND NC.Anulado = 0{Corte("NC", corte)})";
        }

        // Abonos recibidos (descuentan el saldo).
        internal static string SumaAbonosFactura(string corte = null)
        {
            // The cut-off and the void check use the CI receipt header, not the detail row. A
            // receipt that is voided as a whole drops all its lines.
            return $"(SELECT ISNULL(CAST(SUM(CID.Valor) AS decimal(18,2)), 0) FROM CIDetalle CID INNER JOIN CI ON CI.Id = CID.IdCI WHERE CID.IdFactura = F.Id AND CI.Anulado = 0{Corte("CI", corte)})";
        }

        // Reembolsos entregados (suman al saldo).
        internal static string SumaReembolsosFactura(string corte = null)
        {
            // Refunds reach the invoice only through the credit note they pay out. They count only
            // while both the CE and that credit note are active, and they are cut off by the CE
            // date.
            return $"(SELECT ISNULL(CAST(SUM(CED.Valor) AS decimal(18,2)), 0) FROM CEDetalle CED INNER JOIN CE ON CE.Id = CED.IdCE INNER JOIN NotasCredito NC ON NC.Id = CE.IdNc WHERE NC.IdFactura = F.Id AND CE.Anulado = 0 AND NC.Anulado = 0{Corte("CE", corte)})";
        }

        // Saldo de la factura: base + notas debito - notas credito netas - abonos + reembolsos.
        // Las anuladas y las cotizaciones/borradores (tipos 5 y 8) se valoran en 0.
        internal static string SaldoFactura(string corte = null)
        {
            // The void and quotation test comes before any sum, so those documents read 0 even if
            // they have notes or payments. Example: base 915 + debit 100 - credit 180 - payments
            // 500 + refunds 50 = 385.
            return "CASE WHEN F.Anulado = 1 OR EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RES WHERE RES.Id = F.IdResolucion AND RES.Tipo IN (5, 8)) THEN 0 ELSE\r\n  "
                + BaseFactura + "\r\n  + "
                + SumaNotasDebitoFactura(corte) + "\r\n  - "
                + SumaNotasCreditoNetasFactura(corte) + "\r\n  - "
                + SumaAbonosFactura(corte) + "\r\n  + "
                + SumaReembolsosFactura(corte) + "\r\n  END";
        }

        // Condicion de fecha a aplicar sobre la tabla indicada por su alias.
        // corte es la condicion sargable completa (incluye el "< ..."),
        // por eso se concatena directamente despues del alias.
        private static string Corte(string alias, string corte)
        {
            // A null or empty corte means no date filter. Otherwise the text is pasted into the
            // SQL as is, so it must be a fixed fragment such as CorteHastaFechaCorte, and the
            // caller's query must supply @FechaCorte.
            return string.IsNullOrEmpty(corte) ? string.Empty : " AND " + alias + ".Fecha " + corte;
        }

        // Salto de linea con sangria para SQL multilinea.
        private const string SaltoDeLinea = "\r\n  ";
    }
}
