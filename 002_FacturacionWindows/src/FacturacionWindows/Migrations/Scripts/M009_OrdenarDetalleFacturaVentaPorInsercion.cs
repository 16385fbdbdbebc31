/*
 * Defines migration 9, a single-batch T-SQL script that patches the stored text of
 * ConsultarFacturasVentaReporte so its detail rows come back sorted by FVD.Id. It reads the
 * current definition from sys.sql_modules, rewrites it, executes the rewritten text with
 * sp_executesql, and then rereads the catalog to confirm the change.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    public class M009_OrdenarDetalleFacturaVentaPorInsercion : MigrationBase
    {
        /// <summary>
        /// Migration number 9, the same M009 label used by the script header and its messages.
        /// </summary>
        public override int Id => 9;
        public override string Nombre => "Ordenar detalle factura de venta por orden de inserción";
        public override string Descripcion => "Agrega ORDER BY FVD.Id ASC al SP ConsultarFacturasVentaReporte para que los items del detalle se impriman en el mismo orden en que fueron ingresados por el usuario.";
        public override DateTime FechaCreacion => new DateTime(2026, 2, 27);

        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M009: Ordenar detalle de factura de venta por orden de inserción
-- ═══════════════════════════════════════════════════════════════════════════════
-- El SP ConsultarFacturasVentaReporte no tiene ORDER BY, por lo que SQL Server
-- no garantiza el orden de los items. Se agrega ORDER BY FVD.Id ASC para que
-- los items se impriman en el orden en que fueron guardados desde la grilla.
-- ═══════════════════════════════════════════════════════════════════════════════

-- Verificar que el SP no tenga ya un ORDER BY (evitar duplicados)
IF NOT EXISTS (
    SELECT 1 FROM sys.sql_modules 
    WHERE object_id = OBJECT_ID('ConsultarFacturasVentaReporte') 
    AND definition LIKE '%ORDER BY FVD.Id%'
)
BEGIN
    DECLARE @defReporte NVARCHAR(MAX)
    SELECT @defReporte = definition FROM sys.sql_modules WHERE object_id = OBJECT_ID('ConsultarFacturasVentaReporte')

    IF @defReporte IS NOT NULL
    BEGIN
        -- Asegurar que sea ALTER (no CREATE) para poder ejecutar
        SET @defReporte = REPLACE(@defReporte, 'CREATE PROCEDURE', 'ALTER PROCEDURE')

        -- Agregar ORDER BY FVD.Id ASC antes del END final del SP
        -- El WHERE actual es: where 1=1 and FV.Id=@Id
        SET @defReporte = REPLACE(@defReporte, 
            'where 1=1 and FV.Id=@Id', 
            'where 1=1 and FV.Id=@Id' + CHAR(13) + CHAR(10) + 'ORDER BY FVD.Id ASC')

        EXEC sp_executesql @defReporte

        -- Verificación posterior: confirmar que el ORDER BY quedó aplicado
        IF EXISTS (
            SELECT 1 FROM sys.sql_modules 
            WHERE object_id = OBJECT_ID('ConsultarFacturasVentaReporte') 
            AND definition LIKE '%ORDER BY FVD.Id%'
        )
        BEGIN
            PRINT 'SP ConsultarFacturasVentaReporte actualizado: ORDER BY FVD.Id ASC agregado'
        END
        ELSE
        BEGIN
            PRINT 'ADVERTENCIA: El REPLACE no hizo match (posible diferencia de espacios/mayúsculas). Agregar ORDER BY FVD.Id ASC manualmente al SP ConsultarFacturasVentaReporte.'
        END
    END
    ELSE
    BEGIN
        PRINT 'ADVERTENCIA: SP ConsultarFacturasVentaReporte no encontrado. Agregar ORDER BY FVD.Id ASC manualmente.'
    END
END
ELSE
BEGIN
    PRINT 'SP ConsultarFacturasVentaReporte ya tiene ORDER BY FVD.Id'
END

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M009
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
