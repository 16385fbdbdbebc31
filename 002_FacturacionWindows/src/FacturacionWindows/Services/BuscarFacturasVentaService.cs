/*
 * Builds the sales-invoice listing as a DataTable wrapped in a ReporteResult.
 * ObtenerListadoFacturas assembles one large SQL query with derived totals, a DIAN status text and
 * a hidden ClaseSinConfirmar code, adds an optional resolution filter, and passes it to
 * EjecutarConsulta. EjecutarConsulta binds every filter and marker parameter and fills the table
 * inside a deadlock retry. On the same open connection it then calls AgregarMediosPago, which
 * inserts eight payment-method columns right after SaldoFactura. Any exception on this path
 * becomes a failure result instead of propagating.
 */
using FacturacionWindows.Models;
using System;
using System.Data;
using System.Data.SqlClient;
using FacturacionWindows.Repositories;
using FacturacionWindows.Utilidades;
using System.Collections.Generic;
using System.Linq;

namespace FacturacionWindows.Services
{
    public class BuscarFacturasVentaService
    {
        // Textos del estado DIAN del listado
        public const string TEXTO_EN_VALIDACION_DIAN = "EN VALIDACIÓN DIAN";
        /// <summary>
        /// The query writes these texts as SQL literals rather than reading the constants, so a
        /// change here must be repeated in the EstadoDianTexto CASE. That CASE takes the first
        /// match in this order: status '00' with a non-blank qr_link, then plain '00', then a
        /// PENDIENTE row with an 'A|EN_PROCESO|' response (annulled gives SIN CONFIRMAR, live gives
        /// EN VALIDACIÓN DIAN), then a draft (R.Tipo 8) with a reserved number in D, R or NULL,
        /// then the occupied-without-conclusion fragment, then a draft in 'P'. Anything else yields
        /// an empty string.
        /// </summary>
        public const string TEXTO_SIN_CONFIRMAR = "SIN CONFIRMAR";
        // Clases del estado SIN CONFIRMAR para el tooltip de la columna DIAN del listado
        // (columna ClaseSinConfirmar); la cadena vacía no tiene clase
        public const string CLASE_SIN_CONFIRMAR_COPIA_DUPLICADA = "CFA";
        /// <summary>
        /// These codes are what the ClaseSinConfirmar CASE returns, again as literals. The first
        /// matching branch wins, so order matters. CFA needs the origin row accepted ('00') and
        /// must come before CF, which only needs a live origin. P rows (PR, PRA, PC) are tested
        /// before CF. RA is tested before the in-flight R and the fallback RV. For example, an
        /// R-state copy whose response starts with the accepted prefix and whose origin is a live
        /// '00' invoice in another resolution gets CFA, not RA.
        /// </summary>
        public const string CLASE_SIN_CONFIRMAR_COPIA_CON_ORIGEN_FACTURADO = "CF";
        public const string CLASE_SIN_CONFIRMAR_OCUPADO_VENTA_FACTURADA = "OF";
        public const string CLASE_SIN_CONFIRMAR_OCUPADO_SIN_CONCLUIR = "O";
        public const string CLASE_SIN_CONFIRMAR_ACEPTADO_SIN_REGISTRAR = "RA";
        public const string CLASE_SIN_CONFIRMAR_EN_VUELO = "R";
        public const string CLASE_SIN_CONFIRMAR_SIN_REGISTRAR = "RV";
        public const string CLASE_SIN_CONFIRMAR_REGLA90 = "D90";
        public const string CLASE_SIN_CONFIRMAR_PENDIENTE_ANULADA_EN_VALIDACION = "PEA";
        /// <summary>
        /// This code is produced only for rows whose status text is EN VALIDACIÓN DIAN: a draft in
        /// 'D' with a 'D|EN_PROCESO|' response whose most recent entry carries the rule-90
        /// validation marker.
        /// </summary>
        public const string CLASE_EN_VALIDACION_REGLA90 = "V90";
        public const string CLASE_SIN_CONFIRMAR_EN_PROCESO_EN_DUDA = "VD";
        public const string CLASE_SIN_CONFIRMAR_PENDIENTE_DE_REGISTRAR = "PR";
        public const string CLASE_SIN_CONFIRMAR_PENDIENTE_DE_REGISTRAR_ANULADA = "PRA";
        /// <summary>
        /// PC is the fallback for any draft in 'P' whose latest entry lacks the
        /// pending-registration marker; a live or annulled row with that marker gets PR or PRA
        /// instead.
        /// </summary>
        public const string CLASE_SIN_CONFIRMAR_COPIA_PENDIENTE = "PC";

