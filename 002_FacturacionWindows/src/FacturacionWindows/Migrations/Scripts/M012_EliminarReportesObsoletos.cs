/*
 * Deletes every row of dbo.Reportes whose Tipo ends in '-NA' and prints how many went. A second
 * run finds nothing to delete, so it only takes the message branch for zero rows and changes no
 * data.
 */
namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Elimina los reportes obsoletos con Tipo en formato '-NA'.
    /// Estos registros ya no se utilizan.
    /// </summary>
    public class M012_EliminarReportesObsoletos : MigrationBase
    {
        public override int Id => 12;
        public override string Nombre => "Eliminar reportes obsoletos";
        public override string Descripcion => "Elimina todos los reportes con Tipo '-NA' de dbo.Reportes ya que no se utilizan.";
        public override System.DateTime FechaCreacion => new System.DateTime(2026, 4, 3);

        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M012: Eliminar reportes obsoletos
-- ═══════════════════════════════════════════════════════════════════════════════

DECLARE @eliminados INT = 0

DELETE FROM dbo.Reportes WHERE Tipo LIKE '%-NA'
SET @eliminados = @@ROWCOUNT

IF @eliminados > 0
    PRINT 'Se eliminaron ' + CAST(@eliminados AS VARCHAR) + ' reportes obsoletos'
ELSE
    PRINT 'Los reportes obsoletos ya fueron eliminados'

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M012
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
