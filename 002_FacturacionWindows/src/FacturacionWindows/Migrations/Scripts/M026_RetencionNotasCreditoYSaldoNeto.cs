/*
 * Defines migration 26 as a set of constant properties whose main value is a T-SQL script of three
 * batches separated by GO. The first batch adds three retention columns to NotasCredito, each only
 * when sys.columns shows it is missing. The second redefines IngresarNotasCredito so it can store
 * them, and the third redefines ConsultarFacturasVenta so its balance subtracts credit notes net
 * of those retentions. The order matters: both procedure texts name the new columns, so they can
 * only compile after the first batch has run.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Every member is an expression-bodied override that returns a constant, so the class holds no
    /// state and runs no SQL itself. The script depends on being split at each GO, which is a
    /// client batch separator and not T-SQL. RETURN after each severity-16 RAISERROR ends only its
    /// own batch, so it does not stop the batches after the next GO. Quotes pass through two
    /// layers: '''' here becomes '' in the procedure text given to sp_executesql, and then ' in the
    /// query that procedure builds for exec. For example, ''''APA: '''' ends up as the literal
    /// 'APA: '.
    /// </summary>
    public class M026_RetencionNotasCreditoYSaldoNeto : MigrationBase
    {
        /// <summary>
        /// Returns 26, the same number carried by the M026 prefix on every PRINT and RAISERROR
        /// message in the script, so output from a run can be matched to this Id.
        /// </summary>
        public override int Id => 26;
        /// <summary>
        /// Short human-readable title. Unlike Descripcion, it names the two changes without column
        /// types, defaults or the procedure names.
        /// </summary>
        public override string Nombre => "Retención en NotasCredito y fórmula única del saldo de la factura";
        /// <summary>
        /// Summarizes the three parts of the script, including the decimal(18,2) NOT NULL DEFAULT 0
        /// column shape and the default of 0 on the new procedure parameters. Nothing derives this
        /// text from Script, so it stays accurate only if it is edited whenever the script changes.
        /// </summary>
        public override string Descripcion => "Agrega NotasCredito.ReteIva/ReteIca/ReteRenta (decimal(18,2) NOT NULL DEFAULT 0), IngresarNotasCredito las recibe con default 0 y ConsultarFacturasVenta pasa al texto canónico de la fórmula única del saldo (NC neta, reembolsos de NC no anuladas, CAST en las sumas, cotización/borrador por familia de resolución).";
        /// <summary>
        /// Built with the year, month and day constructor, so the time is midnight and the Kind is
        /// Unspecified. Each read creates a new value, but DateTime is a value type and the
        /// arguments are constant, so every read compares equal.
        /// </summary>
        public override DateTime FechaCreacion => new DateTime(2026, 9, 12);
        /// <summary>
        /// Returns true. The script changes the schema of NotasCredito and replaces the full bodies
        /// of two stored procedures with ALTER PROCEDURE. It keeps no copy of the previous
        /// procedure texts, so they can only be recovered from outside this migration.
        /// </summary>
        public override bool RequiereBackup => true;

        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════
-- M026: retención en NotasCredito + fórmula única del saldo (plan V1 NC, C4)
-- ═══════════════════════════════════════════════════════════════════════════

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE A: tres columnas en NotasCredito, NOT NULL DEFAULT 0 con constraint
-- nombrada (idempotente por sys.columns). Las NC históricas quedan en cero.
-- ─────────────────────────────────────────────────────────────────────────────
IF NOT EXISTS (SELECT 1 FROM sys.columns WHERE object_id = OBJECT_ID('dbo.NotasCredito') AND name = 'ReteIva')
BEGIN
    ALTER TABLE dbo.NotasCredito ADD ReteIva decimal(18,2) NOT NULL CONSTRAINT DF_NotasCredito_ReteIva DEFAULT 0;
    PRINT 'M026: Columna ReteIva agregada a NotasCredito.';
END
ELSE
BEGIN
    PRINT 'M026: La columna ReteIva ya existe en NotasCredito - no se crea.';
END

IF NOT EXISTS (SELECT 1 FROM sys.columns WHERE object_id = OBJECT_ID('dbo.NotasCredito') AND name = 'ReteIca')
BEGIN
    ALTER TABLE dbo.NotasCredito ADD ReteIca decimal(18,2) NOT NULL CONSTRAINT DF_NotasCredito_ReteIca DEFAULT 0;
    PRINT 'M026: Columna ReteIca agregada a NotasCredito.';
END
ELSE
BEGIN
    PRINT 'M026: La columna ReteIca ya existe en NotasCredito - no se crea.';
END

IF NOT EXISTS (SELECT 1 FROM sys.columns WHERE object_id = OBJECT_ID('dbo.NotasCredito') AND name = 'ReteRenta')
BEGIN
    ALTER TABLE dbo.NotasCredito ADD ReteRenta decimal(18,2) NOT NULL CONSTRAINT DF_NotasCredito_ReteRenta DEFAULT 0;
    PRINT 'M026: Columna ReteRenta agregada a NotasCredito.';
END
ELSE
BEGIN
    PRINT 'M026: La columna ReteRenta ya existe en NotasCredito - no se crea.';
END

GO

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE B: ALTER PROCEDURE IngresarNotasCredito, texto completo vía sp_executesql
-- (lote propio vía GO: la Parte A ya corrió y las columnas existen al compilar).
-- ─────────────────────────────────────────────────────────────────────────────
IF OBJECT_ID('dbo.IngresarNotasCredito', 'P') IS NULL
BEGIN
    RAISERROR('M026: No se encontró el SP dbo.IngresarNotasCredito en esta base de datos. Revisar manualmente.', 16, 1)
    RETURN
END

DECLARE @sqlIngresar NVARCHAR(MAX)
SET @sqlIngresar = N'ALTER PROCEDURE [dbo].[IngresarNotasCredito]
  @Id as int = NULL,
  @Numero as nvarchar(50)  = NULL,
  @IdFactura as int = NULL,
  @Fecha as datetime = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdEmpleadoReviso as int = NULL,
  @IdEmpleadoAprobo as int = NULL,
  @IdEmpleadoContabilizo as int = NULL,
  @Observaciones as nvarchar(MAX)  = NULL,
  @Anulado as bit = NULL,
  @Total as decimal(18,2)  = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  --M026: retenciones de la nota crédito (plan V1, C4); default 0 para los llamadores que no las mandan
  @ReteIva as decimal(18,2) = 0,
  @ReteIca as decimal(18,2) = 0,
  @ReteRenta as decimal(18,2) = 0
AS
BEGIN
  SET NOCOUNT ON;
  insert into NotasCredito(
  Numero,
  IdFactura,
  Fecha,
  IdEmpleadoElaboro,
  IdEmpleadoReviso,
  IdEmpleadoAprobo,
  IdEmpleadoContabilizo,
  Observaciones,
  Anulado,
  Total,
  IdUsuarioInserto,
  FechaInserto,
  IdUsuarioModifico,
  FechaModifico,
  ReteIva,
  ReteIca,
  ReteRenta
)
values(
  @Numero,
  @IdFactura,
  @Fecha,
  @IdEmpleadoElaboro,
  @IdEmpleadoReviso,
  @IdEmpleadoAprobo,
  @IdEmpleadoContabilizo,
  @Observaciones,
  @Anulado,
  @Total,
  @IdUsuarioInserto,
  getdate(),
  @IdUsuarioModifico,
  getdate(),
  @ReteIva,
  @ReteIca,
  @ReteRenta
)
select SCOPE_IDENTITY()
end'

EXEC sp_executesql @sqlIngresar
PRINT 'M026: SP IngresarNotasCredito actualizado con @ReteIva, @ReteIca y @ReteRenta (default 0).'

GO

-- ─────────────────────────────────────────────────────────────────────────────
-- PARTE C: ALTER PROCEDURE ConsultarFacturasVenta, TEXTO COMPLETO canónico de la
-- fórmula única del saldo (converge toda la flota, sin REPLACE).
-- ─────────────────────────────────────────────────────────────────────────────
IF OBJECT_ID('dbo.ConsultarFacturasVenta', 'P') IS NULL
BEGIN
    RAISERROR('M026: No se encontró el SP dbo.ConsultarFacturasVenta en esta base de datos. Revisar manualmente.', 16, 1)
    RETURN
END

DECLARE @sqlConsultar NVARCHAR(MAX)
SET @sqlConsultar = N'--ConsultarFacturasVenta 2091,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,0
ALTER PROCEDURE [dbo].[ConsultarFacturasVenta]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdProyecto as int = NULL,
  @Numero as nvarchar(50)  = NULL,
  @NumeroExacto as nvarchar(50)  = NULL,
  @IdResolucion as int = NULL,
  @IdResolucionApartados as int = NULL,
  @Fecha as datetime = NULL,
  @IdFormaPago as int = NULL,
  @FechaVencimiento as datetime = NULL,
  @IdCliente as int = NULL,
  @TotalBruto as decimal(18,2)  = NULL,
  @TotalDescuento as decimal(18,2)  = NULL,
  @TotalIva as decimal(18,2)  = NULL,
  @ReteIva as decimal(18,2)  = NULL,
  @ReteIca as decimal(18,2)  = NULL,
  @ReteRenta as decimal(18,2)  = NULL,
  @Ajuste as decimal(18,2)  = NULL,
  @TotalNeto as decimal(18,2)  = NULL,
  @Observaciones as nvarchar(MAX)  = NULL,
  @Anulado as bit = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @DineroRecibido as decimal(18,2)  = NULL,
  @DineroDevuelto as decimal(18,2)  = NULL,
  @IdFacturaApartado as int = NULL,
  @PorcentajeReteRenta as decimal(4,3)  = NULL,
  @PorcentajeReteIva as decimal(4,3)  = NULL,
  @PorcentajeReteIca as decimal(6,5)  = NULL,
  @BaseRetenciones as decimal(18,2)  = NULL,
  @SerieNumero AS nvarchar(50) =NULL,
  @Som AS nvarchar(MAX)  = NULL,
  @TotalAPagar AS decimal(18, 2)  = NULL,
  @ComisionBase AS decimal(18, 2)  = NULL,
  @ComisionIva AS decimal(18, 2)  = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @FechaInicialVencimiento as datetime = NULL,
  @FechaFinalVencimiento as datetime = NULL,
  @SaldoMayorA as decimal(18,2) = NULL,
  @NumeroDocumentoIdentidad as nvarchar(20)  = NULL, 
  @IdResoluciones as nvarchar(max) = NULL,
  @IdResolucionesNoMostrar as nvarchar(max) = NULL,
  @TotalInicial as decimal(18, 2)  = NULL,
  @TotalFinal as decimal(18, 2)  = NULL,
  @CorrelativoUnicoCarga as nvarchar(50)  = NULL
AS
BEGIN
  SET NOCOUNT ON;
  DECLARE @sql AS VARCHAR(max)
  set @sql=''
  select
  F.Id,
  F.IdEmpresa,
  F.IdProyecto,
  PROY.Nombre as Proyecto,
  F.Numero,
  case when F.IdResolucion=7 then ''''APA: ''''+F.Numero when F.IdResolucion=8 then ''''OTR: ''''+F.Numero when F.IdResolucion=2 then ''''FVI: ''''+F.Numero when F.IdResolucion=101 then ''''COT: ''''+F.Numero when F.IdResolucion=1101 then ''''MAN: ''''+F.Numero else ''''FV: ''''+F.Numero end as NumeroListado,
  F.Fecha,
  CL.NombreComercial as NombreComercialCliente,
  case when CL.RazonSocial is null then '''''''' else CL.RazonSocial end + case when CL.NombreComercial is null then '''''''' else '''' - ''''+CL.NombreComercial end + case when CL.Nombres is null then '''''''' else CL.Nombres end + case when CL.Apellidos is null then '''''''' else '''' '''' + CL.Apellidos end 
  as NombresApellidosNombreComercialRazonSocial,
  ltrim(rtrim(case 
  when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores](''''TiposDocumentoIdentidad'''',''''NIT'''') then CL.NumeroDocumentoIdentidad+''''-''''+CL.DigitoVerificacionDocumentoIdentidad 
  when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores](''''TiposDocumentoIdentidad'''',''''CC'''') then CL.NumeroDocumentoIdentidad
  when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores](''''TiposDocumentoIdentidad'''',''''CE'''') then CL.NumeroDocumentoIdentidad end))
  as NumeroDocumentoIdentidadCompleto,
  CL.NumeroDocumentoIdentidad as NumeroDocumentoIdentidadCliente,
  F.IdResolucion,  
  F.IdFormaPago,
  case when F.IdResolucion=101 then '''''''' when F.IdFormaPago=1 then ''''CONTADO'''' WHEN F.IdFormaPago=2 THEN ''''CRÉDITO'''' END AS FormaPago,
  F.FechaVencimiento,
  F.IdCliente,  
  F.TotalBruto,
  F.ReteIva,
  F.ReteIca,
  F.ReteRenta,
  F.Ajuste,    
  F.TotalNeto,
  --Sumamos todas las Notas Débito no anuladas
  case when (select sum(ND.Total) from NotasDebito ND where ND.IdFactura=F.Id and ND.Anulado=0) is null 
  then 0 else (select sum(ND.Total) from NotasDebito ND where ND.IdFactura=F.Id and ND.Anulado=0) end as TotalND,

  --Sumamos todas las Notas Crédito no anuladas
  case when (select sum(NC.total) from NotasCredito NC where NC.IdFactura=F.Id and NC.Anulado=0) is null 
  then 0 else (select sum(NC.total) from NotasCredito NC where NC.IdFactura=F.Id and NC.Anulado=0) end as TotalNC,

  --Al TotalNeto de la FacturaVenta, le sumamos el Total de NotasDebito y le restamos el Total de las NotasCredito
  --para sacar el TotalFinal
  F.TotalNeto + case when (select sum(ND.total) from NotasDebito ND where ND.IdFactura=F.Id and ND.Anulado=0) is null 
  then 0 else (select sum(ND.total) from NotasDebito ND where ND.IdFactura=F.Id and ND.Anulado=0) end -
  case when (select sum(NC.total) from NotasCredito NC where NC.IdFactura=F.Id and NC.Anulado=0) is null 
  then 0 else (select sum(NC.total) from NotasCredito NC where NC.IdFactura=F.Id and NC.Anulado=0) end as TotalFinal,

  --Sumamos los ComprobantesDeIngreso que pertenescan a la FacturaVenta y que no esten anulados
  (F.TotalNeto + case when (select sum(ND.total) from NotasDebito ND where ND.IdFactura=F.Id and ND.Anulado=0) is null 
  then 0 else (select sum(ND.total) from NotasDebito ND where ND.IdFactura=F.Id and ND.Anulado=0) end -
  case when (select sum(NC.total) from NotasCredito NC where NC.IdFactura=F.Id and NC.Anulado=0) is null 
  then 0 else (select sum(NC.total) from NotasCredito NC where NC.IdFactura=F.Id and NC.Anulado=0) end)-  
  (case when F.Anulado=1 then 0 else 
(F.TotalNeto + case when (select sum(ND.total) from NotasDebito ND where ND.IdFactura=F.Id and ND.Anulado=0) is null 
  then 0 else (select sum(ND.total) from NotasDebito ND where ND.IdFactura=F.Id and ND.Anulado=0) end -
  case when (select sum(NC.total) from NotasCredito NC where NC.IdFactura=F.Id and NC.Anulado=0) is null 
  then 0 else (select sum(NC.total) from NotasCredito NC where NC.IdFactura=F.Id and NC.Anulado=0) end)-
  (select case when SUM(CID.Valor)>0 then SUM(CID.Valor) else 0 end from CIDetalle CID inner join CI on CI.Id=CID.IdCI
   where CID.IdFactura=F.Id and CI.Anulado=0) end) as AbonadoFactura,

  --M026 (plan V1 de notas crédito, C4): reembolsos = CE no anulados atados a NC NO anuladas de la factura.
  (SELECT ISNULL(CAST(SUM(CED.Valor) AS decimal(18,2)), 0) FROM CEDetalle CED INNER JOIN CE ON CE.Id = CED.IdCE INNER JOIN NotasCredito NC ON NC.Id = CE.IdNc WHERE NC.IdFactura = F.Id AND CE.Anulado = 0 AND NC.Anulado = 0) as ReembolsoFactura,

  --M026: saldo de la factura por la fórmula única (plan V1, sección 2.2). Este texto es el canónico; la clase
  --SqlFragmentosFacturaVenta (listado de BFV, reporte de cartera, repositorio de NC) es su transcripción.
  --Base = TotalNeto menos las tres retenciones de la factura; + notas débito; - notas crédito NETAS (Total menos
  --sus tres retenciones, M026); - abonos de CI; + reembolsos de CE. 0 si está anulada o si su resolución es
  --cotización (Tipo 5) o borrador (Tipo 8): por familia de resolución, nunca por Id fijo (D-5, doctrina M012).
  --CAST(SUM(...) AS decimal(18,2)) en todas las sumas: sin él SQL Server recorta la escala al restar dos SUM.
  CASE WHEN F.Anulado = 1 OR EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RES WHERE RES.Id = F.IdResolucion AND RES.Tipo IN (5, 8)) THEN 0 ELSE
  (F.TotalNeto - ISNULL(F.ReteIva,0) - ISNULL(F.ReteIca,0) - ISNULL(F.ReteRenta,0))
  + (SELECT ISNULL(CAST(SUM(ND.Total) AS decimal(18,2)), 0) FROM NotasDebito ND WHERE ND.IdFactura = F.Id AND ND.Anulado = 0)
  - (SELECT ISNULL(CAST(SUM(NC.Total - NC.ReteIva - NC.ReteIca - NC.ReteRenta) AS decimal(18,2)), 0) FROM NotasCredito NC WHERE NC.IdFactura = F.Id AND NC.Anulado = 0)
  - (SELECT ISNULL(CAST(SUM(CID.Valor) AS decimal(18,2)), 0) FROM CIDetalle CID INNER JOIN CI ON CI.Id = CID.IdCI WHERE CID.IdFactura = F.Id AND CI.Anulado = 0)
  + (SELECT ISNULL(CAST(SUM(CED.Valor) AS decimal(18,2)), 0) FROM CEDetalle CED INNER JOIN CE ON CE.Id = CED.IdCE INNER JOIN NotasCredito NC ON NC.Id = CE.IdNc WHERE NC.IdFactura = F.Id AND CE.Anulado = 0 AND NC.Anulado = 0)
  END as SaldoFactura,
   F.TotalDescuento,
   F.TotalIva,
   F.ImpuestoBolsa,
   F.Anulado,
  case when F.Anulado=1 then ''''SI'''' when F.Anulado=0 then ''''NO'''' END as AnuladoSiNo,
  FVApa.Numero as NumeroFacturaApartado,
  F.Observaciones,  
  F.IdEmpleadoElaboro,
  E.Nombres +'''' ''''+E.ApellidoPrimero + case when E.ApellidoSegundo is null then '''''''' else '''' '''' + E.ApellidoSegundo end  as EmpleadoElaboro,
  F.DineroRecibido,
  F.DineroDevuelto,
  F.IdFacturaApartado,
  F.PorcentajeReteRenta,
  F.PorcentajeReteIva,
  F.PorcentajeReteIca,
  F.BaseRetenciones,  
  F.SerieNumero,
  F.Som,
  F.TotalAPagar,
  F.ComisionBase,
  F.ComisionIva, 
  case when FVApa.IdResolucion=7 then ''''APA: ''''+FVApa.Numero when FVApa.IdResolucion=2 then ''''FVI: ''''+FVApa.Numero else ''''FV: ''''+FVApa.Numero end as NumeroFacturaApartadoListado,
  F.Od_Esf,
  F.Od_Cil,
  F.Od_Eje,
  F.Od_Add,
  F.Od_Dp,
  F.Od_Alt,
  F.Oi_Esf,
  F.Oi_Cil,
  F.Oi_Eje,
  F.Oi_Add,
  F.Oi_Dp,
  F.Oi_Alt,  
  R.Tipo as TipoResolucion,
  F.CorrelativoUnicoCarga,
  F.uuid,
  F.pdf_base64_bytes,
  F.issue_date,
  F.status_code,
  F.JsonSoenac,
  F.IdUsuarioInserto,
  F.FechaInserto,
  F.IdUsuarioModifico,
  F.FechaModifico
from FacturasVenta F
inner join Clientes CL on CL.Id=F.IdCliente
left join Proyectos PROY on PROY.Id=F.IdProyecto
left join Empleados E on E.Id=F.IdEmpleadoElaboro
left join FacturasVenta FVApa on FVApa.Id=F.IdFacturaApartado
inner join ResolucionesFacturaVenta R on R.Id=F.IdResolucion
where 1=1
''
if @Id is not null
begin
  set @sql=@sql + '' and F.Id=''''''+convert(varchar(20),@Id)+''''''''
end
if @IdEmpresa is not null
begin
  set @sql=@sql + '' and F.IdEmpresa=''''''+convert(varchar(20),@IdEmpresa)+''''''''
end
if @IdProyecto is not null
begin
  set @sql=@sql + '' and F.IdProyecto=''''''+convert(varchar(20),@IdProyecto)+''''''''
end
if @Numero is not null
begin
  set @sql=@sql + '' and F.Numero like ''''%''+REPLACE(@Numero,'''''''','''''''''''')+''%''''''
end
if @NumeroExacto is not null
begin
  set @sql=@sql + '' and F.Numero = ''''''+REPLACE(@NumeroExacto,'''''''','''''''''''')+''''''''
end
if @IdResolucion is not null
begin
  set @sql=@sql + '' and F.IdResolucion=''''''+convert(varchar(20),@IdResolucion)+''''''''
end
if @IdResolucionApartados is not null
begin
  set @sql=@sql + '' and F.IdResolucion<>''''''+convert(varchar(20),@IdResolucionApartados)+''''''''
end
if @Fecha is not null
begin
  set @sql=@sql + '' and F.Fecha=''''''+convert(varchar(20),@Fecha)+''''''''
end
if @FechaInicial is not null
begin
  set @sql=@sql + '' and F.Fecha >= ''''''+convert(varchar(20),@FechaInicial )+''''''''
end
if @FechaFinal is not null
begin
  set @sql=@sql + '' and F.Fecha < ''''''+convert(varchar(20),DATEADD (DAY , 1 , @FechaFinal))+''''''''
end
if @IdFormaPago is not null
begin
  set @sql=@sql + '' and F.IdFormaPago=''''''+convert(varchar(20),@IdFormaPago)+''''''''
end
if @FechaVencimiento is not null
begin
  set @sql=@sql + '' and F.FechaVencimiento=''''''+convert(varchar(20),@FechaVencimiento)+''''''''
end
if @FechaInicialVencimiento is not null
begin
  set @sql=@sql + '' and F.FechaVencimiento >= ''''''+convert(varchar(20),@FechaInicialVencimiento )+''''''''
end
if @FechaFinalVencimiento is not null
begin
  set @sql=@sql + '' and F.FechaVencimiento < ''''''+convert(varchar(20),DATEADD (DAY , 1 , @FechaFinalVencimiento))+''''''''
end
if @IdCliente is not null
begin
  set @sql=@sql + '' and F.IdCliente=''''''+convert(varchar(20),@IdCliente)+''''''''
end
if @TotalBruto is not null
begin
  set @sql=@sql + '' and F.TotalBruto=''''''+convert(varchar(20),@TotalBruto)+''''''''
end
if @TotalDescuento is not null
begin
  set @sql=@sql + '' and F.TotalDescuento=''''''+convert(varchar(20),@TotalDescuento)+''''''''
end
if @TotalIva is not null
begin
  set @sql=@sql + '' and F.TotalIva=''''''+convert(varchar(20),@TotalIva)+''''''''
end
if @ReteIva is not null
begin
  set @sql=@sql + '' and F.ReteIva=''''''+convert(varchar(20),@ReteIva)+''''''''
end
if @ReteIca is not null
begin
  set @sql=@sql + '' and F.ReteIca=''''''+convert(varchar(20),@ReteIca)+''''''''
end
if @ReteRenta is not null
begin
  set @sql=@sql + '' and F.ReteRenta=''''''+convert(varchar(20),@ReteRenta)+''''''''
end
if @Ajuste is not null
begin
  set @sql=@sql + '' and F.Ajuste=''''''+convert(varchar(20),@Ajuste)+''''''''
end
if @TotalNeto is not null
begin
  set @sql=@sql + '' and F.TotalNeto=''''''+convert(varchar(20),@TotalNeto)+''''''''
end
if @Observaciones is not null
begin
  set @sql=@sql + '' and F.Observaciones like ''''%''+REPLACE(@Observaciones,'''''''','''''''''''')+''%''''''
end
if @Anulado is not null
begin
  set @sql=@sql + '' and F.Anulado=''''''+convert(varchar(20),@Anulado)+''''''''
end
if @IdEmpleadoElaboro is not null
begin
  set @sql=@sql + '' and F.IdEmpleadoElaboro=''''''+convert(varchar(20),@IdEmpleadoElaboro)+''''''''
end
if @DineroRecibido is not null
begin
  set @sql=@sql + '' and F.DineroRecibido=''''''+convert(varchar(20),@DineroRecibido)+''''''''
end
if @DineroDevuelto is not null
begin
  set @sql=@sql + '' and F.DineroDevuelto=''''''+convert(varchar(20),@DineroDevuelto)+''''''''
end
if @IdFacturaApartado is not null
begin
  set @sql=@sql + '' and F.IdFacturaApartado=''''''+convert(varchar(20),@IdFacturaApartado)+''''''''
end
if @PorcentajeReteRenta is not null
begin
  set @sql=@sql + '' and F.PorcentajeReteRenta=''''''+convert(varchar(20),@PorcentajeReteRenta)+''''''''
end
if @PorcentajeReteIva is not null
begin
  set @sql=@sql + '' and F.PorcentajeReteIva=''''''+convert(varchar(20),@PorcentajeReteIva)+''''''''
end
if @PorcentajeReteIca is not null
begin
  set @sql=@sql + '' and F.PorcentajeReteIca=''''''+convert(varchar(20),@PorcentajeReteIca)+''''''''
end
if @BaseRetenciones is not null
begin
  set @sql=@sql + '' and F.BaseRetenciones=''''''+convert(varchar(20),@BaseRetenciones)+''''''''
end
if @SerieNumero is not null
begin
  set @sql=@sql + '' and F.SerieNumero like ''''%''+REPLACE(@SerieNumero,'''''''','''''''''''')+''%''''''
end
if @Som is not null
begin
  set @sql=@sql + '' and F.Som like ''''%''+REPLACE(@Som,'''''''','''''''''''')+''%''''''
end
if @TotalAPagar is not null
begin
  set @sql=@sql + '' and F.TotalAPagar=''''''+convert(varchar(20),@TotalAPagar)+''''''''
end
if @ComisionBase is not null
begin
  set @sql=@sql + '' and F.ComisionBase=''''''+convert(varchar(20),@ComisionBase)+''''''''
end
if @ComisionIva is not null
begin
  set @sql=@sql + '' and F.ComisionIva=''''''+convert(varchar(20),@ComisionIva)+''''''''
end
if @IdUsuarioInserto is not null
begin
  set @sql=@sql + '' and F.IdUsuarioInserto=''''''+convert(varchar(20),@IdUsuarioInserto)+''''''''
end
if @FechaInserto is not null
begin
  set @sql=@sql + '' and F.FechaInserto=''''''+convert(varchar(20),@FechaInserto)+''''''''
end
if @IdUsuarioModifico is not null
begin
  set @sql=@sql + '' and F.IdUsuarioModifico=''''''+convert(varchar(20),@IdUsuarioModifico)+''''''''
end
if @FechaModifico is not null
begin
  set @sql=@sql + '' and F.FechaModifico=''''''+convert(varchar(20),@FechaModifico)+''''''''
end
if @SaldoMayorA is not null
begin
--M026: el filtro usa la misma fórmula única del saldo de la columna SaldoFactura (sin llamadores hoy; se deja coherente).
  set @sql=@sql + '' and (
  CASE WHEN F.Anulado = 1 OR EXISTS (SELECT 1 FROM ResolucionesFacturaVenta RES WHERE RES.Id = F.IdResolucion AND RES.Tipo IN (5, 8)) THEN 0 ELSE
  (F.TotalNeto - ISNULL(F.ReteIva,0) - ISNULL(F.ReteIca,0) - ISNULL(F.ReteRenta,0))
  + (SELECT ISNULL(CAST(SUM(ND.Total) AS decimal(18,2)), 0) FROM NotasDebito ND WHERE ND.IdFactura = F.Id AND ND.Anulado = 0)
  - (SELECT ISNULL(CAST(SUM(NC.Total - NC.ReteIva - NC.ReteIca - NC.ReteRenta) AS decimal(18,2)), 0) FROM NotasCredito NC WHERE NC.IdFactura = F.Id AND NC.Anulado = 0)
  - (SELECT ISNULL(CAST(SUM(CID.Valor) AS decimal(18,2)), 0) FROM CIDetalle CID INNER JOIN CI ON CI.Id = CID.IdCI WHERE CID.IdFactura = F.Id AND CI.Anulado = 0)
  + (SELECT ISNULL(CAST(SUM(CED.Valor) AS decimal(18,2)), 0) FROM CEDetalle CED INNER JOIN CE ON CE.Id = CED.IdCE INNER JOIN NotasCredito NC ON NC.Id = CE.IdNc WHERE NC.IdFactura = F.Id AND CE.Anulado = 0 AND NC.Anulado = 0)
  END
  ) > ''''''+convert(varchar(20),@SaldoMayorA)+''''''''
end
if @NumeroDocumentoIdentidad is not null
begin
  set @sql=@sql + '' and CL.NumeroDocumentoIdentidad = ''''''+REPLACE(@NumeroDocumentoIdentidad,'''''''','''''''''''')+''''''''
end
if @IdResoluciones is not null
begin
  set @sql=@sql + '' and charindex('''','''' + convert(varchar(20),F.IdResolucion) + '''','''', '''','''' + ''''''+REPLACE(REPLACE(@IdResoluciones,'' '',''''),'''''''','''''''''''')+'''''' + '''','''') > 0''
end
if @IdResolucionesNoMostrar is not null
begin
  set @sql=@sql + '' and charindex('''','''' + convert(varchar(20),F.IdResolucion) + '''','''', '''','''' + ''''''+REPLACE(REPLACE(@IdResolucionesNoMostrar,'' '',''''),'''''''','''''''''''')+'''''' + '''','''') = 0''
end
if @TotalInicial is not null
begin
  set @sql=@sql + '' and F.TotalNeto>=''''''+convert(varchar(20),@TotalInicial)+''''''''
end
if @TotalFinal is not null
begin
  set @sql=@sql + '' and F.TotalNeto<=''''''+convert(varchar(20),@TotalFinal)+''''''''
end
if @CorrelativoUnicoCarga is not null
begin
  set @sql=@sql + '' and F.CorrelativoUnicoCarga = ''''''+REPLACE(@CorrelativoUnicoCarga,'''''''','''''''''''')+''''''''
end
set @sql=@sql + '' order by Id desc''

exec(@sql)
END


--(select case when SUM(CID.Valor)>0 then SUM(CID.Valor) else 0 end from CIDetalle CID inner join CI on CI.Id=CID.IdCI
--  where CID.IdFactura=F.Id and CI.Anulado=0) as AbonadoFactura,'

EXEC sp_executesql @sqlConsultar
PRINT 'M026: SP ConsultarFacturasVenta actualizado con la fórmula única del saldo.'

-- ═══════════════════════════════════════════════════════════════════════════
-- Fin de migración M026
-- ═══════════════════════════════════════════════════════════════════════════
";
    }
}
