using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Datos;
using FacturacionWindows.Models;
using FacturacionWindows.Repositories;

namespace FacturacionWindows.Services
{
    /// <summary>
    /// Servicio para reportes de Ventas
    /// </summary>
    public class ReportesVentasService
    {
        /// <summary>
        /// Read once in the constructor; every query of this instance opens a new SqlConnection
        /// with this value, so a later change to Conexion.ConnectionStringActivo only affects
        /// instances created afterwards.
        /// </summary>
        private readonly string _connectionString;

        public ReportesVentasService()
        {
            _connectionString = Conexion.ConnectionStringActivo;
        }

        /// <summary>
        /// Obtiene la lista de clientes para el combo
        /// </summary>
        public DataTable ObtenerClientes(int[] tiposResolucion)
        {
            // Lists each client with at least one invoice under the requested resolution types,
            // with no date filter, one row per client thanks to DISTINCT. The display name falls
            // back from trimmed RazonSocial to trimmed NombreComercial to "Nombres Apellidos".
            // NULLIF turns blank strings into NULL, so a RazonSocial of only spaces is skipped.
            // When every part is missing the name is an empty string. Rows are sorted by that
            // computed name.
            var sql = @"
                SELECT DISTINCT 
                    CL.Id,
                    COALESCE(
                        NULLIF(LTRIM(RTRIM(CL.RazonSocial)), ''),
                        NULLIF(LTRIM(RTRIM(CL.NombreComercial)), ''),
                        LTRIM(RTRIM(ISNULL(CL.Nombres, '') + ' ' + ISNULL(CL.Apellidos, '')))
                    ) AS NombreCliente
                FROM Clientes CL WITH (NOLOCK)
                INNER JOIN FacturasVenta FV WITH (NOLOCK) ON FV.IdCliente = CL.Id
                INNER JOIN ResolucionesFacturaVenta RFV WITH (NOLOCK) ON RFV.Id = FV.IdResolucion
                WHERE RFV.Tipo IN (/**TIPOS**/)
                ORDER BY NombreCliente";

            // The marker must be replaced before running, because an IN list holding only the
            // comment is invalid SQL; TiposAString never returns an empty list, so the IN clause
            // always has at least one value.
            sql = sql.Replace("/**TIPOS**/", TiposAString(tiposResolucion));

            // Uses the parameterless runner because this text has no @ parameters; connection or
            // query errors reach the caller since this method has no try block.
            return EjecutarConsulta(sql);
        }

