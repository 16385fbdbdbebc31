/*
 * Drops the column that M004 adds, using the mirror-image existence check so the script also runs
 * when the column was never created.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Migración 005: Elimina campo FechaVencimientoCertificado de ParametrosSistema
    /// El campo ya no se usa porque la fecha de vencimiento se obtiene de la API
    /// </summary>
    public class M005_EliminarCampoVencimientoCertificado : MigrationBase
    {
        public override int Id => 5;
        
        public override string Nombre => "Eliminar campo FechaVencimientoCertificado";
        
        public override string Descripcion => "Elimina el campo FechaVencimientoCertificado de ParametrosSistema porque ahora se obtiene de la API centralizada.";
        
        public override DateTime FechaCreacion => new DateTime(2025, 01, 25);

        /// <summary>
        /// Any dates stored in the column are lost when it is dropped. After both M004 and M005
        /// have run, ParametrosSistema has the same columns it had before M004. If the column is
        /// absent, for example because M004 never ran, only the ELSE message is printed, so running
        /// the script again does not fail.
        /// </summary>
        public override string Script => @"
            -- ═══════════════════════════════════════════════════════════════════════════════
            -- M005: Eliminar campo FechaVencimientoCertificado de ParametrosSistema
            -- ═══════════════════════════════════════════════════════════════════════════════
            -- Este campo ya no se usa. La fecha de vencimiento del certificado digital
            -- ahora viene de la API de actualizaciones (tabla Clientes en el servidor).
            -- ═══════════════════════════════════════════════════════════════════════════════

            IF EXISTS (
                SELECT 1 
                FROM sys.columns 
                WHERE object_id = OBJECT_ID('ParametrosSistema') 
                AND name = 'FechaVencimientoCertificado'
            )
            BEGIN
                ALTER TABLE ParametrosSistema 
                DROP COLUMN FechaVencimientoCertificado;
                
                PRINT 'Campo FechaVencimientoCertificado eliminado de ParametrosSistema';
            END
            ELSE
            BEGIN
                PRINT 'El campo FechaVencimientoCertificado no existe en ParametrosSistema';
            END
        ";
    }
}
