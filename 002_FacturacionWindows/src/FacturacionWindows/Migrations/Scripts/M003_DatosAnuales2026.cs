/*
 * Sets the yearly payroll parameters and withholding bases through a fixed T-SQL script returned
 * by Script, while the other overrides only label it. The script runs its statements in order.
 * First, one UPDATE writes the minimum wage and transport allowance into every ParametrosSistema
 * row. Then two UPDATEs on TablaRetenciones replace the Base of rows in three IdTipo groups,
 * stamping user 1 and the current server time as the modifier.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// M003 - Actualización de datos anuales 2026.
    /// 
    /// Actualiza los valores que cambian cada año según la normatividad DIAN:
    /// - SalarioMinimoLegal: Decreto 1469 de 2025 → $1.750.905
    /// - AuxilioTransporteLegal: Decreto 1470 de 2025 → $249.095
    /// - Bases de Retención en la Fuente: Calculadas con UVT 2026 ($52.374)
    /// 
    /// Normatividad:
    /// - Decreto 1469 de 2025: Salario Mínimo Legal Mensual Vigente
    /// - Decreto 1470 de 2025: Auxilio de Transporte
    /// - Resolución DIAN 000238 de 2025: UVT para el año 2026 = $52.374
    /// </summary>
    public class M003_DatosAnuales2026 : MigrationBase
    {
        public override int Id => 3;

        public override string Nombre => "Actualización datos anuales 2026 - Nómina y Retenciones";

        /// <summary>
        /// The amounts in this text are copied by hand from the script below, so a change to a
        /// value in one place needs the same change in the other.
        /// </summary>
        public override string Descripcion => "Actualiza SalarioMinimoLegal ($1.750.905), AuxilioTransporteLegal ($249.095) y bases de retención en la fuente según UVT 2026 ($52.374): IdTipo 1 = $523.740 (10 UVT), IdTipo 2 y 3 = $1.204.602 (23 UVT).";

        public override DateTime FechaCreacion => new DateTime(2026, 1, 12);

        /// <summary>
        /// Running the script twice leaves the same amounts, because every SET writes a constant,
        /// but FechaModifico moves to the second run's time. The ParametrosSistema update has no
        /// WHERE, so it changes all rows. In TablaRetenciones only rows with Base above zero
        /// change: a row with IdTipo 1 and Base 0 keeps 0, a row with IdTipo 2 and Base 800000
        /// becomes 1204602, and rows of any other IdTipo are untouched. The PRINT lines are fixed
        /// text and appear even when no row matched.
        /// </summary>
        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════
-- M003: Actualización de datos anuales 2026
-- ═══════════════════════════════════════════════════════════════════════════
-- Normatividad aplicable:
-- • Decreto 1469 de 2025: Salario Mínimo Legal Mensual Vigente
-- • Decreto 1470 de 2025: Auxilio de Transporte
-- • Resolución DIAN 000238 de 2025: UVT para el año 2026 = $52.374
-- ═══════════════════════════════════════════════════════════════════════════

-- ───────────────────────────────────────────────────────────────────────────
-- SECCIÓN 1: PARÁMETROS DE NÓMINA ELECTRÓNICA
-- ───────────────────────────────────────────────────────────────────────────
-- Salario Mínimo 2026: $1.750.905 (Decreto 1469 de 2025)
-- Auxilio Transporte 2026: $249.095 (Decreto 1470 de 2025)
-- ───────────────────────────────────────────────────────────────────────────

UPDATE [dbo].[ParametrosSistema]
SET [SalarioMinimoLegal] = 1750905,
    [AuxilioTransporteLegal] = 249095;

PRINT 'ParametrosSistema actualizado: SalarioMinimoLegal = $1.750.905, AuxilioTransporteLegal = $249.095';

-- ───────────────────────────────────────────────────────────────────────────
-- SECCIÓN 2: BASES DE RETENCIÓN EN LA FUENTE
-- ───────────────────────────────────────────────────────────────────────────
-- UVT 2026: $52.374
-- Base 10 UVT = 52.374 × 10 = $523.740
-- Base 23 UVT = 52.374 × 23 = $1.204.602
-- 
-- IdTipo = 1: Compras y otros ingresos tributarios en general (10 UVT)
-- IdTipo = 2: Compras generales (23 UVT)
-- IdTipo = 3: Demás actividades comerciales (23 UVT)
-- 
-- Solo se actualizan registros con Base > 0 (los que tienen cuantía mínima)
-- ───────────────────────────────────────────────────────────────────────────

-- Base 10 UVT para IdTipo = 1
UPDATE [dbo].[TablaRetenciones]
SET [Base] = 523740,
    [IdUsuarioModifico] = 1,
    [FechaModifico] = GETDATE()
WHERE [IdTipo] = 1 AND [Base] > 0;

PRINT 'TablaRetenciones actualizado: Base = $523.740 para IdTipo = 1 (10 UVT)';

-- Base 23 UVT para IdTipo = 2 y 3
UPDATE [dbo].[TablaRetenciones]
SET [Base] = 1204602,
    [IdUsuarioModifico] = 1,
    [FechaModifico] = GETDATE()
WHERE [IdTipo] IN (2, 3) AND [Base] > 0;

PRINT 'TablaRetenciones actualizado: Base = $1.204.602 para IdTipo = 2 y 3 (23 UVT)';

-- ═══════════════════════════════════════════════════════════════════════════
-- Fin de migración M003
-- ═══════════════════════════════════════════════════════════════════════════
";
    }
}
