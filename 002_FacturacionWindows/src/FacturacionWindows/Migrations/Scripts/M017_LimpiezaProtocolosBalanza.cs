/*
 * Resets to NULL the TipoLecturaBalanza column of DispositivosFacturacion rows that hold any of
 * five listed protocol names. The T-SQL script is returned as a verbatim string on a MigrationBase
 * subclass. It first checks that the table and column exist, and stops with a severity-16
 * RAISERROR if either is missing. It then counts the matching rows and runs the UPDATE only when
 * that count is above zero. A second run finds no matches and only prints the skip message.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Limpia las filas de <c>DispositivosFacturacion</c> que traen un valor
    /// obsoleto en <c>TipoLecturaBalanza</c> (uno de los protocolos que ya no
    /// existen en el enum <see cref="ProtocoloBalanza"/>): pone el campo en
    /// <c>NULL</c> para que esos dispositivos queden en estado "por configurar"
    /// y el operador pueda reconfigurarlos desde la UI con un protocolo válido.
    /// </summary>
    public class M017_LimpiezaProtocolosBalanza : MigrationBase
    {
        /// <summary>
        /// Id 17 identifies this migration, and every message in the script carries the matching
        /// M017 prefix.
        /// </summary>
        public override int      Id         => 17;
        public override string   Nombre     => "Limpieza de protocolos de balanza obsoletos";
        public override string   Descripcion => "Pone en NULL la columna TipoLecturaBalanza de los registros con valores del enum ProtocoloBalanza que ya no existen en el código.";
        public override DateTime FechaCreacion => new DateTime(2026, 4, 28);

        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M017: Limpieza de protocolos de balanza obsoletos
-- ═══════════════════════════════════════════════════════════════════════════════

-- ─────────────────────────────────────────────────────────────────────────────
-- Verificación defensiva: la tabla y la columna deben existir
-- ─────────────────────────────────────────────────────────────────────────────

IF OBJECT_ID('dbo.DispositivosFacturacion', 'U') IS NULL
BEGIN
    RAISERROR('M017: No se encontró la tabla dbo.DispositivosFacturacion en esta base de datos.', 16, 1)
    RETURN
END

IF NOT EXISTS (
    SELECT 1
    FROM sys.columns
    WHERE object_id = OBJECT_ID('dbo.DispositivosFacturacion')
    AND name = 'TipoLecturaBalanza'
)
BEGIN
    RAISERROR('M017: No se encontró la columna TipoLecturaBalanza en DispositivosFacturacion. ¿Se aplicó la migración M013?', 16, 1)
    RETURN
END

-- ─────────────────────────────────────────────────────────────────────────────
-- Contar registros con valores obsoletos
-- ─────────────────────────────────────────────────────────────────────────────

DECLARE @cantidad INT

SELECT @cantidad = COUNT(*)
FROM DispositivosFacturacion
WHERE TipoLecturaBalanza IN (
    'CONTINUO_KG',
    'CONTINUO_GRAMOS',
    'PROTOCOLO_DOLAR',
    'TEK_LIQUIDADORA',
    'TORREY'
)

-- ─────────────────────────────────────────────────────────────────────────────
-- Limpieza: poner TipoLecturaBalanza en NULL donde aplique
-- ─────────────────────────────────────────────────────────────────────────────

IF @cantidad > 0
BEGIN
    UPDATE DispositivosFacturacion
    SET TipoLecturaBalanza = NULL
    WHERE TipoLecturaBalanza IN (
        'CONTINUO_KG',
        'CONTINUO_GRAMOS',
        'PROTOCOLO_DOLAR',
        'TEK_LIQUIDADORA',
        'TORREY'
    )

    PRINT 'M017: Limpieza completada. ' + CAST(@cantidad AS VARCHAR(10)) + ' registro(s) con protocolo obsoleto puestos en NULL.'
    PRINT 'M017: Reconfigure los dispositivos afectados desde Configuración > Gestión de Dispositivos (Ctrl+H).'
END
ELSE
BEGIN
    PRINT 'M017: No hay registros con protocolos obsoletos - se omite limpieza.'
END

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M017
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
