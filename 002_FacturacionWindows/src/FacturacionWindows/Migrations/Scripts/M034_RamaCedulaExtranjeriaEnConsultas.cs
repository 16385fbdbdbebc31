/*
 * Defines migration 34, whose SQL script patches eleven stored procedures in place by text
 * replacement on their current definitions. For each listed name it reads the definition and
 * replaces four variants of the ending of the CC branch of a CASE with the same text plus a CE
 * branch. Only when the text changed does it turn the first CREATE PROCEDURE into ALTER and
 * execute it. Missing, unreadable, unchanged or headerless procedures are reported with PRINT and
 * left untouched.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    public class M034_RamaCedulaExtranjeriaEnConsultas : MigrationBase
    {
        public override int Id => 34;
        public override string Nombre => "Rama de cédula de extranjería en los procedimientos de consulta";
        public override string Descripcion => "Agrega la rama CE al CASE de NumeroDocumentoIdentidadCompleto en once procedimientos de consulta y en los filtros por documento de ConsultarClientes. No modifica datos.";
        public override DateTime FechaCreacion => new DateTime(2026, 11, 12);

        /// <summary>
        /// The four passes cover single quotes with alias C, single quotes with CL, doubled quotes
        /// with C and doubled quotes with CL. In pass 3, for example, the text ''CC'') then
        /// C.NumeroDocumentoIdentidad end gains when
        /// C.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores](''TiposDocumentoIdentidad'',''CE'')
        /// then C.NumeroDocumentoIdentidad before end. A single-quote pattern cannot match the
        /// doubled form, because there 'CC' is followed by a quote rather than a parenthesis. After
        /// patching, end no longer follows the CC branch, so a second run matches nothing and skips
        /// the ALTER. STUFF overwrites the six letters of CREATE at the first header match.
        /// </summary>
        public override string Script =>
            @"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M034: rama CE en los procedimientos que arman NumeroDocumentoIdentidadCompleto
-- ═══════════════════════════════════════════════════════════════════════════════
-- Sin transacción propia (la abre DatabaseMigrator). Idempotente. No modifica datos.
-- Parte de la definición que ya tiene cada base; no reemplaza cuerpos completos.
-- ═══════════════════════════════════════════════════════════════════════════════

DECLARE @procedimientos TABLE (Orden INT IDENTITY(1,1), Nombre SYSNAME)

INSERT INTO @procedimientos (Nombre)
SELECT 'ConsultarApartadosExtracto' UNION ALL
SELECT 'ConsultarCEDevolucionesExtracto' UNION ALL
SELECT 'ConsultarCIReporte' UNION ALL
SELECT 'ConsultarClientes' UNION ALL
SELECT 'ConsultarClientesXRuta' UNION ALL
SELECT 'ConsultarFacturasVentaXFormaPagoExtracto' UNION ALL
SELECT 'ConsultarNotaCreditoReporte' UNION ALL
SELECT 'ConsultarNotasCredito' UNION ALL
SELECT 'ConsultarNotasCreditoReporteVentas' UNION ALL
SELECT 'ConsultarReporteExogena' UNION ALL
SELECT 'ConsultarValesExtracto'

-- Una comilla (CASE en SQL directo) y dos comillas (CASE dentro de SQL dinámico)
DECLARE @q1 NVARCHAR(2), @q2 NVARCHAR(2)
SET @q1 = N''''
SET @q2 = N''''''

DECLARE @i INT, @total INT, @k INT, @posCabecera INT
DECLARE @nombre SYSNAME, @q NVARCHAR(2), @alias NVARCHAR(2)
DECLARE @viejo NVARCHAR(400), @conRama NVARCHAR(400)
DECLARE @def NVARCHAR(MAX), @nuevo NVARCHAR(MAX)

SELECT @total = COUNT(*) FROM @procedimientos
SET @i = 1

WHILE @i <= @total
BEGIN
    SELECT @nombre = Nombre FROM @procedimientos WHERE Orden = @i

    SET @def = NULL
    IF OBJECT_ID('dbo.' + @nombre, 'P') IS NOT NULL
        SET @def = OBJECT_DEFINITION(OBJECT_ID('dbo.' + @nombre, 'P'))

    IF @def IS NULL
        PRINT 'M034: ' + @nombre + ' no existe o no se puede leer; se omite'
    ELSE
    BEGIN
        SET @nuevo = @def
        SET @k = 1

        -- Cuatro variantes del CASE: comilla simple o doble, alias C o CL
        WHILE @k <= 4
        BEGIN
            SET @q = CASE WHEN @k <= 2 THEN @q1 ELSE @q2 END
            SET @alias = CASE WHEN @k IN (1, 3) THEN N'C' ELSE N'CL' END

            SET @viejo = @q + N'CC' + @q + N') then ' + @alias + N'.NumeroDocumentoIdentidad end'
            SET @conRama = @q + N'CC' + @q + N') then ' + @alias + N'.NumeroDocumentoIdentidad when ' + @alias + N'.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores](' + @q + N'TiposDocumentoIdentidad' + @q + N',' + @q + N'CE' + @q + N') then ' + @alias + N'.NumeroDocumentoIdentidad end'

            SET @nuevo = REPLACE(@nuevo, @viejo, @conRama)
            SET @k = @k + 1
        END

        IF @nuevo = @def
            PRINT 'M034: ' + @nombre + ' sin cambios (ya tiene la rama CE o no tiene el CASE esperado)'
        ELSE
        BEGIN
            SET @posCabecera = CHARINDEX(N'CREATE PROCEDURE', @nuevo)

            IF @posCabecera = 0
                PRINT 'M034: ' + @nombre + ' no tiene la cabecera CREATE PROCEDURE esperada; se omite'
            ELSE
            BEGIN
                -- CREATE -> ALTER solo en la cabecera
                SET @nuevo = STUFF(@nuevo, @posCabecera, 6, N'ALTER')
                EXEC sp_executesql @nuevo
                PRINT 'M034: ' + @nombre + ' actualizado con la rama CE'
            END
        END
    END

    SET @i = @i + 1
END

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M034
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
