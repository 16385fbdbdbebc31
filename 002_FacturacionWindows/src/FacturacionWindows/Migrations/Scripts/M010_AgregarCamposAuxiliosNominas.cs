/*
 * Defines migration 10, a T-SQL script that adds two nullable meal and lodging allowance payment
 * columns to Nominas and carries them through the insert and query procedures. Like M008, it runs
 * as three GO-separated batches. Each column is added under its own sys.columns check, so a
 * database holding only one of them still gets the other. IngresarNominas is then redefined with
 * both new parameters placed after @BonificacionPagoNoSalarial. Finally, ConsultarNominas is
 * patched by text replacement, building on M008's edit, since its anchor is the column line M008
 * inserted.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Same shape as the other migration classes, with constant expression-bodied overrides of
    /// MigrationBase and no fields or state.
    /// </summary>
    public class M010_AgregarCamposAuxiliosNominas : MigrationBase
    {
        /// <summary>
        /// Migration number 10, the M010 label used in the script's section headers and messages.
        /// </summary>
        public override int Id => 10;
        /// <summary>
        /// Names both columns the script adds; the ALTER TABLE statements add them as DECIMAL(18,2)
        /// NULL DEFAULT 0, so rows that exist before the migration hold NULL in both.
        /// </summary>
        public override string Nombre => "Agregar campos AuxilioAlimentacionPago y AuxilioHospedajePago a Nominas";
        public override string Descripcion => "Agrega columnas AuxilioAlimentacionPago y AuxilioHospedajePago (DECIMAL 18,2) a la tabla Nominas, actualiza SP IngresarNominas y ConsultarNominas (earn.assistances.payment).";
        /// <summary>
        /// A new DateTime is built on each access, with its time of day at midnight.
        /// </summary>
        public override DateTime FechaCreacion => new DateTime(2026, 2, 28);

        /// <summary>
        /// The new parameters sit mid-list, so callers passing IngresarNominas arguments by name
        /// are unaffected, while positional callers would shift every later value. Column and
        /// VALUES lists pair by position and must stay aligned. This definition supersedes M008's
        /// version of the same procedure. In section 3, the guard checks only for
        /// AuxilioAlimentacionPago. REPLACE turns 'N.BonificacionPagoNoSalarial,' into that text
        /// plus CRLF-separated lines for both new columns. If that anchor is absent, nothing is
        /// added, although the ALTER still runs.
        /// </summary>
        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M010: Agregar campos AuxilioAlimentacionPago y AuxilioHospedajePago a Nominas
-- ═══════════════════════════════════════════════════════════════════════════════

-- SECCIÓN 1: AGREGAR COLUMNAS
IF NOT EXISTS (SELECT 1 FROM sys.columns 
               WHERE object_id = OBJECT_ID('Nominas') AND name = 'AuxilioAlimentacionPago')
BEGIN
    ALTER TABLE [dbo].[Nominas] ADD [AuxilioAlimentacionPago] DECIMAL(18,2) NULL DEFAULT 0;
    PRINT 'Columna AuxilioAlimentacionPago agregada a Nominas';
END
ELSE
BEGIN
    PRINT 'Columna AuxilioAlimentacionPago ya existe en Nominas';
END

IF NOT EXISTS (SELECT 1 FROM sys.columns 
               WHERE object_id = OBJECT_ID('Nominas') AND name = 'AuxilioHospedajePago')
BEGIN
    ALTER TABLE [dbo].[Nominas] ADD [AuxilioHospedajePago] DECIMAL(18,2) NULL DEFAULT 0;
    PRINT 'Columna AuxilioHospedajePago agregada a Nominas';
END
ELSE
BEGIN
    PRINT 'Columna AuxilioHospedajePago ya existe en Nominas';
END

GO

-- SECCIÓN 2: MODIFICAR SP IngresarNominas (agregar los 2 parámetros y columnas)
ALTER PROCEDURE [dbo].[IngresarNominas]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdEmpleado as int = NULL,
  @Numero as nvarchar(50)  = NULL,
  @IdPeriodoPago as int = NULL,
  @IdTipoTrabajador as int = NULL,
  @IdSubTipoTrabajador as int = NULL,
  @PensionAltoRiesgo as bit = NULL,
  @SalarioIntegral as bit = NULL,
  @IdTipoContrato as int = NULL,
  @SalarioBasico as decimal(18,2)  = NULL,
  @FechaAdmision as datetime = NULL,
  @FechaInicio as datetime = NULL,
  @FechaFin as datetime = NULL,
  @DiasPeriodo as int = NULL,
  @FechaEmision as datetime = NULL,
  @IdFormaPagoSoenac as int = NULL,
  @IdMedioPago as int = NULL,
  @Banco as nvarchar(50) = NULL,
  @IdTipoCuentaBanco as int = NULL,
  @NumeroCuentaBanco as nvarchar(50) = NULL,
  @FechaPago as datetime = NULL,
  @DiasTrabajadosPeriodo as int = NULL,
  @SalarioPeriodo as decimal(18,2)  = NULL,
  @AuxilioTransporte as decimal(18,2)  = NULL,
  @VacacionesComunesCantidadDias as int = NULL,
  @VacacionesComunesPago as decimal(18,2)  = NULL,
  @VacacionesCompensadasCantidadDias as decimal(18,2) = NULL,
  @VacacionesCompensadasPago as decimal(18,2)  = NULL,
  @DiasCalculoPrima as int = NULL,
  @PagoPrima as decimal(18,2)  = NULL,
  @PagoCesantias as decimal(18,2)  = NULL,
  @PorcentajeInteresCesantias as decimal(18,2)  = NULL,
  @PagoInteresCesantias as decimal(18,2)  = NULL,
  @BonificacionPagoNoSalarial as decimal(18,2) = NULL,
  @AuxilioAlimentacionPago as decimal(18,2) = NULL,
  @AuxilioHospedajePago as decimal(18,2) = NULL,
  @PorcentajeSalud as decimal(18,2)  = NULL,
  @PagoSalud as decimal(18,2)  = NULL,
  @PorcentajePension as decimal(18,2)  = NULL,
  @PagoPension as decimal(18,2)  = NULL,
  @Redondeo as decimal(18,2)  = NULL,
  @TotalDevengado as decimal(18,2)  = NULL,
  @TotalDeducido as decimal(18,2)  = NULL,
  @TotalDocumento as decimal(18,2)  = NULL,
  @IdTipoDocumento as decimal(18,2)  = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Nominas(
  IdEmpresa,
  IdEmpleado,
  Numero,
  IdPeriodoPago,
  IdTipoTrabajador,
  IdSubTipoTrabajador,
  PensionAltoRiesgo,
  SalarioIntegral,
  IdTipoContrato,
  SalarioBasico,
  FechaAdmision,
  FechaInicio,
  FechaFin,
  DiasPeriodo,
  FechaEmision,
  IdFormaPagoSoenac,
  IdMedioPago,
  Banco,
  IdTipoCuentaBanco,
  NumeroCuentaBanco,
  FechaPago,
  DiasTrabajadosPeriodo,
  SalarioPeriodo,
  AuxilioTransporte,
  VacacionesComunesCantidadDias,
  VacacionesComunesPago,
  VacacionesCompensadasCantidadDias,
  VacacionesCompensadasPago,
  DiasCalculoPrima,
  PagoPrima,
  PagoCesantias,
  PorcentajeInteresCesantias,
  PagoInteresCesantias,
  BonificacionPagoNoSalarial,
  AuxilioAlimentacionPago,
  AuxilioHospedajePago,
  PorcentajeSalud,
  PagoSalud,
  PorcentajePension,
  PagoPension,
  Redondeo,
  TotalDevengado,
  TotalDeducido,
  TotalDocumento,
  IdTipoDocumento,
  IdUsuarioInserto,
  FechaInserto,
  IdUsuarioModifico,
  FechaModifico
)
values(
  @IdEmpresa,
  @IdEmpleado,
  @Numero,
  @IdPeriodoPago,
  @IdTipoTrabajador,
  @IdSubTipoTrabajador,
  @PensionAltoRiesgo,
  @SalarioIntegral,
  @IdTipoContrato,
  @SalarioBasico,
  @FechaAdmision,
  @FechaInicio,
  @FechaFin,
  @DiasPeriodo,
  @FechaEmision,
  @IdFormaPagoSoenac,
  @IdMedioPago,
  @Banco,
  @IdTipoCuentaBanco,
  @NumeroCuentaBanco,
  @FechaPago,
  @DiasTrabajadosPeriodo,
  @SalarioPeriodo,
  @AuxilioTransporte,
  @VacacionesComunesCantidadDias,
  @VacacionesComunesPago,
  @VacacionesCompensadasCantidadDias,
  @VacacionesCompensadasPago,
  @DiasCalculoPrima,
  @PagoPrima,
  @PagoCesantias,
  @PorcentajeInteresCesantias,
  @PagoInteresCesantias,
  @BonificacionPagoNoSalarial,
  @AuxilioAlimentacionPago,
  @AuxilioHospedajePago,
  @PorcentajeSalud,
  @PagoSalud,
  @PorcentajePension,
  @PagoPension,
  @Redondeo,
  @TotalDevengado,
  @TotalDeducido,
  @TotalDocumento,
  @IdTipoDocumento,
  @IdUsuarioInserto,
  getdate(),
  @IdUsuarioModifico,
  getdate()
)
select SCOPE_IDENTITY()
END

GO

-- SECCIÓN 3: MODIFICAR SP ConsultarNominas (agregar al SELECT)
-- Agregar AuxilioAlimentacionPago después de BonificacionPagoNoSalarial
IF NOT EXISTS (
    SELECT 1 FROM sys.sql_modules 
    WHERE object_id = OBJECT_ID('ConsultarNominas') 
    AND definition LIKE '%AuxilioAlimentacionPago%'
)
BEGIN
    DECLARE @defConsultar NVARCHAR(MAX)
    SELECT @defConsultar = definition FROM sys.sql_modules WHERE object_id = OBJECT_ID('ConsultarNominas')

    IF @defConsultar IS NOT NULL
    BEGIN
        SET @defConsultar = REPLACE(@defConsultar, 'CREATE PROCEDURE', 'ALTER PROCEDURE')

        -- Agregar ambas columnas después de BonificacionPagoNoSalarial
        SET @defConsultar = REPLACE(@defConsultar, 
            'N.BonificacionPagoNoSalarial,', 
            'N.BonificacionPagoNoSalarial,' + CHAR(13) + CHAR(10) + '  N.AuxilioAlimentacionPago,' + CHAR(13) + CHAR(10) + '  N.AuxilioHospedajePago,')

        EXEC sp_executesql @defConsultar
        PRINT 'SP ConsultarNominas actualizado con AuxilioAlimentacionPago y AuxilioHospedajePago en SELECT'
    END
    ELSE
    BEGIN
        PRINT 'ADVERTENCIA: SP ConsultarNominas no encontrado. Agregar N.AuxilioAlimentacionPago y N.AuxilioHospedajePago manualmente.'
    END
END
ELSE
BEGIN
    PRINT 'SP ConsultarNominas ya incluye AuxilioAlimentacionPago'
END

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M010
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
