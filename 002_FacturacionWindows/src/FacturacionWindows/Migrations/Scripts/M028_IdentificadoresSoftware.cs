/*
 * Moves the electronic-invoicing software identifier and PIN in ParametrosSistema from the older
 * SoftwareIdDian and PinSoftwareDian columns into new columns, seeds default PINs, narrows
 * IdSoftwarePOSE when possible, and then blanks the old columns. The first batch adds
 * IdSoftwareFE, PinSoftwareFE and PinSoftwarePOSE only when sys.columns lacks them. The second
 * batch, after GO, holds every statement that reads or writes those new columns. Within that batch
 * the order is fixed: copy, then seed defaults, then the optional column change, then the clearing
 * of the old columns, since clearing first would leave nothing to copy. Each step prints its row
 * count or the reason it was skipped.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Carries only constant properties, and all of the behaviour lives in the T-SQL returned by
    /// Script.
    /// </summary>
    public class M028_IdentificadoresSoftware : MigrationBase
    {
        /// <summary>
        /// Returns 28. The M029 script checks for the PinSoftwarePOSE column that this migration
        /// adds and raises an error if it is missing.
        /// </summary>
        public override int Id { get { return 28; } }
        /// <summary>
        /// A Spanish title; the description below lists the column-level effects in detail.
        /// </summary>
        public override string Nombre { get { return "Identificadores de software de FE y POS en ParametrosSistema"; } }
        /// <summary>
        /// The two default PINs quoted here must match the literals in the seeding UPDATEs of Part
        /// B, so change both together.
        /// </summary>
        public override string Descripcion { get { return "Agrega IdSoftwareFE, PinSoftwareFE y PinSoftwarePOSE a ParametrosSistema, copia a las dos primeras los valores de SoftwareIdDian y PinSoftwareDian, siembra el PIN por defecto donde quede sin valor ('19910' en PinSoftwareFE y '199100' en PinSoftwarePOSE), estrecha IdSoftwarePOSE a NVARCHAR(50) si no hay índices ni datos largos, y deja en NULL SoftwareIdDian, PinSoftwareDian, CertificadoDigitalBase64 y CertificadoPassword."; } }
        /// <summary>
        /// A midnight date from the year-month-day constructor, with Kind Unspecified.
        /// </summary>
        public override DateTime FechaCreacion { get { return new DateTime(2026, 09, 15); } }
        /// <summary>
        /// Returns false. Part D sets four existing columns to NULL, but Part B carries over only
        /// the values of SoftwareIdDian and PinSoftwareDian, so this script keeps no copy of
        /// CertificadoDigitalBase64 or CertificadoPassword.
        /// </summary>
        public override bool RequiereBackup { get { return false; } }

        /// <summary>
        /// Take a row with PinSoftwareDian = '   ' and PinSoftwareFE NULL: the copy skips it
        /// because the trimmed text is empty, and the seeding UPDATE then sets '19910'.
        /// IdSoftwareFE has no seed, so it stays NULL in that case. In Part C, max_length = -1
        /// marks NVARCHAR(MAX) and NULL means the column is absent. A value of 48 characters plus 4
        /// trailing spaces gives DATALENGTH 104, and 104 / 2 = 52 &gt; 50, so the column is left
        /// unchanged. On a rerun the source columns are already NULL, so the copies touch zero rows
        /// and only still-NULL PINs are seeded.
        /// </summary>
        public override string Script { get { return @"
-- ═══════════════════════════════════════════════════════════════════════════
-- M028: Identificadores de software de FE y POS en ParametrosSistema
-- ═══════════════════════════════════════════════════════════════════════════

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE A: columnas nuevas. Aditiva e idempotente (guarda por sys.columns).
-- ─────────────────────────────────────────────────────────────────────────────

-- Campo: IdSoftwareFE
-- Descripción: Id del software de facturación electrónica registrado ante la DIAN (GUID)
IF NOT EXISTS (
    SELECT 1 FROM sys.columns
    WHERE object_id = OBJECT_ID('ParametrosSistema')
    AND name = 'IdSoftwareFE'
)
BEGIN
    ALTER TABLE ParametrosSistema ADD IdSoftwareFE NVARCHAR(50) NULL;
    PRINT 'M028: Columna IdSoftwareFE agregada a ParametrosSistema.';
END
ELSE
BEGIN
    PRINT 'M028: La columna IdSoftwareFE ya existe - no se crea.';
END

-- Campo: PinSoftwareFE
-- Descripción: PIN del software de facturación electrónica registrado ante la DIAN
IF NOT EXISTS (
    SELECT 1 FROM sys.columns
    WHERE object_id = OBJECT_ID('ParametrosSistema')
    AND name = 'PinSoftwareFE'
)
BEGIN
    ALTER TABLE ParametrosSistema ADD PinSoftwareFE NVARCHAR(50) NULL;
    PRINT 'M028: Columna PinSoftwareFE agregada a ParametrosSistema.';
END
ELSE
BEGIN
    PRINT 'M028: La columna PinSoftwareFE ya existe - no se crea.';
END

-- Campo: PinSoftwarePOSE
-- Descripción: PIN del software de documento equivalente POS electrónico
IF NOT EXISTS (
    SELECT 1 FROM sys.columns
    WHERE object_id = OBJECT_ID('ParametrosSistema')
    AND name = 'PinSoftwarePOSE'
)
BEGIN
    ALTER TABLE ParametrosSistema ADD PinSoftwarePOSE NVARCHAR(50) NULL;
    PRINT 'M028: Columna PinSoftwarePOSE agregada a ParametrosSistema.';
END
ELSE
BEGIN
    PRINT 'M028: La columna PinSoftwarePOSE ya existe - no se crea.';
END

GO

-- ─────────────────────────────────────────────────────────────────────────────
-- Lote 2: los UPDATE y el ALTER COLUMN. Va después del GO porque referencia las
-- columnas creadas en la Parte A y SQL Server compila el lote completo antes de
-- ejecutarlo (la resolución diferida de nombres cubre objetos, no columnas).
-- ─────────────────────────────────────────────────────────────────────────────

DECLARE @filas INT
DECLARE @maxLen INT
DECLARE @indices INT
DECLARE @largos INT

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE B: primero COPIAR los valores reales, después sembrar el PIN por defecto.
-- El orden es innegociable: la Parte D borra las columnas de origen.
-- ─────────────────────────────────────────────────────────────────────────────

UPDATE ParametrosSistema
SET IdSoftwareFE = SoftwareIdDian
WHERE IdSoftwareFE IS NULL
  AND SoftwareIdDian IS NOT NULL
  AND LTRIM(RTRIM(SoftwareIdDian)) <> ''
SET @filas = @@ROWCOUNT
PRINT 'M028: IdSoftwareFE copiado desde SoftwareIdDian en ' + CONVERT(VARCHAR(10), @filas) + ' fila(s).'

UPDATE ParametrosSistema
SET PinSoftwareFE = PinSoftwareDian
WHERE PinSoftwareFE IS NULL
  AND PinSoftwareDian IS NOT NULL
  AND LTRIM(RTRIM(PinSoftwareDian)) <> ''
SET @filas = @@ROWCOUNT
PRINT 'M028: PinSoftwareFE copiado desde PinSoftwareDian en ' + CONVERT(VARCHAR(10), @filas) + ' fila(s).'

-- Siembra del PIN por defecto SOLO donde quedó NULL después de copiar
UPDATE ParametrosSistema
SET PinSoftwareFE = '19910'
WHERE PinSoftwareFE IS NULL
SET @filas = @@ROWCOUNT
PRINT 'M028: PinSoftwareFE sembrado con 19910 en ' + CONVERT(VARCHAR(10), @filas) + ' fila(s) sin valor previo.'

UPDATE ParametrosSistema
SET PinSoftwarePOSE = '199100'
WHERE PinSoftwarePOSE IS NULL
SET @filas = @@ROWCOUNT
PRINT 'M028: PinSoftwarePOSE sembrado con 199100 en ' + CONVERT(VARCHAR(10), @filas) + ' fila(s) sin valor previo.'

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE C: IdSoftwarePOSE de NVARCHAR(MAX) a NVARCHAR(50).
-- Tres guardas; si alguna falla NO se altera la columna y el motivo queda impreso.
-- Los índices se descubren dinámicamente por sys.index_columns: nunca por nombre.
-- ─────────────────────────────────────────────────────────────────────────────

SELECT @maxLen = max_length
FROM sys.columns
WHERE object_id = OBJECT_ID('ParametrosSistema') AND name = 'IdSoftwarePOSE'

IF @maxLen IS NULL
BEGIN
    PRINT 'M028: ALTER OMITIDO - la columna IdSoftwarePOSE no existe en esta base de datos.'
END
ELSE IF @maxLen <> -1
BEGIN
    PRINT 'M028: ALTER OMITIDO - IdSoftwarePOSE ya no es NVARCHAR(MAX) (max_length = ' + CONVERT(VARCHAR(10), @maxLen) + '). Nada que hacer.'
END
ELSE
BEGIN
    SELECT @indices = COUNT(*)
    FROM sys.index_columns ic
    INNER JOIN sys.columns c
        ON c.object_id = ic.object_id AND c.column_id = ic.column_id
    WHERE ic.object_id = OBJECT_ID('ParametrosSistema')
      AND c.name = 'IdSoftwarePOSE'

    -- DATALENGTH/2 y no LEN: en NVARCHAR cuenta también los espacios finales que LEN ignora
    SELECT @largos = COUNT(*)
    FROM ParametrosSistema
    WHERE IdSoftwarePOSE IS NOT NULL
      AND DATALENGTH(IdSoftwarePOSE) / 2 > 50

    IF @indices > 0
    BEGIN
        PRINT 'M028: ALTER OMITIDO - IdSoftwarePOSE participa en ' + CONVERT(VARCHAR(10), @indices) + ' indice(s). La columna queda en NVARCHAR(MAX).'
    END
    ELSE IF @largos > 0
    BEGIN
        PRINT 'M028: ALTER OMITIDO - hay ' + CONVERT(VARCHAR(10), @largos) + ' fila(s) con IdSoftwarePOSE de mas de 50 caracteres. La columna queda en NVARCHAR(MAX).'
    END
    ELSE
    BEGIN
        ALTER TABLE ParametrosSistema ALTER COLUMN IdSoftwarePOSE NVARCHAR(50) NULL
        PRINT 'M028: IdSoftwarePOSE cambiada de NVARCHAR(MAX) a NVARCHAR(50).'
    END
END

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE D: limpieza de las columnas viejas. Va DESPUÉS de la copia de la Parte B.
-- Las columnas NO se eliminan, solo se dejan en NULL.
-- Decisión expresa de devuser (2026-09-15): el certificado en base64 y su contraseña
-- no se pueden recuperar desde Soenac ni desde ninguna pantalla de Bradavel.
-- ─────────────────────────────────────────────────────────────────────────────

UPDATE ParametrosSistema
SET SoftwareIdDian = NULL,
    PinSoftwareDian = NULL,
    CertificadoDigitalBase64 = NULL,
    CertificadoPassword = NULL
WHERE SoftwareIdDian IS NOT NULL
   OR PinSoftwareDian IS NOT NULL
   OR CertificadoDigitalBase64 IS NOT NULL
   OR CertificadoPassword IS NOT NULL
SET @filas = @@ROWCOUNT
PRINT 'M028: SoftwareIdDian, PinSoftwareDian, CertificadoDigitalBase64 y CertificadoPassword puestos en NULL en ' + CONVERT(VARCHAR(10), @filas) + ' fila(s).'

-- ═══════════════════════════════════════════════════════════════════════════
-- Fin de migración M028
-- ═══════════════════════════════════════════════════════════════════════════
"; } }
    }
}
