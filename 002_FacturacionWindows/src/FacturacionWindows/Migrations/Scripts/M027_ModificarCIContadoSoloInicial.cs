/*
 * Replaces the bodies of two stored procedures that edit a cash-sale invoice so that their dynamic
 * UPDATE statements reach only the automatic CI row, the one with InicialFactura = 1, and the
 * CIDetalle lines of that row. The class exposes the migration's number, name, description,
 * creation date and backup flag as constant properties, and Script returns the T-SQL. The script
 * runs in two batches separated by GO, one for each procedure. Each batch first checks that its
 * procedure exists and then executes the ALTER text through sp_executesql. Neither batch touches
 * table data or table structure.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Every property returns a literal or a newly built DateTime, so instances hold no state and
    /// reading a property has no side effect. In the detail procedure, the WHERE clause pairs
    /// IdFactura with an IdCI drawn from the Ids of that invoice's CI rows that have InicialFactura
    /// = 1. When an invoice has no such CI row, neither procedure updates anything.
    /// </summary>
    public class M027_ModificarCIContadoSoloInicial : MigrationBase
    {
        /// <summary>
        /// Returns 27, the same number carried by the M027 prefix of the class name and of each
        /// message the script prints or raises.
        /// </summary>
        public override int Id { get { return 27; } }
        /// <summary>
        /// A short Spanish title that names the invoice-editing behaviour rather than the two
        /// procedures.
        /// </summary>
        public override string Nombre { get { return "Edición de factura de contado: solo el CI automático"; } }
        /// <summary>
        /// A Spanish summary that names both altered procedures and the InicialFactura = 1 filter.
        /// Keep it in step with the WHERE clauses inside Script if those change.
        /// </summary>
        public override string Descripcion { get { return "ModificarCIFacturaVentaContado y ModificarCIDetalleFacturaVentaContado dejan de pisar todos los CI de la factura: solo actualizan el CI automático (InicialFactura = 1) y el detalle de ese CI."; } }
        /// <summary>
        /// Built with the year-month-day DateTime constructor, so the time part is midnight and the
        /// Kind is Unspecified.
        /// </summary>
        public override DateTime FechaCreacion { get { return new DateTime(2026, 09, 12); } }
        /// <summary>
        /// Returns false because the script only redefines two procedures and changes no row or
        /// column of any table.
        /// </summary>
        public override bool RequiereBackup { get { return false; } }

        public override string Script { get { return @"
-- ═══════════════════════════════════════════════════════════════════════════
-- M027: edición de factura de contado solo sobre el CI automático (plan V1 NC, C7)
-- ═══════════════════════════════════════════════════════════════════════════

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE A: ALTER PROCEDURE ModificarCIFacturaVentaContado, texto completo vía
-- sp_executesql: el UPDATE dinámico solo toca el CI con InicialFactura = 1.
-- ─────────────────────────────────────────────────────────────────────────────
IF OBJECT_ID('dbo.ModificarCIFacturaVentaContado', 'P') IS NULL
BEGIN
    RAISERROR('M027: No se encontró el SP dbo.ModificarCIFacturaVentaContado en esta base de datos. Revisar manualmente.', 16, 1)
    RETURN
END

DECLARE @sqlCI NVARCHAR(MAX)
SET @sqlCI = N'-- Batch submitted through debugger: SQLQuery9.sql|7|0|C:\Users\devuser\AppData\Local\Temp\~vs7B3A.sql
ALTER PROCEDURE [dbo].[ModificarCIFacturaVentaContado]
  @ValorCheque as decimal(18,2) = NULL,
  @Efectivo as decimal(18,2) = NULL,
  @TDebito as decimal(18,2) = NULL,
  @TCredito as decimal(18,2) = NULL,
  @TBonos as decimal(18,2) = NULL,
  @VisaCredito as decimal(18,2) = null,
  @CuentaCuatro as decimal(18,2) = null,
  @CuentaDos as decimal(18,2) = null,
  @CuentaUno as decimal(18,2) = null,
  @FalabellaCredito as decimal(18,2) = null,
  @FalabellaDebito as decimal(18,2) = null,
  @Nequi as decimal(18,2) = null,
  @CuentaTres as decimal(18,2) = null,
  @DaviPlata as decimal(18,2) = null,
  @CodensaCredito as decimal(18,2) = null,
  @CuentaCinco as decimal(18,2) = null,
  @BonosSodexho as decimal(18,2) = null,
  @BonosBigPass as decimal(18,2) = null,
  @BonosRegalo as decimal(18,2) = null,
  @Total as decimal(18,2) = NULL,
  @TotalBase as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @IdFactura as int = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  DECLARE @sql AS VARCHAR(max)
  set @sql=''
  update CI
  set FechaModifico=getdate()
  ''

if @ValorCheque is not null
begin
  set @sql=@sql + '' ,ValorCheque=''''''+convert(varchar(20),@ValorCheque)+''''''''
end
else
begin
  set @sql=@sql + '' ,ValorCheque = null''
end
if @Efectivo is not null
begin
  set @sql=@sql + '' ,Efectivo=''''''+convert(varchar(20),@Efectivo)+''''''''
end
else
begin
  set @sql=@sql + '' ,Efectivo = null''
end
if @TDebito is not null
begin
  set @sql=@sql + '' ,TDebito=''''''+convert(varchar(20),@TDebito)+''''''''
end
else
begin
  set @sql=@sql + '' ,TDebito = null''
end
if @TCredito is not null
begin
  set @sql=@sql + '' ,TCredito=''''''+convert(varchar(20),@TCredito)+''''''''
end
else
begin
  set @sql=@sql + '' ,TCredito = null''
end
if @TBonos is not null
begin
  set @sql=@sql + '' ,TBonos=''''''+convert(varchar(20),@TBonos)+''''''''
end
else
begin
  set @sql=@sql + '' ,TBonos = null''
end
if @VisaCredito is not null
begin
  set @sql=@sql + '',VisaCredito=''''''+convert(varchar(20),@VisaCredito)+''''''''
end
else
begin
  set @sql=@sql + '' ,VisaCredito = null''
end
if @CuentaCuatro is not null
begin
  set @sql=@sql + '',CuentaCuatro=''''''+convert(varchar(20),@CuentaCuatro)+''''''''
end
else
begin
  set @sql=@sql + '' ,CuentaCuatro = null''
end
if @CuentaDos is not null
begin
  set @sql=@sql + '',CuentaDos=''''''+convert(varchar(20),@CuentaDos)+''''''''
end
else
begin
  set @sql=@sql + '' ,CuentaDos = null''
end
if @CuentaUno is not null
begin
  set @sql=@sql + '',CuentaUno=''''''+convert(varchar(20),@CuentaUno)+''''''''
end
else
begin
  set @sql=@sql + '' ,CuentaUno = null''
end
if @FalabellaCredito is not null
begin
  set @sql=@sql + '',FalabellaCredito=''''''+convert(varchar(20),@FalabellaCredito)+''''''''
end
else
begin
  set @sql=@sql + '' ,FalabellaCredito = null''
end
if @FalabellaDebito is not null
begin
  set @sql=@sql + '',FalabellaDebito=''''''+convert(varchar(20),@FalabellaDebito)+''''''''
end
else
begin
  set @sql=@sql + '' ,FalabellaDebito = null''
end
if @Nequi is not null
begin
  set @sql=@sql + '',Nequi=''''''+convert(varchar(20),@Nequi)+''''''''
end
else
begin
  set @sql=@sql + '' ,Nequi = null''
end
if @CuentaTres is not null
begin
  set @sql=@sql + '',CuentaTres=''''''+convert(varchar(20),@CuentaTres)+''''''''
end
else
begin
  set @sql=@sql + '' ,CuentaTres = null''
end
if @DaviPlata is not null
begin
  set @sql=@sql + '',DaviPlata=''''''+convert(varchar(20),@DaviPlata)+''''''''
end
else
begin
  set @sql=@sql + '' ,DaviPlata = null''
end
if @CodensaCredito is not null
begin
  set @sql=@sql + '',CodensaCredito=''''''+convert(varchar(20),@CodensaCredito)+''''''''
end
else
begin
  set @sql=@sql + '' ,CodensaCredito = null''
end
if @CuentaCinco is not null
begin
  set @sql=@sql + '',CuentaCinco=''''''+convert(varchar(20),@CuentaCinco)+''''''''
end
else
begin
  set @sql=@sql + '' ,CuentaCinco = null''
end
if @BonosSodexho is not null
begin
  set @sql=@sql + '',BonosSodexho=''''''+convert(varchar(20),@BonosSodexho)+''''''''
end
else
begin
  set @sql=@sql + '' ,BonosSodexho = null''
end
if @BonosBigPass is not null
begin
  set @sql=@sql + '',BonosBigPass=''''''+convert(varchar(20),@BonosBigPass)+''''''''
end
else
begin
  set @sql=@sql + '' ,BonosBigPass = null''
end
if @BonosRegalo is not null
begin
  set @sql=@sql + '',BonosRegalo=''''''+convert(varchar(20),@BonosRegalo)+''''''''
end
else
begin
  set @sql=@sql + '' ,BonosRegalo = null''
end
if @Total is not null
begin
  set @sql=@sql + '' ,Total=''''''+convert(varchar(20),@Total)+''''''''
end
if @TotalBase is not null
begin
  set @sql=@sql + '' ,TotalBase=''''''+convert(varchar(20),@TotalBase)+''''''''
end
if @TotalIva is not null
begin
  set @sql=@sql + '' ,TotalIva=''''''+convert(varchar(20),@TotalIva)+''''''''
end
if @IdUsuarioModifico is not null
begin
  set @sql=@sql + '' ,IdUsuarioModifico=''''''+convert(varchar(20),@IdUsuarioModifico)+''''''''
end
if @FechaModifico is not null
begin
  set @sql=@sql + '' ,FechaModifico=''''''+convert(varchar(20),@FechaModifico)+''''''''
end
--M027 (plan V1 de notas crédito, C7): la edición de la factura de contado solo reescribe su CI automático
--(InicialFactura = 1); los CI de vale y los demás CI de la misma factura ya no se pisan.
set @sql= @sql + '' where IdFactura=''''''+ convert(varchar(10),@IdFactura) +'''''' and InicialFactura = 1''
exec(@sql)
END'

EXEC sp_executesql @sqlCI
PRINT 'M027: SP ModificarCIFacturaVentaContado actualizado: solo el CI con InicialFactura = 1.'

GO

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE B: ALTER PROCEDURE ModificarCIDetalleFacturaVentaContado, texto completo
-- vía sp_executesql: el UPDATE dinámico solo toca el detalle de ese CI.
-- ─────────────────────────────────────────────────────────────────────────────
IF OBJECT_ID('dbo.ModificarCIDetalleFacturaVentaContado', 'P') IS NULL
BEGIN
    RAISERROR('M027: No se encontró el SP dbo.ModificarCIDetalleFacturaVentaContado en esta base de datos. Revisar manualmente.', 16, 1)
    RETURN
END

DECLARE @sqlDetalle NVARCHAR(MAX)
SET @sqlDetalle = N'ALTER PROCEDURE [dbo].[ModificarCIDetalleFacturaVentaContado]
  @Valor as decimal(18,2) = NULL,
  @Base as decimal(18,2) = NULL,
  @Iva as decimal(18,2) = NULL,
  @IdFactura as int = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  DECLARE @sql AS VARCHAR(max)
  set @sql=''
  update CIDetalle
  set FechaModifico=getdate()
  ''
if @Valor is not null
begin
  set @sql=@sql + '' ,Valor=''''''+convert(varchar(20),@Valor)+''''''''
end
if @Base is not null
begin
  set @sql=@sql + '' ,Base=''''''+convert(varchar(20),@Base)+''''''''
end
if @Iva is not null
begin
  set @sql=@sql + '' ,Iva=''''''+convert(varchar(20),@Iva)+''''''''
end
if @IdUsuarioModifico is not null
begin
  set @sql=@sql + '' ,IdUsuarioModifico=''''''+convert(varchar(20),@IdUsuarioModifico)+''''''''
end
--M027 (plan V1 de notas crédito, C7): solo el detalle del CI automático de la factura (InicialFactura = 1);
--el detalle de los CI de vale y de los demás CI de la misma factura ya no se pisa.
set @sql= @sql + '' where IdFactura=''''''+ convert(varchar(10),@IdFactura) +'''''' and IdCI in (select Id from CI where IdFactura=''''''+ convert(varchar(10),@IdFactura) +'''''' and InicialFactura = 1)''
exec(@sql)
END'

EXEC sp_executesql @sqlDetalle
PRINT 'M027: SP ModificarCIDetalleFacturaVentaContado actualizado: solo el detalle del CI con InicialFactura = 1.'

-- ═══════════════════════════════════════════════════════════════════════════
-- Fin de migración M027
-- ═══════════════════════════════════════════════════════════════════════════
"; } }
    }
}
