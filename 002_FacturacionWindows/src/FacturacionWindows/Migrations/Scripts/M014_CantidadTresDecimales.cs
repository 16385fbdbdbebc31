/*
 * Widens FacturasVentaDetalle.Cantidad from two to three decimal places in two passes within one
 * script. The first pass reads the column's scale, and only while it is below 3 does it save a
 * CREATE statement for each non-clustered index that touches Cantidad into a table variable. It
 * then drops those indexes, alters the column and replays the saved statements, since SQL Server
 * refuses to alter a column an index depends on. The second pass always runs: a cursor walks
 * stored modules whose name contains FacturasVentaDetalle and whose text declares @Cantidad as
 * decimal(18,2), rewrites that declaration and re-runs each one as ALTER PROCEDURE.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Ampliar decimales de Cantidad en FacturasVentaDetalle de decimal(18,2) a decimal(18,3)
    /// para evitar truncamiento con DIAN.
    /// </summary>
    public class M014_CantidadTresDecimales : MigrationBase
    {
        public override int Id => 14;
        public override string Nombre => "Ampliar decimales de Cantidad";
        public override string Descripcion => "Cambia Cantidad en FacturasVentaDetalle de decimal(18,2) a decimal(18,3) en columna, en todos los índices que la incluyen y en los stored procedures, para evitar truncamiento con DIAN.";
        public override DateTime FechaCreacion => new DateTime(2026, 4, 11);

        /// <summary>
        /// Each saved CREATE is rebuilt from catalog views: key columns in key_ordinal order with
        /// ASC or DESC, included columns in index_column_id order, and any filter_definition. For a
        /// non-unique index on (IdFactura, Cantidad DESC) that includes Precio, it yields CREATE
        /// NONCLUSTERED INDEX [name] ON [dbo].[FacturasVentaDetalle] ([IdFactura] ASC, [Cantidad]
        /// DESC) INCLUDE ([Precio]). STUFF(...,1,2,'') strips the leading comma and space, and
        /// NULLIF with ISNULL drops the INCLUDE clause when there are no included columns. FOR XML
        /// PATH with TYPE and .value returns the text without XML entity escaping. Index_id &gt; 1
        /// excludes the heap and the clustered index.
        /// </summary>
        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M014: Ampliar decimales de Cantidad en FacturasVentaDetalle  (CORREGIDA - DINÁMICA)
-- ═══════════════════════════════════════════════════════════════════════════════

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE 1: Columna + índices que la referencian (manejo dinámico)
-- ─────────────────────────────────────────────────────────────────────────────
-- Detecta TODOS los índices no clúster que referencian Cantidad, captura su
-- definición real, los elimina, altera la columna y los recrea idénticos.
-- No asume nombres ni definiciones: sirve aunque el set varíe entre clientes.

DECLARE @precision INT, @scale INT
DECLARE @indices TABLE (
    IndexName  SYSNAME,
    DropStmt   NVARCHAR(MAX),
    CreateStmt NVARCHAR(MAX)
)
DECLARE @lista     NVARCHAR(MAX)
DECLARE @dropAll   NVARCHAR(MAX)
DECLARE @createAll NVARCHAR(MAX)

SELECT @precision = precision, @scale = scale
FROM sys.columns
WHERE object_id = OBJECT_ID('FacturasVentaDetalle') AND name = 'Cantidad'

IF @scale < 3
BEGIN
    -- 1. Capturar definición de cada índice no clúster que referencia Cantidad
    INSERT INTO @indices (IndexName, DropStmt, CreateStmt)
    SELECT
        i.name,
        N'DROP INDEX [' + i.name COLLATE DATABASE_DEFAULT + N'] ON [dbo].[FacturasVentaDetalle]',
        N'CREATE '
          + CASE WHEN i.is_unique = 1 THEN N'UNIQUE ' ELSE N'' END
          + i.type_desc COLLATE DATABASE_DEFAULT
          + N' INDEX [' + i.name COLLATE DATABASE_DEFAULT + N'] ON [dbo].[FacturasVentaDetalle] ('
          + STUFF((
                SELECT N', [' + c2.name COLLATE DATABASE_DEFAULT + N']'
                       + CASE WHEN ic2.is_descending_key = 1 THEN N' DESC' ELSE N' ASC' END
                FROM sys.index_columns ic2
                INNER JOIN sys.columns c2
                    ON ic2.object_id = c2.object_id AND ic2.column_id = c2.column_id
                WHERE ic2.object_id = i.object_id
                  AND ic2.index_id = i.index_id
                  AND ic2.is_included_column = 0
                ORDER BY ic2.key_ordinal
                FOR XML PATH(N''), TYPE).value(N'.', N'NVARCHAR(MAX)'), 1, 2, N'')
          + N')'
          + ISNULL(N' INCLUDE (' + NULLIF(STUFF((
                SELECT N', [' + c3.name COLLATE DATABASE_DEFAULT + N']'
                FROM sys.index_columns ic3
                INNER JOIN sys.columns c3
                    ON ic3.object_id = c3.object_id AND ic3.column_id = c3.column_id
                WHERE ic3.object_id = i.object_id
                  AND ic3.index_id = i.index_id
                  AND ic3.is_included_column = 1
                ORDER BY ic3.index_column_id
                FOR XML PATH(N''), TYPE).value(N'.', N'NVARCHAR(MAX)'), 1, 2, N''), N'') + N')', N'')
          + ISNULL(N' WHERE ' + i.filter_definition COLLATE DATABASE_DEFAULT, N'')
    FROM sys.indexes i
    WHERE i.object_id = OBJECT_ID('dbo.FacturasVentaDetalle')
      AND i.index_id > 1            -- solo índices no clúster
      AND i.is_primary_key = 0
      AND i.is_unique_constraint = 0
      AND EXISTS (
            SELECT 1
            FROM sys.index_columns ic
            INNER JOIN sys.columns c
                ON ic.object_id = c.object_id AND ic.column_id = c.column_id
            WHERE ic.object_id = i.object_id
              AND ic.index_id = i.index_id
              AND c.name = 'Cantidad'
      )

    -- Log informativo de los índices detectados
    SELECT @lista = STUFF((SELECT N', ' + IndexName FROM @indices
                           FOR XML PATH(N''), TYPE).value(N'.', N'NVARCHAR(MAX)'), 1, 2, N'')
    IF @lista IS NOT NULL
        PRINT 'Índices que incluyen Cantidad (se eliminarán y recrearán): ' + @lista
    ELSE
        PRINT 'No hay índices no clúster que referencien Cantidad'

    -- 2. Eliminar todos los índices detectados
    SELECT @dropAll = (SELECT DropStmt + N';' + CHAR(13) + CHAR(10) FROM @indices
                       FOR XML PATH(N''), TYPE).value(N'.', N'NVARCHAR(MAX)')
    IF @dropAll IS NOT NULL AND LEN(@dropAll) > 0
    BEGIN
        EXEC sp_executesql @dropAll
        PRINT 'Índices eliminados'
    END

    -- 3. Alterar la columna
    ALTER TABLE FacturasVentaDetalle ALTER COLUMN Cantidad decimal(18,3) NOT NULL
    PRINT 'Columna Cantidad cambiada a decimal(18,3)'

    -- 4. Recrear todos los índices con su definición original exacta
    SELECT @createAll = (SELECT CreateStmt + N';' + CHAR(13) + CHAR(10) FROM @indices
                         FOR XML PATH(N''), TYPE).value(N'.', N'NVARCHAR(MAX)')
    IF @createAll IS NOT NULL AND LEN(@createAll) > 0
    BEGIN
        EXEC sp_executesql @createAll
        PRINT 'Índices recreados'
    END
END
ELSE
BEGIN
    PRINT 'Columna Cantidad ya tiene 3 o más decimales'
END

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE 2: Stored Procedures
-- ─────────────────────────────────────────────────────────────────────────────
-- El filtro del cursor coincide EXACTAMENTE con el texto que reemplaza el
-- REPLACE ('@Cantidad as decimal(18,2)'), para no marcar como actualizado
-- ningún SP que en realidad no cambie y que el reprocesamiento sea idempotente.

DECLARE @sql NVARCHAR(MAX)
DECLARE @nombre NVARCHAR(200)
DECLARE @contador INT = 0

DECLARE curSPs CURSOR FOR
    SELECT OBJECT_NAME(object_id)
    FROM sys.sql_modules
    WHERE definition LIKE '%@Cantidad as decimal(18,2)%'
    AND OBJECT_NAME(object_id) LIKE '%FacturasVentaDetalle%'

OPEN curSPs
FETCH NEXT FROM curSPs INTO @nombre

WHILE @@FETCH_STATUS = 0
BEGIN
    SELECT @sql = definition FROM sys.sql_modules WHERE object_id = OBJECT_ID(@nombre)
    SET @sql = REPLACE(@sql, 'CREATE PROCEDURE', 'ALTER PROCEDURE')
    SET @sql = REPLACE(@sql, '@Cantidad as decimal(18,2)', '@Cantidad as decimal(18,3)')
    EXEC sp_executesql @sql
    SET @contador = @contador + 1
    PRINT 'SP actualizado: ' + @nombre

    FETCH NEXT FROM curSPs INTO @nombre
END

CLOSE curSPs
DEALLOCATE curSPs

IF @contador > 0
    PRINT CAST(@contador AS VARCHAR) + ' stored procedures actualizados'
ELSE
    PRINT 'No se encontraron SPs por actualizar'

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M014 (corregida - dinámica)
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