        /// <summary>
        /// Reporte Facturas de Venta - Columnas legacy FvReporteVentas
        /// </summary>
        public ReporteResult ObtenerFacturasDeVenta(DateTime fechaDesde, DateTime fechaHasta, int? idCliente, int[] tiposResolucion, EstadoDianReporte estadoDian = EstadoDianReporte.Aceptados)
        {
            // Returns one row per invoice of the chosen resolution types whose Fecha falls inside
            // the day range, optionally limited to one client and by DIAN state, which defaults to
            // accepted only. Any exception, SQL errors included, is wrapped into a failed
            // ReporteResult whose message carries a fixed prefix.
            try
            {
                // The DET subquery groups all detail lines by invoice and is LEFT JOINed, so an
                // invoice without lines still appears with zero bases. A line's base is ValorNeto
                // minus ValorIva minus ValorImpuestoConsumo: neto 119000 with IVA 19000 and no
                // consumption tax gives 100000, counted in BaseIva19. Products flagged ExcluidoIva
                // go to BaseExcluido, and zero-rate services or non-excluded products go to
                // BaseIva0. Money columns are ROUNDed to whole units before the BIGINT cast,
                // retention percentages are returned as stored, and TotalBases adds only the
                // excluded, zero, 5% and 19% bases.
                var sql = @"
            SELECT 
                -- === DATOS DE LA FACTURA ===
                FV.Numero AS NumeroFactura,
                CAST(FV.Fecha AS DATE) AS Fecha,
                CASE RFV.Tipo
                    WHEN 0 THEN 'REMISIÓN'
                    WHEN 4 THEN 'POS' 
                    WHEN 7 THEN 'ELECTRÓNICA' 
                END AS TipoDocumento,
                
                -- === DATOS DEL CLIENTE ===
                VT.Valor AS TipoDocCliente,
                REPLACE(REPLACE(REPLACE(CL.NumeroDocumentoIdentidad, '.', ''), '-', ''), ' ', '') AS DocCliente,
                ISNULL(CL.DigitoVerificacionDocumentoIdentidad, '') AS DV,
                COALESCE(
                    NULLIF(LTRIM(RTRIM(CL.RazonSocial)), ''),
                    NULLIF(LTRIM(RTRIM(CL.NombreComercial)), ''),
                    LTRIM(RTRIM(ISNULL(CL.Nombres, '') + ' ' + ISNULL(CL.Apellidos, '')))
                ) AS NombreCliente,
                ISNULL(CL.Direccion, '') AS DireccionCliente,
                ISNULL(CL.Telefono, '') AS TelefonoCliente,
                ISNULL(CL.Email, '') AS EmailCliente,
                
                -- === DISCRIMINACIÓN DE IVA (desde detalle) ===
                CAST(ROUND(ISNULL(DET.BaseExcluido, 0), 0) AS BIGINT) AS BaseExcluido,
                CAST(ROUND(ISNULL(DET.BaseIva0, 0), 0) AS BIGINT) AS BaseExento,
                CAST(ROUND(ISNULL(DET.BaseIva5, 0), 0) AS BIGINT) AS BaseIva5,
                CAST(ROUND(ISNULL(DET.Iva5, 0), 0) AS BIGINT) AS Iva5,
                CAST(ROUND(ISNULL(DET.BaseIva19, 0), 0) AS BIGINT) AS BaseIva19,
                CAST(ROUND(ISNULL(DET.Iva19, 0), 0) AS BIGINT) AS Iva19,
                
                -- === IMPUESTO AL CONSUMO 8% ===
                CAST(ROUND(ISNULL(DET.BaseConsumo8, 0), 0) AS BIGINT) AS BaseConsumo8,
                CAST(ROUND(ISNULL(DET.Consumo8, 0), 0) AS BIGINT) AS Consumo8,
                
                -- === RETENCIONES (de cabecera) ===
                CAST(ROUND(ISNULL(FV.BaseRetenciones, 0), 0) AS BIGINT) AS BaseRetenciones,
                ISNULL(FV.PorcentajeReteRenta, 0) AS PorReteRenta,
                CAST(ROUND(ISNULL(FV.ReteRenta, 0), 0) AS BIGINT) AS ReteRenta,
                ISNULL(FV.PorcentajeReteIva, 0) AS PorReteIva,
                CAST(ROUND(ISNULL(FV.ReteIva, 0), 0) AS BIGINT) AS ReteIva,
                ISNULL(FV.PorcentajeReteIca, 0) AS PorReteIca,
                CAST(ROUND(ISNULL(FV.ReteIca, 0), 0) AS BIGINT) AS ReteIca,
                
                -- === TOTALES ===
                CAST(ROUND(ISNULL(DET.BaseExcluido, 0) + ISNULL(DET.BaseIva0, 0) + ISNULL(DET.BaseIva5, 0) + ISNULL(DET.BaseIva19, 0), 0) AS BIGINT) AS TotalBases,
                CAST(ROUND(ISNULL(FV.TotalDescuento, 0), 0) AS BIGINT) AS TotalDescuento,
                CAST(ROUND(ISNULL(FV.TotalIva, 0), 0) AS BIGINT) AS TotalIva,
                CAST(ROUND(ISNULL(FV.TotalNeto, 0), 0) AS BIGINT) AS TotalNeto,
                
                -- === FORMA DE PAGO ===
                CASE FV.IdFormaPago 
                    WHEN 1 THEN 'Contado' 
                    WHEN 2 THEN 'Crédito' 
                    ELSE 'Otro' 
                END AS FormaPago,
                
                -- === ESTADO ===
                CASE WHEN FV.Anulado = 1 THEN 'Anulada' ELSE 'Vigente' END AS Estado,
                
                -- === OBSERVACIONES ===
                ISNULL(FV.Observaciones, '') AS Observaciones,

                -- === ESTADO DIAN ===
                CASE 
                    WHEN RFV.Tipo = 0 THEN 'No aplica'
                    WHEN FV.status_code = '00' THEN 'Aceptada DIAN'
                    ELSE 'Pendiente de envío'
                END AS EstadoDIAN

            FROM FacturasVenta FV WITH (NOLOCK)
            INNER JOIN ResolucionesFacturaVenta RFV WITH (NOLOCK) ON RFV.Id = FV.IdResolucion
            INNER JOIN Clientes CL WITH (NOLOCK) ON CL.Id = FV.IdCliente
            LEFT JOIN ValoresXTabla VT WITH (NOLOCK) ON VT.Id = CL.IdTipoDocumentoIdentidad

            -- Subquery para agregar el detalle por factura
            LEFT JOIN (
                SELECT 
                    FVD.IdFacturaVenta,
                    
                    SUM(CASE 
                        WHEN FVD.IdProducto IS NOT NULL AND ISNULL(P.ExcluidoIva, 0) = 1 
                        THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                        ELSE 0 
                    END) AS BaseExcluido,
                    
                    SUM(CASE 
                        WHEN ISNULL(FVD.PorIva, 0) = 0 
                             AND (FVD.IdProducto IS NULL OR ISNULL(P.ExcluidoIva, 0) = 0)
                             AND (FVD.IdServicio IS NOT NULL OR FVD.IdProducto IS NOT NULL)
                        THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                        ELSE 0 
                    END) AS BaseIva0,
                    
                    SUM(CASE WHEN ISNULL(FVD.PorIva, 0) = 5 
                        THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                        ELSE 0 END) AS BaseIva5,
                    SUM(CASE WHEN ISNULL(FVD.PorIva, 0) = 5 THEN ISNULL(FVD.ValorIva, 0) ELSE 0 END) AS Iva5,
                    
                    SUM(CASE WHEN ISNULL(FVD.PorIva, 0) = 19 
                        THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                        ELSE 0 END) AS BaseIva19,
                    SUM(CASE WHEN ISNULL(FVD.PorIva, 0) = 19 THEN ISNULL(FVD.ValorIva, 0) ELSE 0 END) AS Iva19,
                    
                    SUM(CASE WHEN ISNULL(FVD.PorImpuestoConsumo, 0) = 8 
                        THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                        ELSE 0 END) AS BaseConsumo8,
                    SUM(CASE WHEN ISNULL(FVD.PorImpuestoConsumo, 0) = 8 THEN ISNULL(FVD.ValorImpuestoConsumo, 0) ELSE 0 END) AS Consumo8
                    
                FROM FacturasVentaDetalle FVD WITH (NOLOCK)
                LEFT JOIN Productos P WITH (NOLOCK) ON P.Id = FVD.IdProducto
                GROUP BY FVD.IdFacturaVenta
            ) DET ON DET.IdFacturaVenta = FV.Id

            WHERE RFV.Tipo IN (/**TIPOS**/)
              AND FV.Fecha >= @FechaDesde
              AND FV.Fecha < @FechaHasta
              AND (@IdCliente IS NULL OR FV.IdCliente = @IdCliente)
              /**DIAN**/
            ORDER BY 
                RFV.Tipo ASC,
                FV.Fecha, 
                FV.Numero";

                sql = sql.Replace("/**DIAN**/", FiltroEstadoDian(estadoDian, "FV"));

                var dt = EjecutarConsultaConCliente(sql, fechaDesde, fechaHasta, idCliente, tiposResolucion);
                // An empty table still counts as success; only an exception produces a failure
                // result.
                return ReporteResult.CreateSuccess(dt);
            }
            catch (Exception ex)
            {
                // The exception object is passed along with the prefixed message so the caller can
                // inspect it.
                return ReporteResult.CreateFailure("Error al obtener facturas de venta: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Reporte Ventas x Ítem/Producto - Columnas legacy FvReporteVentasXProducto
        /// </summary>
        public ReporteResult ObtenerVentasPorItem(DateTime fechaDesde, DateTime fechaHasta, int? idCliente, int[] tiposResolucion, EstadoDianReporte estadoDian = EstadoDianReporte.Todos)
        {
            try
            {
                // ItemsPorFactura counts detail lines per invoice under the same date, client and
                // type filters. The main query INNER JOINs it, so every row has a count of at
                // least one and the division never sees zero. Header retentions are split evenly
                // across lines, and the BIGINT cast truncates: BaseRetenciones 100000 over 3 lines
                // gives 33333 per row, and the three rows add up to 99999. Code, name and family
                // come from Productos when IdTipoItem is 1 and from Servicios when it is 2; other
                // values give NULL there and 'OTRO' as TipoItem.
                var sql = @"
                    ;WITH ItemsPorFactura AS (
                        SELECT 
                            FVD.IdFacturaVenta,
                            COUNT(*) AS CantidadItems
                        FROM FacturasVentaDetalle FVD WITH (NOLOCK)
                        INNER JOIN FacturasVenta FV WITH (NOLOCK) ON FV.Id = FVD.IdFacturaVenta
                        INNER JOIN ResolucionesFacturaVenta RFV WITH (NOLOCK) ON RFV.Id = FV.IdResolucion
                        WHERE FV.Fecha >= @FechaDesde
                          AND FV.Fecha < @FechaHasta
                          AND (@IdCliente IS NULL OR FV.IdCliente = @IdCliente)
                          AND RFV.Tipo IN (/**TIPOS**/)
                        GROUP BY FVD.IdFacturaVenta
                    )
                    SELECT
                        -- === DATOS DE LA FACTURA ===
                        FV.Numero,
                        CASE RFV.Tipo
                            WHEN 0 THEN 'REMISIÓN'
                            WHEN 4 THEN 'POS'
                            WHEN 7 THEN 'ELECTRÓNICA'
                            ELSE 'OTRO'
                        END AS TipoDocumento,
                        CAST(FV.Fecha AS DATE) AS Fecha,
                        CASE FV.IdFormaPago
                            WHEN 1 THEN 'CONTADO'
                            WHEN 2 THEN 'CRÉDITO'
                            ELSE 'OTRO'
                        END AS FormaPago,
                        
                        -- === DATOS DEL CLIENTE ===
                        VT_TipoDoc.Valor AS TipoDocCliente,
                        REPLACE(REPLACE(REPLACE(CL.NumeroDocumentoIdentidad, '.', ''), '-', ''), ' ', '') AS DocCliente,
                        COALESCE(
                            NULLIF(LTRIM(RTRIM(CL.RazonSocial)), ''),
                            NULLIF(LTRIM(RTRIM(CL.NombreComercial)), ''),
                            LTRIM(RTRIM(ISNULL(CL.Nombres, '') + ' ' + ISNULL(CL.Apellidos, '')))
                        ) AS NombreCliente,
                        
                        -- === DATOS DEL ÍTEM ===
                        CASE FVD.IdTipoItem
                            WHEN 1 THEN 'PRODUCTO'
                            WHEN 2 THEN 'SERVICIO'
                            ELSE 'OTRO'
                        END AS TipoItem,
                        CASE FVD.IdTipoItem
                            WHEN 1 THEN P.Codigo
                            WHEN 2 THEN S.Codigo
                        END AS CodigoItem,
                        CASE FVD.IdTipoItem
                            WHEN 1 THEN P.Nombre
                            WHEN 2 THEN S.Nombre
                        END AS NombreItem,
                        CASE FVD.IdTipoItem
                            WHEN 1 THEN VT_FamProd.Valor
                            WHEN 2 THEN VT_FamServ.Valor
                        END AS Familia,
                        
                        -- === COSTOS ===
                        CAST(CASE FVD.IdTipoItem
                            WHEN 1 THEN ISNULL(P.PrecioCompra, 0)
                            WHEN 2 THEN ISNULL(S.PrecioCosto, 0)
                            ELSE 0
                        END AS BIGINT) AS CostoUnitario,
                        CAST(CASE FVD.IdTipoItem
                            WHEN 1 THEN ISNULL(P.PrecioCompra, 0) * ISNULL(FVD.Cantidad, 0)
                            WHEN 2 THEN ISNULL(S.PrecioCosto, 0) * ISNULL(FVD.Cantidad, 0)
                            ELSE 0
                        END AS BIGINT) AS SubTotalCosto,
                        
                        -- === VALORES DEL ÍTEM ===
                        CAST(ISNULL(FVD.Cantidad, 0) AS BIGINT) AS Cantidad,
                        CAST(ISNULL(FVD.ValorUnitario, 0) AS BIGINT) AS ValorUnitario,
                        ISNULL(FVD.PorDescuento, 0) AS PorDescuento,
                        CAST(ISNULL(FVD.ValorDescuento, 0) AS BIGINT) AS ValorDescuento,
                        ISNULL(FVD.PorIva, 0) AS PorIva,
                        CAST(ISNULL(FVD.ValorIva, 0) AS BIGINT) AS ValorIva,
                        ISNULL(FVD.PorImpuestoConsumo, 0) AS PorImpuestoConsumo,
                        CAST(ISNULL(FVD.ValorImpuestoConsumo, 0) AS BIGINT) AS ValorImpuestoConsumo,
                        CAST(ISNULL(FVD.ValorNeto, 0) AS BIGINT) AS ValorNeto,
                        
                        -- === DISCRIMINACIÓN DE IMPUESTOS ===
                        CAST(ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0) AS BIGINT) AS BaseItem,
                        
                        CAST(CASE 
                            WHEN FVD.IdProducto IS NOT NULL AND ISNULL(P.ExcluidoIva, 0) = 1
                            THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                            ELSE 0
                        END AS BIGINT) AS BaseExcluido,
                        
                        CAST(CASE 
                            WHEN ISNULL(FVD.PorIva, 0) = 0 
                                 AND (FVD.IdServicio IS NOT NULL OR (FVD.IdProducto IS NOT NULL AND ISNULL(P.ExcluidoIva, 0) = 0))
                            THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                            ELSE 0
                        END AS BIGINT) AS BaseExento,
                        
                        CAST(CASE WHEN ISNULL(FVD.PorIva, 0) = 5 
                             THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                             ELSE 0 END AS BIGINT) AS BaseIva5,
                        CAST(CASE WHEN ISNULL(FVD.PorIva, 0) = 5 THEN ISNULL(FVD.ValorIva, 0) ELSE 0 END AS BIGINT) AS Iva5,
                        
                        CAST(CASE WHEN ISNULL(FVD.PorIva, 0) = 19 
                             THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                             ELSE 0 END AS BIGINT) AS BaseIva19,
                        CAST(CASE WHEN ISNULL(FVD.PorIva, 0) = 19 THEN ISNULL(FVD.ValorIva, 0) ELSE 0 END AS BIGINT) AS Iva19,
                        
                        CAST(CASE WHEN ISNULL(FVD.PorImpuestoConsumo, 0) = 8 
                             THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                             ELSE 0 END AS BIGINT) AS BaseConsumo8,
                        CAST(CASE WHEN ISNULL(FVD.PorImpuestoConsumo, 0) = 8 THEN ISNULL(FVD.ValorImpuestoConsumo, 0) ELSE 0 END AS BIGINT) AS Consumo8,
                        
                        -- === RETENCIONES (Prorrateadas) ===
                        CAST(ISNULL(FV.BaseRetenciones, 0) / IPF.CantidadItems AS BIGINT) AS BaseRetencionesItem,
                        ISNULL(FV.PorcentajeReteRenta, 0) AS PorReteRenta,
                        CAST(ISNULL(FV.ReteRenta, 0) / IPF.CantidadItems AS BIGINT) AS ReteRentaItem,
                        ISNULL(FV.PorcentajeReteIva, 0) AS PorReteIva,
                        CAST(ISNULL(FV.ReteIva, 0) / IPF.CantidadItems AS BIGINT) AS ReteIvaItem,
                        ISNULL(FV.PorcentajeReteIca, 0) AS PorReteIca,
                        CAST(ISNULL(FV.ReteIca, 0) / IPF.CantidadItems AS BIGINT) AS ReteIcaItem,
                        
                        -- === EMPLEADO QUE ELABORÓ ===
                        LTRIM(RTRIM(
                            ISNULL(E.Nombres, '') + ' ' + 
                            ISNULL(E.ApellidoPrimero, '') + 
                            CASE WHEN E.ApellidoSegundo IS NOT NULL AND E.ApellidoSegundo <> '' 
                                 THEN ' ' + E.ApellidoSegundo 
                                 ELSE '' 
                            END
                        )) AS Empleado,
                        
                        FV.Observaciones AS ObservacionesFactura,

                        -- === ESTADO DIAN ===
                        CASE 
                            WHEN RFV.Tipo = 0 THEN 'No aplica'
                            WHEN FV.status_code = '00' THEN 'Aceptada DIAN'
                            ELSE 'Pendiente de envío'
                        END AS EstadoDIAN
                        
                    FROM FacturasVentaDetalle FVD WITH (NOLOCK)
                    INNER JOIN FacturasVenta FV WITH (NOLOCK) ON FV.Id = FVD.IdFacturaVenta
                    INNER JOIN ResolucionesFacturaVenta RFV WITH (NOLOCK) ON RFV.Id = FV.IdResolucion
                    INNER JOIN Clientes CL WITH (NOLOCK) ON CL.Id = FV.IdCliente
                    LEFT JOIN ValoresXTabla VT_TipoDoc WITH (NOLOCK) ON VT_TipoDoc.Id = CL.IdTipoDocumentoIdentidad
                    LEFT JOIN Empleados E WITH (NOLOCK) ON E.Id = FV.IdEmpleadoElaboro
                    LEFT JOIN Productos P WITH (NOLOCK) ON P.Id = FVD.IdProducto
                    LEFT JOIN Servicios S WITH (NOLOCK) ON S.Id = FVD.IdServicio
                    LEFT JOIN ValoresXTabla VT_FamProd WITH (NOLOCK) ON VT_FamProd.Id = P.IdFamiliaProducto
                    LEFT JOIN ValoresXTabla VT_FamServ WITH (NOLOCK) ON VT_FamServ.Id = S.IdFamiliaServicios
                    INNER JOIN ItemsPorFactura IPF ON IPF.IdFacturaVenta = FV.Id
                    WHERE FV.Fecha >= @FechaDesde
                      AND FV.Fecha < @FechaHasta
                      AND (@IdCliente IS NULL OR FV.IdCliente = @IdCliente)
                      AND RFV.Tipo IN (/**TIPOS**/)
                      /**DIAN**/
                    ORDER BY 
                        FV.Fecha,
                        FV.Id,
                        FVD.Id";

                // The DIAN fragment goes only into the outer WHERE, not into the CTE; the CTE
                // counts all lines of an invoice either way, so the per-line retention split is
                // the same whichever state is chosen.
                sql = sql.Replace("/**DIAN**/", FiltroEstadoDian(estadoDian, "FV"));

                // Values here are cast to BIGINT without ROUND, so SQL Server truncates fractions:
                // 1234.99 becomes 1234, and a fractional quantity such as 2.5 becomes 2. Costs
                // take PrecioCompra or PrecioCosto from the catalog tables as read at query time
                // and multiply them by the line quantity before the cast, so 1000.5 times 3 is
                // 3001.5 and is returned as 3001.
                var dt = EjecutarConsultaConCliente(sql, fechaDesde, fechaHasta, idCliente, tiposResolucion);
                return ReporteResult.CreateSuccess(dt);
            }
            catch (Exception ex)
            {
                return ReporteResult.CreateFailure("Error al obtener ventas por ítem: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Reporte Notas Crédito - Columnas legacy FvReporteNotasCredito
        /// </summary>
        public ReporteResult ObtenerNotasCredito(DateTime fechaDesde, DateTime fechaHasta, int? idCliente, int[] tiposResolucion, EstadoDianReporte estadoDian = EstadoDianReporte.Aceptados)
        {
            // Returns one row per credit note whose own Fecha lies in the range. The client and
            // the resolution type come from the invoice the note refers to, and the DIAN filter
            // defaults to Aceptados.
            try
            {
                // DET looks up each credit-note line's original invoice line to get its tax rate
                // and product. It treats NCD.Valor as tax-inclusive and splits it by dividing by
                // one plus the rate, rounded to two decimals: a Valor of 1000 on a 19% line gives
                // base 840.34 and IVA 159.66. Excluded and zero-rate lines take the full Valor as
                // base. TotalIvaNC adds only the 5% and 19% IVA, while TotalNetoNC comes from the
                // note header's Total rather than from the lines.
                var sql = @"
            SELECT 
                -- === DATOS DE LA NOTA CRÉDITO ===
                NC.Numero AS NumeroNC,
                CAST(NC.Fecha AS DATE) AS FechaNC,
                ISNULL(NC.Observaciones, '') AS ObservacionesNC,
                
                -- === DATOS DE LA FACTURA ORIGINAL ===
                FV.Numero AS NumeroFactura,
                CAST(FV.Fecha AS DATE) AS FechaFactura,
                CASE RFV.Tipo
                    WHEN 0 THEN 'REMISIÓN'
                    WHEN 4 THEN 'POS' 
                    WHEN 7 THEN 'ELECTRÓNICA' 
                END AS TipoDocFactura,
                
                -- === DATOS DEL CLIENTE ===
                VT.Valor AS TipoDocCliente,
                REPLACE(REPLACE(REPLACE(CL.NumeroDocumentoIdentidad, '.', ''), '-', ''), ' ', '') AS DocCliente,
                COALESCE(
                    NULLIF(LTRIM(RTRIM(CL.RazonSocial)), ''),
                    NULLIF(LTRIM(RTRIM(CL.NombreComercial)), ''),
                    LTRIM(RTRIM(ISNULL(CL.Nombres, '') + ' ' + ISNULL(CL.Apellidos, '')))
                ) AS NombreCliente,
                
                -- === DISCRIMINACIÓN DE IVA ===
                CAST(ROUND(ISNULL(DET.BaseExcluido, 0), 0) AS BIGINT) AS BaseExcluidoNC,
                CAST(ROUND(ISNULL(DET.BaseIva0, 0), 0) AS BIGINT) AS BaseExentoNC,
                CAST(ROUND(ISNULL(DET.BaseIva5, 0), 0) AS BIGINT) AS BaseIva5NC,
                CAST(ROUND(ISNULL(DET.Iva5, 0), 0) AS BIGINT) AS Iva5NC,
                CAST(ROUND(ISNULL(DET.BaseIva19, 0), 0) AS BIGINT) AS BaseIva19NC,
                CAST(ROUND(ISNULL(DET.Iva19, 0), 0) AS BIGINT) AS Iva19NC,
                
                -- === IMPUESTO AL CONSUMO 8% ===
                CAST(ROUND(ISNULL(DET.BaseConsumo8, 0), 0) AS BIGINT) AS BaseConsumo8NC,
                CAST(ROUND(ISNULL(DET.Consumo8, 0), 0) AS BIGINT) AS Consumo8NC,
                
                -- === TOTALES ===
                CAST(ROUND(ISNULL(DET.BaseExcluido, 0) + ISNULL(DET.BaseIva0, 0) + ISNULL(DET.BaseIva5, 0) + ISNULL(DET.BaseIva19, 0), 0) AS BIGINT) AS TotalBasesNC,
                CAST(ROUND(ISNULL(DET.Iva5, 0) + ISNULL(DET.Iva19, 0), 0) AS BIGINT) AS TotalIvaNC,
                CAST(ROUND(NC.Total, 0) AS BIGINT) AS TotalNetoNC,

                -- === ESTADO DIAN ===
                -- En Notas Crédito el estado DIAN refleja el de la FACTURA origen:
                -- la NC sigue la suerte de su factura (no se envía hasta que la factura esté en la DIAN),
                -- y las NC rechazadas se eliminan automáticamente, así que nunca quedan NC en error.
                CASE 
                    WHEN RFV.Tipo = 0 THEN 'No aplica'
                    WHEN FV.status_code = '00' THEN 'Aceptada DIAN'
                    ELSE 'Pendiente de envío'
                END AS EstadoDIAN

            FROM NotasCredito NC WITH (NOLOCK)
            INNER JOIN FacturasVenta FV WITH (NOLOCK) ON FV.Id = NC.IdFactura
            INNER JOIN ResolucionesFacturaVenta RFV WITH (NOLOCK) ON RFV.Id = FV.IdResolucion
            INNER JOIN Clientes CL WITH (NOLOCK) ON CL.Id = FV.IdCliente
            LEFT JOIN ValoresXTabla VT WITH (NOLOCK) ON VT.Id = CL.IdTipoDocumentoIdentidad

            LEFT JOIN (
                SELECT 
                    NCD.IdNotaCredito,
                    
                    SUM(CASE 
                        WHEN FVD.IdProducto IS NOT NULL AND ISNULL(P.ExcluidoIva, 0) = 1 
                        THEN NCD.Valor ELSE 0 
                    END) AS BaseExcluido,
                    
                    SUM(CASE 
                        WHEN ISNULL(FVD.PorIva, 0) = 0 
                             AND (FVD.IdProducto IS NULL OR ISNULL(P.ExcluidoIva, 0) = 0)
                        THEN NCD.Valor ELSE 0 
                    END) AS BaseIva0,
                    
                    SUM(CASE WHEN ISNULL(FVD.PorIva, 0) = 5 THEN ROUND(NCD.Valor / 1.05, 2) ELSE 0 END) AS BaseIva5,
                    SUM(CASE WHEN ISNULL(FVD.PorIva, 0) = 5 THEN NCD.Valor - ROUND(NCD.Valor / 1.05, 2) ELSE 0 END) AS Iva5,
                    
                    SUM(CASE WHEN ISNULL(FVD.PorIva, 0) = 19 THEN ROUND(NCD.Valor / 1.19, 2) ELSE 0 END) AS BaseIva19,
                    SUM(CASE WHEN ISNULL(FVD.PorIva, 0) = 19 THEN NCD.Valor - ROUND(NCD.Valor / 1.19, 2) ELSE 0 END) AS Iva19,
                    
                    SUM(CASE WHEN ISNULL(FVD.PorImpuestoConsumo, 0) = 8 THEN ROUND(NCD.Valor / 1.08, 2) ELSE 0 END) AS BaseConsumo8,
                    SUM(CASE WHEN ISNULL(FVD.PorImpuestoConsumo, 0) = 8 THEN NCD.Valor - ROUND(NCD.Valor / 1.08, 2) ELSE 0 END) AS Consumo8
                    
                FROM NotasCreditoDetalle NCD WITH (NOLOCK)
                INNER JOIN FacturasVentaDetalle FVD WITH (NOLOCK) ON FVD.Id = NCD.IdFacturasVentaDetalle
                LEFT JOIN Productos P WITH (NOLOCK) ON P.Id = FVD.IdProducto
                GROUP BY NCD.IdNotaCredito
            ) DET ON DET.IdNotaCredito = NC.Id

            WHERE RFV.Tipo IN (/**TIPOS**/)
              AND NC.Fecha >= @FechaDesde
              AND NC.Fecha < @FechaHasta
              AND (@IdCliente IS NULL OR FV.IdCliente = @IdCliente)
              /**DIAN**/
            ORDER BY NC.Numero";

                // Passing "FV" makes the filter test the original invoice's status_code, the same
                // column the EstadoDIAN expression reads, rather than any status stored on the
                // note.
                sql = sql.Replace("/**DIAN**/", FiltroEstadoDian(estadoDian, "FV"));

                // The bound dates are compared with NC.Fecha, so a note issued inside the range is
                // listed even when its invoice is older.
                var dt = EjecutarConsultaConCliente(sql, fechaDesde, fechaHasta, idCliente, tiposResolucion);
                return ReporteResult.CreateSuccess(dt);
            }
            catch (Exception ex)
            {
                return ReporteResult.CreateFailure("Error al obtener notas crédito: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Reporte Exógena por Cliente - Columnas legacy FvExogenaxCliente
        /// </summary>
        public ReporteResult ObtenerExogenaClientes(DateTime fechaDesde, DateTime fechaHasta, int? idCliente, int[] tiposResolucion)
        {
            // Aggregates invoice lines and credit-note lines in the range into one row per client.
            // There is no estadoDian parameter because both CTEs always require type 4 or 7 with
            // status_code '00'.
            try
            {
                var sql = @"
            ;WITH FacturasCTE AS (
                SELECT 
                    FV.IdCliente,
                    
                    SUM(CASE 
                        WHEN FVD.IdProducto IS NOT NULL AND ISNULL(P.ExcluidoIva, 0) = 1
                        THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                        ELSE 0 
                    END) AS BaseExcluido,
                    
                    SUM(CASE 
                        WHEN ISNULL(FVD.PorIva, 0) = 0 
                             AND (FVD.IdServicio IS NOT NULL OR (FVD.IdProducto IS NOT NULL AND ISNULL(P.ExcluidoIva, 0) = 0))
                        THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                        ELSE 0 
                    END) AS BaseExento,
                    
                    SUM(CASE WHEN ISNULL(FVD.PorIva, 0) = 5 
                        THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                        ELSE 0 END) AS BaseIva5,
                    SUM(CASE WHEN ISNULL(FVD.PorIva, 0) = 5 THEN ISNULL(FVD.ValorIva, 0) ELSE 0 END) AS Iva5,
                    
                    SUM(CASE WHEN ISNULL(FVD.PorIva, 0) = 19 
                        THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                        ELSE 0 END) AS BaseIva19,
                    SUM(CASE WHEN ISNULL(FVD.PorIva, 0) = 19 THEN ISNULL(FVD.ValorIva, 0) ELSE 0 END) AS Iva19,
                    
                    SUM(CASE WHEN ISNULL(FVD.PorImpuestoConsumo, 0) = 8 
                        THEN ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)
                        ELSE 0 END) AS BaseConsumo8,
                    SUM(CASE WHEN ISNULL(FVD.PorImpuestoConsumo, 0) = 8 THEN ISNULL(FVD.ValorImpuestoConsumo, 0) ELSE 0 END) AS Consumo8,
                    
                    SUM(ISNULL(FVD.ValorNeto, 0) - ISNULL(FVD.ValorIva, 0) - ISNULL(FVD.ValorImpuestoConsumo, 0)) AS TotalBase,
                    SUM(ISNULL(FVD.ValorIva, 0)) AS TotalIva,
                    SUM(ISNULL(FVD.ValorImpuestoConsumo, 0)) AS TotalConsumo,
                    SUM(ISNULL(FVD.ValorNeto, 0)) AS TotalNeto
                    
                FROM FacturasVentaDetalle FVD WITH (NOLOCK)
                INNER JOIN FacturasVenta FV WITH (NOLOCK) ON FV.Id = FVD.IdFacturaVenta
                INNER JOIN ResolucionesFacturaVenta RFV WITH (NOLOCK) ON RFV.Id = FV.IdResolucion
                LEFT JOIN Productos P WITH (NOLOCK) ON P.Id = FVD.IdProducto
                WHERE RFV.Tipo IN (/**TIPOS**/)
                  AND FV.Fecha >= @FechaDesde
                  AND FV.Fecha < @FechaHasta
                  AND (@IdCliente IS NULL OR FV.IdCliente = @IdCliente)
                  -- === FILTRO DIAN ===
                  -- Exógena es tributario: solo documentos DIAN aceptados (status_code='00').
                  -- Las remisiones no aplican (y además el reporte está bloqueado en POS+Electrónica).
                  AND (RFV.Tipo IN (4, 7) AND FV.status_code = '00')
                GROUP BY FV.IdCliente
            ),
            NotasCreditoCTE AS (
                SELECT 
                    FV.IdCliente,
                    
                    SUM(CASE 
                        WHEN FVD_Orig.IdProducto IS NOT NULL AND ISNULL(P.ExcluidoIva, 0) = 1
                        THEN NCD.Valor ELSE 0 
                    END) AS BaseExcluido,
                    
                    SUM(CASE 
                        WHEN ISNULL(FVD_Orig.PorIva, 0) = 0 
                             AND (FVD_Orig.IdServicio IS NOT NULL OR (FVD_Orig.IdProducto IS NOT NULL AND ISNULL(P.ExcluidoIva, 0) = 0))
                        THEN NCD.Valor ELSE 0 
                    END) AS BaseExento,
                    
                    SUM(CASE WHEN ISNULL(FVD_Orig.PorIva, 0) = 5 THEN ROUND(NCD.Valor / 1.05, 2) ELSE 0 END) AS BaseIva5,
                    SUM(CASE WHEN ISNULL(FVD_Orig.PorIva, 0) = 5 THEN NCD.Valor - ROUND(NCD.Valor / 1.05, 2) ELSE 0 END) AS Iva5,
                    
                    SUM(CASE WHEN ISNULL(FVD_Orig.PorIva, 0) = 19 THEN ROUND(NCD.Valor / 1.19, 2) ELSE 0 END) AS BaseIva19,
                    SUM(CASE WHEN ISNULL(FVD_Orig.PorIva, 0) = 19 THEN NCD.Valor - ROUND(NCD.Valor / 1.19, 2) ELSE 0 END) AS Iva19,
                    
                    SUM(CASE WHEN ISNULL(FVD_Orig.PorImpuestoConsumo, 0) = 8 THEN ROUND(NCD.Valor / 1.08, 2) ELSE 0 END) AS BaseConsumo8,
                    SUM(CASE WHEN ISNULL(FVD_Orig.PorImpuestoConsumo, 0) = 8 THEN NCD.Valor - ROUND(NCD.Valor / 1.08, 2) ELSE 0 END) AS Consumo8,
                    
                    SUM(CASE 
                        WHEN ISNULL(FVD_Orig.PorIva, 0) = 0 THEN NCD.Valor
                        ELSE ROUND(NCD.Valor / (1 + FVD_Orig.PorIva/100.0), 2)
                    END) AS TotalBase,
                    SUM(CASE 
                        WHEN ISNULL(FVD_Orig.PorIva, 0) = 0 THEN 0
                        ELSE NCD.Valor - ROUND(NCD.Valor / (1 + FVD_Orig.PorIva/100.0), 2)
                    END) AS TotalIva,
                    SUM(NCD.Valor) AS TotalNeto
                    
                FROM NotasCreditoDetalle NCD WITH (NOLOCK)
                INNER JOIN NotasCredito NC WITH (NOLOCK) ON NC.Id = NCD.IdNotaCredito
                INNER JOIN FacturasVenta FV WITH (NOLOCK) ON FV.Id = NC.IdFactura
                INNER JOIN ResolucionesFacturaVenta RFV WITH (NOLOCK) ON RFV.Id = FV.IdResolucion
                INNER JOIN FacturasVentaDetalle FVD_Orig WITH (NOLOCK) ON FVD_Orig.Id = NCD.IdFacturasVentaDetalle
                LEFT JOIN Productos P WITH (NOLOCK) ON P.Id = FVD_Orig.IdProducto
                WHERE RFV.Tipo IN (/**TIPOS**/)
                  AND NC.Fecha >= @FechaDesde
                  AND NC.Fecha < @FechaHasta
                  AND (@IdCliente IS NULL OR FV.IdCliente = @IdCliente)
                  -- === FILTRO DIAN ===
                  -- Exógena es tributario: solo NCs DIAN aceptadas (status_code='00').
                  -- Las remisiones no aplican (y además el reporte está bloqueado en POS+Electrónica).
                  AND (RFV.Tipo IN (4, 7) AND NC.status_code = '00')
                GROUP BY FV.IdCliente
            )
            SELECT 
                -- === TIPO DE DOCUMENTO (DIAN) ===
                CASE VT.Valor
                    WHEN 'NIT' THEN '31'
                    WHEN 'CC' THEN '13'
                    WHEN 'CE' THEN '22'
                    WHEN 'TI' THEN '12'
                    WHEN 'PA' THEN '41'
                    WHEN 'RC' THEN '11'
                    ELSE ISNULL(VT.Valor, '')
                END AS TipoDocCod,
                
                -- === DATOS DEL CLIENTE ===
                REPLACE(REPLACE(REPLACE(CL.NumeroDocumentoIdentidad, '.', ''), '-', ''), ' ', '') AS DocCliente,
                ISNULL(CL.DigitoVerificacionDocumentoIdentidad, '') AS DV,
                
                CASE WHEN VT.Valor <> 'NIT' THEN
                    LTRIM(RTRIM(LEFT(ISNULL(CL.Apellidos,''), CHARINDEX(' ', ISNULL(CL.Apellidos,'') + ' ') - 1)))
                ELSE '' END AS PrimerApellido,
                CASE WHEN VT.Valor <> 'NIT' THEN
                    LTRIM(RTRIM(SUBSTRING(ISNULL(CL.Apellidos,''), CHARINDEX(' ', ISNULL(CL.Apellidos,'') + ' ') + 1, LEN(ISNULL(CL.Apellidos,'')))))
                ELSE '' END AS SegundoApellido,
                CASE WHEN VT.Valor <> 'NIT' THEN
                    LTRIM(RTRIM(LEFT(ISNULL(CL.Nombres,''), CHARINDEX(' ', ISNULL(CL.Nombres,'') + ' ') - 1)))
                ELSE '' END AS PrimerNombre,
                CASE WHEN VT.Valor <> 'NIT' THEN
                    LTRIM(RTRIM(SUBSTRING(ISNULL(CL.Nombres,''), CHARINDEX(' ', ISNULL(CL.Nombres,'') + ' ') + 1, LEN(ISNULL(CL.Nombres,'')))))
                ELSE '' END AS OtrosNombres,
                CASE WHEN VT.Valor = 'NIT' THEN
                    COALESCE(NULLIF(LTRIM(RTRIM(CL.RazonSocial)), ''), NULLIF(LTRIM(RTRIM(CL.NombreComercial)), ''), 'SIN NOMBRE')
                ELSE '' END AS RazonSocial,
                
                ISNULL(CI.Pais, '') AS Pais,
                ISNULL(CL.Direccion, '') AS Direccion,
                ISNULL(CL.Telefono, '') AS [Teléfono],
                ISNULL(CL.Email, '') AS Correo,
                
                -- === VENTAS BRUTAS ===
                CAST(ROUND(ISNULL(F.TotalBase, 0), 0) AS BIGINT) AS VentasBrutas,
                
                -- === DEVOLUCIONES ===
                CAST(ROUND(ISNULL(NC.TotalBase, 0), 0) AS BIGINT) AS DevolucionesBrutas,
                
                -- === DESGLOSE FACTURAS ===
                CAST(ROUND(ISNULL(F.BaseExcluido, 0), 0) AS BIGINT) AS FV_BaseExcluido,
                CAST(ROUND(ISNULL(F.BaseExento, 0), 0) AS BIGINT) AS FV_BaseExento,
                CAST(ROUND(ISNULL(F.BaseIva5, 0), 0) AS BIGINT) AS FV_BaseIva5,
                CAST(ROUND(ISNULL(F.Iva5, 0), 0) AS BIGINT) AS FV_Iva5,
                CAST(ROUND(ISNULL(F.BaseIva19, 0), 0) AS BIGINT) AS FV_BaseIva19,
                CAST(ROUND(ISNULL(F.Iva19, 0), 0) AS BIGINT) AS FV_Iva19,
                CAST(ROUND(ISNULL(F.TotalBase, 0), 0) AS BIGINT) AS FV_TotalBase,
                CAST(ROUND(ISNULL(F.TotalIva, 0), 0) AS BIGINT) AS FV_TotalIva,
                CAST(ROUND(ISNULL(F.TotalNeto, 0), 0) AS BIGINT) AS FV_TotalNeto,
                
                -- === DESGLOSE NOTAS CRÉDITO ===
                CAST(ROUND(ISNULL(NC.BaseExcluido, 0), 0) AS BIGINT) AS NC_BaseExcluido,
                CAST(ROUND(ISNULL(NC.BaseExento, 0), 0) AS BIGINT) AS NC_BaseExento,
                CAST(ROUND(ISNULL(NC.BaseIva5, 0), 0) AS BIGINT) AS NC_BaseIva5,
                CAST(ROUND(ISNULL(NC.Iva5, 0), 0) AS BIGINT) AS NC_Iva5,
                CAST(ROUND(ISNULL(NC.BaseIva19, 0), 0) AS BIGINT) AS NC_BaseIva19,
                CAST(ROUND(ISNULL(NC.Iva19, 0), 0) AS BIGINT) AS NC_Iva19,
                CAST(ROUND(ISNULL(NC.TotalBase, 0), 0) AS BIGINT) AS NC_TotalBase,
                CAST(ROUND(ISNULL(NC.TotalIva, 0), 0) AS BIGINT) AS NC_TotalIva,
                CAST(ROUND(ISNULL(NC.TotalNeto, 0), 0) AS BIGINT) AS NC_TotalNeto

            FROM Clientes CL WITH (NOLOCK)
            LEFT JOIN ValoresXTabla VT WITH (NOLOCK) ON VT.Id = CL.IdTipoDocumentoIdentidad
            LEFT JOIN Ciudades CI WITH (NOLOCK) ON CI.Id = CL.IdCiudad
            LEFT JOIN FacturasCTE F ON F.IdCliente = CL.Id
            LEFT JOIN NotasCreditoCTE NC ON NC.IdCliente = CL.Id
            WHERE (F.IdCliente IS NOT NULL OR NC.IdCliente IS NOT NULL)
            ORDER BY RazonSocial, PrimerApellido, PrimerNombre";

                // For non-NIT documents, surnames and given names are split at the first space.
                // Apellidos "XX YY ZZ" gives PrimerApellido "XX" and SegundoApellido "YY ZZ", and
                // a single word leaves the second part empty because a space is appended before
                // CHARINDEX. NIT clients get RazonSocial, or 'SIN NOMBRE', and empty name parts.
                // With no document type, VT.Valor is NULL, both tests are unknown and every name
                // column is empty. Sorting by RazonSocial puts non-NIT clients, whose value is '',
                // before companies.
                var dt = EjecutarConsultaConCliente(sql, fechaDesde, fechaHasta, idCliente, tiposResolucion);
                // TipoDocCod maps the six listed type values to their code strings, passes any
                // other value through unchanged and gives '' when the type is missing.
                // VentasBrutas and DevolucionesBrutas carry the same rounded TotalBase as
                // FV_TotalBase and NC_TotalBase. The notes' TotalBase divides by 1 + PorIva/100.0,
                // so a 19% line with Valor 119000 adds 100000 of base and 19000 of IVA.
                return ReporteResult.CreateSuccess(dt);
            }
            catch (Exception ex)
            {
                return ReporteResult.CreateFailure("Error al obtener exógena clientes: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Reporte Cuentas por Cobrar (legacy CxC_Cartera)
        /// Solo facturas a crédito (IdFormaPago = 2) con saldo pendiente
        /// </summary>
        public ReporteResult ObtenerCuentasPorCobrar(DateTime fechaCorte, int? idCliente, int[] tiposResolucion, EstadoDianReporte estadoDian = EstadoDianReporte.Todos)
        {
            // Lists unpaid credit invoices (IdFormaPago 2, Anulado 0) issued up to and including
            // the cut-off day, with their balance and aging at that day; there is no lower date
            // bound.
            try
            {
                // Fecha límite exclusiva: el día siguiente a la fecha de corte (lógica legacy: F.Fecha < DATEADD(day,1,@FechaCorte))
                var fechaHastaExclusiva = "< DATEADD(DAY, 1, @FechaCorte)";

                // The exclusive bound is SQL text, not a value. It is spliced into the F.Fecha
                // filter and into each SqlFragmentosFacturaVenta call, so those columns and the
                // balance only see records before the end of the cut-off day. SaldoFactura appears
                // twice: once as the Saldo column and once in WHERE to keep positive balances. Due
                // 10 days before the cut-off gives DiasMora 10 and '1-30 días', and due on the
                // cut-off day gives 0 and 'Vigente'. A NULL FechaVencimiento gives DiasMora 0 but
                // 'Más de 90 días', since every earlier test is unknown.
                var sql = @"
                    SELECT 
                        VT.Valor AS TipoDocCliente,
                        CL.NumeroDocumentoIdentidad AS DocCliente,
                        COALESCE(
                            NULLIF(LTRIM(RTRIM(CL.RazonSocial)), ''),
                            NULLIF(LTRIM(RTRIM(CL.NombreComercial)), ''),
                            LTRIM(RTRIM(ISNULL(CL.Nombres, '') + ' ' + ISNULL(CL.Apellidos, '')))
                        ) AS NombreCliente,
                        CL.Telefono,
                        CASE RFV.Tipo
                            WHEN 0 THEN 'REMISIÓN'
                            WHEN 4 THEN 'POS'
                            WHEN 7 THEN 'ELECTRÓNICA' 
                        END AS TipoDoc,
                        F.Numero AS NumeroFactura,
                        CAST(F.Fecha AS DATE) AS FechaEmision,
                        CAST(F.FechaVencimiento AS DATE) AS FechaVencimiento,
                        CAST(ISNULL(F.TotalAPagar, 0) AS DECIMAL(18,2)) AS ValorOriginal,
                        " + SqlFragmentosFacturaVenta.SumaNotasDebitoFactura(fechaHastaExclusiva) + @" AS NotasDebito,
                        " + SqlFragmentosFacturaVenta.SumaNotasCreditoNetasFactura(fechaHastaExclusiva) + @" AS NotasCredito,
                        " + SqlFragmentosFacturaVenta.SumaAbonosFactura(fechaHastaExclusiva) + @" AS Abonos,
                        " + SqlFragmentosFacturaVenta.SaldoFactura(fechaHastaExclusiva) + @" AS Saldo,
                        CASE 
                            WHEN F.FechaVencimiento < @FechaCorte 
                            THEN DATEDIFF(DAY, F.FechaVencimiento, @FechaCorte)
                            ELSE 0 
                        END AS DiasMora,
                        CASE 
                            WHEN F.FechaVencimiento >= @FechaCorte THEN 'Vigente'
                            WHEN DATEDIFF(DAY, F.FechaVencimiento, @FechaCorte) BETWEEN 1 AND 30 THEN '1-30 días'
                            WHEN DATEDIFF(DAY, F.FechaVencimiento, @FechaCorte) BETWEEN 31 AND 60 THEN '31-60 días'
                            WHEN DATEDIFF(DAY, F.FechaVencimiento, @FechaCorte) BETWEEN 61 AND 90 THEN '61-90 días'
                            ELSE 'Más de 90 días'
                        END AS Antiguedad,
                        CASE 
                            WHEN RFV.Tipo = 0 THEN 'No aplica'
                            WHEN F.status_code = '00' THEN 'Aceptada DIAN'
                            ELSE 'Pendiente de envío'
                        END AS EstadoDIAN
                    FROM FacturasVenta F WITH (NOLOCK)
                    INNER JOIN ResolucionesFacturaVenta RFV WITH (NOLOCK) ON RFV.Id = F.IdResolucion
                    INNER JOIN Clientes CL WITH (NOLOCK) ON CL.Id = F.IdCliente
                    LEFT JOIN ValoresXTabla VT WITH (NOLOCK) ON VT.Id = CL.IdTipoDocumentoIdentidad
                    WHERE RFV.Tipo IN (/**TIPOS**/)
                      AND F.IdFormaPago = 2
                      AND F.Anulado = 0
                      AND F.Fecha " + fechaHastaExclusiva + @"
                      AND " + SqlFragmentosFacturaVenta.SaldoFactura(fechaHastaExclusiva) + @" > 0
                      AND (@IdCliente IS NULL OR F.IdCliente = @IdCliente)
                      /**DIAN**/
                    ORDER BY 
                        NombreCliente,
                        F.FechaVencimiento,
                        F.Numero";

                // fechaCorte.Date drops the time, so DATEADD(DAY, 1, @FechaCorte) is midnight of
                // the next day; a cut-off at day D 17:00 still includes an invoice at D 23:59. A
                // null idCliente is bound as DBNull so the IS NULL branch keeps all clients.
                var parametros = new Dictionary<string, object>
                {
                    { "@FechaCorte", fechaCorte.Date },
                    { "@IdCliente", idCliente.HasValue ? (object)idCliente.Value : DBNull.Value }
                };

                // Same fallback as the other reports: null or empty types become 0, 4, 7.
                var tipos = TiposAString(tiposResolucion);
                sql = sql.Replace("/**TIPOS**/", tipos);
                // "F" matches this query's invoice alias, and the fragment's RFV alias is also
                // used here. Both markers must be replaced at this point because the dictionary
                // runner does no marker substitution.
                sql = sql.Replace("/**DIAN**/", FiltroEstadoDian(estadoDian, "F"));

                // The dictionary runner binds @FechaCorte and @IdCliente by key before filling the
                // table.
                var dt = EjecutarConsulta(sql, parametros);
                return ReporteResult.CreateSuccess(dt);
            }
            catch (Exception ex)
            {
                return ReporteResult.CreateFailure(
                    "Error al obtener Cuentas por Cobrar: " + ex.Message);
            }
        }

        #region Métodos auxiliares

        /// <summary>
        /// Convierte array de tipos a cadena para SQL IN
        /// </summary>
        private string TiposAString(int[] tipos)
        {
            // Null or empty input falls back to 0, 4, 7, the three types the queries' CASE
            // expressions label, so a caller passing nothing gets all of them. The elements are
            // ints, so the joined text holds only digits, minus signs and separators; duplicates
            // such as {4, 4} give "4, 4", which IN accepts.
            if (tipos == null || tipos.Length == 0)
                return "0, 4, 7";
            // For {4, 7} this returns "4, 7", which the caller pastes between the parentheses of
            // an IN list.
            return string.Join(", ", tipos);
        }

        /// <summary>
        /// Fragmento SQL para filtrar por estado DIAN de factura/nota crédito.
        /// Reglas:
        /// - Remisiones (Tipo = 0): no aplican a DIAN, por eso no se filtran.
        /// - POS y Electrónica: se evalúan contra status_code = '00'.
        /// </summary>
        /// <param name="estadoDian">Estado DIAN seleccionado.</param>
        /// <param name="tablaAlias">Alias de la tabla principal (FV o NC).</param>
        private string FiltroEstadoDian(EstadoDianReporte estadoDian, string tablaAlias)
        {
            // The returned text begins with " AND" so it can follow the existing WHERE conditions
            // directly. It names RFV, so every query using it must alias ResolucionesFacturaVenta
            // as RFV. Only tablaAlias varies, and callers in this class pass "FV" or "F".
            switch (estadoDian)
            {
                case EstadoDianReporte.Aceptados:
                    // Because the condition requires type 4 or 7, choosing Aceptados also removes
                    // remissions (type 0), along with any document whose status_code is not '00'.
                    return " AND (RFV.Tipo IN (4, 7) AND " + tablaAlias + ".status_code = '00') ";

                case EstadoDianReporte.Pendientes:
                    // Remissions drop out here as well; a NULL status_code makes the "<> '00'"
                    // comparison unknown, so such rows are not kept by this fragment.
                    return " AND (RFV.Tipo IN (4, 7) AND " + tablaAlias + ".status_code <> '00') ";

                case EstadoDianReporte.Todos:
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Ejecuta consulta sin parámetros
        /// </summary>
        private DataTable EjecutarConsulta(string sql)
        {
            // Runner for complete queries without parameters; nothing is substituted here, so the
            // text must already have its markers replaced.
            var dt = new DataTable();
            // The using blocks dispose the connection, the command and the adapter even when Fill
            // throws, and the exception then propagates to the caller.
            using (var conn = new SqlConnection(_connectionString))
            using (var cmd = new SqlCommand(sql, conn))
            {
                // Opening explicitly means Fill finds the connection open and leaves it open; the
                // using block closes it afterwards.
                conn.Open();
                using (var adapter = new SqlDataAdapter(cmd))
                {
                    adapter.Fill(dt);
                }
            }
            return dt;
        }

        /// <summary>
        /// Ejecuta consulta con parámetros de fecha y cliente
        /// </summary>
        private DataTable EjecutarConsultaConCliente(string sql, DateTime fechaDesde, DateTime fechaHasta, int? idCliente, int[] tiposResolucion)
        {
            // Primero reemplazar los tipos si aparecen en la consulta
            var tipos = TiposAString(tiposResolucion);
            // string.Replace swaps every occurrence, which the item and exógena queries rely on
            // because they carry the marker twice; text without the marker is left unchanged.
            sql = sql.Replace("/**TIPOS**/", tipos);
            
            var dt = new DataTable();
            using (var conn = new SqlConnection(_connectionString))
            using (var cmd = new SqlCommand(sql, conn))
            {
                // Only the date part is bound, so a time of day on fechaDesde never excludes
                // earlier invoices from that same day.
                cmd.Parameters.AddWithValue("@FechaDesde", fechaDesde.Date);
                // Adding one day makes the end exclusive: fechaHasta at day D 18:00 becomes D+1
                // 00:00, and "Fecha < @FechaHasta" keeps everything through D 23:59:59. When
                // fechaHasta is earlier than fechaDesde the range is empty and the table has no
                // rows. A fechaHasta on the last representable day makes AddDays throw, and the
                // calling report turns that into a failure result.
                cmd.Parameters.AddWithValue("@FechaHasta", fechaHasta.Date.AddDays(1));
                // DBNull is needed for a missing client because the queries test "@IdCliente IS
                // NULL"; a plain null Value would leave the parameter unsupplied.
                cmd.Parameters.AddWithValue("@IdCliente", idCliente.HasValue ? (object)idCliente.Value : DBNull.Value);
                
                conn.Open();
                using (var adapter = new SqlDataAdapter(cmd))
                {
                    adapter.Fill(dt);
                }
            }
            return dt;
        }

        /// <summary>
        /// Ejecuta consulta con Dictionary de parámetros
        /// </summary>
        private DataTable EjecutarConsulta(string sql, Dictionary<string, object> parametros)
        {
            // Generic runner that binds each dictionary entry by its key and then fills a table;
            // the caller must already have replaced any markers in the text.
            var dt = new DataTable();
            using (var conn = new SqlConnection(_connectionString))
            using (var cmd = new SqlCommand(sql, conn))
            {
                foreach (var param in parametros)
                {
                    // AddWithValue infers the SQL type from each value's runtime type, so the
                    // DateTime and int entries become matching parameters and DBNull entries are
                    // sent as NULL.
                    cmd.Parameters.AddWithValue(param.Key, param.Value);
                }
                
                conn.Open();
                using (var adapter = new SqlDataAdapter(cmd))
                {
                    adapter.Fill(dt);
                }
            }
            return dt;
        }

        #endregion
    }
}
