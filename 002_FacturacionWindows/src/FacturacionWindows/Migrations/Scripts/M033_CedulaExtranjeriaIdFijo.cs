/*
 * Gives the CE document type in ValoresXTabla the fixed Id 1000022 and makes fn_Enumeradores
 * return it. Guards raise a severity 16 error and return in three cases: the table is missing,
 * 1000022 belongs to a non-CE row, or Part A has no CC or NIT row to copy. Part A then inserts the
 * row. Part B repoints references held in other tables, Part C deactivates the older CE rows and
 * Part D rewrites one number inside the function's existing text. A second run finds the row
 * present, nothing left to move and the function already returning 1000022, so it changes nothing.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// M033 — Cédula de extranjería: Id fijo 1000022 en ValoresXTabla y número fijo de CE en fn_Enumeradores.
    /// </summary>
    public class M033_CedulaExtranjeriaIdFijo : MigrationBase
    {
        /// <summary>
        /// Migration number 33. Its script reads only ValoresXTabla, fn_Enumeradores and the tables
        /// listed in Part B, none of which M030 to M032 create.
        /// </summary>
        public override int Id => 33;

        public override string Nombre => "Cédula de extranjería con Id fijo en ValoresXTabla y fn_Enumeradores";

        /// <summary>
        /// Part A builds its INSERT column list and value list from sys.columns, leaving out
        /// computed columns and system type 189. Columns named in the CASE get fixed values. Every
        /// other column is copied from one model row: the CC row if present, else NIT, lowest Id
        /// first. IDENTITY_INSERT is switched on around the insert only when Id is an identity
        /// column. Part B walks a fixed list of table and column pairs and skips any pair whose
        /// COL_LENGTH is NULL. It updates only when some row points at an older CE.
        /// </summary>
        public override string Descripcion => "Inserta la fila CE con Id 1000022 en ValoresXTabla, traslada a ese Id lo que apunte a una CE anterior, inactiva las CE anteriores y hace que fn_Enumeradores devuelva 1000022 para CE.";

        /// <summary>
        /// Built anew on every read and holding only a calendar date, with its time part at
        /// midnight.
        /// </summary>
        public override DateTime FechaCreacion => new DateTime(2026, 11, 12);

        public override string Script =>
@"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M033: cédula de extranjería (CE) con Id fijo 1000022
-- ═══════════════════════════════════════════════════════════════════════════════
-- Sin transacción propia (la abre DatabaseMigrator). Idempotente. Sin DELETE.
-- Las CE anteriores se identifican por columnas estables: IdTabla = 1 y Valor = 'CE'.
-- ═══════════════════════════════════════════════════════════════════════════════

DECLARE @IdCE INT
SET @IdCE = 1000022

-- ─────────────────────────────────────────────────────────────────────────────
-- Guardas
-- ─────────────────────────────────────────────────────────────────────────────

IF OBJECT_ID('dbo.ValoresXTabla', 'U') IS NULL
BEGIN
    RAISERROR('M033: No se encontró la tabla dbo.ValoresXTabla en esta base de datos. Revisar manualmente.', 16, 1)
    RETURN
END

IF EXISTS (SELECT 1 FROM dbo.ValoresXTabla WHERE Id = @IdCE AND NOT (IdTabla = 1 AND Valor = 'CE'))
BEGIN
    RAISERROR('M033: El Id 1000022 de ValoresXTabla ya lo ocupa una fila que no es la cédula de extranjería. Revisar manualmente.', 16, 1)
    RETURN
END

-- ─────────────────────────────────────────────────────────────────────────────
-- Parte A: fila CE con Id 1000022 (copia de la fila CC, o NIT, de la misma tabla)
-- ─────────────────────────────────────────────────────────────────────────────

IF NOT EXISTS (SELECT 1 FROM dbo.ValoresXTabla WHERE Id = @IdCE)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM dbo.ValoresXTabla WHERE IdTabla = 1 AND Valor IN ('CC', 'NIT'))
    BEGIN
        RAISERROR('M033: No hay fila CC ni NIT en ValoresXTabla (IdTabla = 1) de donde copiar la empresa y la auditoría. Revisar manualmente.', 16, 1)
        RETURN
    END

    DECLARE @columnas NVARCHAR(MAX), @valores NVARCHAR(MAX), @sqlInsertar NVARCHAR(MAX)

    -- Lista de columnas tomada del catálogo: el esquema de ValoresXTabla varía entre clientes.
    SET @columnas = STUFF((SELECT N', ' + QUOTENAME(c.name)
                           FROM sys.columns c
                           WHERE c.object_id = OBJECT_ID('dbo.ValoresXTabla') AND c.is_computed = 0 AND c.system_type_id <> 189
                           ORDER BY c.column_id
                           FOR XML PATH('')), 1, 2, N'')

    SET @valores = STUFF((SELECT N', ' + CASE c.name
                                              WHEN N'Id' THEN N'@IdCE'
                                              WHEN N'IdTabla' THEN N'1'
                                              WHEN N'Valor' THEN N'''CE'''
                                              WHEN N'Activo' THEN N'1'
                                              WHEN N'Descripcion' THEN N'''5'''
                                              WHEN N'Orden' THEN N'3'
                                              WHEN N'FechaInserto' THEN N'GETDATE()'
                                              WHEN N'FechaModifico' THEN N'GETDATE()'
                                              ELSE N'M.' + QUOTENAME(c.name)
                                          END
                          FROM sys.columns c
                          WHERE c.object_id = OBJECT_ID('dbo.ValoresXTabla') AND c.is_computed = 0 AND c.system_type_id <> 189
                          ORDER BY c.column_id
                          FOR XML PATH('')), 1, 2, N'')

    SET @sqlInsertar = N'INSERT INTO dbo.ValoresXTabla (' + @columnas + N')
SELECT TOP 1 ' + @valores + N'
FROM dbo.ValoresXTabla M
WHERE M.IdTabla = 1 AND M.Valor IN (''CC'', ''NIT'')
ORDER BY CASE M.Valor WHEN ''CC'' THEN 0 ELSE 1 END, M.Id;'

    IF COLUMNPROPERTY(OBJECT_ID('dbo.ValoresXTabla'), 'Id', 'IsIdentity') = 1
        SET @sqlInsertar = N'SET IDENTITY_INSERT dbo.ValoresXTabla ON;
' + @sqlInsertar + N'
SET IDENTITY_INSERT dbo.ValoresXTabla OFF;'

    EXEC sp_executesql @sqlInsertar, N'@IdCE INT', @IdCE = @IdCE
    PRINT 'M033: fila CE insertada en ValoresXTabla con Id 1000022'
END
ELSE
    PRINT 'M033: la fila CE con Id 1000022 ya existía'

-- ─────────────────────────────────────────────────────────────────────────────
-- Parte B: trasladar al Id nuevo lo que apunte a una CE anterior
-- ─────────────────────────────────────────────────────────────────────────────
-- El UPDATE solo se ejecuta si hay filas que mover (en la mayoría de bases no hay ninguna).

DECLARE @destinos TABLE (Orden INT IDENTITY(1,1), Tabla SYSNAME, Columna SYSNAME)

INSERT INTO @destinos (Tabla, Columna)
SELECT 'Clientes', 'IdTipoDocumentoIdentidad' UNION ALL
SELECT 'Proveedores', 'IdTipoIdentidad' UNION ALL
SELECT 'Empleados', 'IdTipoIdentidad' UNION ALL
SELECT 'Empresas', 'IdTipoIdentidad' UNION ALL
SELECT 'ClientesNube', 'IdTipoIdentidad' UNION ALL
SELECT 'CE', 'IdTipoIdentidadOtro' UNION ALL
SELECT 'CI', 'IdTipoIdentidadOtro'

DECLARE @i INT, @total INT, @tabla SYSNAME, @columna SYSNAME, @sqlMover NVARCHAR(MAX)

SELECT @total = COUNT(*) FROM @destinos
SET @i = 1

WHILE @i <= @total
BEGIN
    SELECT @tabla = Tabla, @columna = Columna FROM @destinos WHERE Orden = @i

    IF COL_LENGTH('dbo.' + @tabla, @columna) IS NOT NULL
    BEGIN
        SET @sqlMover = N'IF EXISTS (SELECT 1 FROM dbo.' + QUOTENAME(@tabla) + N' WHERE ' + QUOTENAME(@columna) + N' IN (SELECT V.Id FROM dbo.ValoresXTabla V WHERE V.IdTabla = 1 AND V.Valor = ''CE'' AND V.Id <> @IdCE))
    UPDATE dbo.' + QUOTENAME(@tabla) + N' SET ' + QUOTENAME(@columna) + N' = @IdCE
    WHERE ' + QUOTENAME(@columna) + N' IN (SELECT V.Id FROM dbo.ValoresXTabla V WHERE V.IdTabla = 1 AND V.Valor = ''CE'' AND V.Id <> @IdCE)'

        EXEC sp_executesql @sqlMover, N'@IdCE INT', @IdCE = @IdCE
    END

    SET @i = @i + 1
END

-- ─────────────────────────────────────────────────────────────────────────────
-- Parte C: inactivar las CE anteriores
-- ─────────────────────────────────────────────────────────────────────────────

UPDATE dbo.ValoresXTabla
SET Activo = 0
WHERE IdTabla = 1 AND Valor = 'CE' AND Id <> @IdCE AND Activo = 1

-- ─────────────────────────────────────────────────────────────────────────────
-- Parte D: fn_Enumeradores devuelve 1000022 para CE
-- ─────────────────────────────────────────────────────────────────────────────
-- Se cambia solo el número de la rama CE sobre la definición que ya tiene esta base.

DECLARE @def NVARCHAR(MAX), @pos1 INT, @pos2 INT, @siguiente INT, @inicio INT, @largo INT, @posCabecera INT, @motivo NVARCHAR(200)

SET @motivo = NULL
SET @def = OBJECT_DEFINITION(OBJECT_ID('dbo.fn_Enumeradores'))

IF @def IS NULL
    SET @motivo = N'no existe o no se puede leer su definición'

IF @motivo IS NULL
BEGIN
    SET @pos1 = CHARINDEX(N'@Nombre = ''CE''', @def)
    IF @pos1 = 0
        SET @motivo = N'no tiene la rama CE'
END

IF @motivo IS NULL
BEGIN
    SET @pos2 = CHARINDEX(N'set @Return = ', @def, @pos1)
    SET @siguiente = CHARINDEX(N'@Nombre', @def, @pos1 + 1)
    IF @pos2 = 0 OR (@siguiente > 0 AND @siguiente < @pos2)
        SET @motivo = N'la rama CE no tiene la forma esperada'
END

IF @motivo IS NULL
BEGIN
    SET @inicio = @pos2 + 14
    SET @largo = PATINDEX(N'%[^0-9]%', SUBSTRING(@def, @inicio, 20)) - 1
    IF @largo < 1
        SET @motivo = N'no se encontró el número de la rama CE'
END

IF @motivo IS NULL AND SUBSTRING(@def, @inicio, @largo) = CAST(@IdCE AS NVARCHAR(20))
    SET @motivo = N'ya devuelve 1000022 para CE'

IF @motivo IS NULL
BEGIN
    SET @def = STUFF(@def, @inicio, @largo, CAST(@IdCE AS NVARCHAR(20)))
    SET @posCabecera = CHARINDEX(N'CREATE FUNCTION', @def)
    IF @posCabecera = 0
        SET @motivo = N'no se encontró la cabecera CREATE FUNCTION'
END

IF @motivo IS NULL
BEGIN
    -- CREATE -> ALTER solo en la cabecera
    SET @def = STUFF(@def, @posCabecera, 6, N'ALTER')
    EXEC sp_executesql @def
    PRINT 'M033: fn_Enumeradores actualizada: CE = 1000022'
END
ELSE
    PRINT 'M033: fn_Enumeradores NO se modificó: ' + @motivo

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M033
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
