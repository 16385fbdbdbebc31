/*
 * Writes one fixed withholding base into ParametrosSistema through the T-SQL returned by Script.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Migración 006: Actualiza BaseRetenciones para el año 2026
    /// Según Resolución DIAN 000238 de 2025 y Decreto 0572 de 2025
    /// Base de retención = 10 UVT × $52.374 = $523.740
    /// </summary>
    public class M006_ActualizarBaseRetenciones2026 : MigrationBase
    {
        public override int Id => 6;
        
        public override string Nombre => "Actualizar BaseRetenciones 2026";
        
        /// <summary>
        /// The amounts here are written by hand to match the script, so the two have to be kept in
        /// step.
        /// </summary>
        public override string Descripcion => "Actualiza BaseRetenciones a $523.740 (10 UVT × $52.374) según Resolución DIAN 000238 de 2025 y Decreto 0572 de 2025.";
        
        public override DateTime FechaCreacion => new DateTime(2026, 1, 27);

        /// <summary>
        /// The UPDATE has no WHERE, so every ParametrosSistema row gets the value, and repeating it
        /// leaves the same result. This column is separate from the Base values that M003 writes
        /// into TablaRetenciones, though it holds the same amount M003 sets for IdTipo 1.
        /// </summary>
        public override string Script => @"
            -- ═══════════════════════════════════════════════════════════════════════════════
            -- M006: Actualizar BaseRetenciones para el año 2026
            -- ═══════════════════════════════════════════════════════════════════════════════
            -- Normatividad:
            -- • Decreto 0572 de mayo 28 de 2025: Base de retención = 10 UVT
            -- • Resolución DIAN 000238 de diciembre 15 de 2025: UVT 2026 = $52.374
            -- 
            -- Cálculo: 10 UVT × $52.374 = $523.740
            -- ═══════════════════════════════════════════════════════════════════════════════

            UPDATE [dbo].[ParametrosSistema]
            SET [BaseRetenciones] = 523740;

            PRINT 'ParametrosSistema actualizado: BaseRetenciones = $523.740 (10 UVT 2026)';

            -- ═══════════════════════════════════════════════════════════════════════════════
            -- Fin de migración M006
            -- ═══════════════════════════════════════════════════════════════════════════════
        ";
    }
}
