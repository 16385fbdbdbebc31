/*
 * Adds the PermitirSoloGuardar flag and two audit columns to ParametrosSistema, then rewrites the
 * ConsultarParametrosSistema stored procedure so that its SELECT returns the flag. The script is
 * two batches separated by GO, which is a client-side separator rather than T-SQL, so the script
 * must be split on it before being sent to the server. Each column is added only if sys.columns
 * lacks it, and the procedure is altered only if its current text lacks the flag name, so a re-run
 * only prints the "ya existe" and "no se altera" messages. When the procedure does not exist, the
 * sys.sql_modules test finds no row, so control falls into the ELSE branch, where the existence
 * check raises the error.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Infraestructura para el botón SOLO GUARDAR del POS: agrega la bandera
    /// <c>PermitirSoloGuardar</c> (BIT, default 0 = botón oculto) y sus columnas
    /// de auditoría a <c>ParametrosSistema</c>, y actualiza el SP
    /// <c>ConsultarParametrosSistema</c> para incluir la bandera en el SELECT.
    /// </summary>
    public class M022_PermitirSoloGuardar : MigrationBase
    {
        /// <summary>
        /// Id 22 matches the M022 prefix used in the RAISERROR message inside Script.
        /// </summary>
        public override int      Id          => 22;
        public override string   Nombre      => "Bandera PermitirSoloGuardar en ParametrosSistema";
        /// <summary>
        /// Descripcion summarizes both batches of Script, so if Script gains or loses a step this
        /// text needs the same change.
        /// </summary>
        public override string   Descripcion => "Agrega PermitirSoloGuardar (BIT, default 0) y sus columnas de auditoría a ParametrosSistema, y actualiza el SP ConsultarParametrosSistema para incluir la bandera en el SELECT.";
        public override DateTime FechaCreacion => new DateTime(2026, 8, 6);
        /// <summary>
        /// Declares that no backup is needed; M017 and M018 do not override this and keep the
        /// MigrationBase value.
        /// </summary>
        public override bool     RequiereBackup => false;

        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M022: Bandera PermitirSoloGuardar en ParametrosSistema
-- ═══════════════════════════════════════════════════════════════════════════════

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE A: columnas nuevas (idempotente, patrón M001/M004)
-- ─────────────────────────────────────────────────────────────────────────────

-- Bandera: controla la disponibilidad del botón SOLO GUARDAR (0 = oculto)
IF NOT EXISTS (
    SELECT 1
    FROM sys.columns
    WHERE object_id = OBJECT_ID('ParametrosSistema')
    AND name = 'PermitirSoloGuardar'
)
BEGIN
    ALTER TABLE ParametrosSistema
    ADD PermitirSoloGuardar BIT NOT NULL
        CONSTRAINT DF_ParametrosSistema_PermitirSoloGuardar DEFAULT(0);
    PRINT 'Columna PermitirSoloGuardar agregada a ParametrosSistema';
END
ELSE
BEGIN
    PRINT 'La columna PermitirSoloGuardar ya existe en ParametrosSistema';
END

-- Auditoría: fecha del último cambio de la bandera
IF NOT EXISTS (
    SELECT 1
    FROM sys.columns
    WHERE object_id = OBJECT_ID('ParametrosSistema')
    AND name = 'PermitirSoloGuardarFecha'
)
BEGIN
    ALTER TABLE ParametrosSistema ADD PermitirSoloGuardarFecha DATETIME NULL;
    PRINT 'Columna PermitirSoloGuardarFecha agregada a ParametrosSistema';
END
ELSE
BEGIN
    PRINT 'La columna PermitirSoloGuardarFecha ya existe en ParametrosSistema';
END

-- Auditoría: usuario del último cambio de la bandera
IF NOT EXISTS (
    SELECT 1
    FROM sys.columns
    WHERE object_id = OBJECT_ID('ParametrosSistema')
    AND name = 'PermitirSoloGuardarIdUsuario'
)
BEGIN
    ALTER TABLE ParametrosSistema ADD PermitirSoloGuardarIdUsuario INT NULL;
    PRINT 'Columna PermitirSoloGuardarIdUsuario agregada a ParametrosSistema';
END
ELSE
BEGIN
    PRINT 'La columna PermitirSoloGuardarIdUsuario ya existe en ParametrosSistema';
END

GO

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE B: ALTER del SP ConsultarParametrosSistema (lote propio vía GO: la
-- Parte A ya corrió y la columna existe cuando el SP se compila).
-- Definición canónica completa verificada contra SSMS (sp_helptext, 2026-08-06)
-- agregando SOLO P.PermitirSoloGuardar tras P.ProveedorFE.
-- Mecanismo REPLACE CREATE→ALTER + sp_executesql, patrón de M008/M010/M016.
-- ─────────────────────────────────────────────────────────────────────────────

IF EXISTS (
    SELECT 1 FROM sys.sql_modules
    WHERE object_id = OBJECT_ID('dbo.ConsultarParametrosSistema')
    AND definition LIKE '%PermitirSoloGuardar%'
)
BEGIN
    PRINT 'SP ConsultarParametrosSistema ya incluye PermitirSoloGuardar - no se altera';
END
ELSE
BEGIN
    IF OBJECT_ID('dbo.ConsultarParametrosSistema', 'P') IS NULL
    BEGIN
        RAISERROR('M022: No se encontró el SP dbo.ConsultarParametrosSistema en esta base de datos. Revisar manualmente.', 16, 1)
        RETURN
    END

    DECLARE @sql NVARCHAR(MAX)

    SET @sql = N'CREATE PROCEDURE [dbo].[ConsultarParametrosSistema]
AS
BEGIN
    SET NOCOUNT ON;

    SELECT
        P.Id,
        P.IdEmpresa,
        P.CeInicial,
        P.CiInicial,
        P.DiasAvisoFVCredito,
        P.NotasDebitoInicial,
        P.NotasCreditoInicial,
        P.CotizacionesInicial,
        P.IdTipoBusquedaProducto,
        P.InicialesCliente,
        P.VigenciaCotizacion,
        P.ConnectionStringWindows,
        P.IdTipoBusquedaProductoPor,
        P.MensajeFacturaVenta,
        P.ReportServer,
        P.IdTipoAgregarProducto,
        P.SinStock,
        P.VigenciaApartados,
        P.DiasAvisoApartados,
        P.VigenciaVales,
        P.TipoNegocio,
        P.NumDataSetsFacturaVenta,
        P.DevuelveDinero,
        P.TipoBusquedaClientePor,
        P.PorcentajeReteRenta,
        P.PorcentajeReteIva,
        P.PorcentajeReteIca,
        P.BaseRetenciones,
        P.ResolucionesNoCxC,
        P.GenNombreProducto,
        P.ResAutomatica,
        P.MensajeFacturaGuardada,
        P.MensajeCopiaFactura,
        P.TipoItemFacturaVentaDefecto,
        P.TipoAgregarServicio,
        P.NumeroFacturaCompraActual,
        P.IvaGeneral,
        P.CantidadProductos,
        P.OrdenarProductosPor,
        P.EditarRetenciones,
        P.EstadoInventario,
        P.ModificarFechaFacturaVenta,
        P.ConnectionStringWindowsRemoto,
        P.GuardarResolucion,
        P.ImpresionRemota,
        P.OcultarPreciosCompraVendedor,
        P.SeparadorCodigoProducto,
        P.CajaVendedores,
        P.FormaPago,
        P.IInterna,
        P.PreguntaVendedor,
        P.CxCAVencerHomeAutomatico,
        P.CxPAVencerHomeAutomatico,
        P.ProductosDebajoInventarioMinimoHomeAutomatico,
        P.ReenviarFE,
        P.TipoGeneracionCodigo,
        P.TopePos,
        P.IdentificadorEmpresa,
        P.UsuarioEmpresa,
        P.AutorizacionEmpresa,
        P.idArea,
        P.TipoEmisor,
        P.DigitoVerificadorEmisor,
        P.IdDUNS,
        P.ApartadoPostal,
        P.Direccion,
        P.Area,
        P.Ciudad,
        P.Departamento,
        P.CodigoDepartamento,
        P.CodigoRespEmisor,
        P.AmbienteFE,
        P.LogoBase64,
        P.PrefijoNC,
        P.PrefijoND,
        P.MailContacto,
        P.IdSoftwareNE,
        P.PinSoftwareNE,
        P.IdMunicipioNE,
        P.SalarioMinimoLegal,
        P.AuxilioTransporteLegal,
        P.PorcentajeSaludLegal,
        P.PorcentajePensionLegal,
        P.IdSoftwarePOSE,
        P.TokenSoenac,
        P.ProveedorFE,
        P.PermitirSoloGuardar,
        P.IdUsuarioInserto,
        P.FechaInserto,
        P.IdUsuarioModifico,
        P.FechaModifico
    FROM ParametrosSistema P
END'

    -- CREATE → ALTER: el SP ya existe, se reemplaza su definición completa
    SET @sql = REPLACE(@sql, 'CREATE PROCEDURE', 'ALTER PROCEDURE')

    EXEC sp_executesql @sql
    PRINT 'SP ConsultarParametrosSistema actualizado: PermitirSoloGuardar agregado al SELECT';
END

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M022
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
