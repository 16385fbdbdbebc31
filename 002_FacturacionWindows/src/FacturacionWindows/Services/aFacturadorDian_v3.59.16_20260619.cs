/*
 * Loads the tables for one sales invoice through a caller-supplied query function that takes SQL
 * and an @Id value. Later ids come from rows read earlier, so the invoice is read before the
 * client, and the client and company before their cities.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace FacturacionWindows.Services {
 internal static class CargadorDocumentoVenta {
  internal static DatosDocumentoVenta Cargar(Func<string,int,DataTable> leer,int factura,int resolucion){var datos=new DatosDocumentoVenta();
   datos.Resolucion=leer("SELECT TOP(2) * FROM ResolucionesFacturaVenta WITH(HOLDLOCK,ROWLOCK) WHERE Id=@Id AND IdEmpresa=@Empresa",resolucion);
   datos.Factura=leer("SELECT TOP(2) * FROM FacturasVenta WITH(HOLDLOCK,ROWLOCK) WHERE Id=@Id AND IdEmpresa=@Empresa",factura);var filaFactura=datos.Factura.Rows[0];
   // Returns at most 1001 lines, ordered by Id; the code comes from the product when IdTipoItem is
   // 1, from the service when it is 2, and is null otherwise.
   datos.Detalle=leer(@"SELECT TOP(1001) D.*,P.Nombre AS Producto,S.Nombre AS Servicio,
CASE WHEN D.IdTipoItem=1 THEN P.Codigo WHEN D.IdTipoItem=2 THEN S.Codigo END AS CodigoProductoServicio
FROM FacturasVentaDetalle D WITH(HOLDLOCK,ROWLOCK) LEFT JOIN Productos P WITH(HOLDLOCK,ROWLOCK) ON P.Id=D.IdProducto
LEFT JOIN Servicios S WITH(HOLDLOCK,ROWLOCK) ON S.Id=D.IdServicio WHERE D.IdFacturaVenta=@Id ORDER BY D.Id",factura);
   // RazonSocial wins unless it is null or empty; otherwise the name is trimmed Nombres plus
   // Apellidos, so "Ana" with null Apellidos gives "Ana".
   datos.Cliente=leer(@"SELECT TOP(2) *,COALESCE(NULLIF(RazonSocial,''),LTRIM(RTRIM(ISNULL(Nombres,'')+' '+ISNULL(Apellidos,'')))) AS NombresApellidosNombreComercialRazonSocial
FROM Clientes WITH(HOLDLOCK,ROWLOCK) WHERE Id=@Id AND IdEmpresa=@Empresa",Convert.ToInt32(filaFactura["IdCliente"]));
   // 0 only fills the @Id argument, which this query does not use.
   datos.Empresa=leer("SELECT TOP(2) * FROM Empresas WITH(HOLDLOCK,ROWLOCK) WHERE Id=@Empresa",0);
   datos.CiudadCliente=leer("SELECT TOP(2) * FROM Ciudades WHERE Id=@Id",Convert.ToInt32(datos.Cliente.Rows[0]["IdCiudad"]));
   datos.CiudadEmpresa=leer("SELECT TOP(2) * FROM Ciudades WHERE Id=@Id",Convert.ToInt32(datos.Empresa.Rows[0]["IdCiudad"]));
   datos.Parametros=leer("SELECT TOP(2) * FROM ParametrosSistema WITH(HOLDLOCK,ROWLOCK) WHERE IdEmpresa=@Empresa",0);
   // TOP(2) lets a duplicate show up here, so both zero and two rows throw.
   if(datos.Parametros.Rows.Count!=1)throw new InvalidOperationException("La configuración de la empresa no es única.");
   // Only resolution type 4 also loads the billing device and the employee who prepared the
   // invoice.
   if(Convert.ToInt32(datos.Resolucion.Rows[0]["Tipo"])==4){
    datos.Dispositivo=leer("SELECT TOP(2) * FROM DispositivosFacturacion WHERE Id=@Id",Convert.ToInt32(filaFactura["IdDispositivoFacturacion"]));
    datos.Empleado=leer("SELECT TOP(2) *,LTRIM(RTRIM(ISNULL(Nombres,'')+' '+ISNULL(ApellidoPrimero,'')+' '+ISNULL(ApellidoSegundo,''))) AS NombreCompleto FROM Empleados WHERE Id=@Id AND IdEmpresa=@Empresa",Convert.ToInt32(filaFactura["IdEmpleadoElaboro"]));}
   return datos;}}}
