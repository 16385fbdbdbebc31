using FacturacionWindows.Migrations;
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Agrega campo para almacenar reportes RDLC personalizados por cliente.
    /// </summary>
    /// <remarks>
    /// Campo agregado:
    /// - ReporteBase64: VARBINARY(MAX) que almacena el contenido del archivo .rdlc
    /// 
    /// Si el campo es NULL, la aplicación usa el reporte embebido en el EXE.
    /// Si tiene contenido, la aplicación lo usa en lugar del embebido.
    /// </remarks>
    public class M002_CampoReporteBase64 : MigrationBase
    {
        public override int Id => 2;
        
        public override string Nombre => "Agregar campo ReporteBase64 a tabla Reportes";
        
        public override string Descripcion =>
            "Agrega campo ReporteBase64 a dbo.Reportes para almacenar reportes RDLC personalizados.";
        
        public override DateTime FechaCreacion => new DateTime(2026, 1, 10);
        
        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════
-- M002: Campo para contenido de reportes RDLC personalizados
-- ═══════════════════════════════════════════════════════════════════════════
-- Descripción: Almacena el contenido del archivo .rdlc en formato binario
-- Cuando es NULL, la aplicación usa el reporte embebido en el EXE
-- ═══════════════════════════════════════════════════════════════════════════

IF NOT EXISTS (
    SELECT 1 FROM sys.columns 
    WHERE object_id = OBJECT_ID('dbo.Reportes') 
    AND name = 'ReporteBase64'
)
BEGIN
    ALTER TABLE dbo.Reportes ADD ReporteBase64 VARBINARY(MAX) NULL;
    PRINT 'Columna ReporteBase64 agregada a dbo.Reportes.';
END
ELSE
BEGIN
    PRINT 'Columna ReporteBase64 ya existe en dbo.Reportes.';
END

-- ═══════════════════════════════════════════════════════════════════════════
-- Fin de migración M002
-- ═══════════════════════════════════════════════════════════════════════════
";
    }
}
