/*
 * Adds a nullable DATE column to ParametrosSistema through a T-SQL script, returned by Script,
 * that first checks whether the column exists.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Migración 004: Agrega campo FechaVencimientoCertificado a ParametrosSistema
    /// </summary>
    public class M004_CampoVencimientoCertificado : MigrationBase
    {
        public override int Id => 4;
        
        public override string Nombre => "Agregar campo FechaVencimientoCertificado";
        
        public override string Descripcion => "Agrega el campo FechaVencimientoCertificado a la tabla ParametrosSistema para controlar el vencimiento del certificado digital de facturación electrónica.";
        
        public override DateTime FechaCreacion => new DateTime(2025, 01, 17);

        /// <summary>
        /// The sys.columns check lets the script run again without error: when the column is
        /// already there it only prints a message. OBJECT_ID gets the bare table name, so it
        /// resolves through the caller's default schema. Because the column allows NULL, existing
        /// rows receive NULL and no default value is needed.
        /// </summary>
        public override string Script => @"
            -- ═══════════════════════════════════════════════════════════════════════════════
            -- M004: Agregar campo FechaVencimientoCertificado a ParametrosSistema
            -- ═══════════════════════════════════════════════════════════════════════════════
            -- Este campo almacena la fecha de vencimiento del certificado digital
            -- usado para firmar documentos electrónicos (DIAN/Soenac).
            -- ═══════════════════════════════════════════════════════════════════════════════

            IF NOT EXISTS (
                SELECT 1 
                FROM sys.columns 
                WHERE object_id = OBJECT_ID('ParametrosSistema') 
                AND name = 'FechaVencimientoCertificado'
            )
            BEGIN
                ALTER TABLE ParametrosSistema 
                ADD FechaVencimientoCertificado DATE NULL;
                
                PRINT 'Campo FechaVencimientoCertificado agregado a ParametrosSistema';
            END
            ELSE
            BEGIN
                PRINT 'El campo FechaVencimientoCertificado ya existe en ParametrosSistema';
            END
        ";
    }
}
