/*
 * Sets the withholding base to 1,414,098, which is 27 times the UVT value of 52,374, in two tables
 * through one T-SQL script returned as a verbatim string. ParametrosSistema.BaseRetenciones is
 * overwritten in every row because its UPDATE has no WHERE clause. TablaRetenciones.Base is set
 * for IdTipo 1 and 2, and the audit columns are stamped with user 1 and the current server time.
 * M019 writes the same columns with 523,740, so whichever of the two ran last decides the stored
 * bases. No table or column existence check precedes the updates.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Reversión del cambio de base de retención introducido por el Decreto 572 de 2025,
    /// tras la suspensión provisional del Decreto 572 de 2025
    /// por el Consejo de Estado (proceso 30229, Auto Interlocutorio del 07/05/2026):
    /// se restablece la base de retención por compras a 27 UVT ($1.414.098) tanto en la
    /// retención en ventas (ParametrosSistema.BaseRetenciones) como en las compras
    /// (TablaRetenciones.Base IdTipo 1 = ReteRenta e IdTipo 2 = ReteIVA).
    /// UVT 2026 = $52.374 · Base 27 UVT = 27 × 52.374 = $1.414.098.
    /// </summary>
    public class M018_RetencionesSuspensionDecreto572 : MigrationBase
    {
        /// <summary>
        /// Id 18 pairs with Id 19 in M019, which writes the opposite amounts to the same columns.
        /// </summary>
        public override int      Id          => 18;
        public override string   Nombre      => "Reversión bases de retención por suspensión del Decreto 572 de 2025";
        /// <summary>
        /// Descripcion repeats the amount that is hardcoded three times in Script, so a change to
        /// the base must touch both for the recorded description to match what actually ran.
        /// </summary>
        public override string   Descripcion => "Restablece la base de retención por compras a 27 UVT ($1.414.098) tras la suspensión del Decreto 572 de 2025 por el Consejo de Estado (Comunicado DIAN 070 de 2026). Afecta ParametrosSistema.BaseRetenciones y TablaRetenciones IdTipo 1 (ReteRenta) e IdTipo 2 (ReteIVA).";
        public override DateTime FechaCreacion => new DateTime(2026, 5, 17);

        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════
-- M018: Reversión de bases de retención - Suspensión Decreto 572 de 2025
-- ═══════════════════════════════════════════════════════════════════════════
-- Normatividad aplicable:
-- • Consejo de Estado, Auto Interlocutorio del 07-05-2026 (proceso 30229):
--   suspende provisionalmente los arts. 2 a 8 del Decreto 572 de 2025.
-- • Comunicado de Prensa DIAN N.° 070 del 08-05-2026: a partir del 08-05-2026
--   se aplican las bases del Decreto 1625 de 2016 previas al Decreto 572.
-- • UVT 2026 = $52.374  ->  Base 27 UVT = 27 x 52.374 = $1.414.098
-- ═══════════════════════════════════════════════════════════════════════════

-- ───────────────────────────────────────────────────────────────────────────
-- SECCIÓN 1: RETENCIÓN EN VENTAS (ParametrosSistema)
-- ───────────────────────────────────────────────────────────────────────────
-- BaseRetenciones vuelve de 10 UVT ($523.740) a 27 UVT ($1.414.098).
-- ───────────────────────────────────────────────────────────────────────────

UPDATE [dbo].[ParametrosSistema]
SET [BaseRetenciones] = 1414098;

PRINT 'M018: ParametrosSistema.BaseRetenciones actualizado a $1.414.098 (27 UVT).';

-- ───────────────────────────────────────────────────────────────────────────
-- SECCIÓN 2: RETENCIÓN EN COMPRAS (TablaRetenciones)
-- ───────────────────────────────────────────────────────────────────────────
-- IdTipo = 1 (ReteRenta) e IdTipo = 2 (ReteIVA): la base por compras vuelve
-- a 27 UVT ($1.414.098). Solo se tocan registros con Base > 0; los registros
-- con Base = 0 (proveedores siempre sujetos a retención) quedan intactos.
-- IdTipo = 3 (ReteICA) NO se modifica: es retención municipal.
-- ───────────────────────────────────────────────────────────────────────────

DECLARE @filas INT;

-- IdTipo = 1: ReteRenta
UPDATE [dbo].[TablaRetenciones]
SET [Base] = 1414098,
    [IdUsuarioModifico] = 1,
    [FechaModifico] = GETDATE()
WHERE [IdTipo] = 1 AND [Base] > 0;

SET @filas = @@ROWCOUNT;
PRINT 'M018: TablaRetenciones IdTipo 1 (ReteRenta) - '
    + CAST(@filas AS VARCHAR(10))
    + ' registro(s) actualizado(s) a $1.414.098 (27 UVT).';

-- IdTipo = 2: ReteIVA
UPDATE [dbo].[TablaRetenciones]
SET [Base] = 1414098,
    [IdUsuarioModifico] = 1,
    [FechaModifico] = GETDATE()
WHERE [IdTipo] = 2 AND [Base] > 0;

SET @filas = @@ROWCOUNT;
PRINT 'M018: TablaRetenciones IdTipo 2 (ReteIVA) - '
    + CAST(@filas AS VARCHAR(10))
    + ' registro(s) actualizado(s) a $1.414.098 (27 UVT).';

-- ═══════════════════════════════════════════════════════════════════════════
-- Fin de migración M018
-- ═══════════════════════════════════════════════════════════════════════════
";
    }
}
