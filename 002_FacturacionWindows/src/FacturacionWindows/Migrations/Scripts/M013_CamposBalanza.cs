/*
 * Adds the nullable columns BaudRateBalanza (INT) and BalanzaActiva (BIT, default 0) to
 * DispositivosFacturacion, each only when sys.columns shows it missing. It then backfills existing
 * rows. Every step checks or filters first, so a rerun changes nothing further.
 */
namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Agrega campos BaudRateBalanza y BalanzaActiva a DispositivosFacturacion.
    /// </summary>
    public class M013_CamposBalanza : MigrationBase
    {
        public override int Id => 13;
        public override string Nombre => "Campos configuración balanza";
        public override string Descripcion => "Agrega BaudRateBalanza y BalanzaActiva a DispositivosFacturacion para configuración de balanzas RS232.";
        public override System.DateTime FechaCreacion => new System.DateTime(2026, 4, 4);

        /// <summary>
        /// Adding a nullable column with a DEFAULT but without WITH VALUES leaves existing rows
        /// NULL, which is why the second update sets BalanzaActiva to 0. BaudRateBalanza gets 9600
        /// only on rows that already have PuertoComBalanza, so a row with port COM3 and no rate
        /// ends at 9600, while a row with no port stays NULL.
        /// </summary>
        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M013: Campos configuración balanza
-- ═══════════════════════════════════════════════════════════════════════════════

-- Agregar BaudRateBalanza si no existe
IF NOT EXISTS (
    SELECT 1 FROM sys.columns 
    WHERE object_id = OBJECT_ID('DispositivosFacturacion') 
    AND name = 'BaudRateBalanza'
)
BEGIN
    ALTER TABLE DispositivosFacturacion ADD BaudRateBalanza INT NULL;
    PRINT 'Columna BaudRateBalanza agregada'
END
ELSE
BEGIN
    PRINT 'Columna BaudRateBalanza ya existe'
END

-- Agregar BalanzaActiva si no existe
IF NOT EXISTS (
    SELECT 1 FROM sys.columns 
    WHERE object_id = OBJECT_ID('DispositivosFacturacion') 
    AND name = 'BalanzaActiva'
)
BEGIN
    ALTER TABLE DispositivosFacturacion ADD BalanzaActiva BIT NULL DEFAULT 0;
    PRINT 'Columna BalanzaActiva agregada'
END
ELSE
BEGIN
    PRINT 'Columna BalanzaActiva ya existe'
END

-- Establecer valores por defecto para registros existentes
-- EXEC() fuerza parseo independiente después de que las columnas ya existen
EXEC('UPDATE DispositivosFacturacion SET BaudRateBalanza = 9600 WHERE BaudRateBalanza IS NULL AND PuertoComBalanza IS NOT NULL');
EXEC('UPDATE DispositivosFacturacion SET BalanzaActiva = 0 WHERE BalanzaActiva IS NULL');

PRINT 'Valores por defecto establecidos'

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M013
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
