/*
 * Defines the eighth schema migration as a fixed T-SQL script that adds a nullable non-salary
 * bonus column to Nominas and wires it into the insert and query procedures. The script runs as
 * three batches split by GO lines. The column is added first, so the following ALTER PROCEDURE of
 * IngresarNominas can reference it. ConsultarNominas is then patched by editing its stored
 * definition text. The column and query steps check the catalog before acting, so rerunning them
 * reports the existing state instead of failing, while the insert procedure is simply redefined on
 * each run.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Supplies its values through read-only, expression-bodied overrides of MigrationBase with no
    /// fields, so each read returns the same constant. In its script, IngresarNominas takes both
    /// audit timestamps from getdate() on the server and returns the new row key as a one-row
    /// result set through SELECT SCOPE_IDENTITY().
    /// </summary>
    public class M008_AgregarCampoBonificacionNominas : MigrationBase
    {
        /// <summary>
        /// Migration number 8, matching the M008 prefix in the class name and in the script header,
        /// as M009, M010 and M011 use 9, 10 and 11.
        /// </summary>
        public override int Id => 8;
        public override string Nombre => "Agregar campo BonificacionPagoNoSalarial a Nominas";
        /// <summary>
        /// Summarizes all three script sections, so it should be kept in step when a section is
        /// added or removed.
        /// </summary>
        public override string Descripcion => "Agrega columna BonificacionPagoNoSalarial (DECIMAL 18,2) a la tabla Nominas, actualiza SP IngresarNominas para registrar bonificaciones no salariales y actualiza SP ConsultarNominas para incluirla en el SELECT (earn.bonuses.non_salary_payment).";
        /// <summary>
        /// A new DateTime is built on each access, with its time of day at midnight.
        /// </summary>
        public override DateTime FechaCreacion => new DateTime(2026, 2, 22);

        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M008: Agregar campo BonificacionPagoNoSalarial a Nominas
-- ═══════════════════════════════════════════════════════════════════════════════

-- SECCIÓN 1: AGREGAR COLUMNA
IF NOT EXISTS (SELECT 1 FROM sys.columns 
               WHERE object_id = OBJECT_ID('Nominas') AND name = 'BonificacionPagoNoSalarial')
BEGIN
    ALTER TABLE [dbo].[Nominas] ADD [BonificacionPagoNoSalarial] DECIMAL(18,2) NULL DEFAULT 0;
    PRINT 'Columna BonificacionPagoNoSalarial agregada a Nominas';
END
ELSE
BEGIN
    PRINT 'Columna BonificacionPagoNoSalarial ya existe en Nominas';
END

GO

-- SECCIÓN 2: MODIFICAR SP IngresarNominas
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

-- SECCIÓN 3: MODIFICAR SP ConsultarNominas (agregar BonificacionPagoNoSalarial al SELECT)
-- Usa sys.sql_modules + REPLACE para no tener que copiar las 458 líneas del SP
IF NOT EXISTS (
    SELECT 1 FROM sys.sql_modules 
    WHERE object_id = OBJECT_ID('ConsultarNominas') 
    AND definition LIKE '%BonificacionPagoNoSalarial%'
)
BEGIN
    DECLARE @defConsultar NVARCHAR(MAX)
    SELECT @defConsultar = definition FROM sys.sql_modules WHERE object_id = OBJECT_ID('ConsultarNominas')

    IF @defConsultar IS NOT NULL
    BEGIN
        -- Asegurar que sea ALTER (no CREATE) para poder ejecutar
        SET @defConsultar = REPLACE(@defConsultar, 'CREATE PROCEDURE', 'ALTER PROCEDURE')

        -- Agregar N.BonificacionPagoNoSalarial después de N.PagoInteresCesantias en el SELECT
        SET @defConsultar = REPLACE(@defConsultar, 
            'N.PagoInteresCesantias,', 
            'N.PagoInteresCesantias,' + CHAR(13) + CHAR(10) + '  N.BonificacionPagoNoSalarial,')

        EXEC sp_executesql @defConsultar
        PRINT 'SP ConsultarNominas actualizado con BonificacionPagoNoSalarial en SELECT'
    END
    ELSE
    BEGIN
        PRINT 'ADVERTENCIA: SP ConsultarNominas no encontrado. Agregar N.BonificacionPagoNoSalarial manualmente.'
    END
END
ELSE
BEGIN
    PRINT 'SP ConsultarNominas ya incluye BonificacionPagoNoSalarial'
END

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M008
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
