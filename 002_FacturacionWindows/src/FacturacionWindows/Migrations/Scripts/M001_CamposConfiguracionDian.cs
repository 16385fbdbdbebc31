/*
 * Declares database migration 1, which adds four nullable DIAN configuration columns to
 * ParametrosSistema. Each column is added inside its own IF NOT EXISTS check against sys.columns,
 * so re-running the script on a database that already has some or all columns adds only the
 * missing ones.
 */
using FacturacionWindows.Migrations;
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Agrega campos de configuración DIAN a la tabla ParametrosSistema.
    /// </summary>
    /// <remarks>
    /// Campos agregados:
    /// - SoftwareIdDian: GUID del software registrado en DIAN
    /// - PinSoftwareDian: PIN del software registrado en DIAN
    /// - CertificadoDigitalBase64: Certificado digital .p12 en formato Base64
    /// - CertificadoPassword: Contraseña del certificado digital
    /// </remarks>
    public class M001_CamposConfiguracionDian : MigrationBase
    {
        /// <summary>
        /// MigrationRunner.MostrarEstado shows this Id zero-padded to three digits, as [001].
        /// </summary>
        public override int Id => 1;
        
        public override string Nombre => "Agregar campos de configuración DIAN";
        
        /// <summary>
        /// Overrides the base default, which would repeat Nombre, with a list of the four added
        /// columns.
        /// </summary>
        public override string Descripcion => 
            "Agrega campos SoftwareIdDian, PinSoftwareDian, CertificadoDigitalBase64 " +
            "y CertificadoPassword a ParametrosSistema para la sincronización con DIAN.";
        
        /// <summary>
        /// Fixed here because MigrationBase would otherwise return DateTime.Now, making the
        /// reported creation date change on every read.
        /// </summary>
        public override DateTime FechaCreacion => new DateTime(2024, 12, 1);
        
        /// <summary>
        /// Each ALTER TABLE adds a NULL column, so existing rows stay valid without a default
        /// value. The column checks use OBJECT_ID('ParametrosSistema') without a schema, so the
        /// name is resolved through the connecting user's default schema.
        /// </summary>
        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════
-- M001: Campos de configuración DIAN para sincronización de numeraciones
-- ═══════════════════════════════════════════════════════════════════════════

-- Campo: SoftwareIdDian
-- Descripción: GUID del software registrado en la DIAN
-- Ejemplo: 00000000-0000-0000-0000-000000000000
IF NOT EXISTS (
    SELECT 1 FROM sys.columns 
    WHERE object_id = OBJECT_ID('ParametrosSistema') 
    AND name = 'SoftwareIdDian'
)
BEGIN
    ALTER TABLE ParametrosSistema ADD SoftwareIdDian VARCHAR(50) NULL;
    PRINT 'Columna SoftwareIdDian agregada a ParametrosSistema.';
END

-- Campo: PinSoftwareDian
-- Descripción: PIN del software registrado en la DIAN
-- Ejemplo: 00000
IF NOT EXISTS (
    SELECT 1 FROM sys.columns 
    WHERE object_id = OBJECT_ID('ParametrosSistema') 
    AND name = 'PinSoftwareDian'
)
BEGIN
    ALTER TABLE ParametrosSistema ADD PinSoftwareDian VARCHAR(20) NULL;
    PRINT 'Columna PinSoftwareDian agregada a ParametrosSistema.';
END

-- Campo: CertificadoDigitalBase64
-- Descripción: Certificado digital .p12 codificado en Base64
-- Nota: Se usa VARCHAR(MAX) porque el certificado puede ser muy largo
IF NOT EXISTS (
    SELECT 1 FROM sys.columns 
    WHERE object_id = OBJECT_ID('ParametrosSistema') 
    AND name = 'CertificadoDigitalBase64'
)
BEGIN
    ALTER TABLE ParametrosSistema ADD CertificadoDigitalBase64 VARCHAR(MAX) NULL;
    PRINT 'Columna CertificadoDigitalBase64 agregada a ParametrosSistema.';
END

-- Campo: CertificadoPassword
-- Descripción: Contraseña del certificado digital
IF NOT EXISTS (
    SELECT 1 FROM sys.columns 
    WHERE object_id = OBJECT_ID('ParametrosSistema') 
    AND name = 'CertificadoPassword'
)
BEGIN
    ALTER TABLE ParametrosSistema ADD CertificadoPassword VARCHAR(100) NULL;
    PRINT 'Columna CertificadoPassword agregada a ParametrosSistema.';
END

-- ═══════════════════════════════════════════════════════════════════════════
-- Fin de migración M001
-- ═══════════════════════════════════════════════════════════════════════════
";
    }
}
