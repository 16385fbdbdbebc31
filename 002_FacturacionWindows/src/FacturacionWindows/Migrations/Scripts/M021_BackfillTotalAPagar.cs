using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Puebla <c>TotalAPagar</c> en los documentos de FacturasVenta donde está
    /// NULL, ya sea por edición o por ser anteriores a ago-2025.
    ///
    /// La fórmula es TotalAPagar = TotalNeto - ReteIva - ReteIca - ReteRenta;
    /// las retenciones nulas cuentan como 0.
    /// </summary>
    public class M021_BackfillTotalAPagar : MigrationBase
    {
        public override int      Id          => 21;
        public override string   Nombre      => "Backfill de TotalAPagar en FacturasVenta";
        public override string   Descripcion => "Puebla TotalAPagar (TotalNeto menos retenciones) en los documentos donde está NULL por edición o por ser anteriores a ago-2025.";
        public override DateTime FechaCreacion => new DateTime(2026, 7, 18);

        /// <summary>
        /// The COL_LENGTH check stops the script with an error if the column is absent, and the
        /// UPDATE never runs in that case. Missing withholdings count as 0, so with TotalNeto
        /// 1.000.000, ReteIva NULL, ReteIca 10.000 and ReteRenta 25.000 the result is 965.000. Rows
        /// with a NULL TotalNeto stay NULL. A rerun only fills rows that are still NULL.
        /// </summary>
        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M021: Backfill de TotalAPagar en FacturasVenta
-- ═══════════════════════════════════════════════════════════════════════════════

IF COL_LENGTH('dbo.FacturasVenta', 'TotalAPagar') IS NULL
BEGIN
    RAISERROR('M021: La columna TotalAPagar no existe en FacturasVenta. Revisar manualmente.', 16, 1)
    RETURN
END

-- Idempotente por el WHERE: las filas ya pobladas no se tocan y las que se
-- pueblan aquí dejan de cumplir la condición en una re-ejecución.
UPDATE dbo.FacturasVenta
SET TotalAPagar = TotalNeto - ISNULL(ReteIva, 0) - ISNULL(ReteIca, 0) - ISNULL(ReteRenta, 0)
WHERE TotalAPagar IS NULL
  AND TotalNeto IS NOT NULL

PRINT 'M021: TotalAPagar poblado en ' + CONVERT(varchar(20), @@ROWCOUNT) + ' documento(s).'

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M021
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
