/*
 * Rebuilds how inventory balances are computed. The script adds covering indexes and creates a
 * view that merges sale lines, purchase lines and Kardex rows into one movement stream. It then
 * recreates two stored procedures and adds a third, all reading that view.
 * ConsultarKardexXProducto turns one product's movements into a running ledger,
 * ModificarProductoSaldoActual recomputes one product's SaldoActual, and RecalcularTodosLosSaldos
 * does the same for every active product. The sections must run in order, because each procedure
 * depends on the view and the last statement calls the new procedure to rewrite stored balances.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// M007 - Optimización del sistema de inventario.
    /// 
    /// Implementa mejoras de rendimiento y robustez basadas en los pilares:
    /// 1. Robustez: Alta integridad, consistencia en cálculos de saldos
    /// 2. Optimización: Menor tiempo de respuesta, eliminación de cursores
    /// 3. Eficiencia: Código mantenible, reducción de redundancia
    /// 
    /// Cambios aplicados:
    /// - Creación de vista unificada vw_MovimientosInventario
    /// - Optimización de ConsultarKardexXProducto con SUM() OVER()
    /// - Optimización de ModificarProductoSaldoActual (consulta directa a vista)
    /// - Eliminación de cursor string_split en SP
    /// - Recálculo de todos los saldos con fórmula robusta
    /// - Índices de cobertura para mejor rendimiento
    /// </summary>
    public class M007_OptimizacionSistemaInventario : MigrationBase
    {
        public override int Id => 7;

        public override string Nombre => "Optimización del Sistema de Inventario";

        public override string Descripcion => "Crea vista unificada vw_MovimientosInventario, optimiza SPs de Kardex con SUM() OVER() (elimina cursor), corrige inconsistencias de saldo y agrega índices para rendimiento.";

        public override DateTime FechaCreacion => new DateTime(2026, 2, 3);

        /// <summary>
        /// Each index is created only when no index of that name exists, so a repeated run skips
        /// it. The view and procedures are dropped when present and then created inside EXEC,
        /// because T-SQL requires CREATE VIEW and CREATE PROCEDURE to start their own batch. Inside
        /// these EXEC strings each doubled single quote becomes one quote, so ''SALIDA'' reaches
        /// the server as 'SALIDA' and '''' arrives as an empty string. The C# verbatim string
        /// leaves single quotes as they are.
        /// </summary>
        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════
-- M007: Optimización del Sistema de Inventario
-- ═══════════════════════════════════════════════════════════════════════════

-- ═══════════════════════════════════════════════════════════════════════════
-- SECCIÓN 1: ÍNDICES PARA OPTIMIZACIÓN
-- ═══════════════════════════════════════════════════════════════════════════

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_FacturasVentaDetalle_IdProducto_Incluye')
BEGIN
    CREATE NONCLUSTERED INDEX [IX_FacturasVentaDetalle_IdProducto_Incluye]
    ON [dbo].[FacturasVentaDetalle] ([IdProducto])
    INCLUDE ([IdFacturaVenta], [Cantidad], [ValorBruto], [ValorDescuento], [ValorIva], [ValorNeto], [FechaInserto]);
END

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_FacturasCompraDetalle_IdProducto_Incluye')
BEGIN
    CREATE NONCLUSTERED INDEX [IX_FacturasCompraDetalle_IdProducto_Incluye]
    ON [dbo].[FacturasCompraDetalle] ([IdProducto])
    INCLUDE ([IdFacturaCompra], [Cantidad], [ValorUnitario], [ValorBruto], [PorDescuento], [ValorDescuento], [ValorIva], [ValorNeto], [FechaInserto]);
END

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_Kardex_IdProducto_Tipo_Incluye')
BEGIN
    CREATE NONCLUSTERED INDEX [IX_Kardex_IdProducto_Tipo_Incluye]
    ON [dbo].[Kardex] ([IdProducto], [Tipo])
    INCLUDE ([Fecha], [Factura], [Cantidad], [ValUniBruto], [CostoBruto], [ValUniDes], [ValDes], 
             [ValUniCDes], [CostoCDes], [ValUniIva], [ValIva], [ValUniCIva], [CostoCIva], 
             [CantidadSaldo], [CostoSaldo], [CostoUnitario], [Descripcion], [FechaInserto]);
END

IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_NotasCreditoDetalle_IdKardex')
BEGIN
    CREATE NONCLUSTERED INDEX [IX_NotasCreditoDetalle_IdKardex]
    ON [dbo].[NotasCreditoDetalle] ([IdKardex])
    INCLUDE ([IdNotaCredito]);
END

-- ═══════════════════════════════════════════════════════════════════════════
-- SECCIÓN 2: VISTA UNIFICADA DE MOVIMIENTOS DE INVENTARIO
-- ═══════════════════════════════════════════════════════════════════════════

IF EXISTS (SELECT 1 FROM sys.views WHERE name = 'vw_MovimientosInventario')
    DROP VIEW [dbo].[vw_MovimientosInventario];

EXEC('
CREATE VIEW [dbo].[vw_MovimientosInventario]
AS
SELECT 
    ''SALIDA'' AS Tipo,
    1 AS TipoMovimiento,
    FV.Fecha,
    FV.Numero AS Factura,
    CASE 
        WHEN FV.IdResolucion = 2 THEN ''FVI: '' + FV.Numero 
        ELSE ''FV: '' + FV.Numero 
    END AS FacturaListado,
    FVD.Cantidad,
    CASE WHEN FVD.Cantidad = 0 THEN 0 ELSE FVD.ValorBruto / FVD.Cantidad END AS ValUniBruto,
    FVD.ValorBruto AS CostoBruto,
    CAST(0 AS DECIMAL(18,2)) AS PorDescuento,
    CASE WHEN FVD.Cantidad = 0 THEN 0 ELSE FVD.ValorDescuento / FVD.Cantidad END AS ValUniDes,
    FVD.ValorDescuento AS ValDes,
    CASE WHEN FVD.Cantidad = 0 THEN 0 
         ELSE (FVD.ValorBruto / FVD.Cantidad) - (FVD.ValorDescuento / FVD.Cantidad) 
    END AS ValUniCDes,
    FVD.ValorBruto - FVD.ValorDescuento AS CostoCDes,
    CASE WHEN FVD.Cantidad = 0 THEN 0 ELSE FVD.ValorIva / FVD.Cantidad END AS ValUniIva,
    FVD.ValorIva AS ValIva,
    CASE WHEN FVD.Cantidad = 0 THEN 0 ELSE FVD.ValorNeto / FVD.Cantidad END AS ValUniCIva,
    FVD.ValorNeto AS CostoCIva,
    CL.Id AS IdTercero,
    ISNULL(CL.RazonSocial, '''') + 
    CASE WHEN CL.NombreComercial IS NULL THEN '''' ELSE '' - '' + CL.NombreComercial END + 
    ISNULL(CL.Nombres, '''') + 
    CASE WHEN CL.Apellidos IS NULL THEN '''' ELSE '' '' + CL.Apellidos END AS NombresApellidosNombreComercialRazonSocial,
    ''VENTA'' AS Descripcion,
    FVD.FechaInserto,
    FVD.Id AS IdOrigen,
    FVD.IdProducto
FROM dbo.FacturasVentaDetalle FVD
INNER JOIN dbo.FacturasVenta FV ON FV.Id = FVD.IdFacturaVenta
INNER JOIN dbo.Clientes CL ON CL.Id = FV.IdCliente
WHERE FV.IdResolucion NOT IN (7, 8, 101, 10104)

UNION ALL

SELECT 
    ''ENTRADA'' AS Tipo,
    2 AS TipoMovimiento,
    FC.Fecha,
    FC.Numero AS Factura,
    FC.Numero AS FacturaListado,
    FCD.Cantidad,
    FCD.ValorUnitario AS ValUniBruto,
    FCD.ValorBruto AS CostoBruto,
    FCD.PorDescuento,
    CASE WHEN FCD.Cantidad = 0 THEN 0 ELSE FCD.ValorDescuento / FCD.Cantidad END AS ValUniDes,
    FCD.ValorDescuento AS ValDes,
    CASE WHEN FCD.Cantidad = 0 THEN 0 
         ELSE FCD.ValorUnitario - (FCD.ValorDescuento / FCD.Cantidad) 
    END AS ValUniCDes,
    FCD.ValorBruto - FCD.ValorDescuento AS CostoCDes,
    CASE WHEN FCD.Cantidad = 0 THEN 0 ELSE FCD.ValorIva / FCD.Cantidad END AS ValUniIva,
    FCD.ValorIva AS ValIva,
    CASE WHEN FCD.Cantidad = 0 THEN 0 ELSE FCD.ValorNeto / FCD.Cantidad END AS ValUniCIva,
    FCD.ValorNeto AS CostoCIva,
    PV.Id AS IdTercero,
    PV.NombreComercial AS NombresApellidosNombreComercialRazonSocial,
    ''COMPRA'' AS Descripcion,
    FCD.FechaInserto,
    FCD.Id AS IdOrigen,
    FCD.IdProducto
FROM dbo.FacturasCompraDetalle FCD
INNER JOIN dbo.FacturasCompra FC ON FC.Id = FCD.IdFacturaCompra
INNER JOIN dbo.Proveedores PV ON PV.Id = FC.IdProveedor
WHERE FCD.Cantidad > 0

UNION ALL

SELECT 
    K.Tipo,
    3 AS TipoMovimiento,
    K.Fecha,
    K.Factura,
    K.Factura AS FacturaListado,
    K.Cantidad,
    K.ValUniBruto,
    K.CostoBruto,
    CAST(0 AS DECIMAL(18,2)) AS PorDescuento,
    K.ValUniDes,
    K.ValDes,
    K.ValUniCDes,
    K.CostoCDes,
    K.ValUniIva,
    K.ValIva,
    K.ValUniCIva,
    K.CostoCIva,
    NULL AS IdTercero,
    NULL AS NombresApellidosNombreComercialRazonSocial,
    K.Descripcion,
    K.FechaInserto,
    K.Id AS IdOrigen,
    K.IdProducto
FROM dbo.Kardex K
LEFT JOIN dbo.NotasCreditoDetalle NCD ON NCD.IdKardex = K.Id
LEFT JOIN dbo.NotasCredito NC ON NC.Id = NCD.IdNotaCredito
WHERE (NC.Anulado = 0 OR NC.Anulado IS NULL)
');

-- ═══════════════════════════════════════════════════════════════════════════
-- SECCIÓN 3: SP ConsultarKardexXProducto OPTIMIZADO
-- ═══════════════════════════════════════════════════════════════════════════

IF EXISTS (SELECT 1 FROM sys.procedures WHERE name = 'ConsultarKardexXProducto')
    DROP PROCEDURE [dbo].[ConsultarKardexXProducto];

EXEC('
CREATE PROCEDURE [dbo].[ConsultarKardexXProducto]
    @IdProducto AS INT = NULL,
    @FechaInicial AS DATETIME = NULL,
    @FechaFinal AS DATETIME = NULL,
    @IdTipo AS INT = NULL,
    @ComparativoPrecioCompra AS BIT = NULL,
    @IdProveedor AS INT = NULL
AS
BEGIN
    SET NOCOUNT ON;

    ;WITH MovimientosOrdenados AS (
        SELECT 
            ROW_NUMBER() OVER (
                ORDER BY 
                    Fecha ASC, 
                    FechaInserto ASC, 
                    TipoMovimiento ASC,
                    IdOrigen ASC
            ) AS Id,
            Tipo,
            Fecha,
            Factura,
            FacturaListado,
            Cantidad,
            ValUniBruto,
            CostoBruto,
            PorDescuento,
            ValUniDes,
            ValDes,
            ValUniCDes,
            CostoCDes,
            ValUniIva,
            ValIva,
            ValUniCIva,
            CostoCIva,
            IdTercero,
            NombresApellidosNombreComercialRazonSocial,
            Descripcion,
            FechaInserto,
            IdOrigen AS IdInsercion,
            CASE WHEN Tipo = ''ENTRADA'' THEN Cantidad ELSE -Cantidad END AS CantidadConSigno,
            CASE WHEN Tipo = ''ENTRADA'' THEN CostoCDes ELSE -CostoCDes END AS CostoConSigno
        FROM vw_MovimientosInventario
        WHERE IdProducto = @IdProducto
    ),
    MovimientosConSaldo AS (
        SELECT 
            Id,
            Tipo,
            Fecha,
            Factura,
            FacturaListado,
            Cantidad,
            ValUniBruto,
            CostoBruto,
            PorDescuento,
            ValUniDes,
            ValDes,
            ValUniCDes,
            CostoCDes,
            ValUniIva,
            ValIva,
            ValUniCIva,
            CostoCIva,
            SUM(CantidadConSigno) OVER (ORDER BY Id ROWS UNBOUNDED PRECEDING) AS CantidadSaldo,
            SUM(CostoConSigno) OVER (ORDER BY Id ROWS UNBOUNDED PRECEDING) AS CostoSaldo,
            CAST(0 AS DECIMAL(18,2)) AS CostoUnitario,
            IdTercero,
            NombresApellidosNombreComercialRazonSocial,
            Descripcion,
            FechaInserto,
            IdInsercion
        FROM MovimientosOrdenados
    )
    SELECT 
        Id,
        Tipo,
        Fecha,
        Factura,
        FacturaListado,
        Cantidad,
        ValUniBruto,
        CostoBruto,
        PorDescuento,
        ValUniDes,
        ValDes,
        ValUniCDes,
        CostoCDes,
        ValUniIva,
        ValIva,
        ValUniCIva,
        CostoCIva,
        CantidadSaldo,
        CostoSaldo,
        CostoUnitario,
        IdTercero,
        NombresApellidosNombreComercialRazonSocial,
        Descripcion,
        FechaInserto,
        IdInsercion
    FROM MovimientosConSaldo
    WHERE 1 = 1
        AND (@FechaInicial IS NULL OR Fecha >= @FechaInicial)
        AND (@FechaFinal IS NULL OR Fecha < DATEADD(DAY, 1, @FechaFinal))
        AND (@IdTipo IS NULL 
             OR (@IdTipo = 1 AND Tipo = ''SALIDA'') 
             OR (@IdTipo = 2 AND Tipo = ''ENTRADA''))
        AND (@ComparativoPrecioCompra IS NULL OR @ComparativoPrecioCompra = 0 
             OR LEN(ISNULL(NombresApellidosNombreComercialRazonSocial, '''')) > 0)
        AND (@IdProveedor IS NULL OR IdTercero = @IdProveedor)
    ORDER BY Fecha DESC, FechaInserto DESC, IdInsercion DESC;
END
');

-- ═══════════════════════════════════════════════════════════════════════════
-- SECCIÓN 4: SP ModificarProductoSaldoActual OPTIMIZADO
-- ═══════════════════════════════════════════════════════════════════════════

IF EXISTS (SELECT 1 FROM sys.procedures WHERE name = 'ModificarProductoSaldoActual')
    DROP PROCEDURE [dbo].[ModificarProductoSaldoActual];

EXEC('
CREATE PROCEDURE [dbo].[ModificarProductoSaldoActual]
    @Id AS INT = NULL,
    @IdUsuarioModifico AS INT = NULL
AS
BEGIN
    SET NOCOUNT ON;
    
    DECLARE @decSaldoActual DECIMAL(18,2) = 0;
    
    SELECT @decSaldoActual = ISNULL(SUM(
        CASE WHEN Tipo = ''ENTRADA'' THEN Cantidad ELSE -Cantidad END
    ), 0)
    FROM vw_MovimientosInventario
    WHERE IdProducto = @Id;
    
    UPDATE Productos
    SET SaldoActual = @decSaldoActual, 
        IdUsuarioModifico = @IdUsuarioModifico, 
        FechaModifico = GETDATE()
    WHERE Id = @Id;
END
');

-- ═══════════════════════════════════════════════════════════════════════════
-- SECCIÓN 5: SP RecalcularTodosLosSaldos (NUEVO)
-- ═══════════════════════════════════════════════════════════════════════════

IF EXISTS (SELECT 1 FROM sys.procedures WHERE name = 'RecalcularTodosLosSaldos')
    DROP PROCEDURE [dbo].[RecalcularTodosLosSaldos];

EXEC('
CREATE PROCEDURE [dbo].[RecalcularTodosLosSaldos]
    @IdUsuarioModifico AS INT = NULL
AS
BEGIN
    SET NOCOUNT ON;
    
    ;WITH SaldosCalculados AS (
        SELECT 
            IdProducto,
            SUM(CASE WHEN Tipo = ''ENTRADA'' THEN Cantidad ELSE -Cantidad END) AS SaldoCalculado
        FROM vw_MovimientosInventario
        GROUP BY IdProducto
    )
    UPDATE P
    SET P.SaldoActual = ISNULL(SC.SaldoCalculado, 0),
        P.IdUsuarioModifico = @IdUsuarioModifico,
        P.FechaModifico = GETDATE()
    FROM Productos P
    LEFT JOIN SaldosCalculados SC ON SC.IdProducto = P.Id
    WHERE P.Activo = 1;
END
');

-- ═══════════════════════════════════════════════════════════════════════════
-- SECCIÓN 6: RECALCULAR TODOS LOS SALDOS
-- ═══════════════════════════════════════════════════════════════════════════

EXEC RecalcularTodosLosSaldos @IdUsuarioModifico = 1;

-- ═══════════════════════════════════════════════════════════════════════════
-- Fin de migración M007
-- ═══════════════════════════════════════════════════════════════════════════
";
    }
}
