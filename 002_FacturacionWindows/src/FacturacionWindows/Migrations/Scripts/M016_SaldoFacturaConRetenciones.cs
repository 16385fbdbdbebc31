/*
 * Rewrites the stored procedure dbo.ConsultarFacturasVenta in place by text substitution on its
 * own definition. All work is skipped when the retention expression is already present. Otherwise
 * the script raises a severity-16 error and returns if the procedure is missing or any of the
 * three expected fragments is absent, so an unexpected version is never altered. Three REPLACEs
 * subtract ReteIva, ReteIca and ReteRenta from TotalNeto in both the balance expression and the
 * @SaldoMayorA filter, and swap a zero threshold for 50. Two LIKE checks confirm the result before
 * sp_executesql runs it as ALTER PROCEDURE.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Corrige el cálculo del saldo en ConsultarFacturasVenta para que considere las retenciones
    /// de la factura (ReteIva, ReteIca, ReteRenta) al descontar abonos del TotalNeto,
    /// y en el filtro @SaldoMayorA, cuando se pasa cero, aplica un margen de 50 pesos
    /// por diferencias de redondeo.
    /// Aplica tanto a SaldoFactura como al WHERE ... >SaldoMayorA.
    /// </summary>
    public class M016_SaldoFacturaConRetenciones : MigrationBase
    {
        public override int Id => 16;
        public override string Nombre => "Saldo de CxC considera retenciones";
        public override string Descripcion => "Corrige el cálculo del saldo en ConsultarFacturasVenta para restar retenciones y aplica tolerancia de 50 pesos por redondeo.";
        public override DateTime FechaCreacion => new DateTime(2026, 4, 24);

        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M016: Saldo de CxC considera retenciones + tolerancia por redondeo
-- ═══════════════════════════════════════════════════════════════════════════════

-- ─────────────────────────────────────────────────────────────────────────────
-- Verificar si el cambio ya está aplicado
-- ─────────────────────────────────────────────────────────────────────────────

IF EXISTS (
    SELECT 1 FROM sys.sql_modules
    WHERE object_id = OBJECT_ID('dbo.ConsultarFacturasVenta')
    AND definition LIKE '%ISNULL(F.ReteIva,0) - ISNULL(F.ReteIca,0) - ISNULL(F.ReteRenta,0)%'
)
BEGIN
    PRINT 'SP ConsultarFacturasVenta ya tiene el cambio aplicado - se omite migración'
END
ELSE
BEGIN
    DECLARE @def NVARCHAR(MAX)

    SELECT @def = definition
    FROM sys.sql_modules
    WHERE object_id = OBJECT_ID('dbo.ConsultarFacturasVenta')

    IF @def IS NULL
    BEGIN
        RAISERROR('M016: No se encontró el SP dbo.ConsultarFacturasVenta en esta base de datos.', 16, 1)
        RETURN
    END

    -- ─────────────────────────────────────────────────────────────────────────
    -- Verificación defensiva: los 3 patrones esperados deben existir
    -- antes de tocar nada. Si algún cliente tiene una versión distinta del SP,
    -- la migración aborta sin alterar la definición.
    -- ─────────────────────────────────────────────────────────────────────────

    IF @def NOT LIKE '%case when F.Anulado=1 OR F.IdResolucion=101 then 0 else (F.TotalNeto+case when%'
    BEGIN
        RAISERROR('M016: No se encontró el patrón del cálculo de SaldoFactura. El SP tiene una versión inesperada, revisar manualmente.', 16, 1)
        RETURN
    END

    IF @def NOT LIKE '%and (case when F.Anulado=1 then 0 else (F.TotalNeto+case when%'
    BEGIN
        RAISERROR('M016: No se encontró el patrón del filtro @SaldoMayorA. El SP tiene una versión inesperada, revisar manualmente.', 16, 1)
        RETURN
    END

    IF @def NOT LIKE '%end) > ''''''+convert(varchar(20),@SaldoMayorA)+''''''''%'
    BEGIN
        RAISERROR('M016: No se encontró el patrón de la comparación @SaldoMayorA. El SP tiene una versión inesperada, revisar manualmente.', 16, 1)
        RETURN
    END

    -- ─────────────────────────────────────────────────────────────────────────
    -- Aplicar los REPLACEs quirúrgicos
    -- ─────────────────────────────────────────────────────────────────────────

    -- CREATE → ALTER (por si algún cliente tiene el SP como CREATE)
    SET @def = REPLACE(@def, 'CREATE PROCEDURE', 'ALTER PROCEDURE')

    -- Cambio 1: SaldoFactura - restar retenciones del TotalNeto
    SET @def = REPLACE(@def,
        'case when F.Anulado=1 OR F.IdResolucion=101 then 0 else (F.TotalNeto+case when',
        'case when F.Anulado=1 OR F.IdResolucion=101 then 0 else ((F.TotalNeto - ISNULL(F.ReteIva,0) - ISNULL(F.ReteIca,0) - ISNULL(F.ReteRenta,0))+case when'
    )

    -- Cambio 2a: Filtro @SaldoMayorA - restar retenciones del TotalNeto
    SET @def = REPLACE(@def,
        'and (case when F.Anulado=1 then 0 else (F.TotalNeto+case when',
        'and (case when F.Anulado=1 then 0 else ((F.TotalNeto - ISNULL(F.ReteIva,0) - ISNULL(F.ReteIca,0) - ISNULL(F.ReteRenta,0))+case when'
    )

    -- Cambio 2b: Filtro @SaldoMayorA - tolerancia de 50 pesos cuando @SaldoMayorA=0
    SET @def = REPLACE(@def,
        'end) > ''''''+convert(varchar(20),@SaldoMayorA)+''''''''',
        'end) > ''''''+convert(varchar(20),CASE WHEN @SaldoMayorA = 0 THEN 50 ELSE @SaldoMayorA END)+'''''''''
    )

    -- ─────────────────────────────────────────────────────────────────────────
    -- Verificación final: el texto objetivo debe haber quedado en la definición
    -- ─────────────────────────────────────────────────────────────────────────

    IF @def NOT LIKE '%ISNULL(F.ReteIva,0) - ISNULL(F.ReteIca,0) - ISNULL(F.ReteRenta,0)%'
    BEGIN
        RAISERROR('M016: Los REPLACEs de retenciones no produjeron el resultado esperado. No se alteró el SP.', 16, 1)
        RETURN
    END

    IF @def NOT LIKE '%CASE WHEN @SaldoMayorA = 0 THEN 50 ELSE @SaldoMayorA END%'
    BEGIN
        RAISERROR('M016: El REPLACE de tolerancia no produjo el resultado esperado. No se alteró el SP.', 16, 1)
        RETURN
    END

    -- ─────────────────────────────────────────────────────────────────────────
    -- Ejecutar el ALTER PROCEDURE
    -- ─────────────────────────────────────────────────────────────────────────

    EXEC sp_executesql @def
    PRINT 'SP ConsultarFacturasVenta actualizado: saldo considera retenciones + tolerancia 50 pesos por redondeo'
END

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M016
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