        // Fragmento SQL de «SIN CONFIRMAR» para el borrador con número ocupado ('O') cuya entrada
        // dice que la regla 90 no concluyó
        private static readonly string SqlOcupadoSinConcluir =
            "(R.Tipo = 8 AND F.EstadoNumeroReservado = 'O' AND CHARINDEX(@MarcaOcupadoSinConcluir, LEFT(ISNULL(F.RespuestaSoenac, ''), 240)) > 0 " +
            "AND (LEFT(ISNULL(F.RespuestaSoenac, ''), 22) = 'O|NUMERO_YA_PROCESADO|' OR LEFT(ISNULL(F.RespuestaSoenac, ''), " + "O: ".Length.ToString(System.Globalization.CultureInfo.InvariantCulture) + ") = @PrefijoEntradaODelSql))";

        /// <summary>
        /// Copied once in the constructor, so one instance keeps querying the same database for its
        /// whole life.
        /// </summary>
        private readonly string _connectionString;
        private static readonly string PrefijoEntradaAceptadoSinRegistrar = DiagnosticoReserva.PrefijoEntrada("R", ClaseFallaEnvio.NumeroYaProcesado);

        /// <summary>
        /// Reads the active connection string at construction time; a later change to it only
        /// affects instances created afterwards.
        /// </summary>
        public BuscarFacturasVentaService()
        {
            _connectionString = Datos.Conexion.ConnectionStringActivo;
        }
        
