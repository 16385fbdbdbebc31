/*
 * Redefines the ConsultarParametrosSistema procedure so that its single SELECT over
 * ParametrosSistema also returns PinSoftwarePOSE as the last column. Two guards run first: the
 * procedure must exist, and the column must exist, with COL_LENGTH returning NULL when it does
 * not. Either failure raises a severity-16 error and returns before the ALTER. The new definition
 * is written as CREATE text, turned into ALTER by REPLACE and run through sp_executesql, so it can
 * follow the guards in the same batch. No table or row is changed.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// A constant-only migration class whose Script depends on the PinSoftwarePOSE column added by
    /// M028.
    /// </summary>
    public class M029_PinSoftwarePOSEEnConsultarParametrosSistema : MigrationBase
    {
        /// <summary>
        /// Returns 29, matching the M029 prefix used in every message of the script.
        /// </summary>
        public override int Id { get { return 29; } }
        public override string Nombre { get { return "PinSoftwarePOSE en el SP ConsultarParametrosSistema"; } }
        /// <summary>
        /// States that no data changes, and the script bears this out: it holds only the two guards
        /// and the procedure redefinition.
        /// </summary>
        public override string Descripcion { get { return "Agrega P.PinSoftwarePOSE al final del SELECT del SP ConsultarParametrosSistema para que el envío del POS electrónico y de su nota crédito lean el PIN del software POS desde la base. No modifica datos."; } }
        /// <summary>
        /// A midnight date from the year-month-day constructor, like the other migrations.
        /// </summary>
        public override DateTime FechaCreacion { get { return new DateTime(2026, 09, 17); } }
        /// <summary>
        /// Returns false because the script redefines one procedure and leaves table data as it is.
        /// </summary>
        public override bool RequiereBackup { get { return false; } }

        /// <summary>
        /// The SELECT list in the procedure text is the complete definition, not a patch, so any
        /// column left out of it stops being returned once the ALTER runs. The query has no WHERE
        /// clause, so it returns every row of ParametrosSistema.
        /// </summary>
        public override string Script { get {
            // PinSoftwarePOSE is appended after FechaModifico, so every earlier column keeps its
            // position in the result for callers that read by ordinal. REPLACE rewrites each
            // occurrence of 'CREATE PROCEDURE' in the text, and there is exactly one, at the
            // start, so only the header changes. Because ALTER keeps the existing object,
            // permissions granted on the procedure remain in place, unlike with a drop and create.
            return @"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M029: PinSoftwarePOSE en el SP ConsultarParametrosSistema
-- ═══════════════════════════════════════════════════════════════════════════════
-- No modifica datos ni tablas: solo redefine el SP. Mecanismo REPLACE CREATE->ALTER +
-- sp_executesql, el mismo de M022 Parte B.
-- ═══════════════════════════════════════════════════════════════════════════════

-- ─────────────────────────────────────────────────────────────────────────────
-- Guardas: el SP y la columna tienen que existir.
-- ─────────────────────────────────────────────────────────────────────────────

IF OBJECT_ID('dbo.ConsultarParametrosSistema', 'P') IS NULL
BEGIN
    RAISERROR('M029: No se encontró el SP dbo.ConsultarParametrosSistema en esta base de datos. Revisar manualmente.', 16, 1)
    RETURN
END

IF COL_LENGTH('ParametrosSistema', 'PinSoftwarePOSE') IS NULL
BEGIN
    RAISERROR('M029: No existe la columna ParametrosSistema.PinSoftwarePOSE (la agrega M028). Revisar manualmente.', 16, 1)
    RETURN
END

-- ─────────────────────────────────────────────────────────────────────────────
-- ALTER del SP: definición canónica de M022 + P.PinSoftwarePOSE al final del SELECT.
-- ─────────────────────────────────────────────────────────────────────────────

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
        P.FechaModifico,
        P.PinSoftwarePOSE
    FROM ParametrosSistema P
END'

-- CREATE -> ALTER: el SP ya existe, se reemplaza su definición completa
SET @sql = REPLACE(@sql, 'CREATE PROCEDURE', 'ALTER PROCEDURE')

EXEC sp_executesql @sql
PRINT 'M029: SP ConsultarParametrosSistema actualizado: PinSoftwarePOSE agregado al final del SELECT';

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M029
-- ═══════════════════════════════════════════════════════════════════════════════
"; } }
    }
}
