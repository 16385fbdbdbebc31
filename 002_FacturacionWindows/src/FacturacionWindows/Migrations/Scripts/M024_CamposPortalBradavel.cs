/*
 * Declares migration 24, which adds two nullable columns to ParametrosSistema: a VARCHAR(200) base
 * URL and a VARCHAR(100) ingestion key for the portal. Each ALTER TABLE runs only when sys.columns
 * shows that column missing. A repeated run, or one that stopped after the first column, therefore
 * adds only what is absent, and either way it prints a message for each column.
 */
using System;
using FacturacionWindows.Migrations;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Migración 024: Campos de configuración del Portal Bradavel
    ///
    /// Agrega PortalBradavelUrl y PortalBradavelLlave a ParametrosSistema.
    /// Guardan la URL base del Portal Bradavel y la llave de ingesta del negocio
    /// (prefijo snk_).
    /// Idempotente: cada ADD verifica con sys.columns si la columna ya existe.
    /// </summary>
    public class M024_CamposPortalBradavel : MigrationBase
    {
        public override int Id => 24;
        public override string Nombre => "Campos de configuración del Portal Bradavel";
        public override string Descripcion => "Agrega PortalBradavelUrl y PortalBradavelLlave a ParametrosSistema para el agente de sincronización de productos con el Portal Bradavel.";
        public override DateTime FechaCreacion => new DateTime(2026, 8, 30);
        public override bool RequiereBackup => false;

        /// <summary>
        /// Both columns are NULL, so existing rows get no value and need no default, and code
        /// reading them must handle NULL until they are set. OBJECT_ID gets the table name without
        /// a schema, so it resolves against the connection's default schema.
        /// </summary>
        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════
-- M024: Campos de configuración del Portal Bradavel
-- ═══════════════════════════════════════════════════════════════════════════

-- Campo: PortalBradavelUrl
-- Descripción: URL base del Portal Bradavel (sin ruta), p. ej. https://portal.example
IF NOT EXISTS (
    SELECT 1 FROM sys.columns
    WHERE object_id = OBJECT_ID('ParametrosSistema')
    AND name = 'PortalBradavelUrl'
)
BEGIN
    ALTER TABLE ParametrosSistema ADD PortalBradavelUrl VARCHAR(200) NULL;
    PRINT 'M024: Columna PortalBradavelUrl agregada a ParametrosSistema.';
END
ELSE
BEGIN
    PRINT 'M024: La columna PortalBradavelUrl ya existe - no se crea.';
END

-- Campo: PortalBradavelLlave
-- Descripción: llave de ingesta del negocio en el portal (prefijo snk_)
IF NOT EXISTS (
    SELECT 1 FROM sys.columns
    WHERE object_id = OBJECT_ID('ParametrosSistema')
    AND name = 'PortalBradavelLlave'
)
BEGIN
    ALTER TABLE ParametrosSistema ADD PortalBradavelLlave VARCHAR(100) NULL;
    PRINT 'M024: Columna PortalBradavelLlave agregada a ParametrosSistema.';
END
ELSE
BEGIN
    PRINT 'M024: La columna PortalBradavelLlave ya existe - no se crea.';
END

-- ═══════════════════════════════════════════════════════════════════════════
-- Fin de migración M024
-- ═══════════════════════════════════════════════════════════════════════════
";
    }
}
