using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Restablecimiento del cambio de base de retención introducido por el Decreto 572 de 2025,
    /// tras la REVOCATORIA de su suspensión provisional por el
    /// Consejo de Estado (Sección Cuarta, Auto de Sala del 02/06/2026, exp.
    /// 11001-03-27-000-2025-00055-00 (30229) AC y acumulados), que revocó la suspensión del
    /// Auto Interlocutorio del 07/05/2026 y negó la medida cautelar. Efectos operativos
    /// desde el 01/07/2026. Restablece la base de retención por compras a 10 UVT
    /// ($523.740) tanto en la retención en ventas (ParametrosSistema.BaseRetenciones) como
    /// en las compras (TablaRetenciones.Base IdTipo 1 = ReteRenta e IdTipo 2 = ReteIVA).
    /// Contraparte de la M018. UVT 2026 = $52.374 · Base 10 UVT = 10 × 52.374 = $523.740.
    /// </summary>
    public class M019_RetencionesRestablecimientoDecreto572 : MigrationBase
    {
        /// <summary>
        /// This script mirrors M018 value for value. Any new column or IdTipo added to one script
        /// has to be added to the other, or switching between the two bases will leave some rows
        /// behind.
        /// </summary>
        public override int      Id          => 19;
        public override string   Nombre      => "Restablecimiento bases de retención por vigencia del Decreto 572 de 2025";
        public override string   Descripcion => "Restablece la base de retención por compras a 10 UVT ($523.740) tras la revocatoria de la suspensión del Decreto 572 de 2025 por el Consejo de Estado (Auto del 2 de junio de 2026, efectos desde el 1 de julio de 2026). Afecta ParametrosSistema.BaseRetenciones y TablaRetenciones IdTipo 1 (ReteRenta) e IdTipo 2 (ReteIVA). Contraparte de la M018.";
        public override DateTime FechaCreacion => new DateTime(2026, 6, 30);
        /// <summary>
        /// The backup is skipped because the script only rewrites known base amounts, which M018
        /// can write back.
        /// </summary>
        public override bool RequiereBackup    => false;

        /// <summary>
        /// 10 × 52.374 = 523.740. The same filters as M018 apply: every ParametrosSistema row is
        /// updated, and in TablaRetenciones only IdTipo 1 and 2 with Base &gt; 0. Base = 0 rows and
        /// IdTipo 3 keep their values.
        /// </summary>
        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════
-- M019: Restablecimiento de bases de retención - Decreto 572 de 2025 vigente
-- ═══════════════════════════════════════════════════════════════════════════
-- Normatividad aplicable:
-- • Consejo de Estado, Sección Cuarta, Auto de Sala del 02-06-2026
--   (exp. 11001-03-27-000-2025-00055-00 (30229) AC y acumulados): revoca la
--   suspensión de los arts. 2 a 8 del Decreto 572 de 2025 (Auto del 07-05-2026)
--   y niega la medida cautelar.
-- • Efectos operativos desde el 01-07-2026 (primer día del mes siguiente a la
--   ejecutoria). Hasta el 30-06-2026 rige el régimen anterior (M018).
-- • UVT 2026 = $52.374  ->  Base 10 UVT = 10 x 52.374 = $523.740
-- ═══════════════════════════════════════════════════════════════════════════

-- ───────────────────────────────────────────────────────────────────────────
-- SECCIÓN 1: RETENCIÓN EN VENTAS (ParametrosSistema)
-- ───────────────────────────────────────────────────────────────────────────
-- BaseRetenciones vuelve de 27 UVT ($1.414.098) a 10 UVT ($523.740).
-- ───────────────────────────────────────────────────────────────────────────

UPDATE [dbo].[ParametrosSistema]
SET [BaseRetenciones] = 523740;

PRINT 'M019: ParametrosSistema.BaseRetenciones actualizado a $523.740 (10 UVT).';

-- ───────────────────────────────────────────────────────────────────────────
-- SECCIÓN 2: RETENCIÓN EN COMPRAS (TablaRetenciones)
-- ───────────────────────────────────────────────────────────────────────────
-- IdTipo = 1 (ReteRenta) e IdTipo = 2 (ReteIVA): la base por compras vuelve
-- a 10 UVT ($523.740). Solo se tocan registros con Base > 0; los registros
-- con Base = 0 (proveedores siempre sujetos a retención) quedan intactos.
-- IdTipo = 3 (ReteICA) NO se modifica: es retención municipal.
-- ───────────────────────────────────────────────────────────────────────────

DECLARE @filas INT;

-- IdTipo = 1: ReteRenta
UPDATE [dbo].[TablaRetenciones]
SET [Base] = 523740,
    [IdUsuarioModifico] = 1,
    [FechaModifico] = GETDATE()
WHERE [IdTipo] = 1 AND [Base] > 0;

SET @filas = @@ROWCOUNT;
PRINT 'M019: TablaRetenciones IdTipo 1 (ReteRenta) - '
    + CAST(@filas AS VARCHAR(10))
    + ' registro(s) actualizado(s) a $523.740 (10 UVT).';

-- IdTipo = 2: ReteIVA
UPDATE [dbo].[TablaRetenciones]
SET [Base] = 523740,
    [IdUsuarioModifico] = 1,
    [FechaModifico] = GETDATE()
WHERE [IdTipo] = 2 AND [Base] > 0;

SET @filas = @@ROWCOUNT;
PRINT 'M019: TablaRetenciones IdTipo 2 (ReteIVA) - '
    + CAST(@filas AS VARCHAR(10))
    + ' registro(s) actualizado(s) a $523.740 (10 UVT).';

-- ═══════════════════════════════════════════════════════════════════════════
-- Fin de migración M019
-- ═══════════════════════════════════════════════════════════════════════════
";
    }
}
