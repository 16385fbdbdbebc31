/*
 * Extends the sales-invoice schema with two nullable columns on FacturasVenta, a new
 * __BradavelNumerosLibres table and up to five supporting indexes, without touching existing rows.
 * The class only supplies metadata and the SQL text through MigrationBase overrides; running
 * Script is left to whatever consumes it. The SQL runs top to bottom. Part A adds the columns and
 * Part B creates the table. Part C then loops over a table variable of index definitions: two of
 * them use columns from Part A and one uses the table from Part B. Every part checks the catalog
 * first, so steps already done are reported and skipped on a second run.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// M030 — Estado de la reserva, vínculo borrador-copia, __BradavelNumerosLibres e índices.
    ///
    /// PARTE A — columnas nuevas en FacturasVenta (nullable, idempotente):
    ///   EstadoNumeroReservado CHAR(1) NULL e IdFacturaVentaOrigen INT NULL.
    ///
    /// PARTE B — tabla __BradavelNumerosLibres (idempotente: solo se crea si hoy no existe).
    ///   Única por (IdResolucion, Numero), con las restricciones declaradas en la propia sentencia
    ///   (CHECK de Origen y Estado, DEFAULT, IDENTITY).
    ///
    /// PARTE C — índices planos de apoyo. Ninguno se decide por nombre:
    ///   se crea solo si la tabla no tiene ya un índice habilitado y sin filtro cuyas columnas
    ///   clave empiecen por las mismas columnas que pide el índice nuevo.
    ///
    /// No toca ningún COMMIT/ROLLBACK: la transacción la abre el migrador que la ejecuta.
    /// Es puramente aditiva: no borra ni modifica datos existentes.
    /// </summary>
    public class M030_NumerosLibresYEstadoReserva : MigrationBase
    {
        /// <summary>
        /// Migration number 30. Later scripts build on what it creates. M032 adds its two counter
        /// columns only when __BradavelNumerosLibres exists; otherwise it just prints that there is
        /// nothing to do.
        /// </summary>
        public override int Id => 30;

        /// <summary>
        /// Short human-readable title. Descripcion gives the full list of objects, and the PRINT
        /// messages in Script use the M030 prefix rather than this text.
        /// </summary>
        public override string Nombre => "Estado de la reserva, vínculo borrador-copia y tabla __BradavelNumerosLibres";

        /// <summary>
        /// A literal kept in step with Script by hand. It summarises Part B, which has a rule: if a
        /// table named __BradavelNumerosLibres already exists, its columns, checks and
        /// (IdResolucion, Numero) uniqueness are neither verified nor added. In a newly created
        /// table, inserting a second row with the same IdResolucion and Numero fails on
        /// UQ___BradavelNumerosLibres_Numero.
        /// </summary>
        public override string Descripcion => "Agrega FacturasVenta.EstadoNumeroReservado (CHAR(1) NULL) y FacturasVenta.IdFacturaVentaOrigen (INT NULL), crea la tabla __BradavelNumerosLibres (números electrónicos sueltos, vetados o inhabilitados, únicos por numeración y número) y los índices planos de apoyo. No modifica datos existentes.";

        /// <summary>
        /// Built anew on every read; it holds only a calendar date, so its time part is midnight.
        /// </summary>
        public override DateTime FechaCreacion => new DateTime(2026, 9, 18);

        // Columnas NULL nuevas, una tabla nueva e índices: no toca ni borra ningún dato existente.
        public override bool RequiereBackup => false;

        public override string Script =>
@"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M030: estado de la reserva, vínculo borrador-copia, __BradavelNumerosLibres e índices
-- ═══════════════════════════════════════════════════════════════════════════════

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE A: columnas nuevas en FacturasVenta (nullable, idempotente)
-- ─────────────────────────────────────────────────────────────────────────────

IF NOT EXISTS (
    SELECT 1 FROM sys.columns
    WHERE object_id = OBJECT_ID('FacturasVenta')
    AND name = 'EstadoNumeroReservado'
)
BEGIN
    ALTER TABLE FacturasVenta ADD EstadoNumeroReservado CHAR(1) NULL;
    PRINT 'M030: Columna EstadoNumeroReservado agregada a FacturasVenta.';
END
ELSE
BEGIN
    PRINT 'M030: La columna EstadoNumeroReservado ya existe - no se crea.';
END

IF NOT EXISTS (
    SELECT 1 FROM sys.columns
    WHERE object_id = OBJECT_ID('FacturasVenta')
    AND name = 'IdFacturaVentaOrigen'
)
BEGIN
    ALTER TABLE FacturasVenta ADD IdFacturaVentaOrigen INT NULL;
    PRINT 'M030: Columna IdFacturaVentaOrigen agregada a FacturasVenta.';
END
ELSE
BEGIN
    PRINT 'M030: La columna IdFacturaVentaOrigen ya existe - no se crea.';
END

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE B: tabla __BradavelNumerosLibres (idempotente). La unicidad por
-- (IdResolucion, Numero) es una restricción de la propia tabla: nace con ella.
-- ─────────────────────────────────────────────────────────────────────────────

IF OBJECT_ID(N'dbo.__BradavelNumerosLibres', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[__BradavelNumerosLibres] (
        Id INT IDENTITY(1,1) NOT NULL
            CONSTRAINT PK___BradavelNumerosLibres PRIMARY KEY,
        IdResolucion INT NOT NULL,
        Numero INT NOT NULL,
        Origen CHAR(1) NOT NULL
            CONSTRAINT CK___BradavelNumerosLibres_Origen CHECK (Origen IN ('B','J','X','H','G')),
        Estado CHAR(1) NOT NULL
            CONSTRAINT CK___BradavelNumerosLibres_Estado CHECK (Estado IN ('L','U','O','C','V','I')),
        IdFacturaVentaOrigen INT NULL,
        FechaLibre DATETIME NOT NULL
            CONSTRAINT DF___BradavelNumerosLibres_FechaLibre DEFAULT (GETDATE()),
        IdUsuarioLibero INT NULL,
        IdFacturaVentaUso INT NULL,
        FechaUso DATETIME NULL,
        IdUsuarioUso INT NULL,
        Intentos INT NOT NULL
            CONSTRAINT DF___BradavelNumerosLibres_Intentos DEFAULT (0),
        Detalle NVARCHAR(400) NULL,
        CONSTRAINT UQ___BradavelNumerosLibres_Numero UNIQUE (IdResolucion, Numero)
    );
    PRINT 'M030: Tabla __BradavelNumerosLibres creada';
END
ELSE
BEGIN
    PRINT 'M030: La tabla __BradavelNumerosLibres ya existe - no se crea';
END

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE C: índices planos de apoyo (nunca filtrados). Ninguno se decide por
-- nombre: se crea solo si la tabla no tiene ya un índice habilitado y sin filtro
-- cuyas columnas clave EMPIECEN por las mismas columnas. Claves = ',Col1,Col2,'
-- ─────────────────────────────────────────────────────────────────────────────

DECLARE @Indices TABLE (
    Orden INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Tabla NVARCHAR(200) NOT NULL,
    Claves NVARCHAR(400) NOT NULL,
    Nombre NVARCHAR(128) NOT NULL,
    Sentencia NVARCHAR(1000) NOT NULL
);

INSERT INTO @Indices (Tabla, Claves, Nombre, Sentencia) VALUES
(N'dbo.FacturasVenta', N',Numero,', N'IX_FacturasVenta_Numero',
 N'CREATE INDEX IX_FacturasVenta_Numero ON dbo.FacturasVenta (Numero) INCLUDE (IdResolucion)'),
(N'dbo.FacturasVenta', N',NumeroReservado,', N'IX_FacturasVenta_NumeroReservado',
 N'CREATE INDEX IX_FacturasVenta_NumeroReservado ON dbo.FacturasVenta (NumeroReservado) INCLUDE (IdResolucion, CorrelativoUnicoCarga, Anulado)'),
(N'dbo.FacturasVenta', N',IdFacturaVentaOrigen,', N'IX_FacturasVenta_IdFacturaVentaOrigen',
 N'CREATE INDEX IX_FacturasVenta_IdFacturaVentaOrigen ON dbo.FacturasVenta (IdFacturaVentaOrigen) INCLUDE (IdResolucion, Anulado, status_code)'),
(N'dbo.FacturasVenta', N',EstadoNumeroReservado,', N'IX_FacturasVenta_EstadoNumeroReservado',
 N'CREATE INDEX IX_FacturasVenta_EstadoNumeroReservado ON dbo.FacturasVenta (EstadoNumeroReservado) INCLUDE (IdResolucion, NumeroReservado)'),
(N'dbo.__BradavelNumerosLibres', N',IdResolucion,Estado,Numero,', N'IX___BradavelNumerosLibres_Reclamo',
 N'CREATE INDEX IX___BradavelNumerosLibres_Reclamo ON dbo.__BradavelNumerosLibres (IdResolucion, Estado, Numero)');

DECLARE @Orden INT, @Tabla NVARCHAR(200), @Claves NVARCHAR(400), @Nombre NVARCHAR(128), @Sentencia NVARCHAR(1000);

SELECT @Orden = MIN(Orden) FROM @Indices;

WHILE @Orden IS NOT NULL
BEGIN
    SELECT @Tabla = Tabla, @Claves = Claves, @Nombre = Nombre, @Sentencia = Sentencia
    FROM @Indices
    WHERE Orden = @Orden;

    IF OBJECT_ID(@Tabla, N'U') IS NULL
    BEGIN
        PRINT 'M030: No existe la tabla ' + @Tabla + ' - indice ' + @Nombre + ' omitido';
    END
    ELSE IF EXISTS (
        SELECT 1
        FROM sys.indexes I
        WHERE I.object_id = OBJECT_ID(@Tabla)
          AND I.type IN (1, 2)
          AND I.is_hypothetical = 0
          AND I.is_disabled = 0
          AND I.has_filter = 0
          AND LEFT(ISNULL((
                SELECT ',' + C.name
                FROM sys.index_columns IC
                INNER JOIN sys.columns C ON C.object_id = IC.object_id AND C.column_id = IC.column_id
                WHERE IC.object_id = I.object_id
                  AND IC.index_id = I.index_id
                  AND IC.is_included_column = 0
                ORDER BY IC.key_ordinal
                FOR XML PATH('')), '') + ',', LEN(@Claves)) = @Claves
    )
    BEGIN
        PRINT 'M030: ' + @Tabla + ' ya tiene un indice que empieza por ' + @Claves + ' - no se crea ' + @Nombre;
    END
    ELSE IF EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID(@Tabla) AND name = @Nombre)
    BEGIN
        PRINT 'M030: El nombre ' + @Nombre + ' ya esta tomado por otro indice de ' + @Tabla + ' - indice omitido';
    END
    ELSE
    BEGIN
        EXEC sp_executesql @Sentencia;
        PRINT 'M030: Indice ' + @Nombre + ' creado';
    END

    SELECT @Orden = MIN(Orden) FROM @Indices WHERE Orden > @Orden;
END

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M030
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
