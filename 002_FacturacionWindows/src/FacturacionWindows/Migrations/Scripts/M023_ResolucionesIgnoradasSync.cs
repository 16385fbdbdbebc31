/*
 * Declares migration 23 as a MigrationBase subclass whose overrides supply its id, name,
 * description, creation date, a no-backup flag and a T-SQL script. The script creates a table of
 * ignored resolutions, keyed by resolution number, prefix, document type and a numeric range. It
 * then adds a unique index over those five columns. Each part checks the catalog first (OBJECT_ID
 * for the table, sys.indexes for the index). A repeated run therefore only prints messages, and a
 * run that created the table but not the index gets the index on the next run.
 */
using System;
using FacturacionWindows.Migrations;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Migración 023: Tabla __BradavelResolucionesIgnoradas para sync multi-establecimiento
    ///
    /// Soporta el feature F12 (resoluciones de OTROS establecimientos en la sincronización):
    /// resoluciones DIAN marcadas por el usuario como "No volver a mostrar" al importarlas
    /// en la sincronización. La tabla persiste esas marcas.
    ///
    /// Tipos espejo de ResolucionesFacturaVenta (sys.columns, 2026-08-16):
    /// Prefijo nvarchar(10), NumeroInicial/NumeroFinal int. NumeroResolucion no tiene
    /// columna local que espejar: NVARCHAR(50) por decisión del autor.
    /// </summary>
    public class M023_ResolucionesIgnoradasSync : MigrationBase
    {
        public override int Id => 23;
        public override string Nombre => "Tabla __BradavelResolucionesIgnoradas para sync multi-establecimiento";
        public override string Descripcion => "Crea la tabla __BradavelResolucionesIgnoradas (resoluciones DIAN de otros establecimientos que el usuario marcó como 'No volver a mostrar' en la sincronización F12) con índice único por clave compuesta.";
        public override DateTime FechaCreacion => new DateTime(2026, 8, 16);
        /// <summary>
        /// No backup is requested because the script only adds a new table and index and alters no
        /// existing table or data.
        /// </summary>
        public override bool RequiereBackup => false;

        /// <summary>
        /// Prefijo is NOT NULL with a default, so a row inserted without a prefix still takes a
        /// concrete value in the unique key instead of NULL. The unique index lets each combination
        /// of resolution, prefix, type, RangoDesde and RangoHasta be marked only once; inserting
        /// the same five values again fails. The same resolution with a different range is a
        /// separate row. FechaCreo fills from GETDATE() when the insert omits it, while
        /// IdUsuarioCreo must always be given.
        /// </summary>
        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M023: Tabla __BradavelResolucionesIgnoradas para sync multi-establecimiento
-- ═══════════════════════════════════════════════════════════════════════════════

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE A: tabla (idempotente)
-- Tipos espejo de ResolucionesFacturaVenta (sys.columns, 2026-08-16):
-- Prefijo nvarchar(10), NumeroInicial/NumeroFinal int. NumeroResolucion no
-- tiene columna local que espejar: NVARCHAR(50) por decisión del autor.
-- ─────────────────────────────────────────────────────────────────────────────

IF OBJECT_ID(N'dbo.__BradavelResolucionesIgnoradas', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[__BradavelResolucionesIgnoradas] (
        Id INT IDENTITY(1,1) NOT NULL
            CONSTRAINT PK___BradavelResolucionesIgnoradas PRIMARY KEY,
        NumeroResolucion NVARCHAR(50) NOT NULL,
        Prefijo NVARCHAR(10) NOT NULL
            CONSTRAINT DF___BradavelResolucionesIgnoradas_Prefijo DEFAULT(''),
        TipoDocumento INT NOT NULL,
        RangoDesde INT NOT NULL,
        RangoHasta INT NOT NULL,
        IdUsuarioCreo INT NOT NULL,
        FechaCreo DATETIME NOT NULL
            CONSTRAINT DF___BradavelResolucionesIgnoradas_FechaCreo DEFAULT(GETDATE())
    );
    PRINT 'M023: Tabla __BradavelResolucionesIgnoradas creada';
END
ELSE
BEGIN
    PRINT 'M023: La tabla __BradavelResolucionesIgnoradas ya existe - no se crea';
END

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE B: índice único por clave compuesta (idempotente por separado, por si
-- una ejecución previa quedó a medias entre tabla e índice)
-- ─────────────────────────────────────────────────────────────────────────────

IF NOT EXISTS (
    SELECT 1
    FROM sys.indexes
    WHERE object_id = OBJECT_ID(N'dbo.__BradavelResolucionesIgnoradas')
    AND name = 'UX___BradavelResolucionesIgnoradas_Clave'
)
BEGIN
    CREATE UNIQUE INDEX UX___BradavelResolucionesIgnoradas_Clave
    ON [dbo].[__BradavelResolucionesIgnoradas]
        (NumeroResolucion, Prefijo, TipoDocumento, RangoDesde, RangoHasta);
    PRINT 'M023: Indice unico UX___BradavelResolucionesIgnoradas_Clave creado';
END
ELSE
BEGIN
    PRINT 'M023: El indice UX___BradavelResolucionesIgnoradas_Clave ya existe - no se crea';
END

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M023
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