        /// <summary>
        /// Returns one row per invoice, newest Id first. The inner joins to Clientes and
        /// ResolucionesFacturaVenta drop invoices with no matching client or resolution; project,
        /// employee and layaway invoice are left-joined. NumeroListado prefixes the number by
        /// resolution type, for example Tipo 7 with Numero '123' gives 'FE: 123'. TotalFinal is
        /// TotalNeto plus live debit notes minus live credit notes: 1000 + 200 − 150 = 1050.
        /// AbonadoFactura reduces to the positive receipt sum for a live invoice (300 received
        /// gives 300) and to TotalFinal (1050) for an annulled one.
        /// </summary>
        public ReporteResult ObtenerListadoFacturas(FiltrosBusquedaFacturasVenta filtros)
        {
            // Query assembly sits inside the try too, so a failure while building the SQL text
            // also becomes a failure result.
            try
            {
                // Without filters every parameter is bound as DBNull, so each "@X is null" branch
                // is true and nothing is filtered out.
                if (filtros == null)
                    filtros = new FiltrosBusquedaFacturasVenta();

                // Query base
                string sql = @"
  select
  F.Id,
  F.IdEmpresa,
  F.IdProyecto,
  PROY.Nombre as Proyecto,
  F.Numero,
  --Prefijo por familia de numeración (R.Tipo, estable en la flota; los valores
  --nombran el enum TiposResolucionesFacturasVenta). Nunca por F.IdResolucion:
  --los Ids son autoincrementales y varían entre bases (doctrina M012).
  case R.Tipo
  when 0 then 'CDV: '+F.Numero --Interna
  when 2 then 'APA: '+F.Numero --Apartados
  when 4 then 'POS: '+F.Numero --POS
  when 5 then 'COT: '+F.Numero --Cotizaciones
  when 6 then 'CON: '+F.Numero --Contingencia
  when 7 then 'FE: '+F.Numero --Electronica
  when 8 then 'BOR: '+F.Numero --Borrador
  else 'FV: '+F.Numero
  end as NumeroListado,
  F.Fecha,
  CL.NombreComercial as NombreComercialCliente,
  case
  when ltrim(rtrim(isnull(CL.NombreComercial,''))) = '' then isnull(CL.RazonSocial,'')
  when ltrim(rtrim(isnull(CL.RazonSocial,''))) = '' then CL.NombreComercial
  when ltrim(rtrim(CL.NombreComercial)) = ltrim(rtrim(CL.RazonSocial)) then CL.NombreComercial
  else CL.NombreComercial + ' - ' + CL.RazonSocial
  end
  + case when CL.Nombres is null then '' else CL.Nombres end + case when CL.Apellidos is null then '' else ' ' + CL.Apellidos end
  as NombresApellidosNombreComercialRazonSocial,
  ltrim(rtrim(case
  when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','NIT') then CL.NumeroDocumentoIdentidad+'-'+CL.DigitoVerificacionDocumentoIdentidad
  when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','CC') then CL.NumeroDocumentoIdentidad
  when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','CE') then CL.NumeroDocumentoIdentidad end))
  as NumeroDocumentoIdentidadCompleto,
  CL.NumeroDocumentoIdentidad as NumeroDocumentoIdentidadCliente,
  F.IdResolucion,
  F.IdFormaPago,
  case when F.IdResolucion=101 then '' when F.IdFormaPago=1 then 'CONTADO' WHEN F.IdFormaPago=2 THEN 'CRÉDITO' END AS FormaPago,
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

  --Reembolsos: CE no anulados atados a NC no anuladas de la factura (fórmula única del plan V1 de notas crédito,
  --sección 2.2; texto canónico en la migración M026, transcrito en SqlFragmentosFacturaVenta)
  " + SqlFragmentosFacturaVenta.SumaReembolsosFactura(null) + @" as ReembolsoFactura,

  --Saldo de la factura (fórmula única, sección 2.2): base sin retenciones + ND - NC netas (Total menos sus tres
  --retenciones) - abonos + reembolsos; 0 si está anulada o es cotización/borrador por familia de resolución (D-5)
  " + SqlFragmentosFacturaVenta.SaldoFactura(null) + @" as SaldoFactura,
   F.TotalDescuento,
   F.TotalIva,
   F.ImpuestoBolsa,
   F.Anulado,
  case when F.Anulado=1 then 'SI' when F.Anulado=0 then 'NO' END as AnuladoSiNo,
  FVApa.Numero as NumeroFacturaApartado,
  F.Observaciones,
  F.IdEmpleadoElaboro,
  E.Nombres +' '+E.ApellidoPrimero + case when E.ApellidoSegundo is null then '' else ' ' + E.ApellidoSegundo end  as EmpleadoElaboro,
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
  case when FVApa.IdResolucion=7 then 'APA: '+FVApa.Numero when FVApa.IdResolucion=2 then 'FVI: '+FVApa.Numero else 'FV: '+FVApa.Numero end as NumeroFacturaApartadoListado,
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
  F.issue_date,
  F.status_code,
  F.qr_link,
  CASE WHEN F.status_code = '00'
            AND LTRIM(RTRIM(ISNULL(F.qr_link,''))) <> ''
         THEN 'VER EN DIAN'
       WHEN F.status_code = '00' THEN 'EN DIAN'
       --D8 (3): la PENDIENTE anulada en validación ya no dice EN VALIDACIÓN: no se sabe si la DIAN la aceptó
       WHEN F.status_code = 'PENDIENTE' AND LEFT(F.RespuestaSoenac, 13) = 'A|EN_PROCESO|'
         THEN CASE WHEN F.Anulado = 1 THEN 'SIN CONFIRMAR' ELSE 'EN VALIDACIÓN DIAN' END
       --Tanda 3b (2g): borrador con número en D, R o NULL. El 98 o la D|EN_PROCESO (también la de la regla 90) siguen en
       --validación; lo demás no tiene respuesta definitiva de la DIAN. La X (rechazo explícito) queda vacía
       WHEN R.Tipo = 8 AND F.NumeroReservado IS NOT NULL AND ISNULL(F.EstadoNumeroReservado, 'R') IN ('D', 'R')
         THEN CASE --D8 (1): el 98 que la confirmación aclaró en duda va antes del 98
                   WHEN LEFT(F.RespuestaSoenac, 13) = 'D|EN_PROCESO|' AND " + SqlEntradaMasRecienteContiene("@MarcaEnProcesoAclaradoEnDuda") + @"
                     THEN 'SIN CONFIRMAR'
                   WHEN F.status_code = '98' OR LEFT(F.RespuestaSoenac, 13) = 'D|EN_PROCESO|'
                     THEN 'EN VALIDACIÓN DIAN'
                   ELSE 'SIN CONFIRMAR' END
       --O sin concluir: no se pudo confirmar si la DIAN ya tiene facturada la venta
       WHEN " + SqlOcupadoSinConcluir + @" THEN 'SIN CONFIRMAR'
       --D8 (2): la P (propia o de copia, viva o anulada) deja de salir vacía. La L (también la L en revisión) sigue vacía
       WHEN R.Tipo = 8 AND F.EstadoNumeroReservado = 'P' THEN 'SIN CONFIRMAR'
       ELSE '' END AS EstadoDianTexto,
  --Clase del SIN CONFIRMAR para su tooltip (D-23, D-42 y D8; columna oculta en el form, que la lee en las filas SIN CONFIRMAR y, en
  --las EN VALIDACIÓN DIAN de borrador, solo para distinguir la V90: en las demás, p. ej. una copia en L o X, la columna DIAN sigue
  --vacía). En orden: PENDIENTE anulada en validación (PEA); D|EN_PROCESO de la regla 90 (V90, solo para la fila EN VALIDACIÓN
  --DIAN); copia que devolvió el árbitro, ya aceptada por la DIAN, con la raíz ya factura aceptada (CFA: dos aceptados por una venta,
  --como la COPIA_FACTURADA de la promoción); P propia aceptada que falta registrar, viva (PR) o anulada (PRA); P sin esa marca
  --(PC: copia que espera a otro intento o a soporte); la P va antes de la CF como en el F8 y el F6; copia cuya raíz ya es factura
  --viva (CF, como en el F6 y el F8); O sin concluir cuya venta ya facturó otra fila de la familia (OF) o no (O); 98 aclarado en
  --duda (VD, después de la CF: el origen facturado antes que todo); R que devolvió el árbitro, ya aceptada por la DIAN (RA); R o
  --NULL en vuelo (R, mismo umbral y misma cuenta de minutos de la confirmación); R o NULL pasado el vuelo o sin FechaInserto (RV:
  --DATEDIFF con NULL no cumple la rama anterior); D de la regla 90 sin arbitrar (D90); vacío para el resto (la D)
  CASE WHEN F.status_code = 'PENDIENTE' AND F.Anulado = 1 AND LEFT(F.RespuestaSoenac, 13) = 'A|EN_PROCESO|'
         THEN 'PEA'
       WHEN R.Tipo = 8 AND F.NumeroReservado IS NOT NULL AND F.EstadoNumeroReservado = 'D'
            AND LEFT(F.RespuestaSoenac, 13) = 'D|EN_PROCESO|' AND " + SqlEntradaMasRecienteContiene("@MarcaEnProcesoTrasRegla90") + @"
         THEN 'V90'
       WHEN R.Tipo = 8 AND F.IdFacturaVentaOrigen IS NOT NULL
            AND F.NumeroReservado IS NOT NULL AND ISNULL(F.EstadoNumeroReservado, 'R') = 'R'
            AND LEFT(F.RespuestaSoenac, " + PrefijoEntradaAceptadoSinRegistrar.Length.ToString(System.Globalization.CultureInfo.InvariantCulture) + @") = @PrefijoEntradaAceptadoSinRegistrar
            AND EXISTS (SELECT 1 FROM FacturasVenta FO
                        WHERE FO.Id = F.IdFacturaVentaOrigen AND FO.IdResolucion <> F.IdResolucion AND FO.Anulado = 0 AND FO.status_code = '00')
         THEN 'CFA'
       WHEN R.Tipo = 8 AND F.EstadoNumeroReservado = 'P' AND " + SqlEntradaMasRecienteContiene("@MarcaPendienteDeRegistrar") + @"
         THEN CASE WHEN F.Anulado = 1 THEN 'PRA'
                   ELSE 'PR' END
       WHEN R.Tipo = 8 AND F.EstadoNumeroReservado = 'P' THEN 'PC'
       WHEN R.Tipo = 8 AND F.IdFacturaVentaOrigen IS NOT NULL
            AND EXISTS (SELECT 1 FROM FacturasVenta FO
                        WHERE FO.Id = F.IdFacturaVentaOrigen AND FO.IdResolucion <> F.IdResolucion AND FO.Anulado = 0)
         THEN 'CF'
       WHEN " + SqlOcupadoSinConcluir + @"
         THEN CASE WHEN EXISTS (SELECT 1 FROM FacturasVenta FS
                                WHERE (FS.Id = ISNULL(F.IdFacturaVentaOrigen, F.Id) OR FS.IdFacturaVentaOrigen = ISNULL(F.IdFacturaVentaOrigen, F.Id))
                                  AND FS.Id <> F.Id AND FS.IdResolucion <> F.IdResolucion AND FS.Anulado = 0)
                   THEN 'OF' ELSE 'O' END
       WHEN R.Tipo = 8 AND F.NumeroReservado IS NOT NULL AND ISNULL(F.EstadoNumeroReservado, 'R') IN ('D', 'R')
            AND LEFT(F.RespuestaSoenac, 13) = 'D|EN_PROCESO|' AND " + SqlEntradaMasRecienteContiene("@MarcaEnProcesoAclaradoEnDuda") + @"
         THEN 'VD'
       WHEN R.Tipo = 8 AND F.NumeroReservado IS NOT NULL AND ISNULL(F.EstadoNumeroReservado, 'R') = 'R'
            AND LEFT(F.RespuestaSoenac, " + PrefijoEntradaAceptadoSinRegistrar.Length.ToString(System.Globalization.CultureInfo.InvariantCulture) + @") = @PrefijoEntradaAceptadoSinRegistrar
         THEN 'RA'
       WHEN R.Tipo = 8 AND F.NumeroReservado IS NOT NULL AND ISNULL(F.EstadoNumeroReservado, 'R') = 'R'
            AND DATEDIFF(MINUTE, F.FechaInserto, GETDATE()) <= @MinutosEnVuelo THEN 'R'
       WHEN R.Tipo = 8 AND F.NumeroReservado IS NOT NULL AND ISNULL(F.EstadoNumeroReservado, 'R') = 'R' THEN 'RV'
       WHEN R.Tipo = 8 AND F.NumeroReservado IS NOT NULL AND F.EstadoNumeroReservado = 'D'
            AND LEFT(F.RespuestaSoenac, 22) = 'D|NUMERO_YA_PROCESADO|' THEN 'D90'
       ELSE '' END AS ClaseSinConfirmar,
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
and (@NumeroExacto is null or F.Numero = @NumeroExacto)
and (@FechaInicial is null or F.Fecha >= @FechaInicial)
and (@FechaFinal is null or F.Fecha < DATEADD(DAY, 1, @FechaFinal))
and (@FechaInicialVencimiento is null or F.FechaVencimiento >= @FechaInicialVencimiento)
and (@FechaFinalVencimiento is null or F.FechaVencimiento < DATEADD(DAY, 1, @FechaFinalVencimiento))
and (@IdCliente is null or F.IdCliente = @IdCliente)
and (@IdFormaPago is null or F.IdFormaPago = @IdFormaPago)
and (@IdEmpleadoElaboro is null or F.IdEmpleadoElaboro = @IdEmpleadoElaboro)
and (@Anulado is null or F.Anulado = @Anulado)
and (@EstadoDian is null
     or (@EstadoDian = 1 and F.status_code = '00')
     or (@EstadoDian = 0 and (F.status_code is null or F.status_code <> '00')))
/**RESOLUCIONES**/
order by Id desc";

                // Filtro por resoluciones si aplica
                string sqlResoluciones = string.Empty;
                // An empty list is treated like a null one: no resolution restriction.
                if (filtros.IdResoluciones != null && filtros.IdResoluciones.Count > 0)
                {
                    // The placeholder sits after the last where condition and before "order by",
                    // so the leading "and" extends the where clause. With IdResoluciones 3 and 7
                    // it becomes " and F.IdResolucion in (3,7)".
                    sqlResoluciones = " and F.IdResolucion in (" + string.Join(",", filtros.IdResoluciones) + ")";
                }
                // When no resolution filter applies, the placeholder is replaced with an empty
                // string, leaving only a SQL comment-free gap before the ordering.
                sql = sql.Replace("/**RESOLUCIONES**/", sqlResoluciones);

                // The date filters use "< DATEADD(DAY, 1, final)", so a final date includes every
                // time on that day. EstadoDian 1 keeps only status '00', 0 keeps NULL or anything
                // else, and null keeps all rows.
                var dt = EjecutarConsulta(sql, filtros);
                return ReporteResult.CreateSuccess(dt, null);
            }
            catch (Exception ex)
            {
                // Keeps the exception in the result next to a message that prefixes its text.
                return ReporteResult.CreateFailure("Error al consultar el listado de facturas de venta: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// The base rows and the payment columns are read over one connection. The whole connection
        /// is disposed when the using block ends, after AgregarMediosPago has finished.
        /// </summary>
        private DataTable EjecutarConsulta(string sql, FiltrosBusquedaFacturasVenta filtros)
        {
            var dt = new DataTable();

            using (var conn = new SqlConnection(_connectionString))
            using (var cmd = new SqlCommand(sql, conn))
            {
                // Zero means the command waits without a time limit.
                cmd.CommandTimeout = 0;

                // NumeroExacto is tested with ?? rather than HasValue. Either way, a missing value
                // is sent as DBNull so the matching SQL test passes for every row.
                cmd.Parameters.AddWithValue("@NumeroExacto", (object)filtros.NumeroExacto ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@FechaInicial", filtros.FechaInicial.HasValue ? (object)filtros.FechaInicial.Value : DBNull.Value);
                cmd.Parameters.AddWithValue("@FechaFinal", filtros.FechaFinal.HasValue ? (object)filtros.FechaFinal.Value : DBNull.Value);
                cmd.Parameters.AddWithValue("@FechaInicialVencimiento", filtros.FechaInicialVencimiento.HasValue ? (object)filtros.FechaInicialVencimiento.Value : DBNull.Value);
                cmd.Parameters.AddWithValue("@FechaFinalVencimiento", filtros.FechaFinalVencimiento.HasValue ? (object)filtros.FechaFinalVencimiento.Value : DBNull.Value);
                cmd.Parameters.AddWithValue("@IdCliente", filtros.IdCliente.HasValue ? (object)filtros.IdCliente.Value : DBNull.Value);
                cmd.Parameters.AddWithValue("@IdFormaPago", filtros.IdFormaPago.HasValue ? (object)filtros.IdFormaPago.Value : DBNull.Value);
                cmd.Parameters.AddWithValue("@IdEmpleadoElaboro", filtros.IdEmpleadoElaboro.HasValue ? (object)filtros.IdEmpleadoElaboro.Value : DBNull.Value);
                cmd.Parameters.AddWithValue("@Anulado", filtros.Anulado.HasValue ? (object)filtros.Anulado.Value : DBNull.Value);
                cmd.Parameters.AddWithValue("@EstadoDian", filtros.EstadoDian.HasValue ? (object)filtros.EstadoDian.Value : DBNull.Value);
                // Marca de la regla 90 sin concluir y prefijo de entrada «O: »
                cmd.Parameters.AddWithValue("@MarcaOcupadoSinConcluir", "regla 90 sin concluir");
                // Its three characters match the width the SqlOcupadoSinConcluir fragment takes
                // with LEFT, which is computed from the same "O: " literal.
                cmd.Parameters.AddWithValue("@PrefijoEntradaODelSql", "O: ");
                // Ventana de gracia del número en vuelo
                cmd.Parameters.AddWithValue("@MinutosEnVuelo", ReglasConfirmacionNumero.MinutosEnVueloVigente);
                cmd.Parameters.AddWithValue("@PrefijoEntradaAceptadoSinRegistrar", PrefijoEntradaAceptadoSinRegistrar);
                // Read by every SqlEntradaMasRecienteContiene fragment to find where the most
                // recent entry ends.
                cmd.Parameters.AddWithValue("@SeparadorEntradas", " | ");
                // Each of these three markers is named as text inside a
                // SqlEntradaMasRecienteContiene fragment, so the parameter names here must match
                // the names passed there.
                cmd.Parameters.AddWithValue("@MarcaEnProcesoAclaradoEnDuda", "98 aclarado en duda");
                cmd.Parameters.AddWithValue("@MarcaEnProcesoTrasRegla90", "regla 90 con el numero en validacion");
                cmd.Parameters.AddWithValue("@MarcaPendienteDeRegistrar", "pendiente de registrarlo (repesca)");

                // Opening the connection before Fill means the adapter leaves it open afterwards,
                // so AgregarMediosPago can reuse it.
                conn.Open();

                using (var da = new SqlDataAdapter(cmd))
                {
                    Utilidades.ReintentoInterbloqueo.Ejecutar("BuscarFacturasVentaService.EjecutarConsulta", () =>
                    {
                        // Clearing first means a retried Fill does not add its rows on top of
                        // those left by an earlier failed attempt.
                        dt.Clear();
                        return da.Fill(dt);
                    });
                }

                // Must run after the Fill: it needs the SaldoFactura column and the Id of each
                // row.
                AgregarMediosPago(conn, dt);
            }

            return dt;
        }

        // Pagos de cada factura por medio de pago, sumados de los comprobantes de ingreso no anulados,
        // y las facturas que tienen notas crédito
        private const string SqlMediosPagoPorFactura =
            "\r\nselect CI.IdFactura,\r\n       sum(CI.Efectivo), sum(CI.Nequi), sum(CI.DaviPlata),\r\n       sum(CI.CuentaUno), sum(CI.CuentaDos), sum(CI.CuentaTres), sum(CI.CuentaCuatro), sum(CI.CuentaCinco)\r\nfrom CI\r\nwhere CI.Anulado = 0 and CI.IdFactura in (/**IDS**/)\r\ngroup by CI.IdFactura;\r\nselect distinct NC.IdFactura from NotasCredito NC where NC.IdFactura in (/**IDS**/)";
        /// <summary>
        /// Ids are sent in groups of this size. For example, 2500 ids become three commands (0–999,
        /// 1000–1999, 2000–2499). Each command returns two result sets: the per-invoice sums of the
        /// eight payment columns from live receipts, then the distinct invoices with any credit
        /// note. ColumnasMediosPago lists the eight sums in query order, because reader column j+1
        /// fills ColumnasMediosPago[j].
        /// </summary>
        private const int TamanoBloqueMediosPago = 1000;

        // Orden de las columnas tal y como sale de la consulta
        private static readonly string[] ColumnasMediosPago = new string[]
        {
            "PagoEfectivo", "PagoNequi", "PagoDaviplata",
            "PagoCuenta1", "PagoCuenta2", "PagoCuenta3", "PagoCuenta4", "PagoCuenta5"
        };

        // Fragmento que busca la marca en la entrada más reciente de RespuestaSoenac: hasta el primer separador « | »
        private static string SqlEntradaMasRecienteContiene(string parametroMarca)
        {
            // Searches for the marker only in the most recent entry of the response. It takes the
            // first 300 characters and cuts them just before the first separator, or keeps 240
            // characters when there is none. For "X 98 aclarado en duda | older", only "X 98
            // aclarado en duda" is searched. The argument is inserted as SQL text, so it must be a
            // parameter name that EjecutarConsulta binds.
            return "(CHARINDEX(" + parametroMarca + ", LEFT(LEFT(ISNULL(F.RespuestaSoenac, ''), 300), " +
                "CASE WHEN CHARINDEX(@SeparadorEntradas, LEFT(ISNULL(F.RespuestaSoenac, ''), 300)) > 0 " +
                "THEN CHARINDEX(@SeparadorEntradas, LEFT(ISNULL(F.RespuestaSoenac, ''), 300)) - 1 ELSE 240 END)) > 0)";
        }

        /// <summary>
        /// Adds the eight payment columns and fills them per row from the batched query. The fill
        /// is wrapped in its own deadlock retry.
        /// </summary>
        private static void AgregarMediosPago(SqlConnection conn, DataTable dt)
        {
            // Columnas siempre presentes, tras SaldoFactura
            int punto = dt.Columns["SaldoFactura"].Ordinal + 1;
            // With SaldoFactura at ordinal 40, PagoEfectivo lands at 41 and PagoCuenta5 at 48. The
            // columns are added even to an empty table, so its schema stays the same.
            for (int i = 0; i < ColumnasMediosPago.Length; i++)
                dt.Columns.Add(ColumnasMediosPago[i], typeof(decimal)).SetOrdinal(punto + i);

            // With no rows there is nothing to look up, and an empty IN list would not be valid
            // SQL.
            if (dt.Rows.Count == 0) return;

            // Distinct guards against sending the same id twice in a block.
            var lstIds = dt.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["Id"])).Distinct().ToList();
            Dictionary<int, decimal[]> dicPagos = null;
            HashSet<int> hsConNotaCredito = null;
            Utilidades.ReintentoInterbloqueo.Ejecutar("BuscarFacturasVentaService.AgregarMediosPago", () =>
            {
                // Both collections are created inside the retried lambda, so a retry starts from
                // empty instead of mixing in partial results.
                dicPagos = new Dictionary<int, decimal[]>();
                hsConNotaCredito = new HashSet<int>();
                // Por bloques de ids para no alargar demasiado cada consulta
                for (int inicio = 0; inicio < lstIds.Count; inicio += TamanoBloqueMediosPago)
                {
                    // The invariant culture keeps the ids as plain digits whatever the thread
                    // culture, because they are inserted into the SQL text.
                    string strIds = string.Join(",", lstIds.Skip(inicio).Take(TamanoBloqueMediosPago).Select(i => i.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                    using (var cmd = new SqlCommand(SqlMediosPagoPorFactura.Replace("/**IDS**/", strIds), conn))
                    {
                        cmd.CommandTimeout = 0;
                        using (var rd = cmd.ExecuteReader())
                        {
                            while (rd.Read())
                            {
                                var pagos = new decimal[ColumnasMediosPago.Length];
                                for (int j = 0; j < pagos.Length; j++)
                                    pagos[j] = rd.IsDBNull(j + 1) ? 0m : rd.GetDecimal(j + 1);
                                // The GROUP BY gives one row per invoice, and blocks do not share
                                // ids, so each key is written only once.
                                dicPagos[rd.GetInt32(0)] = pagos;
                            }
                            // Moves from the sums to the list of invoices with credit notes.
                            rd.NextResult();
                            while (rd.Read()) hsConNotaCredito.Add(rd.GetInt32(0));
                        }
                    }
                }
                // The count only satisfies the retry helper's return value; the results live in
                // the two captured collections.
                return dicPagos.Count;
            });

            // One zero array is shared by every row that takes it; it is only read.
            var ceros = new decimal[ColumnasMediosPago.Length];
            foreach (DataRow row in dt.Rows)
            {
                int id = Convert.ToInt32(row["Id"]);
                // Las anuladas sin notas crédito, que explicarían sus pagos, salen en cero
                if ((Convert.ToBoolean(row["Anulado"]) && !hsConNotaCredito.Contains(id)) || !dicPagos.TryGetValue(id, out var pagos)) pagos = ceros;
                // Column order and array order match, because the sums were read in the order of
                // ColumnasMediosPago.
                for (int j = 0; j < ColumnasMediosPago.Length; j++) row[ColumnasMediosPago[j]] = pagos[j];
            }
        }
    }
}
