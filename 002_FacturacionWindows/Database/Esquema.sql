-- ===========================================================================
-- Esquema base de la base de datos de FacturacionWindows (SQL Server, T-SQL).
--
-- Es el estado ANTERIOR a las migraciones M001-M034 (Migrations/Scripts): las
-- tablas, columnas, la función fn_Enumeradores y los procedimientos almacenados
-- que llaman las clases Logica, los repositorios, los servicios y las pantallas,
-- con los parámetros que envían y las columnas que leen. Al arrancar, el
-- programa aplica sus migraciones sobre este esquema.
--
-- Crear una base nueva: Database/CrearBase.csx crea la base vacía y le envía
-- este archivo lote por lote (los lotes van separados por líneas GO):
--   csharp -r:System.Data.dll -s CrearBase.csx "Data Source=...;User ID=...;Password=..." LormeRa
--
-- Al final van las filas iniciales: la primera empresa, sus parámetros, las
-- numeraciones, el consumidor final, el primer empleado y el primer usuario
-- (usuario "admin", contraseña "admin"), con el perfil SUPERADMINISTRADOR.
-- ===========================================================================


-- ---------------------------------------------------------------------------
-- Tablas
-- ---------------------------------------------------------------------------

CREATE TABLE [dbo].[Reportes] (
  Id int identity(1,1) not null primary key,
  Tipo nvarchar(250) null,
  Nombre nvarchar(250) null,
  NombreMostrar nvarchar(250) null,
  Impresora nvarchar(250) null,
  PorDefecto bit null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate(),
  FePorCorreo bit null
)
GO

CREATE TABLE [dbo].[Quavovel_ClientesRegistrados] (
  Id int identity(1,1) not null primary key,
  Nombres nvarchar(250) null,
  Email nvarchar(250) null,
  Notificaciones bit null,
  Contrasena nvarchar(250) null,
  Activo bit null default 1,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Movimientos] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  IdConMovimientos int null,
  Fecha datetime null,
  IdTipo int null,
  IdSubTipo int null,
  IdBodegaPrimaria int null,
  IdBodegaSecundaria int null,
  IdProyecto int null,
  IdEmpleado int null,
  IdHerramienta int null,
  IdEstado int null,
  Observaciones nvarchar(max) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[ImprimirListados] (
  Id int identity(1,1) not null primary key,
  IdItem int null,
  SaldoNuevoPedido decimal(18,2) null
)
GO

CREATE TABLE [dbo].[ClientesXRuta] (
  Id int identity(1,1) not null primary key,
  IdRuta int null,
  IdCliente int null,
  Orden int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[ProductosXProveedor] (
  Id int identity(1,1) not null primary key,
  IdProducto int null,
  IdProveedor int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Quavovel_MarcasMoto] (
  Id int identity(1,1) not null primary key,
  Marca nvarchar(250) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[ResolucionesFacturaVenta] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  NumeroInicial int null,
  NumeroFinal int null,
  NumeroActual int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate(),
  Activo bit null default 1,
  DuracionMeses int null,
  FechaExpedicion datetime null,
  Orden int null,
  Prefijo nvarchar(50) null,
  Resolucion nvarchar(250) null,
  Tipo int null,
  resolution_id int null
)
GO

CREATE TABLE [dbo].[Cargos] (
  Id int identity(1,1) not null primary key,
  Nombre nvarchar(250) null,
  SalarioBasico decimal(18,2) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Herramientas] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  IdFamiliaHer int null,
  Codigo nvarchar(50) null,
  Nombre nvarchar(250) null,
  IdMarca int null,
  Referencia nvarchar(250) null,
  Foto nvarchar(max) null,
  Observaciones nvarchar(max) null,
  IdFacturaCompra int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Kardex] (
  Id int identity(1,1) not null primary key,
  Tipo nvarchar(250) null,
  Fecha datetime null,
  Factura nvarchar(250) null,
  Cantidad decimal(18,2) null,
  ValUniBruto decimal(18,2) null,
  CostoBruto decimal(18,2) null,
  ValUniDes decimal(18,2) null,
  ValDes decimal(18,2) null,
  ValUniCDes decimal(18,2) null,
  CostoCDes decimal(18,2) null,
  ValUniIva decimal(18,2) null,
  ValIva decimal(18,2) null,
  ValUniCIva decimal(18,2) null,
  CostoCIva decimal(18,2) null,
  CantidadSaldo decimal(18,2) null,
  CostoSaldo decimal(18,2) null,
  CostoUnitario decimal(18,2) null,
  Descripcion nvarchar(max) null,
  IdProducto int null,
  FechaInserto datetime null default getdate(),
  IdNc int null
)
GO

CREATE TABLE [dbo].[Tablas] (
  Id int identity(1,1) not null primary key,
  Nombre nvarchar(250) null,
  IdEmpleadoInserto int null,
  FechaInserto datetime null default getdate(),
  IdEmpleadoModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[ParametrosSistema] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  CeInicial int null,
  CiInicial int null,
  DiasAvisoFVCredito int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate(),
  NotasCreditoInicial int null,
  NotasDebitoInicial int null,
  IdTipoBusquedaProducto int null,
  InicialesCliente nvarchar(50) null,
  CotizacionesInicial int null,
  VigenciaCotizacion int null,
  ConnectionStringWindows nvarchar(max) null,
  IdTipoBusquedaProductoPor int null,
  MensajeFacturaVenta nvarchar(max) null,
  IdSoftwarePOSE nvarchar(50) null,
  IdentificadorEmpresa nvarchar(50) null,
  TokenSoenac nvarchar(250) null,
  ReportServer nvarchar(250) null,
  IdTipoAgregarProducto int null,
  SinStock int null,
  VigenciaApartados int null,
  DiasAvisoApartados int null,
  VigenciaVales int null,
  TipoNegocio int null,
  NumDataSetsFacturaVenta int null,
  DevuelveDinero int null,
  TipoBusquedaClientePor int null,
  PorcentajeReteRenta decimal(4,3) null,
  PorcentajeReteIva decimal(4,3) null,
  PorcentajeReteIca decimal(6,5) null,
  BaseRetenciones decimal(18,2) null,
  ResolucionesNoCxC nvarchar(250) null,
  GenNombreProducto bit null,
  ResAutomatica bit null,
  MensajeFacturaGuardada bit null,
  MensajeCopiaFactura bit null,
  TipoItemFacturaVentaDefecto int null,
  TipoAgregarServicio int null,
  NumeroFacturaCompraActual int null,
  IvaGeneral decimal(18,2) null,
  CantidadProductos int null,
  OrdenarProductosPor nvarchar(50) null,
  EditarRetenciones bit null,
  EstadoInventario int null,
  ModificarFechaFacturaVenta bit null,
  ConnectionStringWindowsRemoto nvarchar(max) null,
  GuardarResolucion bit null,
  ImpresionRemota bit null,
  OcultarPreciosCompraVendedor bit null,
  SeparadorCodigoProducto nvarchar(10) null,
  CajaVendedores bit null,
  FormaPago int null,
  IInterna bit null,
  PreguntaVendedor bit null,
  CxCAVencerHomeAutomatico bit null,
  CxPAVencerHomeAutomatico bit null,
  ProductosDebajoInventarioMinimoHomeAutomatico bit null,
  ReenviarFE int null,
  TipoGeneracionCodigo int null,
  TopePos decimal(18,2) null,
  UsuarioEmpresa nvarchar(100) null,
  AutorizacionEmpresa nvarchar(250) null,
  idArea nvarchar(50) null,
  TipoEmisor nvarchar(50) null,
  DigitoVerificadorEmisor nvarchar(5) null,
  IdDUNS nvarchar(50) null,
  ApartadoPostal nvarchar(50) null,
  Direccion nvarchar(250) null,
  Area nvarchar(100) null,
  Ciudad nvarchar(100) null,
  Departamento nvarchar(100) null,
  CodigoDepartamento nvarchar(10) null,
  CodigoRespEmisor nvarchar(50) null,
  AmbienteFE nvarchar(10) null,
  LogoBase64 nvarchar(max) null,
  PrefijoNC nvarchar(10) null,
  PrefijoND nvarchar(10) null,
  MailContacto nvarchar(250) null,
  IdSoftwareNE nvarchar(50) null,
  PinSoftwareNE nvarchar(50) null,
  IdMunicipioNE int null,
  SalarioMinimoLegal decimal(18,2) null,
  AuxilioTransporteLegal decimal(18,2) null,
  PorcentajeSaludLegal decimal(18,2) null,
  PorcentajePensionLegal decimal(18,2) null,
  ProveedorFE nvarchar(10) null
)
GO

CREATE TABLE [dbo].[FacturasCompraDetalle] (
  Id int identity(1,1) not null primary key,
  IdFacturaCompra int null,
  IdTipoItem int null,
  IdProducto int null,
  IdHerramienta int null,
  Cantidad decimal(18,2) null,
  ValorUnitario decimal(18,2) null,
  ValorBruto decimal(18,2) null,
  PorDescuento decimal(18,2) null,
  ValorDescuento decimal(18,2) null,
  PorIva decimal(18,2) null,
  ValorIva decimal(18,2) null,
  ValorNeto decimal(18,2) null,
  IdTipoCalculo int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[DocumentosSoporte] (
  Id int identity(1,1) not null primary key,
  Numero nvarchar(50) null,
  IdResolucion int null,
  Fecha datetime null,
  IdFormaPago int null,
  FechaVencimiento datetime null,
  IdProveedor int null,
  TotalBruto decimal(18,2) null,
  ReteIca decimal(18,2) null,
  ReteRenta decimal(18,2) null,
  TotalNeto decimal(18,2) null,
  Observaciones nvarchar(max) null,
  IdEmpleadoElaboro int null,
  PorcentajeReteRenta decimal(18,2) null,
  PorcentajeReteIca decimal(18,2) null,
  BaseRetenciones decimal(18,2) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate(),
  is_valid bit null,
  is_restored bit null,
  algorithm nvarchar(max) null,
  class nvarchar(50) null,
  number nvarchar(50) null,
  uuid nvarchar(max) null,
  issue_date datetime null,
  expedition_date datetime null,
  zip_key nvarchar(max) null,
  status_code nvarchar(50) null,
  status_description nvarchar(max) null,
  status_message nvarchar(max) null,
  mail_sending_message nvarchar(max) null,
  xml_name nvarchar(max) null,
  zip_name nvarchar(max) null,
  signature nvarchar(max) null,
  qr_code nvarchar(max) null,
  qr_data nvarchar(max) null,
  qr_link nvarchar(max) null,
  pdf_download_link nvarchar(max) null,
  xml_base64_bytes nvarchar(max) null,
  application_response_base64_bytes nvarchar(max) null,
  attached_document_base64_bytes nvarchar(max) null,
  pdf_base64_bytes nvarchar(max) null,
  zip_base64_bytes nvarchar(max) null,
  type_environment_id int null,
  JsonSoenac nvarchar(max) null,
  RespuestaSoenac nvarchar(max) null,
  errors_messages_1 nvarchar(max) null,
  errors_messages_2 nvarchar(max) null,
  errors_messages_3 nvarchar(max) null,
  is_valid_NC bit null,
  is_restored_NC bit null,
  algorithm_NC nvarchar(max) null,
  class_NC nvarchar(50) null,
  number_NC nvarchar(50) null,
  uuid_NC nvarchar(max) null,
  issue_date_NC datetime null,
  expedition_date_NC datetime null,
  zip_key_NC nvarchar(max) null,
  status_code_NC nvarchar(50) null,
  status_description_NC nvarchar(max) null,
  status_message_NC nvarchar(max) null,
  mail_sending_message_NC nvarchar(max) null,
  xml_name_NC nvarchar(max) null,
  zip_name_NC nvarchar(max) null,
  signature_NC nvarchar(max) null,
  qr_code_NC nvarchar(max) null,
  qr_data_NC nvarchar(max) null,
  qr_link_NC nvarchar(max) null,
  pdf_download_link_NC nvarchar(max) null,
  xml_base64_bytes_NC nvarchar(max) null,
  application_response_base64_bytes_NC nvarchar(max) null,
  attached_document_base64_bytes_NC nvarchar(max) null,
  pdf_base64_bytes_NC nvarchar(max) null,
  zip_base64_bytes_NC nvarchar(max) null,
  type_environment_id_NC int null,
  JsonSoenac_NC nvarchar(max) null,
  RespuestaSoenac_NC nvarchar(max) null,
  errors_messages_1_NC nvarchar(max) null,
  errors_messages_2_NC nvarchar(max) null,
  errors_messages_3_NC nvarchar(max) null
)
GO

CREATE TABLE [dbo].[Quavovel_ReferenciasMoto] (
  Id int identity(1,1) not null primary key,
  IdMarca int null,
  Referencia nvarchar(250) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[NotasDebitoDetalle] (
  Id int identity(1,1) not null primary key,
  IdNotaDebito int null,
  Concepto nvarchar(max) null,
  Valor decimal(18,2) null,
  MovProductos bit null,
  IdProducto int null,
  IdKardex int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[ProductosXListasPrecios] (
  Id int identity(1,1) not null primary key,
  IdListasPrecios int null,
  IdTipoItem int null,
  IdProducto int null,
  IdServicio int null,
  PrecioLista decimal(18,2) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Clientes] (
  Id int identity(1,1) not null primary key,
  IdCiudad int null,
  IdEmpresa int null,
  IdTipoDocumentoIdentidad int null,
  NumeroDocumentoIdentidad nvarchar(50) null,
  DigitoVerificacionDocumentoIdentidad nvarchar(250) null,
  IdTipoContribuyente int null,
  Nombres nvarchar(250) null,
  Apellidos nvarchar(250) null,
  NombreComercial nvarchar(250) null,
  RazonSocial nvarchar(250) null,
  IdRegimenIva int null,
  ReteRenta bit null,
  ReteIca bit null,
  ReteIva bit null,
  Direccion nvarchar(max) null,
  Telefono nvarchar(250) null,
  PaginaWeb nvarchar(250) null,
  Email nvarchar(250) null,
  IdSector int null,
  IdActividad int null,
  PorDefecto bit null,
  Activo bit null default 1,
  IdZona int null,
  Od_Esf nvarchar(250) null,
  Od_Cil nvarchar(250) null,
  Od_Eje nvarchar(250) null,
  Od_Add nvarchar(250) null,
  Od_Dp nvarchar(250) null,
  Od_Alt nvarchar(250) null,
  Oi_Esf nvarchar(250) null,
  Oi_Cil nvarchar(250) null,
  Oi_Eje nvarchar(250) null,
  Oi_Add nvarchar(250) null,
  Oi_Dp nvarchar(250) null,
  Oi_Alt nvarchar(250) null,
  DiasVencimiento int null,
  IdListasPrecios int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Versiones] (
  Id int identity(1,1) not null primary key,
  Pagina nvarchar(250) null,
  Funcionalidad nvarchar(250) null,
  Fecha datetime null,
  Version nvarchar(250) null,
  Visible bit null
)
GO

CREATE TABLE [dbo].[Rutas] (
  Id int identity(1,1) not null primary key,
  Nombre nvarchar(250) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[FacturasCompraRecepcion] (
  Id int identity(1,1) not null primary key,
  is_valid bit null,
  date datetime null,
  number nvarchar(50) null,
  uuid nvarchar(250) null,
  issue_date datetime null,
  expedition_date datetime null,
  due_date datetime null,
  name nvarchar(250) null,
  identification_number nvarchar(50) null,
  total decimal(18,2) null,
  IdUltimoAcuse int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[CI] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  Numero nvarchar(50) null,
  Fecha datetime null,
  NumCheque nvarchar(250) null,
  ValorCheque decimal(18,2) null,
  IdCuentaBancoCheque int null,
  SucursalCheque nvarchar(250) null,
  Efectivo decimal(18,2) null,
  IdEmpleadoElaboro int null,
  IdEmpleadoReviso int null,
  IdEmpleadoAprobo int null,
  IdEmpleadoContabilizo int null,
  IdTipoRecibidoDe int null,
  IdRecibidoDe int null,
  DireccionOtro nvarchar(max) null,
  IdCiudadDireccionOtro int null,
  IdTipoIdentidadOtro int null,
  NunIdentidadOtro nvarchar(250) null,
  RecibidoDeOtro nvarchar(250) null,
  Observaciones nvarchar(max) null,
  IdProyecto int null,
  Total decimal(18,2) null,
  Anulado bit null default 0,
  IdCiudad int null,
  IdFactura int null,
  InicialFactura bit null,
  FechaCheque datetime null,
  TDebito decimal(18,2) null,
  TCredito decimal(18,2) null,
  TBonos decimal(18,2) null,
  VisaCredito decimal(18,2) null,
  CuentaCuatro decimal(18,2) null,
  CuentaDos decimal(18,2) null,
  CuentaUno decimal(18,2) null,
  FalabellaCredito decimal(18,2) null,
  FalabellaDebito decimal(18,2) null,
  Nequi decimal(18,2) null,
  CuentaTres decimal(18,2) null,
  DaviPlata decimal(18,2) null,
  CodensaCredito decimal(18,2) null,
  CuentaCinco decimal(18,2) null,
  BonosSodexho decimal(18,2) null,
  BonosBigPass decimal(18,2) null,
  BonosRegalo decimal(18,2) null,
  IdFacturaApartado int null,
  IdVale int null,
  TotalBase decimal(18,2) null,
  TotalIva decimal(18,2) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[ZonasClientes] (
  Id int identity(1,1) not null primary key,
  Nombre nvarchar(250) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[ProcesosXPerfil] (
  Id int identity(1,1) not null primary key,
  IdPerfil int null,
  IdProceso int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[FacturasVenta] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  IdProyecto int null,
  Numero nvarchar(50) null,
  IdResolucion int null,
  Fecha datetime null,
  IdFormaPago int null,
  FechaVencimiento datetime null,
  IdCliente int null,
  TotalBruto decimal(18,2) null,
  TotalDescuento decimal(18,2) null,
  TotalIva decimal(18,2) null,
  ReteIva decimal(18,2) null,
  ReteIca decimal(18,2) null,
  ReteRenta decimal(18,2) null,
  Ajuste decimal(18,2) null,
  TotalNeto decimal(18,2) null,
  ImpuestoBolsa decimal(18,2) null,
  Observaciones nvarchar(max) null,
  Anulado bit null default 0,
  IdEmpleadoElaboro int null,
  DineroRecibido decimal(18,2) null,
  DineroDevuelto decimal(18,2) null,
  IdFacturaApartado int null,
  PorcentajeReteRenta decimal(4,3) null,
  PorcentajeReteIva decimal(4,3) null,
  PorcentajeReteIca decimal(6,5) null,
  BaseRetenciones decimal(18,2) null,
  SerieNumero nvarchar(50) null,
  Som nvarchar(max) null,
  TotalAPagar decimal(18,2) null,
  ComisionBase decimal(18,2) null,
  ComisionIva decimal(18,2) null,
  IvaGeneralUsado decimal(18,2) null,
  Od_Esf nvarchar(20) null,
  Od_Cil nvarchar(20) null,
  Od_Eje nvarchar(20) null,
  Od_Add nvarchar(20) null,
  Od_Dp nvarchar(20) null,
  Od_Alt nvarchar(20) null,
  Oi_Esf nvarchar(20) null,
  Oi_Cil nvarchar(20) null,
  Oi_Eje nvarchar(20) null,
  Oi_Add nvarchar(20) null,
  Oi_Dp nvarchar(20) null,
  Oi_Alt nvarchar(20) null,
  IdDispositivoFacturacion int null,
  CorrelativoUnicoCarga nvarchar(50) null,
  Json nvarchar(max) null,
  QRBase64 nvarchar(max) null,
  PDFBase64FE nvarchar(max) null,
  is_valid bit null,
  is_restored bit null,
  algorithm nvarchar(max) null,
  class nvarchar(50) null,
  number nvarchar(50) null,
  uuid nvarchar(max) null,
  issue_date datetime null,
  expedition_date datetime null,
  zip_key nvarchar(max) null,
  status_code nvarchar(50) null,
  status_description nvarchar(max) null,
  status_message nvarchar(max) null,
  mail_sending_message nvarchar(max) null,
  xml_name nvarchar(max) null,
  zip_name nvarchar(max) null,
  signature nvarchar(max) null,
  qr_code nvarchar(max) null,
  qr_data nvarchar(max) null,
  qr_link nvarchar(max) null,
  pdf_download_link nvarchar(max) null,
  xml_base64_bytes nvarchar(max) null,
  application_response_base64_bytes nvarchar(max) null,
  attached_document_base64_bytes nvarchar(max) null,
  pdf_base64_bytes nvarchar(max) null,
  zip_base64_bytes nvarchar(max) null,
  type_environment_id int null,
  JsonSoenac nvarchar(max) null,
  RespuestaSoenac nvarchar(max) null,
  errors_messages_1 nvarchar(max) null,
  errors_messages_2 nvarchar(max) null,
  errors_messages_3 nvarchar(max) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[FacturaCompraDetalleXBodega] (
  Id int identity(1,1) not null primary key,
  IdFacturaCompraDetalle int null,
  IdTipoBodega int null,
  IdBodega int null,
  IdPuntoVenta int null,
  Cantidad decimal(18,2) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[PuntosVenta] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  Nombre nvarchar(250) null,
  Direccion nvarchar(max) null,
  IdCiudad int null,
  TelFijo nvarchar(250) null,
  TelCelular nvarchar(250) null,
  IdEmpleadoAdmor int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[DocumentosXProyecto] (
  Id int identity(1,1) not null primary key,
  IdProyecto int null,
  Documento nvarchar(250) null,
  Descripcion nvarchar(max) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[NotasDebito] (
  Id int identity(1,1) not null primary key,
  Numero nvarchar(50) null,
  IdFactura int null,
  Fecha datetime null,
  IdEmpleadoElaboro int null,
  IdEmpleadoReviso int null,
  IdEmpleadoAprobo int null,
  IdEmpleadoContabilizo int null,
  Observaciones nvarchar(max) null,
  Anulado bit null default 0,
  Total decimal(18,2) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Ciudades] (
  Id int identity(1,1) not null primary key,
  CodPais nvarchar(250) null,
  Pais nvarchar(250) null,
  CodDepto nvarchar(250) null,
  Depto nvarchar(250) null,
  CodMpio nvarchar(250) null,
  Mpio nvarchar(250) null,
  IdSoenac int null,
  IdUsuarioInserto int null,
  FechaInsercion datetime null,
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[NotasCredito] (
  Id int identity(1,1) not null primary key,
  Numero nvarchar(50) null,
  IdFactura int null,
  Fecha datetime null,
  IdEmpleadoElaboro int null,
  IdEmpleadoReviso int null,
  IdEmpleadoAprobo int null,
  IdEmpleadoContabilizo int null,
  Observaciones nvarchar(max) null,
  Anulado bit null default 0,
  Total decimal(18,2) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate(),
  status_code nvarchar(50) null,
  is_valid bit null,
  is_restored bit null,
  algorithm nvarchar(max) null,
  class nvarchar(50) null,
  number nvarchar(50) null,
  uuid nvarchar(max) null,
  issue_date datetime null,
  expedition_date datetime null,
  zip_key nvarchar(max) null,
  status_description nvarchar(max) null,
  status_message nvarchar(max) null,
  mail_sending_message nvarchar(max) null,
  xml_name nvarchar(max) null,
  zip_name nvarchar(max) null,
  signature nvarchar(max) null,
  qr_code nvarchar(max) null,
  qr_data nvarchar(max) null,
  qr_link nvarchar(max) null,
  pdf_download_link nvarchar(max) null,
  xml_base64_bytes nvarchar(max) null,
  application_response_base64_bytes nvarchar(max) null,
  attached_document_base64_bytes nvarchar(max) null,
  pdf_base64_bytes nvarchar(max) null,
  zip_base64_bytes nvarchar(max) null,
  type_environment_id int null,
  JsonSoenac nvarchar(max) null,
  RespuestaSoenac nvarchar(max) null,
  errors_messages_1 nvarchar(max) null,
  errors_messages_2 nvarchar(max) null,
  errors_messages_3 nvarchar(max) null
)
GO

CREATE TABLE [dbo].[PaginasXMenuItem] (
  Id int identity(1,1) not null primary key,
  IdPagina int null,
  IdMenuItem int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Perfiles] (
  Id int identity(1,1) not null primary key,
  Nombre nvarchar(250) null,
  IdEmpresa int null,
  IdEmpleadoInserto int null,
  FechaInserto datetime null default getdate(),
  IdEmpleadoModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[DocumentosSoporteDetalle] (
  Id int identity(1,1) not null primary key,
  IdDocumentoSoporte int null,
  CodigoProductoServicio nvarchar(50) null,
  NombreProductoServicio nvarchar(250) null,
  Cantidad decimal(18,2) null,
  ValorUnitario decimal(18,2) null,
  ValorNeto decimal(18,2) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Proyectos] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  IdCliente int null,
  Codigo nvarchar(50) null,
  Nombre nvarchar(250) null,
  FechaInicioContrato datetime null,
  FechaFinContrato datetime null,
  Contrato nvarchar(max) null,
  FechaActaInicio datetime null,
  ActaInicio nvarchar(max) null,
  TotalNeto decimal(18,2) null,
  ReteIca decimal(18,2) null,
  ReteSena decimal(18,2) null,
  Iva decimal(18,2) null,
  Admon decimal(18,2) null,
  Imprevisto decimal(18,2) null,
  Utilidad decimal(18,2) null,
  Comision decimal(18,2) null,
  NumPoliza nvarchar(max) null,
  Poliza nvarchar(max) null,
  IdCuentaBancoDefecto int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[NotasCreditoDetalle] (
  Id int identity(1,1) not null primary key,
  IdNotaCredito int null,
  Concepto nvarchar(max) null,
  Valor decimal(18,2) null,
  MovProductos bit null,
  IdFacturasVentaDetalle int null,
  IdKardex int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[CotizacionesDetalle] (
  Id int identity(1,1) not null primary key,
  IdCotizacion int null,
  IdTipoItem int null,
  IdProducto int null,
  IdServicio int null,
  Cantidad decimal(18,2) null,
  ValorUnitario decimal(18,2) null,
  ValorBruto decimal(18,2) null,
  PorDescuento decimal(18,2) null,
  ValorDescuento decimal(18,2) null,
  PorIva decimal(18,2) null,
  ValorIva decimal(18,2) null,
  ValorNeto decimal(18,2) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[CIDetalle] (
  Id int identity(1,1) not null primary key,
  IdCI int null,
  IdCuenta int null,
  Concepto nvarchar(max) null,
  Valor decimal(18,2) null,
  IdFactura int null,
  Base decimal(18,2) null,
  Iva decimal(18,2) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[MovimientosProducto] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  IdConMovimientos int null,
  Fecha datetime null,
  IdTipo int null,
  IdSubTipo int null,
  IdBodegaPrimaria int null,
  IdBodegaSecundaria int null,
  IdProducto int null,
  Observaciones nvarchar(max) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Vales] (
  Id int identity(1,1) not null primary key,
  Numero nvarchar(50) null,
  IdCliente int null,
  Fecha datetime null,
  FechaVencimiento datetime null,
  Valor decimal(18,2) null,
  Anulado bit null default 0,
  IdFacturaVentaUsado int null,
  IdFacturaVentaGenerado int null,
  IdNc int null,
  ValorUsado decimal(18,2) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Puc] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  Cuenta nvarchar(250) null,
  Nombre nvarchar(250) null,
  Razon nvarchar(250) null,
  Activo bit null default 1,
  IdCuentaPadre int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[ClientesNube] (
  Id int identity(1,1) not null primary key,
  IdTipoIdentidad int null,
  NumIdentidad nvarchar(250) null,
  NombreComercial nvarchar(250) null,
  RazonSocial nvarchar(250) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[FacturasCompra] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  IdProyecto int null,
  Numero nvarchar(50) null,
  Fecha datetime null,
  IdFormaPago int null,
  FechaVencimiento datetime null,
  IdProveedor int null,
  Vendedor nvarchar(250) null,
  IdOrdenCompra int null,
  TotalBruto decimal(18,2) null,
  TotalDescuento decimal(18,2) null,
  TotalIva decimal(18,2) null,
  ReteIva decimal(18,2) null,
  ReteIca decimal(18,2) null,
  ReteRenta decimal(18,2) null,
  Ajuste decimal(18,2) null,
  TotalNeto decimal(18,2) null,
  Entrego nvarchar(250) null,
  IdEmpleadoRecibio int null,
  Observaciones nvarchar(max) null,
  Anulado bit null default 0,
  IdResolucion int null,
  Flete decimal(18,2) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[CE] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  Numero nvarchar(50) null,
  Fecha datetime null,
  NumCheque nvarchar(250) null,
  ValorCheque decimal(18,2) null,
  IdCuentaBancoCheque int null,
  SucursalCheque nvarchar(250) null,
  Efectivo decimal(18,2) null,
  IdEmpleadoElaboro int null,
  IdEmpleadoReviso int null,
  IdEmpleadoAprobo int null,
  IdEmpleadoContabilizo int null,
  IdTipoPagadoA int null,
  IdPagadoA int null,
  IdTipoIdentidadOtro int null,
  NunIdentidadOtro nvarchar(250) null,
  OtroPagadoA nvarchar(250) null,
  Observaciones nvarchar(max) null,
  IdProyecto int null,
  IdFactura int null,
  IdNc int null,
  InicialFactura bit null,
  Total decimal(18,2) null,
  Anulado bit null default 0,
  IdCiudad int null,
  FechaCheque datetime null,
  TDebito decimal(18,2) null,
  TCredito decimal(18,2) null,
  TBonos decimal(18,2) null,
  VisaCredito decimal(18,2) null,
  CuentaCuatro decimal(18,2) null,
  CuentaDos decimal(18,2) null,
  CuentaUno decimal(18,2) null,
  FalabellaCredito decimal(18,2) null,
  FalabellaDebito decimal(18,2) null,
  Nequi decimal(18,2) null,
  CuentaTres decimal(18,2) null,
  DaviPlata decimal(18,2) null,
  CodensaCredito decimal(18,2) null,
  CuentaCinco decimal(18,2) null,
  BonosSodexho decimal(18,2) null,
  BonosBigPass decimal(18,2) null,
  BonosRegalo decimal(18,2) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[MenuItemsXPerfil] (
  Id int identity(1,1) not null primary key,
  IdMenuItem int null,
  IdPerfil int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[ListasPrecios] (
  Id int identity(1,1) not null primary key,
  Nombre nvarchar(250) null,
  Automatica bit null default 0,
  PorAutomatica decimal(18,2) null default 0,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[PerfilesXUsuario] (
  Id int identity(1,1) not null primary key,
  IdUsuario int null,
  IdPerfil int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Productos] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  IdFamiliaProducto int null,
  Codigo nvarchar(50) null,
  Nombre nvarchar(250) null,
  IdMarca int null,
  Referencia nvarchar(250) null,
  Foto nvarchar(max) null,
  Observaciones nvarchar(max) null,
  IdUnidad int null,
  CantidadMinima decimal(18,2) null,
  Iva decimal(18,2) null,
  Utilidad decimal(18,2) null,
  PrecioVenta decimal(18,2) null,
  SaldoActual decimal(18,2) null,
  ObservacionesAjuste nvarchar(max) null,
  Ajustado bit null,
  SaldoInicial decimal(18,2) null,
  PrecioCompra decimal(18,2) null,
  Activo bit null default 1,
  Talla nvarchar(250) null,
  ImpuestoConsumo decimal(18,2) null,
  DocumentoRequerido bit null,
  ExcluidoIva bit null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate(),
  ImpuestoSaludable decimal(18,2) null,
  IdTipoImpuestoSaludable int null
)
GO

CREATE TABLE [dbo].[ContactosCliente] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  IdCliente int null,
  Sexo nvarchar(250) null,
  Nombres nvarchar(250) null,
  Apellidos nvarchar(250) null,
  TelOficina nvarchar(250) null,
  TelCelular1 nvarchar(250) null,
  TelCelular2 nvarchar(250) null,
  EmailEmpresarial nvarchar(250) null,
  EmailPersonal nvarchar(250) null,
  Twitter nvarchar(250) null,
  Facebook nvarchar(250) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Quavovel_Clientes] (
  Id int identity(1,1) not null primary key,
  IdBradavelClientes int null,
  FechaNacimiento datetime null,
  Sexo int null,
  Facebook nvarchar(250) null,
  Twitter nvarchar(250) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Proveedores] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  IdTipoIdentidad int null,
  NumIdentidad nvarchar(250) null,
  NombreComercial nvarchar(250) null,
  RazonSocial nvarchar(250) null,
  IdCiudad int null,
  Vereda nvarchar(250) null,
  Activo bit null default 1,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[LicenciasIncapDiasNoRemu] (
  Id int identity(1,1) not null primary key,
  IdEmpleado int null,
  IdTipoLicenciaIncapDiasNoRemu int null,
  FechaInicio datetime null,
  FechaFin datetime null,
  Comprobante nvarchar(max) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[ContactosProveedor] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  IdProveedor int null,
  Sexo nvarchar(250) null,
  Nombres nvarchar(250) null,
  Apellidos nvarchar(250) null,
  TelOficina nvarchar(250) null,
  TelCelular1 nvarchar(250) null,
  TelCelular2 nvarchar(250) null,
  EmailEmpresarial nvarchar(250) null,
  EmailPersonal nvarchar(250) null,
  Twitter nvarchar(250) null,
  Facebook nvarchar(250) null,
  Cargo nvarchar(250) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[ConceptosContables] (
  Id int identity(1,1) not null primary key,
  Codigo nvarchar(50) null,
  Nombre nvarchar(250) null,
  IdCuenta int null,
  Activo bit null default 1,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Servicios] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  Codigo nvarchar(50) null,
  Nombre nvarchar(250) null,
  Observaciones nvarchar(max) null,
  Iva decimal(18,2) null,
  Utilidad decimal(18,2) null,
  PrecioCosto decimal(18,2) null,
  PrecioVenta decimal(18,2) null,
  Activo bit null default 1,
  IdFamiliaServicios int null,
  ImpuestoConsumo decimal(18,2) null,
  DocumentoRequerido bit null,
  PorFecha bit null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Nominas] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  IdEmpleado int null,
  Numero nvarchar(50) null,
  IdPeriodoPago int null,
  IdTipoTrabajador int null,
  IdSubTipoTrabajador int null,
  PensionAltoRiesgo bit null,
  SalarioIntegral bit null,
  IdTipoContrato int null,
  SalarioBasico decimal(18,2) null,
  FechaAdmision datetime null,
  FechaInicio datetime null,
  FechaFin datetime null,
  DiasPeriodo int null,
  FechaEmision datetime null,
  IdFormaPagoSoenac int null,
  IdMedioPago int null,
  Banco nvarchar(250) null,
  IdTipoCuentaBanco int null,
  NumeroCuentaBanco nvarchar(50) null,
  FechaPago datetime null,
  DiasTrabajadosPeriodo int null,
  SalarioPeriodo decimal(18,2) null,
  AuxilioTransporte decimal(18,2) null,
  VacacionesComunesCantidadDias int null,
  VacacionesComunesPago decimal(18,2) null,
  VacacionesCompensadasCantidadDias decimal(18,2) null,
  VacacionesCompensadasPago decimal(18,2) null,
  DiasCalculoPrima int null,
  PagoPrima decimal(18,2) null,
  PagoCesantias decimal(18,2) null,
  PorcentajeInteresCesantias decimal(18,2) null,
  PagoInteresCesantias decimal(18,2) null,
  PorcentajeSalud decimal(18,2) null,
  PagoSalud decimal(18,2) null,
  PorcentajePension decimal(18,2) null,
  PagoPension decimal(18,2) null,
  Redondeo decimal(18,2) null,
  TotalDevengado decimal(18,2) null,
  TotalDeducido decimal(18,2) null,
  TotalDocumento decimal(18,2) null,
  IdTipoDocumento int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate(),
  IdDocumentoAjustado int null,
  is_valid bit null,
  is_restored bit null,
  algorithm nvarchar(250) null,
  class nvarchar(50) null,
  number nvarchar(50) null,
  uuid nvarchar(250) null,
  issue_date datetime null,
  expedition_date datetime null,
  zip_key nvarchar(max) null,
  status_code nvarchar(50) null,
  status_description nvarchar(250) null,
  status_message nvarchar(max) null,
  mail_sending_message nvarchar(max) null,
  xml_name nvarchar(max) null,
  zip_name nvarchar(max) null,
  signature nvarchar(max) null,
  qr_code nvarchar(max) null,
  qr_data nvarchar(max) null,
  qr_link nvarchar(max) null,
  pdf_download_link nvarchar(max) null,
  xml_base64_bytes nvarchar(max) null,
  application_response_base64_bytes nvarchar(max) null,
  attached_document_base64_bytes nvarchar(max) null,
  pdf_base64_bytes nvarchar(max) null,
  zip_base64_bytes nvarchar(max) null,
  type_environment_id int null,
  JsonSoenac nvarchar(max) null,
  RespuestaSoenac nvarchar(max) null,
  errors_messages_1 nvarchar(max) null,
  errors_messages_2 nvarchar(max) null,
  errors_messages_3 nvarchar(max) null
)
GO

CREATE TABLE [dbo].[CEDetalle] (
  Id int identity(1,1) not null primary key,
  IdCE int null,
  IdCuenta int null,
  IdConceptoContable int null,
  Concepto nvarchar(max) null,
  Valor decimal(18,2) null,
  IdFactura int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Bodegas] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  Nombre nvarchar(250) null,
  Direccion nvarchar(max) null,
  IdCiudad int null,
  TelFijo nvarchar(250) null,
  TelCelular nvarchar(250) null,
  IdEmpleadoAdmor int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[TiposContrato] (
  Id int identity(1,1) not null primary key,
  Nombre nvarchar(250) null,
  Prestaciones bit null,
  FechaFinConocida bit null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Empleados] (
  Id int identity(1,1) not null primary key,
  IdEmpresa int null,
  IdTipoIdentidad int null,
  NumIdentidad nvarchar(250) null,
  Nombres nvarchar(250) null,
  ApellidoPrimero nvarchar(250) null,
  ApellidoSegundo nvarchar(250) null,
  FechaNacimiento datetime null,
  Sexo nvarchar(250) null,
  IdEstadoCivil int null,
  GrupoSanguineo nvarchar(250) null,
  Rh nvarchar(250) null,
  TelCasa nvarchar(250) null,
  IdCiudadCasa int null,
  DirCasa nvarchar(250) null,
  EmailEmpresarial nvarchar(250) null,
  TelCelular1 nvarchar(250) null,
  TelCelular2 nvarchar(250) null,
  TallaPantalon nvarchar(250) null,
  TallaCamisa nvarchar(250) null,
  TallaCalzado nvarchar(250) null,
  NombreEmergencia nvarchar(250) null,
  TelEmergencia nvarchar(250) null,
  HojaVida nvarchar(max) null,
  Foto nvarchar(max) null,
  Sigla nvarchar(250) null,
  Activo bit null default 1,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[DispositivosFacturacion] (
  Id int identity(1,1) not null primary key,
  NombreLogico nvarchar(250) null,
  Serial nvarchar(250) null,
  EstablecimientoComercial nvarchar(250) null,
  UbicacionEnEstablecimientoComercial nvarchar(250) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate(),
  PuertoComBalanza nvarchar(50) null,
  TipoLecturaBalanza nvarchar(50) null
)
GO

CREATE TABLE [dbo].[Cotizaciones] (
  Id int identity(1,1) not null primary key,
  IdTipo int null,
  IdEmpresa int null,
  Numero nvarchar(50) null,
  Fecha datetime null,
  FechaVigencia datetime null,
  IdCliente int null,
  TotalBruto decimal(18,2) null,
  TotalDescuento decimal(18,2) null,
  TotalIva decimal(18,2) null,
  ReteIva decimal(18,2) null,
  ReteIca decimal(18,2) null,
  ReteRenta decimal(18,2) null,
  Ajuste decimal(18,2) null,
  PorAdministracion decimal(18,2) null,
  Administracion decimal(18,2) null,
  PorImprevistos decimal(18,2) null,
  Imprevistos decimal(18,2) null,
  PorUtilidad decimal(18,2) null,
  Utilidad decimal(18,2) null,
  PorIvaAiu decimal(18,2) null,
  IvaAiu decimal(18,2) null,
  TotalNeto decimal(18,2) null,
  Observaciones nvarchar(max) null,
  IdEmpleadoElaboro int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[MenuItems] (
  Id int identity(1,1) not null primary key,
  Texto nvarchar(250) null,
  Valor nvarchar(250) null,
  ImageUrl nvarchar(250) null,
  NavigateUrl nvarchar(250) null,
  Target nvarchar(250) null,
  IdPadre int null,
  Nivel int null,
  Orden int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Usuarios] (
  Id int identity(1,1) not null primary key,
  IdEmpleado int null,
  Nombres nvarchar(250) null,
  Apellidos nvarchar(250) null,
  Email nvarchar(250) null,
  Usuario nvarchar(50) null,
  Contrasena nvarchar(250) null,
  Activo bit null default 1,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate(),
  Propietario bit null default 0
)
GO

CREATE TABLE [dbo].[ValoresXTabla] (
  Id int identity(1,1) not null primary key,
  IdTabla int null,
  IdEmpresa int null,
  Valor nvarchar(250) null,
  Activo bit null default 1,
  Descripcion nvarchar(max) null,
  Orden int null,
  IdEmpleadoInserto int null,
  FechaInserto datetime null default getdate(),
  IdEmpleadoModifico int null,
  FechaModifico datetime null default getdate(),
  CodigoActualFamilia int null
)
GO

CREATE TABLE [dbo].[Quavovel_Motos] (
  Id int identity(1,1) not null primary key,
  IdCliente int null,
  IdMarca int null,
  IdReferencia int null,
  Placa nvarchar(250) null,
  Modelo nvarchar(250) null,
  Cilindraje nvarchar(250) null,
  Color nvarchar(250) null,
  NombresPropietario nvarchar(250) null,
  KilometrajeActual decimal(18,2) null,
  KilometrajeDiario decimal(18,2) null,
  FechaVencimientoSeguro datetime null,
  FechaVencimientoGases datetime null,
  FechaVencimientoTodoRiesgo datetime null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[FacturasVentaDetalle] (
  Id int identity(1,1) not null primary key,
  IdFacturaVenta int null,
  IdTipoItem int null,
  IdProducto int null,
  IdServicio int null,
  Cantidad decimal(18,2) not null,
  ValorUnitario decimal(18,2) null,
  ValorBruto decimal(18,2) null,
  PorDescuento decimal(18,2) null,
  ValorDescuento decimal(18,2) null,
  PorIva decimal(18,2) null,
  ValorIva decimal(18,2) null,
  ValorNeto decimal(18,2) null,
  IdQuavovel_Motos int null,
  IdContactosCliente int null,
  PorImpuestoConsumo decimal(18,2) null,
  ValorImpuestoConsumo decimal(18,2) null,
  IdTipoImpuestoSaludable int null,
  PorcentajeImpuestoSaludable decimal(18,2) null,
  ValorImpuestoSaludable decimal(18,2) null,
  NumDocumentoRequerido nvarchar(250) null,
  FechaProductoServicio datetime null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[ContratosEmpleado] (
  Id int identity(1,1) not null primary key,
  IdTipoContrato int null,
  IdEmpleado int null,
  Nombre nvarchar(250) null,
  IdCargo int null,
  FechaInicio datetime null,
  FechaFin datetime null,
  ValorContrato decimal(18,2) null,
  ValorMensual decimal(18,2) null,
  Codigo nvarchar(50) null,
  Contrato nvarchar(max) null,
  PrimaLiquidada decimal(18,2) null,
  VacacionesLiquidadas decimal(18,2) null,
  Cesantias decimal(18,2) null,
  IntCesantias decimal(18,2) null,
  FechaLiquidacion datetime null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Quavovel_PlantillasMail] (
  Id int identity(1,1) not null primary key,
  Nombre nvarchar(250) null,
  Asunto nvarchar(250) null,
  Cuerpo nvarchar(max) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[Empresas] (
  Id int identity(1,1) not null primary key,
  IdClienteNube int null,
  IdTipoIdentidad int null,
  NumIdentidad nvarchar(50) null,
  NombreComercial nvarchar(250) null,
  RazonSocial nvarchar(250) null,
  Telefono nvarchar(250) null,
  Direccion nvarchar(250) null,
  IdCiudad int null,
  IdRegimenTributario int null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

CREATE TABLE [dbo].[TablaRetenciones] (
  Id int identity(1,1) not null primary key,
  IdTipo int null,
  Concepto nvarchar(250) null,
  Base decimal(18,2) null,
  Porcentaje decimal(6,3) null,
  IdUsuarioInserto int null,
  FechaInserto datetime null default getdate(),
  IdUsuarioModifico int null,
  FechaModifico datetime null default getdate()
)
GO

-- ---------------------------------------------------------------------------
-- Funciones
-- ---------------------------------------------------------------------------
CREATE FUNCTION [dbo].[fn_Enumeradores](@Tabla nvarchar(100), @Nombre nvarchar(100))
RETURNS int
AS
BEGIN
  declare @Return int
  if @Tabla = 'TiposDocumentoIdentidad'
  begin
    if @Nombre = 'NIT' set @Return = 1
    if @Nombre = 'CC' set @Return = 2
    if @Nombre = 'CE' set @Return = 3
    if @Nombre = 'PEP' set @Return = 50001
  end
  return @Return
END
GO

-- ---------------------------------------------------------------------------
-- Inicio de sesión
-- ---------------------------------------------------------------------------
CREATE PROCEDURE [dbo].[ConsultarUsuarios]
  @Id as int = NULL,
  @IdEmpleado as int = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @Email as nvarchar(250) = NULL,
  @Usuario as nvarchar(100) = NULL,
  @Contrasena as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @IdEmpresa as int = NULL,
  @NumIdentidad as nvarchar(50) = NULL,
  @NombreCompleto as nvarchar(250) = NULL,
  @UsuarioExacto as nvarchar(100) = NULL,
  @IdUsuariosNoMostrar as nvarchar(max) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    U.*,
    isnull(U.Nombres, '') + ' ' + isnull(U.Apellidos, '') as NombreCompleto,
    E.IdEmpresa,
    EM.NombreComercial as NombreComercialEmpresa,
    EM.IdClienteNube,
    EM.IdCiudad as IdCiudadEmpresa,
    E.IdCiudadCasa,
    E.NumIdentidad,
    P.IdTipoBusquedaProducto,
    E.Nombres + ' ' + E.ApellidoPrimero + isnull(' ' + E.ApellidoSegundo, '') as NombreCompletoEmpleado
  from Usuarios U
  left join Empleados E on E.Id = U.IdEmpleado
  left join Empresas EM on EM.Id = E.IdEmpresa
  left join ParametrosSistema P on P.IdEmpresa = E.IdEmpresa
  where 1=1
    and (@Id is null or U.Id = @Id)
    and (@IdEmpleado is null or U.IdEmpleado = @IdEmpleado)
    and (@Nombres is null or U.Nombres like '%' + @Nombres + '%')
    and (@Apellidos is null or U.Apellidos like '%' + @Apellidos + '%')
    and (@Email is null or U.Email like '%' + @Email + '%')
    and (@Usuario is null or U.Usuario like '%' + @Usuario + '%')
    and (@Contrasena is null or U.Contrasena = @Contrasena)
    and (@Activo is null or U.Activo = @Activo)
    and (@IdEmpresa is null or E.IdEmpresa = @IdEmpresa)
    and (@NumIdentidad is null or E.NumIdentidad like '%' + @NumIdentidad + '%')
    and (@NombreCompleto is null or isnull(U.Nombres, '') + ' ' + isnull(U.Apellidos, '') like '%' + @NombreCompleto + '%')
    and (@UsuarioExacto is null or U.Usuario = @UsuarioExacto)
    and (@IdUsuariosNoMostrar is null or charindex(',' + convert(varchar(20), U.Id) + ',', ',' + replace(@IdUsuariosNoMostrar, ' ', '') + ',') = 0)
  order by U.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarUsuariosUsuarioRepetidoSinEmpresa]
  @Usuario as nvarchar(100) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select U.* from Usuarios U where U.Usuario = @Usuario
END
GO

CREATE PROCEDURE [dbo].[ConsultarPerfilesXUsuario]
  @Id as int = NULL,
  @IdUsuario as int = NULL,
  @IdPerfil as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select PXU.*, P.Nombre as NombrePerfil, P.IdEmpresa
  from PerfilesXUsuario PXU
  inner join Perfiles P on P.Id = PXU.IdPerfil
  where (@Id is null or PXU.Id = @Id)
    and (@IdUsuario is null or PXU.IdUsuario = @IdUsuario)
    and (@IdPerfil is null or PXU.IdPerfil = @IdPerfil)
  order by PXU.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarPerfilesNombreRepetidoSinEmpresa]
  @IdEmpresa as int = NULL,
  @Nombre as nvarchar(250) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select P.* from Perfiles P
  where P.Nombre = @Nombre and (@IdEmpresa is null or isnull(P.IdEmpresa, 0) <> @IdEmpresa)
END
GO

-- ---------------------------------------------------------------------------
-- Consecutivos
-- ---------------------------------------------------------------------------
CREATE PROCEDURE [dbo].[ConsultarCEProximoNum]
  @IdEmpresa as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select max(convert(int, Numero)) + 1 as ProximoNumero
  from CE
  where (@IdEmpresa is null or IdEmpresa = @IdEmpresa)
  having count(*) > 0
END
GO

CREATE PROCEDURE [dbo].[ConsultarCIProximoNum]
  @IdEmpresa as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select max(convert(int, Numero)) + 1 as ProximoNumero
  from CI
  where (@IdEmpresa is null or IdEmpresa = @IdEmpresa)
  having count(*) > 0
END
GO

CREATE PROCEDURE [dbo].[ConsultarCotizacionesProximoNum]
  @IdEmpresa as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select max(convert(int, Numero)) + 1 as ProximoNumero
  from Cotizaciones
  where (@IdEmpresa is null or IdEmpresa = @IdEmpresa)
  having count(*) > 0
END
GO

CREATE PROCEDURE [dbo].[ConsultarMovimientosProximoCon]
  @IdEmpresa as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select max(IdConMovimientos) + 1 as ProximoCon
  from Movimientos
  where (@IdEmpresa is null or IdEmpresa = @IdEmpresa)
  having count(*) > 0
END
GO

CREATE PROCEDURE [dbo].[ConsultarNotasCreditoProximoNum]
AS
BEGIN
  SET NOCOUNT ON;
  select max(convert(int, Numero)) + 1 as ProximoNumero
  from NotasCredito
  having count(*) > 0
END
GO

CREATE PROCEDURE [dbo].[ConsultarNotasDebitoProximoNum]
AS
BEGIN
  SET NOCOUNT ON;
  select max(convert(int, Numero)) + 1 as ProximoNumero
  from NotasDebito
  having count(*) > 0
END
GO

CREATE PROCEDURE [dbo].[ConsultarValesProximoNum]
AS
BEGIN
  SET NOCOUNT ON;
  select max(convert(int, Numero)) + 1 as ProximoNumero
  from Vales
  having count(*) > 0
END
GO

CREATE PROCEDURE [dbo].[ModificarResolucionesFacturaVentaNumeroActual]
  @Id as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ResolucionesFacturaVenta
  set NumeroActual = NumeroActual + 1, FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarResolucionesFacturaVentaNumeroActualDisminuir]
  @Id as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ResolucionesFacturaVenta
  set NumeroActual = NumeroActual - 1, FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarParametrosSistemaNumeroFactura]
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ParametrosSistema
  set NumeroFacturaCompraActual = isnull(NumeroFacturaCompraActual, 0) + 1,
      IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
END
GO

-- ---------------------------------------------------------------------------
-- Facturas de venta
-- ---------------------------------------------------------------------------
CREATE PROCEDURE [dbo].[ModificarFacturasVentaFacturaFEOK]
  @Id as int = NULL,
  @IdUsuarioModifico as int = NULL,
  @IdResolucion as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @Usuario as int = NULL,
  @Resolucion as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasVenta
  set IdResolucion = isnull(@IdResolucion, @Resolucion),
      Numero = @Numero,
      IdUsuarioModifico = isnull(@IdUsuarioModifico, @Usuario),
      FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[AnularFacturaVenta]
  @Id as int = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasVenta set Anulado = 1, IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[AnularApartado]
  @Id as int = NULL,
  @Anulado as bit = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasVenta set Anulado = isnull(@Anulado, 1), IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[AnularCIXIdFactura]
  @IdFacturaVenta as int = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CI set Anulado = 1, IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where IdFactura = @IdFacturaVenta
END
GO

CREATE PROCEDURE [dbo].[AnularCIXIdVale]
  @IdVale as int = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CI set Anulado = 1, IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where IdVale = @IdVale
END
GO

CREATE PROCEDURE [dbo].[AnularCEXIdFactura]
  @IdFacturaCompra as int = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CE set Anulado = 1, IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where IdFactura = @IdFacturaCompra
END
GO

CREATE PROCEDURE [dbo].[AnularNotaCredito]
  @Id as int = NULL,
  @Anulado as bit = NULL,
  @IdFacturaVenta as int = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update NotasCredito set Anulado = isnull(@Anulado, 1), IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[AnularNotaDebito]
  @Id as int = NULL,
  @Anulado as bit = NULL,
  @IdFacturaVenta as int = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update NotasDebito set Anulado = isnull(@Anulado, 1), IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[AnularFacturaCompra]
  @Id as int = NULL,
  @Anulado as bit = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasCompra set Anulado = isnull(@Anulado, 1), IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarFacturasVentaContadoCI]
  @IdCI as int = NULL,
  @Efectivo as decimal(18,2) = NULL,
  @TCredito as decimal(18,2) = NULL,
  @TDebito as decimal(18,2) = NULL,
  @Total as decimal(18,2) = NULL,
  @ValorCheque as decimal(18,2) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CI
  set Efectivo = @Efectivo, TCredito = @TCredito, TDebito = @TDebito, ValorCheque = @ValorCheque,
      Total = isnull(@Total, Total), IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where Id = @IdCI
END
GO

CREATE PROCEDURE [dbo].[ModificarCIFacturaApartado]
  @IdFactura as int = NULL,
  @IdFacturaApartado as int = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CI set IdFactura = @IdFactura, IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where IdFactura = @IdFacturaApartado
END
GO

CREATE PROCEDURE [dbo].[ModificarCIFacturaVentaContado]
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
  update CI
  set FechaModifico = getdate(),
      ValorCheque = @ValorCheque, Efectivo = @Efectivo, TDebito = @TDebito, TCredito = @TCredito, TBonos = @TBonos,
      VisaCredito = @VisaCredito, CuentaCuatro = @CuentaCuatro, CuentaDos = @CuentaDos, CuentaUno = @CuentaUno,
      FalabellaCredito = @FalabellaCredito, FalabellaDebito = @FalabellaDebito, Nequi = @Nequi, CuentaTres = @CuentaTres,
      DaviPlata = @DaviPlata, CodensaCredito = @CodensaCredito, CuentaCinco = @CuentaCinco, BonosSodexho = @BonosSodexho,
      BonosBigPass = @BonosBigPass, BonosRegalo = @BonosRegalo,
      Total = isnull(@Total, Total), TotalBase = isnull(@TotalBase, TotalBase), TotalIva = isnull(@TotalIva, TotalIva),
      IdUsuarioModifico = isnull(@IdUsuarioModifico, IdUsuarioModifico)
  where IdFactura = @IdFactura
END
GO

CREATE PROCEDURE [dbo].[ModificarCIDetalleFacturaVentaContado]
  @Valor as decimal(18,2) = NULL,
  @Base as decimal(18,2) = NULL,
  @Iva as decimal(18,2) = NULL,
  @IdFactura as int = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CIDetalle
  set FechaModifico = getdate(),
      Valor = isnull(@Valor, Valor), Base = isnull(@Base, Base), Iva = isnull(@Iva, Iva),
      IdUsuarioModifico = isnull(@IdUsuarioModifico, IdUsuarioModifico)
  where IdFactura = @IdFactura
END
GO

CREATE PROCEDURE [dbo].[ModificarCIDesdeModificarVales]
  @IdVale as int = NULL,
  @Efectivo as decimal(18,2) = NULL,
  @Fecha as datetime = NULL,
  @IdRecibidoDe as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Total as decimal(18,2) = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CI
  set Efectivo = isnull(@Efectivo, Efectivo), Fecha = isnull(@Fecha, Fecha), IdRecibidoDe = isnull(@IdRecibidoDe, IdRecibidoDe),
      Observaciones = isnull(@Observaciones, Observaciones), Total = isnull(@Total, Total),
      IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where IdVale = @IdVale
END
GO

CREATE PROCEDURE [dbo].[ModificarCIDetalleDesdeModificarVales]
  @IdCI as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CIDetalle
  set Concepto = isnull(@Concepto, Concepto), Valor = isnull(@Valor, Valor),
      IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where IdCI = @IdCI
END
GO

CREATE PROCEDURE [dbo].[ModificarCEFacturaCompraContado]
  @IdFactura as int = NULL,
  @ValorCheque as decimal(18,2) = NULL,
  @Efectivo as decimal(18,2) = NULL,
  @TDebito as decimal(18,2) = NULL,
  @TCredito as decimal(18,2) = NULL,
  @TBonos as decimal(18,2) = NULL,
  @VisaCredito as decimal(18,2) = NULL,
  @CuentaCuatro as decimal(18,2) = NULL,
  @CuentaDos as decimal(18,2) = NULL,
  @CuentaUno as decimal(18,2) = NULL,
  @FalabellaCredito as decimal(18,2) = NULL,
  @FalabellaDebito as decimal(18,2) = NULL,
  @Nequi as decimal(18,2) = NULL,
  @CuentaTres as decimal(18,2) = NULL,
  @DaviPlata as decimal(18,2) = NULL,
  @CodensaCredito as decimal(18,2) = NULL,
  @CuentaCinco as decimal(18,2) = NULL,
  @BonosSodexho as decimal(18,2) = NULL,
  @BonosBigPass as decimal(18,2) = NULL,
  @BonosRegalo as decimal(18,2) = NULL,
  @Total as decimal(18,2) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Fecha as datetime = NULL,
  @IdPagadoA as int = NULL,
  @IdProyecto as int = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CE
  set ValorCheque = @ValorCheque, Efectivo = @Efectivo, TDebito = @TDebito, TCredito = @TCredito, TBonos = @TBonos,
      VisaCredito = @VisaCredito, CuentaCuatro = @CuentaCuatro, CuentaDos = @CuentaDos, CuentaUno = @CuentaUno,
      FalabellaCredito = @FalabellaCredito, FalabellaDebito = @FalabellaDebito, Nequi = @Nequi, CuentaTres = @CuentaTres,
      DaviPlata = @DaviPlata, CodensaCredito = @CodensaCredito, CuentaCinco = @CuentaCinco, BonosSodexho = @BonosSodexho,
      BonosBigPass = @BonosBigPass, BonosRegalo = @BonosRegalo,
      Total = isnull(@Total, Total), Observaciones = isnull(@Observaciones, Observaciones), Fecha = isnull(@Fecha, Fecha),
      IdPagadoA = isnull(@IdPagadoA, IdPagadoA), IdProyecto = isnull(@IdProyecto, IdProyecto), IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where IdFactura = @IdFactura and InicialFactura = 1
END
GO

CREATE PROCEDURE [dbo].[ModificarCEDetalleFacturaCompraContado]
  @IdFactura as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CEDetalle
  set Concepto = isnull(@Concepto, Concepto), Valor = isnull(@Valor, Valor),
      IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where IdCE in (select Id from CE where IdFactura = @IdFactura and InicialFactura = 1)
END
GO

-- ---------------------------------------------------------------------------
-- Detalle de facturas de venta
-- ---------------------------------------------------------------------------
CREATE PROCEDURE [dbo].[ConsultarFacturasVentaDetalle]
  @Id as int = NULL,
  @IdFacturaVenta as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdServicio as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorBruto as decimal(18,2) = NULL,
  @PorDescuento as decimal(18,2) = NULL,
  @ValorDescuento as decimal(18,2) = NULL,
  @PorIva as decimal(18,2) = NULL,
  @ValorIva as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdQuavovel_Motos as int = NULL,
  @IdContactosCliente as int = NULL,
  @PorImpuestoConsumo as decimal(18,2) = NULL,
  @ValorImpuestoConsumo as decimal(18,2) = NULL,
  @NumDocumentoRequerido as nvarchar(250) = NULL,
  @FechaProductoServicio as datetime = NULL,
  @IdCliente as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @Top as int = NULL,
  @Anulado as bit = NULL,
  @OrdenarProductosPor as nvarchar(50) = NULL,
  @IdFamiliaProducto as int = NULL,
  @IdMarca as int = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  if @Top is null set @Top = 2147483647
  select top (@Top)
    FVD.Id,
    FVD.IdFacturaVenta,
    F.Numero,
    case when F.IdResolucion=7 then 'APA: '+F.Numero when F.IdResolucion=8 then 'OTR: '+F.Numero when F.IdResolucion=2 then 'FVI: '+F.Numero when F.IdResolucion=101 then 'COT: '+F.Numero when F.IdResolucion=1101 then 'MAN: '+F.Numero else 'FV: '+F.Numero end as NumeroFacturaListado,
    F.Fecha as FechaFactura,
    FVD.IdTipoItem,
    case when FVD.IdTipoItem=1 then 'PRODUCTO' else 'SERVICIO' end as TipoItem,
    FVD.IdProducto,
    P.Codigo as CodigoProducto,
    P.Nombre as Producto,
    P.Referencia,
    P.Talla as TallaProducto,
    UN.Valor as Unidad,
    FVD.IdServicio,
    S.Codigo as CodigoServicio,
    S.Nombre as Servicio,
    case when FVD.IdTipoItem=1 then P.Codigo else S.Codigo end as CodigoProductoServicio,
    case when FVD.IdTipoItem=1 then P.Nombre else S.Nombre end as ProductoServicio,
    FVD.Cantidad,
    FVD.ValorUnitario,
    FVD.ValorBruto,
    FVD.PorDescuento,
    FVD.ValorDescuento,
    FVD.PorIva,
    FVD.ValorIva,
    FVD.PorImpuestoConsumo,
    FVD.ValorImpuestoConsumo,
    FVD.IdTipoImpuestoSaludable,
    TIS.Valor as TipoImpuestoSaludable,
    FVD.PorcentajeImpuestoSaludable,
    case when FVD.PorcentajeImpuestoSaludable is null then null else convert(varchar(20), FVD.PorcentajeImpuestoSaludable) + '%' end as ImpuestoSaludableUnitarioConSigno,
    FVD.ValorImpuestoSaludable,
    FVD.ValorNeto,
    case when FVD.Cantidad = 0 then 0 else round(FVD.ValorNeto / FVD.Cantidad, 3) end as ValorUnitarioNeto,
    FVD.IdQuavovel_Motos,
    QM.Placa as PlacaMoto,
    FVD.IdContactosCliente,
    isnull(CC.Nombres, '') + ' ' + isnull(CC.Apellidos, '') as NombreCompletoContactosCliente,
    FVD.NumDocumentoRequerido,
    FVD.FechaProductoServicio,
    F.Od_Esf, F.Od_Cil, F.Od_Eje, F.Od_Add, F.Od_Dp, F.Od_Alt,
    F.Oi_Esf, F.Oi_Cil, F.Oi_Eje, F.Oi_Add, F.Oi_Dp, F.Oi_Alt,
    FVD.IdUsuarioInserto,
    FVD.FechaInserto,
    FVD.IdUsuarioModifico,
    FVD.FechaModifico
  from FacturasVentaDetalle FVD
  inner join FacturasVenta F on F.Id = FVD.IdFacturaVenta
  left join Productos P on P.Id = FVD.IdProducto
  left join Servicios S on S.Id = FVD.IdServicio
  left join ValoresXTabla UN on UN.Id = P.IdUnidad
  left join ValoresXTabla TIS on TIS.Id = FVD.IdTipoImpuestoSaludable
  left join Quavovel_Motos QM on QM.Id = FVD.IdQuavovel_Motos
  left join ContactosCliente CC on CC.Id = FVD.IdContactosCliente
  where 1=1
    and (@Id is null or FVD.Id = @Id)
    and (@IdFacturaVenta is null or FVD.IdFacturaVenta = @IdFacturaVenta)
    and (@IdTipoItem is null or FVD.IdTipoItem = @IdTipoItem)
    and (@IdProducto is null or FVD.IdProducto = @IdProducto)
    and (@IdServicio is null or FVD.IdServicio = @IdServicio)
    and (@IdQuavovel_Motos is null or FVD.IdQuavovel_Motos = @IdQuavovel_Motos)
    and (@IdContactosCliente is null or FVD.IdContactosCliente = @IdContactosCliente)
    and (@IdCliente is null or F.IdCliente = @IdCliente)
    and (@Anulado is null or F.Anulado = @Anulado)
    and (@IdFamiliaProducto is null or P.IdFamiliaProducto = @IdFamiliaProducto)
    and (@IdMarca is null or P.IdMarca = @IdMarca)
    and (@FechaInicial is null or F.Fecha >= @FechaInicial)
    and (@FechaFinal is null or F.Fecha < dateadd(day, 1, @FechaFinal))
  order by case when @OrdenarProductosPor = 'F.Id Desc' then -F.Id else 0 end, FVD.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasVentaDetalleXMailCliente]
  @EmailCliente as nvarchar(250) = NULL,
  @IdCliente as int = NULL,
  @IdQuavovel_Motos as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select FVD.*, F.Numero, F.Fecha as FechaFactura, P.Nombre as Producto, S.Nombre as Servicio
  from FacturasVentaDetalle FVD
  inner join FacturasVenta F on F.Id = FVD.IdFacturaVenta
  inner join Clientes CL on CL.Id = F.IdCliente
  left join Productos P on P.Id = FVD.IdProducto
  left join Servicios S on S.Id = FVD.IdServicio
  where (@EmailCliente is null or CL.Email = @EmailCliente)
    and (@IdCliente is null or F.IdCliente = @IdCliente)
    and (@IdQuavovel_Motos is null or FVD.IdQuavovel_Motos = @IdQuavovel_Motos)
    and F.Anulado = 0
  order by FVD.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasVentaPDFBase64FE]
  @Id as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select F.Id, F.PDFBase64FE as PdfBase64FE from FacturasVenta F where F.Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasVentaCoincideBorradorSoenacDian]
  @Fecha as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select F.Id, F.Numero, F.IdResolucion, F.Fecha, F.status_code, F.uuid, F.JsonSoenac, F.RespuestaSoenac
  from FacturasVenta F
  where F.IdResolucion = 10104 and (@Fecha is null or F.Fecha >= @Fecha)
  order by F.Id
END
GO

-- ---------------------------------------------------------------------------
-- Productos e inventario
-- ---------------------------------------------------------------------------
CREATE PROCEDURE [dbo].[ModificarProductoSaldoActualTodos]
AS
BEGIN
  SET NOCOUNT ON;
  update Productos
  set SaldoActual = isnull((select sum(case when M.Tipo = 'ENTRADA' then M.Cantidad else -M.Cantidad end)
                            from vw_MovimientosInventario M where M.IdProducto = Productos.Id), 0),
      FechaModifico = getdate()
  where Activo = 1
END
GO

CREATE PROCEDURE [dbo].[ModificarProductoCalculaPCompra]
  @Id as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Productos
  set PrecioCompra = isnull((select top 1 D.ValorUnitario from FacturasCompraDetalle D where D.IdProducto = @Id order by D.Id desc), PrecioCompra),
      FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarProductosReiniciarInv]
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Productos set Ajustado = 0, IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
END
GO

CREATE PROCEDURE [dbo].[ConsultarProveedoresXProducto]
  @Id as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select PV.*, PXP.Id as IdProductosXProveedor
  from ProductosXProveedor PXP
  inner join Proveedores PV on PV.Id = PXP.IdProveedor
  where PXP.IdProducto = @Id
  order by PV.NombreComercial
END
GO

CREATE PROCEDURE [dbo].[ConsultarProductosReporteInventario]
  @IdsProductos as nvarchar(max) = NULL,
  @FechaHasta as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select P.Id, P.Codigo, P.Nombre, P.Referencia, P.PrecioCompra, P.PrecioVenta,
    isnull((select sum(case when M.Tipo = 'ENTRADA' then M.Cantidad else -M.Cantidad end) from vw_MovimientosInventario M
            where M.IdProducto = P.Id and (@FechaHasta is null or M.Fecha < dateadd(day, 1, @FechaHasta))), 0) as SaldoActual
  from Productos P
  where (@IdsProductos is null or charindex(',' + convert(varchar(20), P.Id) + ',', ',' + replace(@IdsProductos, ' ', '') + ',') > 0)
  order by P.Nombre
END
GO

-- ---------------------------------------------------------------------------
-- Otros
-- ---------------------------------------------------------------------------
CREATE PROCEDURE [dbo].[ModificarUsuariosActivarXEmpleado]
  @IdEmpleado as int = NULL,
  @Activo as bit = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Usuarios set Activo = @Activo, IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where IdEmpleado = @IdEmpleado
END
GO

CREATE PROCEDURE [dbo].[ModificarClientesXRutaReordenar]
  @IdRuta as int = NULL,
  @Orden as int = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ClientesXRuta set Orden = Orden + 1, IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where IdRuta = @IdRuta and Orden >= @Orden
END
GO

CREATE PROCEDURE [dbo].[ModificarQuavovel_ClientesRegistradosContrasena]
  @Email as nvarchar(250) = NULL,
  @Contrasena as nvarchar(250) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Quavovel_ClientesRegistrados set Contrasena = @Contrasena, IdUsuarioModifico = @IdUsuarioModifico, FechaModifico = getdate()
  where Email = @Email
END
GO

CREATE PROCEDURE [dbo].[ModificarValoresXTablaCodigoActualFamilia]
  @Id as int = NULL,
  @CodigoActualFamilia as int = NULL,
  @IdEmpleadoModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ValoresXTabla set CodigoActualFamilia = @CodigoActualFamilia, IdEmpleadoModifico = @IdEmpleadoModifico, FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarVersionSistema]
AS
BEGIN
  SET NOCOUNT ON;
  select top 1 V.* from Versiones V order by V.Id desc
END
GO

CREATE PROCEDURE [dbo].[ConsultarApartadosCantidadValor]
  @IdCliente as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select count(*) as Cantidad, isnull(sum(F.TotalNeto), 0) as Valor
  from FacturasVenta F
  where F.IdResolucion = 7 and F.Anulado = 0 and F.IdFacturaApartado is null
    and (@IdCliente is null or F.IdCliente = @IdCliente)
END
GO

CREATE PROCEDURE [dbo].[ConsultarValesCantidadValor]
  @IdCliente as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select count(*) as Cantidad, isnull(sum(V.Valor - isnull(V.ValorUsado, 0)), 0) as Valor
  from Vales V
  where V.Anulado = 0 and V.IdFacturaVentaUsado is null
    and (@IdCliente is null or V.IdCliente = @IdCliente)
END
GO

-- ---------------------------------------------------------------------------
-- Impresión de la factura de venta (una fila por línea de detalle)
-- ---------------------------------------------------------------------------
CREATE PROCEDURE [dbo].[ConsultarFacturasVentaReporte]
  @Id as int = NULL,
  @CopiaFactura as bit = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    FV.Id,
    FV.IdEmpresa,
    EM.NombreComercial as NombreComercialEmpresa,
    EM.RazonSocial as RazonSocialEmpresa,
    CE.Mpio as CiudadEmpresa,
    TIE.Valor as TipoIdentidadEmpresa,
    EM.NumIdentidad as NumIdentidadEmpresa,
    EM.Telefono,
    EM.Direccion,
    FV.IdProyecto,
    FV.Numero,
    FV.IdResolucion,
    R.Resolucion,
    R.Tipo as TipoResolucion,
    FV.Fecha,
    FV.IdFormaPago,
    case when FV.IdFormaPago=1 then 'CONTADO' when FV.IdFormaPago=2 then 'CRÉDITO' else '' end as FormaPago,
    FV.FechaVencimiento,
    FV.IdCliente,
    TIC.Valor as TipoIdentidadCliente,
    CL.NumeroDocumentoIdentidad as NumIdentidadCliente,
    CL.NumeroDocumentoIdentidad as NumeroDocumentoIdentidadCliente,
    ltrim(rtrim(case when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','NIT') then CL.NumeroDocumentoIdentidad+'-'+CL.DigitoVerificacionDocumentoIdentidad
      when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','CC') then CL.NumeroDocumentoIdentidad end)) as NumeroDocumentoIdentidadCompleto,
    CL.NombreComercial as NombreComercialCliente,
    CL.RazonSocial as RazonSocialCliente,
    isnull(CL.RazonSocial, '') + case when CL.NombreComercial is null then '' else ' - ' + CL.NombreComercial end + isnull(CL.Nombres, '') + case when CL.Apellidos is null then '' else ' ' + CL.Apellidos end as NombresApellidosNombreComercialRazonSocial,
    CL.Direccion as DireccionCliente,
    CL.Telefono as TelefonoCliente,
    CL.Email as EmailCliente,
    CL.PaginaWeb as PaginaWebCliente,
    CC.Mpio as CiudadCliente,
    CC.Depto as DeptoCliente,
    FV.TotalBruto,
    FV.TotalDescuento,
    FV.TotalIva,
    FV.ReteIva,
    FV.ReteIca,
    FV.ReteRenta,
    FV.Ajuste,
    FV.TotalNeto,
    FV.Observaciones,
    FV.Anulado,
    FV.IdEmpleadoElaboro,
    E.Nombres + ' ' + E.ApellidoPrimero + isnull(' ' + E.ApellidoSegundo, '') as EmpleadoElaboro,
    E.TelCelular1 as TelCelular1EmpleadoElaboro,
    FV.IdUsuarioInserto,
    FV.FechaInserto,
    FV.IdUsuarioModifico,
    FV.FechaModifico,
    FVD.Id as IdDetalleFacturaVenta,
    FVD.IdFacturaVenta,
    FVD.IdProducto,
    FVD.IdTipoItem,
    FVD.IdServicio,
    case when FVD.IdTipoItem=1 then P.Codigo else S.Codigo end as CodigoProducto,
    case when FVD.IdTipoItem=1 then P.Nombre else S.Nombre end as Producto,
    case when FVD.IdTipoItem=1 then P.Iva else S.Iva end as IvaProducto,
    P.Talla,
    P.Referencia as ReferenciaProducto,
    MA.Valor as Marca,
    FVD.Cantidad,
    FVD.ValorUnitario,
    FVD.ValorBruto,
    FVD.PorDescuento,
    FVD.ValorDescuento,
    FVD.PorIva,
    FVD.ValorIva,
    FVD.ValorNeto,
    FVD.PorImpuestoConsumo,
    FVD.ValorImpuestoConsumo,
    FVD.NumDocumentoRequerido,
    case when FVD.PorIva = 0 then FVD.ValorUnitario else round(FVD.ValorUnitario / (1 + FVD.PorIva / 100), 2) end as ValorUnitarioSinIva,
    case when FVD.PorIva = 0 then FVD.ValorBruto else round(FVD.ValorBruto / (1 + FVD.PorIva / 100), 2) end as ValorBrutoSinIva,
    FVD.ValorBruto - FVD.ValorDescuento - FVD.ValorIva - isnull(FVD.ValorImpuestoConsumo, 0) as ValorBrutoSinDescuentoSinIvaSinConsumo,
    (select isnull(sum(D.ValorBruto - D.ValorDescuento), 0) from FacturasVentaDetalle D where D.IdFacturaVenta = FV.Id and D.PorIva = 0) as TotalExcento,
    (select isnull(sum(D.ValorBruto - D.ValorDescuento), 0) from FacturasVentaDetalle D where D.IdFacturaVenta = FV.Id and D.PorIva = 5) as TotalGravado5,
    (select isnull(sum(D.ValorBruto - D.ValorDescuento), 0) from FacturasVentaDetalle D where D.IdFacturaVenta = FV.Id and D.PorIva = 16) as TotalGravado16,
    (select isnull(sum(D.ValorBruto - D.ValorDescuento), 0) from FacturasVentaDetalle D where D.IdFacturaVenta = FV.Id and D.PorIva = 19) as TotalGravado19,
    (select isnull(sum(D.ValorIva), 0) from FacturasVentaDetalle D where D.IdFacturaVenta = FV.Id and D.PorIva = 5) as TotalIva5,
    (select isnull(sum(D.ValorIva), 0) from FacturasVentaDetalle D where D.IdFacturaVenta = FV.Id and D.PorIva = 16) as TotalIva16,
    (select isnull(sum(D.ValorIva), 0) from FacturasVentaDetalle D where D.IdFacturaVenta = FV.Id and D.PorIva = 19) as TotalIva19,
    (select isnull(sum(D.ValorBruto - D.ValorDescuento), 0) from FacturasVentaDetalle D where D.IdFacturaVenta = FV.Id and D.PorImpuestoConsumo = 8) as TotalGravadoImpuestoConsumo8,
    (select isnull(sum(D.ValorImpuestoConsumo), 0) from FacturasVentaDetalle D where D.IdFacturaVenta = FV.Id and D.PorImpuestoConsumo = 8) as TotalImpuestoConsumo8,
    (select isnull(sum(D.ValorImpuestoSaludable), 0) from FacturasVentaDetalle D where D.IdFacturaVenta = FV.Id and D.IdTipoImpuestoSaludable = 60116) as TotalIBUA,
    (select isnull(sum(D.ValorImpuestoSaludable), 0) from FacturasVentaDetalle D where D.IdFacturaVenta = FV.Id and D.IdTipoImpuestoSaludable = 60117) as TotalICUI,
    TIS.Valor as TipoImpuesto,
    FV.DineroRecibido,
    FV.DineroDevuelto,
    PS.MensajeFacturaVenta,
    FV.SerieNumero,
    FV.Som,
    FV.TotalAPagar,
    FV.ComisionBase,
    FV.ComisionIva,
    isnull(@CopiaFactura, 0) as CopiaFactura,
    FV.IvaGeneralUsado,
    FV.Od_Esf, FV.Od_Cil, FV.Od_Eje, FV.Od_Add, FV.Od_Dp, FV.Od_Alt,
    FV.Oi_Esf, FV.Oi_Cil, FV.Oi_Eje, FV.Oi_Add, FV.Oi_Dp, FV.Oi_Alt,
    FV.ImpuestoBolsa,
    FV.expedition_date,
    FV.issue_date,
    FV.uuid,
    FV.QRBase64
  from FacturasVenta FV
  inner join FacturasVentaDetalle FVD on FVD.IdFacturaVenta = FV.Id
  inner join Empresas EM on EM.Id = FV.IdEmpresa
  inner join Clientes CL on CL.Id = FV.IdCliente
  inner join ResolucionesFacturaVenta R on R.Id = FV.IdResolucion
  left join ParametrosSistema PS on PS.IdEmpresa = FV.IdEmpresa
  left join Ciudades CE on CE.Id = EM.IdCiudad
  left join Ciudades CC on CC.Id = CL.IdCiudad
  left join ValoresXTabla TIE on TIE.Id = EM.IdTipoIdentidad
  left join ValoresXTabla TIC on TIC.Id = CL.IdTipoDocumentoIdentidad
  left join Empleados E on E.Id = FV.IdEmpleadoElaboro
  left join Productos P on P.Id = FVD.IdProducto
  left join Servicios S on S.Id = FVD.IdServicio
  left join ValoresXTabla MA on MA.Id = P.IdMarca
  left join ValoresXTabla TIS on TIS.Id = FVD.IdTipoImpuestoSaludable
where 1=1 and FV.Id=@Id
END
GO

-- ---------------------------------------------------------------------------
-- Informe de caja: recaudos por medio de pago (una fila por recibo y medio)
-- ---------------------------------------------------------------------------

CREATE PROCEDURE [dbo].[ConsultarFacturasVentaXMedioPagoXFormaPago]
  @IdResoluciones as nvarchar(max) = NULL,
  @IdUsuarios as nvarchar(max) = NULL,
  @IdFormaPago as int = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select X.* from (
    select CI.Id, FV.Numero, FV.Numero as NumeroFacturaVenta, CL.NombreComercial as NombreComercialCliente, M.MedioPago, case M.N when 1 then CI.Efectivo when 2 then CI.ValorCheque when 3 then CI.TDebito when 4 then CI.TCredito when 5 then CI.TBonos when 6 then CI.VisaCredito when 7 then CI.CuentaUno when 8 then CI.CuentaDos when 9 then CI.CuentaTres when 10 then CI.CuentaCuatro when 11 then CI.CuentaCinco when 12 then CI.FalabellaCredito when 13 then CI.FalabellaDebito when 14 then CI.Nequi when 15 then CI.DaviPlata when 16 then CI.CodensaCredito when 17 then CI.BonosSodexho when 18 then CI.BonosBigPass when 19 then CI.BonosRegalo end as Valor
    from CI inner join FacturasVenta FV on FV.Id = CI.IdFactura inner join Clientes CL on CL.Id = FV.IdCliente
    cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
    where CI.Anulado = 0 and FV.Anulado = 0 and (@FechaInicial is null or CI.Fecha >= @FechaInicial) and (@FechaFinal is null or CI.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdUsuarios is null or charindex(',' + convert(varchar(20), CI.IdUsuarioInserto) + ',', ',' + replace(@IdUsuarios, ' ', '') + ',') > 0) and (@IdResoluciones is null or charindex(',' + convert(varchar(20), FV.IdResolucion) + ',', ',' + replace(@IdResoluciones, ' ', '') + ',') > 0) and (@IdFormaPago is null or FV.IdFormaPago = @IdFormaPago)
  ) X
  where isnull(X.Valor, 0) <> 0
  order by X.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasVentaRecaudoXMedioPago]
  @IdResoluciones as nvarchar(max) = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select X.* from (
    select CI.Id, FV.Numero, FV.Numero as NumeroFacturaVenta, CL.NombreComercial as NombreComercialCliente, M.MedioPago, case M.N when 1 then CI.Efectivo when 2 then CI.ValorCheque when 3 then CI.TDebito when 4 then CI.TCredito when 5 then CI.TBonos when 6 then CI.VisaCredito when 7 then CI.CuentaUno when 8 then CI.CuentaDos when 9 then CI.CuentaTres when 10 then CI.CuentaCuatro when 11 then CI.CuentaCinco when 12 then CI.FalabellaCredito when 13 then CI.FalabellaDebito when 14 then CI.Nequi when 15 then CI.DaviPlata when 16 then CI.CodensaCredito when 17 then CI.BonosSodexho when 18 then CI.BonosBigPass when 19 then CI.BonosRegalo end as Valor
    from CI inner join FacturasVenta FV on FV.Id = CI.IdFactura inner join Clientes CL on CL.Id = FV.IdCliente
    cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
    where CI.Anulado = 0 and FV.Anulado = 0 and (@FechaInicial is null or CI.Fecha >= @FechaInicial) and (@FechaFinal is null or CI.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdResoluciones is null or charindex(',' + convert(varchar(20), FV.IdResolucion) + ',', ',' + replace(@IdResoluciones, ' ', '') + ',') > 0)
  ) X
  where isnull(X.Valor, 0) <> 0
  order by X.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarApartadosXMedioPago]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @IdUsuarios as nvarchar(max) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select X.* from (
    select CI.Id, FV.Numero, FV.Numero as NumeroFacturaVenta, CL.NombreComercial as NombreComercialCliente, M.MedioPago, case M.N when 1 then CI.Efectivo when 2 then CI.ValorCheque when 3 then CI.TDebito when 4 then CI.TCredito when 5 then CI.TBonos when 6 then CI.VisaCredito when 7 then CI.CuentaUno when 8 then CI.CuentaDos when 9 then CI.CuentaTres when 10 then CI.CuentaCuatro when 11 then CI.CuentaCinco when 12 then CI.FalabellaCredito when 13 then CI.FalabellaDebito when 14 then CI.Nequi when 15 then CI.DaviPlata when 16 then CI.CodensaCredito when 17 then CI.BonosSodexho when 18 then CI.BonosBigPass when 19 then CI.BonosRegalo end as Valor
    from CI inner join FacturasVenta FV on FV.Id = CI.IdFactura inner join Clientes CL on CL.Id = FV.IdCliente
    cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
    where CI.Anulado = 0 and FV.Anulado = 0 and (@FechaInicial is null or CI.Fecha >= @FechaInicial) and (@FechaFinal is null or CI.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdUsuarios is null or charindex(',' + convert(varchar(20), CI.IdUsuarioInserto) + ',', ',' + replace(@IdUsuarios, ' ', '') + ',') > 0) and FV.IdResolucion = 7
  ) X
  where isnull(X.Valor, 0) <> 0
  order by X.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarApartadosRecaudoXMedioPago]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select X.* from (
    select CI.Id, FV.Numero, FV.Numero as NumeroFacturaVenta, CL.NombreComercial as NombreComercialCliente, M.MedioPago, case M.N when 1 then CI.Efectivo when 2 then CI.ValorCheque when 3 then CI.TDebito when 4 then CI.TCredito when 5 then CI.TBonos when 6 then CI.VisaCredito when 7 then CI.CuentaUno when 8 then CI.CuentaDos when 9 then CI.CuentaTres when 10 then CI.CuentaCuatro when 11 then CI.CuentaCinco when 12 then CI.FalabellaCredito when 13 then CI.FalabellaDebito when 14 then CI.Nequi when 15 then CI.DaviPlata when 16 then CI.CodensaCredito when 17 then CI.BonosSodexho when 18 then CI.BonosBigPass when 19 then CI.BonosRegalo end as Valor
    from CI inner join FacturasVenta FV on FV.Id = CI.IdFactura inner join Clientes CL on CL.Id = FV.IdCliente
    cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
    where CI.Anulado = 0 and FV.IdResolucion = 7 and (@FechaInicial is null or CI.Fecha >= @FechaInicial) and (@FechaFinal is null or CI.Fecha < dateadd(day, 1, @FechaFinal))
  ) X
  where isnull(X.Valor, 0) <> 0
  order by X.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarValesXMedioPago]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @IdUsuarios as nvarchar(max) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select X.* from (
    select CI.Id, V.Numero, CL.NombreComercial as NombreComercialCliente, M.MedioPago, case M.N when 1 then CI.Efectivo when 2 then CI.ValorCheque when 3 then CI.TDebito when 4 then CI.TCredito when 5 then CI.TBonos when 6 then CI.VisaCredito when 7 then CI.CuentaUno when 8 then CI.CuentaDos when 9 then CI.CuentaTres when 10 then CI.CuentaCuatro when 11 then CI.CuentaCinco when 12 then CI.FalabellaCredito when 13 then CI.FalabellaDebito when 14 then CI.Nequi when 15 then CI.DaviPlata when 16 then CI.CodensaCredito when 17 then CI.BonosSodexho when 18 then CI.BonosBigPass when 19 then CI.BonosRegalo end as Valor
    from CI inner join Vales V on V.Id = CI.IdVale inner join Clientes CL on CL.Id = V.IdCliente
    cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
    where CI.Anulado = 0 and V.Anulado = 0 and (@FechaInicial is null or CI.Fecha >= @FechaInicial) and (@FechaFinal is null or CI.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdUsuarios is null or charindex(',' + convert(varchar(20), CI.IdUsuarioInserto) + ',', ',' + replace(@IdUsuarios, ' ', '') + ',') > 0)
  ) X
  where isnull(X.Valor, 0) <> 0
  order by X.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasCompraXMedioPagoXFormaPago]
  @IdResoluciones as nvarchar(max) = NULL,
  @IdUsuarios as nvarchar(max) = NULL,
  @IdFormaPago as int = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select X.* from (
    select CE.Id, FC.Numero, PV.NombreComercial as NombreComercialProveedor, M.MedioPago, case M.N when 1 then CE.Efectivo when 2 then CE.ValorCheque when 3 then CE.TDebito when 4 then CE.TCredito when 5 then CE.TBonos when 6 then CE.VisaCredito when 7 then CE.CuentaUno when 8 then CE.CuentaDos when 9 then CE.CuentaTres when 10 then CE.CuentaCuatro when 11 then CE.CuentaCinco when 12 then CE.FalabellaCredito when 13 then CE.FalabellaDebito when 14 then CE.Nequi when 15 then CE.DaviPlata when 16 then CE.CodensaCredito when 17 then CE.BonosSodexho when 18 then CE.BonosBigPass when 19 then CE.BonosRegalo end as Valor
    from CE inner join FacturasCompra FC on FC.Id = CE.IdFactura inner join Proveedores PV on PV.Id = FC.IdProveedor
    cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
    where CE.Anulado = 0 and FC.Anulado = 0 and (@FechaInicial is null or CE.Fecha >= @FechaInicial) and (@FechaFinal is null or CE.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdUsuarios is null or charindex(',' + convert(varchar(20), CE.IdUsuarioInserto) + ',', ',' + replace(@IdUsuarios, ' ', '') + ',') > 0) and (@IdResoluciones is null or charindex(',' + convert(varchar(20), FC.IdResolucion) + ',', ',' + replace(@IdResoluciones, ' ', '') + ',') > 0) and (@IdFormaPago is null or FC.IdFormaPago = @IdFormaPago)
  ) X
  where isnull(X.Valor, 0) <> 0
  order by X.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasCompraRecaudoXMedioPago]
  @IdResoluciones as nvarchar(max) = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select X.* from (
    select CE.Id, FC.Numero, PV.NombreComercial as NombreComercialProveedor, M.MedioPago, case M.N when 1 then CE.Efectivo when 2 then CE.ValorCheque when 3 then CE.TDebito when 4 then CE.TCredito when 5 then CE.TBonos when 6 then CE.VisaCredito when 7 then CE.CuentaUno when 8 then CE.CuentaDos when 9 then CE.CuentaTres when 10 then CE.CuentaCuatro when 11 then CE.CuentaCinco when 12 then CE.FalabellaCredito when 13 then CE.FalabellaDebito when 14 then CE.Nequi when 15 then CE.DaviPlata when 16 then CE.CodensaCredito when 17 then CE.BonosSodexho when 18 then CE.BonosBigPass when 19 then CE.BonosRegalo end as Valor
    from CE inner join FacturasCompra FC on FC.Id = CE.IdFactura inner join Proveedores PV on PV.Id = FC.IdProveedor
    cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
    where CE.Anulado = 0 and FC.Anulado = 0 and (@FechaInicial is null or CE.Fecha >= @FechaInicial) and (@FechaFinal is null or CE.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdResoluciones is null or charindex(',' + convert(varchar(20), FC.IdResolucion) + ',', ',' + replace(@IdResoluciones, ' ', '') + ',') > 0)
  ) X
  where isnull(X.Valor, 0) <> 0
  order by X.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCEGastosXConcepto]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @IdUsuarios as nvarchar(max) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select CED.Id, CE.Numero, CED.Concepto, CC.Nombre as NombreConceptoContable, CED.Valor
  from CEDetalle CED
  inner join CE on CE.Id = CED.IdCE
  left join ConceptosContables CC on CC.Id = CED.IdConceptoContable
  where CE.Anulado = 0 and CE.IdFactura is null and CE.IdNc is null and (@FechaInicial is null or CE.Fecha >= @FechaInicial) and (@FechaFinal is null or CE.Fecha < dateadd(day, 1, @FechaFinal))
    and (@IdUsuarios is null or charindex(',' + convert(varchar(20), CE.IdUsuarioInserto) + ',', ',' + replace(@IdUsuarios, ' ', '') + ',') > 0)
  order by CE.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCIOtrosIngresosXConcepto]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @IdUsuarios as nvarchar(max) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select CID.Id, CI.Numero, CID.Concepto, CID.Valor
  from CIDetalle CID
  inner join CI on CI.Id = CID.IdCI
  where CI.Anulado = 0 and CI.IdFactura is null and CI.IdVale is null and (@FechaInicial is null or CI.Fecha >= @FechaInicial) and (@FechaFinal is null or CI.Fecha < dateadd(day, 1, @FechaFinal))
    and (@IdUsuarios is null or charindex(',' + convert(varchar(20), CI.IdUsuarioInserto) + ',', ',' + replace(@IdUsuarios, ' ', '') + ',') > 0)
  order by CI.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCEDevoluciones]
  @IdResoluciones as nvarchar(max) = NULL,
  @IdUsuarios as nvarchar(max) = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select CE.Id, CE.Numero, FV.Numero as NumeroFacturaVenta, CL.NombreComercial as NombreComercialCliente,
    (select top 1 CED.Concepto from CEDetalle CED where CED.IdCE = CE.Id order by CED.Id) as Concepto, CE.Total as Valor
  from CE
  inner join NotasCredito NC on NC.Id = CE.IdNc
  inner join FacturasVenta FV on FV.Id = NC.IdFactura
  inner join Clientes CL on CL.Id = FV.IdCliente
  where CE.Anulado = 0 and (@FechaInicial is null or CE.Fecha >= @FechaInicial) and (@FechaFinal is null or CE.Fecha < dateadd(day, 1, @FechaFinal))
    and (@IdUsuarios is null or charindex(',' + convert(varchar(20), CE.IdUsuarioInserto) + ',', ',' + replace(@IdUsuarios, ' ', '') + ',') > 0)
    and (@IdResoluciones is null or charindex(',' + convert(varchar(20), FV.IdResolucion) + ',', ',' + replace(@IdResoluciones, ' ', '') + ',') > 0)
  order by CE.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCITotalesMediosPago]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @IdResolucionPropietario as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select M.MedioPago, isnull(sum(case M.N when 1 then CI.Efectivo when 2 then CI.ValorCheque when 3 then CI.TDebito when 4 then CI.TCredito when 5 then CI.TBonos when 6 then CI.VisaCredito when 7 then CI.CuentaUno when 8 then CI.CuentaDos when 9 then CI.CuentaTres when 10 then CI.CuentaCuatro when 11 then CI.CuentaCinco when 12 then CI.FalabellaCredito when 13 then CI.FalabellaDebito when 14 then CI.Nequi when 15 then CI.DaviPlata when 16 then CI.CodensaCredito when 17 then CI.BonosSodexho when 18 then CI.BonosBigPass when 19 then CI.BonosRegalo end), 0) as Valor
  from CI
  cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
  where CI.Anulado = 0 and (@FechaInicial is null or CI.Fecha >= @FechaInicial) and (@FechaFinal is null or CI.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdResolucionPropietario is null or not exists (select 1 from FacturasVenta F where F.Id = CI.IdFactura and F.IdResolucion = @IdResolucionPropietario))
  group by M.N, M.MedioPago
  order by M.N
END
GO

CREATE PROCEDURE [dbo].[ConsultarCierreCaja]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @Anulado as bit = NULL,
  @IdResolucionPropietario as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select M.MedioPago, isnull(sum(case M.N when 1 then CI.Efectivo when 2 then CI.ValorCheque when 3 then CI.TDebito when 4 then CI.TCredito when 5 then CI.TBonos when 6 then CI.VisaCredito when 7 then CI.CuentaUno when 8 then CI.CuentaDos when 9 then CI.CuentaTres when 10 then CI.CuentaCuatro when 11 then CI.CuentaCinco when 12 then CI.FalabellaCredito when 13 then CI.FalabellaDebito when 14 then CI.Nequi when 15 then CI.DaviPlata when 16 then CI.CodensaCredito when 17 then CI.BonosSodexho when 18 then CI.BonosBigPass when 19 then CI.BonosRegalo end), 0) as Valor
  from CI
  cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
  where (@Anulado is null or CI.Anulado = @Anulado) and (@FechaInicial is null or CI.Fecha >= @FechaInicial) and (@FechaFinal is null or CI.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdResolucionPropietario is null or not exists (select 1 from FacturasVenta F where F.Id = CI.IdFactura and F.IdResolucion = @IdResolucionPropietario))
  group by M.N, M.MedioPago
  order by M.N
END
GO

CREATE PROCEDURE [dbo].[ConsultarCxCReporte]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @IdCliente as int = NULL,
  @IdResoluciones as nvarchar(max) = NULL,
  @ResolucionesNoCxC as nvarchar(max) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select F.Id, F.Numero, F.Fecha, F.FechaVencimiento, F.IdCliente, CL.NombreComercial as NombreComercialCliente, F.TotalNeto,
    F.TotalNeto - isnull((select sum(CID.Valor) from CIDetalle CID inner join CI on CI.Id = CID.IdCI where CID.IdFactura = F.Id and CI.Anulado = 0), 0)
      - isnull((select sum(NC.Total) from NotasCredito NC where NC.IdFactura = F.Id and NC.Anulado = 0), 0)
      + isnull((select sum(ND.Total) from NotasDebito ND where ND.IdFactura = F.Id and ND.Anulado = 0), 0) as SaldoFactura
  from FacturasVenta F
  inner join Clientes CL on CL.Id = F.IdCliente
  where F.Anulado = 0 and F.IdFormaPago = 2 and (@FechaInicial is null or F.Fecha >= @FechaInicial) and (@FechaFinal is null or F.Fecha < dateadd(day, 1, @FechaFinal))
    and (@IdCliente is null or F.IdCliente = @IdCliente)
    and (@IdResoluciones is null or charindex(',' + convert(varchar(20), F.IdResolucion) + ',', ',' + replace(@IdResoluciones, ' ', '') + ',') > 0)
    and (@ResolucionesNoCxC is null or charindex(',' + convert(varchar(20), F.IdResolucion) + ',', ',' + replace(@ResolucionesNoCxC, ' ', '') + ',') = 0)
  order by F.Fecha, F.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarVentasProductos]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @IdEmpleadoElaboro as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select D.IdTipoItem, D.IdProducto, D.IdServicio, case when D.IdTipoItem = 1 then P.Codigo else S.Codigo end as Codigo,
    case when D.IdTipoItem = 1 then P.Nombre else S.Nombre end as Nombre, sum(D.Cantidad) as Cantidad, sum(D.ValorNeto) as ValorNeto
  from FacturasVentaDetalle D
  inner join FacturasVenta F on F.Id = D.IdFacturaVenta
  left join Productos P on P.Id = D.IdProducto
  left join Servicios S on S.Id = D.IdServicio
  where F.Anulado = 0 and F.IdResolucion not in (7, 8, 101, 10104) and (@FechaInicial is null or F.Fecha >= @FechaInicial) and (@FechaFinal is null or F.Fecha < dateadd(day, 1, @FechaFinal))
    and (@IdEmpleadoElaboro is null or F.IdEmpleadoElaboro = @IdEmpleadoElaboro)
  group by D.IdTipoItem, D.IdProducto, D.IdServicio, P.Codigo, S.Codigo, P.Nombre, S.Nombre
  order by 6 desc
END
GO

-- ---------------------------------------------------------------------------
-- Conjuntos de datos de los informes impresos (.rdlc)
-- ---------------------------------------------------------------------------

CREATE PROCEDURE [dbo].[ConsultarReportesDatosBasicos]
  @IdUsuario as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select EM.Id as IdEmpresa, EM.NombreComercial, EM.RazonSocial, EM.NumIdentidad, PS.DigitoVerificadorEmisor, EM.Telefono, EM.Direccion,
    CIU.Mpio as Ciudad, PS.MailContacto, PS.LogoBase64, PS.MensajeFacturaVenta,
    isnull(U.Nombres, '') + ' ' + isnull(U.Apellidos, '') as NombreCompletoUsuario, getdate() as FechaImpresion
  from Empresas EM
  left join ParametrosSistema PS on PS.IdEmpresa = EM.Id
  left join Ciudades CIU on CIU.Id = EM.IdCiudad
  left join Usuarios U on U.Id = @IdUsuario
  order by EM.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCIReporte]
  @Id as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select CI.*, CID.Id as IdCIDetalle, CID.Concepto, CID.Valor, CID.IdFactura as IdFacturaDetalle, FV.Numero as NumeroFactura,
    CL.NombreComercial as NombreComercialCliente, isnull(CL.RazonSocial, '') + case when CL.NombreComercial is null then '' else ' - ' + CL.NombreComercial end + isnull(CL.Nombres, '') + case when CL.Apellidos is null then '' else ' ' + CL.Apellidos end as NombresApellidosNombreComercialRazonSocial,
    ltrim(rtrim(case when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','NIT') then CL.NumeroDocumentoIdentidad+'-'+CL.DigitoVerificacionDocumentoIdentidad when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','CC') then CL.NumeroDocumentoIdentidad end)) as NumeroDocumentoIdentidadCompleto,
    E.Nombres + ' ' + E.ApellidoPrimero + isnull(' ' + E.ApellidoSegundo, '') as EmpleadoElaboro
  from CI
  inner join CIDetalle CID on CID.IdCI = CI.Id
  left join FacturasVenta FV on FV.Id = isnull(CID.IdFactura, CI.IdFactura)
  left join Clientes CL on CL.Id = isnull(FV.IdCliente, CI.IdRecibidoDe)
  left join Empleados E on E.Id = CI.IdEmpleadoElaboro
  where CI.Id = @Id
  order by CID.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCEReporte]
  @Id as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select CE.*, CED.Id as IdCEDetalle, CED.Concepto, CED.Valor, CC.Nombre as NombreConceptoContable, PV.NombreComercial as NombreComercialProveedor,
    E.Nombres + ' ' + E.ApellidoPrimero + isnull(' ' + E.ApellidoSegundo, '') as EmpleadoElaboro
  from CE
  inner join CEDetalle CED on CED.IdCE = CE.Id
  left join ConceptosContables CC on CC.Id = CED.IdConceptoContable
  left join Proveedores PV on PV.Id = CE.IdPagadoA
  left join Empleados E on E.Id = CE.IdEmpleadoElaboro
  where CE.Id = @Id
  order by CED.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarNotaCreditoReporte]
  @Id as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select NC.*, NCD.Id as IdNotaCreditoDetalle, NCD.Concepto, NCD.Valor, FV.Numero as NumeroFactura, FV.Fecha as FechaFactura,
    CL.NombreComercial as NombreComercialCliente, isnull(CL.RazonSocial, '') + case when CL.NombreComercial is null then '' else ' - ' + CL.NombreComercial end + isnull(CL.Nombres, '') + case when CL.Apellidos is null then '' else ' ' + CL.Apellidos end as NombresApellidosNombreComercialRazonSocial,
    ltrim(rtrim(case when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','NIT') then CL.NumeroDocumentoIdentidad+'-'+CL.DigitoVerificacionDocumentoIdentidad when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','CC') then CL.NumeroDocumentoIdentidad end)) as NumeroDocumentoIdentidadCompleto
  from NotasCredito NC
  inner join NotasCreditoDetalle NCD on NCD.IdNotaCredito = NC.Id
  inner join FacturasVenta FV on FV.Id = NC.IdFactura
  inner join Clientes CL on CL.Id = FV.IdCliente
  where NC.Id = @Id
  order by NCD.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCIApartados]
  @IdFactura as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select CI.Id, CI.Numero, CI.Fecha, CID.Concepto, CID.Valor
  from CI
  inner join CIDetalle CID on CID.IdCI = CI.Id
  where CI.Anulado = 0 and CID.IdFactura = @IdFactura
  order by CI.Fecha, CI.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCIXMedioPago]
AS
BEGIN
  SET NOCOUNT ON;
  select M.MedioPago, isnull(sum(case M.N when 1 then CI.Efectivo when 2 then CI.ValorCheque when 3 then CI.TDebito when 4 then CI.TCredito when 5 then CI.TBonos when 6 then CI.VisaCredito when 7 then CI.CuentaUno when 8 then CI.CuentaDos when 9 then CI.CuentaTres when 10 then CI.CuentaCuatro when 11 then CI.CuentaCinco when 12 then CI.FalabellaCredito when 13 then CI.FalabellaDebito when 14 then CI.Nequi when 15 then CI.DaviPlata when 16 then CI.CodensaCredito when 17 then CI.BonosSodexho when 18 then CI.BonosBigPass when 19 then CI.BonosRegalo end), 0) as Valor
  from CI
  cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
  where CI.Anulado = 0
  group by M.N, M.MedioPago
  order by M.N
END
GO

CREATE PROCEDURE [dbo].[ConsultarApartadosExtracto]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select X.* from (
    select CI.Id, CI.Fecha, FV.Numero, CL.NombreComercial as NombreComercialCliente, isnull(CL.RazonSocial, '') + case when CL.NombreComercial is null then '' else ' - ' + CL.NombreComercial end + isnull(CL.Nombres, '') + case when CL.Apellidos is null then '' else ' ' + CL.Apellidos end as NombresApellidosNombreComercialRazonSocial, ltrim(rtrim(case when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','NIT') then CL.NumeroDocumentoIdentidad+'-'+CL.DigitoVerificacionDocumentoIdentidad when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','CC') then CL.NumeroDocumentoIdentidad end)) as NumeroDocumentoIdentidadCompleto, M.MedioPago, case M.N when 1 then CI.Efectivo when 2 then CI.ValorCheque when 3 then CI.TDebito when 4 then CI.TCredito when 5 then CI.TBonos when 6 then CI.VisaCredito when 7 then CI.CuentaUno when 8 then CI.CuentaDos when 9 then CI.CuentaTres when 10 then CI.CuentaCuatro when 11 then CI.CuentaCinco when 12 then CI.FalabellaCredito when 13 then CI.FalabellaDebito when 14 then CI.Nequi when 15 then CI.DaviPlata when 16 then CI.CodensaCredito when 17 then CI.BonosSodexho when 18 then CI.BonosBigPass when 19 then CI.BonosRegalo end as Valor
    from CI inner join FacturasVenta FV on FV.Id = CI.IdFactura inner join Clientes CL on CL.Id = FV.IdCliente
    cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
    where CI.Anulado = 0 and FV.IdResolucion = 7 and (@FechaInicial is null or CI.Fecha >= @FechaInicial) and (@FechaFinal is null or CI.Fecha < dateadd(day, 1, @FechaFinal))
  ) X
  where isnull(X.Valor, 0) <> 0
  order by X.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarValesExtracto]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select X.* from (
    select CI.Id, CI.Fecha, V.Numero, CL.NombreComercial as NombreComercialCliente, isnull(CL.RazonSocial, '') + case when CL.NombreComercial is null then '' else ' - ' + CL.NombreComercial end + isnull(CL.Nombres, '') + case when CL.Apellidos is null then '' else ' ' + CL.Apellidos end as NombresApellidosNombreComercialRazonSocial, ltrim(rtrim(case when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','NIT') then CL.NumeroDocumentoIdentidad+'-'+CL.DigitoVerificacionDocumentoIdentidad when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','CC') then CL.NumeroDocumentoIdentidad end)) as NumeroDocumentoIdentidadCompleto, M.MedioPago, case M.N when 1 then CI.Efectivo when 2 then CI.ValorCheque when 3 then CI.TDebito when 4 then CI.TCredito when 5 then CI.TBonos when 6 then CI.VisaCredito when 7 then CI.CuentaUno when 8 then CI.CuentaDos when 9 then CI.CuentaTres when 10 then CI.CuentaCuatro when 11 then CI.CuentaCinco when 12 then CI.FalabellaCredito when 13 then CI.FalabellaDebito when 14 then CI.Nequi when 15 then CI.DaviPlata when 16 then CI.CodensaCredito when 17 then CI.BonosSodexho when 18 then CI.BonosBigPass when 19 then CI.BonosRegalo end as Valor
    from CI inner join Vales V on V.Id = CI.IdVale inner join Clientes CL on CL.Id = V.IdCliente
    cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
    where CI.Anulado = 0 and (@FechaInicial is null or CI.Fecha >= @FechaInicial) and (@FechaFinal is null or CI.Fecha < dateadd(day, 1, @FechaFinal))
  ) X
  where isnull(X.Valor, 0) <> 0
  order by X.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCIOtrosIngresosXConceptoExtracto]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select CID.Id, CI.Numero, CI.Fecha, CID.Concepto, CID.Valor
  from CIDetalle CID
  inner join CI on CI.Id = CID.IdCI
  where CI.Anulado = 0 and CI.IdFactura is null and CI.IdVale is null and (@FechaInicial is null or CI.Fecha >= @FechaInicial) and (@FechaFinal is null or CI.Fecha < dateadd(day, 1, @FechaFinal))
  order by CI.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCEGastosXConceptoExtracto]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select CED.Id, CE.Numero, CE.Fecha, CED.Concepto, CC.Nombre as NombreConceptoContable, CED.Valor
  from CEDetalle CED
  inner join CE on CE.Id = CED.IdCE
  left join ConceptosContables CC on CC.Id = CED.IdConceptoContable
  where CE.Anulado = 0 and CE.IdFactura is null and CE.IdNc is null and (@FechaInicial is null or CE.Fecha >= @FechaInicial) and (@FechaFinal is null or CE.Fecha < dateadd(day, 1, @FechaFinal))
  order by CE.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasVentaDetalleDescuentos]
  @IdsResoluciones as varchar(max) = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select D.Id, F.Numero, F.Fecha, case when D.IdTipoItem = 1 then P.Nombre else S.Nombre end as ProductoServicio, D.Cantidad, D.ValorBruto, D.PorDescuento, D.ValorDescuento
  from FacturasVentaDetalle D
  inner join FacturasVenta F on F.Id = D.IdFacturaVenta
  left join Productos P on P.Id = D.IdProducto
  left join Servicios S on S.Id = D.IdServicio
  where F.Anulado = 0 and D.ValorDescuento <> 0 and (@FechaInicial is null or F.Fecha >= @FechaInicial) and (@FechaFinal is null or F.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdsResoluciones is null or charindex(',' + convert(varchar(20), F.IdResolucion) + ',', ',' + replace(@IdsResoluciones, ' ', '') + ',') > 0)
  order by F.Id, D.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCEDevolucionesExtracto]
  @IdsResoluciones as varchar(max) = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select CE.Id, CE.Numero, CE.Fecha, FV.Numero as NumeroFacturaVenta, CL.NombreComercial as NombreComercialCliente, isnull(CL.RazonSocial, '') + case when CL.NombreComercial is null then '' else ' - ' + CL.NombreComercial end + isnull(CL.Nombres, '') + case when CL.Apellidos is null then '' else ' ' + CL.Apellidos end as NombresApellidosNombreComercialRazonSocial,
    ltrim(rtrim(case when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','NIT') then CL.NumeroDocumentoIdentidad+'-'+CL.DigitoVerificacionDocumentoIdentidad when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','CC') then CL.NumeroDocumentoIdentidad end)) as NumeroDocumentoIdentidadCompleto, CE.Total as Valor
  from CE
  inner join NotasCredito NC on NC.Id = CE.IdNc
  inner join FacturasVenta FV on FV.Id = NC.IdFactura
  inner join Clientes CL on CL.Id = FV.IdCliente
  where CE.Anulado = 0 and (@FechaInicial is null or CE.Fecha >= @FechaInicial) and (@FechaFinal is null or CE.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdsResoluciones is null or charindex(',' + convert(varchar(20), FV.IdResolucion) + ',', ',' + replace(@IdsResoluciones, ' ', '') + ',') > 0)
  order by CE.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasVentaXFormaPagoExtracto]
  @IdsResoluciones as varchar(max) = NULL,
  @IdFormaPago as int = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select X.* from (
    select CI.Id, CI.Fecha, FV.Numero, CL.NombreComercial as NombreComercialCliente, isnull(CL.RazonSocial, '') + case when CL.NombreComercial is null then '' else ' - ' + CL.NombreComercial end + isnull(CL.Nombres, '') + case when CL.Apellidos is null then '' else ' ' + CL.Apellidos end as NombresApellidosNombreComercialRazonSocial, ltrim(rtrim(case when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','NIT') then CL.NumeroDocumentoIdentidad+'-'+CL.DigitoVerificacionDocumentoIdentidad when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','CC') then CL.NumeroDocumentoIdentidad end)) as NumeroDocumentoIdentidadCompleto, M.MedioPago, case M.N when 1 then CI.Efectivo when 2 then CI.ValorCheque when 3 then CI.TDebito when 4 then CI.TCredito when 5 then CI.TBonos when 6 then CI.VisaCredito when 7 then CI.CuentaUno when 8 then CI.CuentaDos when 9 then CI.CuentaTres when 10 then CI.CuentaCuatro when 11 then CI.CuentaCinco when 12 then CI.FalabellaCredito when 13 then CI.FalabellaDebito when 14 then CI.Nequi when 15 then CI.DaviPlata when 16 then CI.CodensaCredito when 17 then CI.BonosSodexho when 18 then CI.BonosBigPass when 19 then CI.BonosRegalo end as Valor
    from CI inner join FacturasVenta FV on FV.Id = CI.IdFactura inner join Clientes CL on CL.Id = FV.IdCliente
    cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
    where CI.Anulado = 0 and FV.Anulado = 0 and (@FechaInicial is null or CI.Fecha >= @FechaInicial) and (@FechaFinal is null or CI.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdsResoluciones is null or charindex(',' + convert(varchar(20), FV.IdResolucion) + ',', ',' + replace(@IdsResoluciones, ' ', '') + ',') > 0) and (@IdFormaPago is null or FV.IdFormaPago = @IdFormaPago)
  ) X
  where isnull(X.Valor, 0) <> 0
  order by X.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasCompraXFormaPagoExtracto]
  @IdsResoluciones as varchar(max) = NULL,
  @IdFormaPago as int = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select X.* from (
    select CE.Id, CE.Fecha, FC.Numero, PV.NombreComercial as NombreComercialProveedor, M.MedioPago, case M.N when 1 then CE.Efectivo when 2 then CE.ValorCheque when 3 then CE.TDebito when 4 then CE.TCredito when 5 then CE.TBonos when 6 then CE.VisaCredito when 7 then CE.CuentaUno when 8 then CE.CuentaDos when 9 then CE.CuentaTres when 10 then CE.CuentaCuatro when 11 then CE.CuentaCinco when 12 then CE.FalabellaCredito when 13 then CE.FalabellaDebito when 14 then CE.Nequi when 15 then CE.DaviPlata when 16 then CE.CodensaCredito when 17 then CE.BonosSodexho when 18 then CE.BonosBigPass when 19 then CE.BonosRegalo end as Valor
    from CE inner join FacturasCompra FC on FC.Id = CE.IdFactura inner join Proveedores PV on PV.Id = FC.IdProveedor
    cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
    where CE.Anulado = 0 and FC.Anulado = 0 and (@FechaInicial is null or CE.Fecha >= @FechaInicial) and (@FechaFinal is null or CE.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdsResoluciones is null or charindex(',' + convert(varchar(20), FC.IdResolucion) + ',', ',' + replace(@IdsResoluciones, ' ', '') + ',') > 0) and (@IdFormaPago is null or FC.IdFormaPago = @IdFormaPago)
  ) X
  where isnull(X.Valor, 0) <> 0
  order by X.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasVentaReporteVentas]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @IdFormaPago as int = NULL,
  @IdCliente as int = NULL,
  @IdsResoluciones as varchar(max) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select F.Id, F.Numero, F.Fecha, F.IdFormaPago, F.IdResolucion, R.Resolucion, CL.NombreComercial as NombreComercialCliente, isnull(CL.RazonSocial, '') + case when CL.NombreComercial is null then '' else ' - ' + CL.NombreComercial end + isnull(CL.Nombres, '') + case when CL.Apellidos is null then '' else ' ' + CL.Apellidos end as NombresApellidosNombreComercialRazonSocial,
    F.TotalBruto, F.TotalDescuento, F.TotalIva, F.ReteIva, F.ReteIca, F.ReteRenta, F.TotalNeto, F.TotalAPagar
  from FacturasVenta F
  inner join Clientes CL on CL.Id = F.IdCliente
  inner join ResolucionesFacturaVenta R on R.Id = F.IdResolucion
  where F.Anulado = 0 and (@FechaInicial is null or F.Fecha >= @FechaInicial) and (@FechaFinal is null or F.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdFormaPago is null or F.IdFormaPago = @IdFormaPago) and (@IdCliente is null or F.IdCliente = @IdCliente) and (@IdsResoluciones is null or charindex(',' + convert(varchar(20), F.IdResolucion) + ',', ',' + replace(@IdsResoluciones, ' ', '') + ',') > 0)
  order by F.Fecha, F.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasVentaReporteVentasCantFacturas]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @IdFormaPago as int = NULL,
  @IdCliente as int = NULL,
  @IdsResoluciones as varchar(max) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select count(*) as CantFacturas, isnull(sum(F.TotalNeto), 0) as TotalNeto
  from FacturasVenta F
  where F.Anulado = 0 and (@FechaInicial is null or F.Fecha >= @FechaInicial) and (@FechaFinal is null or F.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdFormaPago is null or F.IdFormaPago = @IdFormaPago) and (@IdCliente is null or F.IdCliente = @IdCliente) and (@IdsResoluciones is null or charindex(',' + convert(varchar(20), F.IdResolucion) + ',', ',' + replace(@IdsResoluciones, ' ', '') + ',') > 0)
END
GO

CREATE PROCEDURE [dbo].[ConsultarNotasCreditoReporteVentas]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @IdFormaPago as int = NULL,
  @IdCliente as int = NULL,
  @IdsResoluciones as varchar(max) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select NC.Id, NC.Numero, NC.Fecha, FV.Numero as NumeroFactura, CL.NombreComercial as NombreComercialCliente, isnull(CL.RazonSocial, '') + case when CL.NombreComercial is null then '' else ' - ' + CL.NombreComercial end + isnull(CL.Nombres, '') + case when CL.Apellidos is null then '' else ' ' + CL.Apellidos end as NombresApellidosNombreComercialRazonSocial,
    ltrim(rtrim(case when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','NIT') then CL.NumeroDocumentoIdentidad+'-'+CL.DigitoVerificacionDocumentoIdentidad when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','CC') then CL.NumeroDocumentoIdentidad end)) as NumeroDocumentoIdentidadCompleto, NC.Total
  from NotasCredito NC
  inner join FacturasVenta FV on FV.Id = NC.IdFactura
  inner join Clientes CL on CL.Id = FV.IdCliente
  where NC.Anulado = 0 and (@FechaInicial is null or NC.Fecha >= @FechaInicial) and (@FechaFinal is null or NC.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdFormaPago is null or FV.IdFormaPago = @IdFormaPago) and (@IdCliente is null or FV.IdCliente = @IdCliente) and (@IdsResoluciones is null or charindex(',' + convert(varchar(20), FV.IdResolucion) + ',', ',' + replace(@IdsResoluciones, ' ', '') + ',') > 0)
  order by NC.Fecha, NC.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasVentaDispositivos]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @IdCliente as int = NULL,
  @IdsResoluciones as varchar(max) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select D.NombreLogico, count(*) as CantFacturas, isnull(sum(F.TotalNeto), 0) as TotalNeto
  from FacturasVenta F
  left join DispositivosFacturacion D on D.Id = F.IdDispositivoFacturacion
  where F.Anulado = 0 and (@FechaInicial is null or F.Fecha >= @FechaInicial) and (@FechaFinal is null or F.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdCliente is null or F.IdCliente = @IdCliente) and (@IdsResoluciones is null or charindex(',' + convert(varchar(20), F.IdResolucion) + ',', ',' + replace(@IdsResoluciones, ' ', '') + ',') > 0)
  group by D.NombreLogico
  order by D.NombreLogico
END
GO

CREATE PROCEDURE [dbo].[ConsultarCIXMedioPagoComprobanteInformeDiario]
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @IdCliente as int = NULL,
  @IdsResoluciones as varchar(max) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select M.MedioPago, isnull(sum(case M.N when 1 then CI.Efectivo when 2 then CI.ValorCheque when 3 then CI.TDebito when 4 then CI.TCredito when 5 then CI.TBonos when 6 then CI.VisaCredito when 7 then CI.CuentaUno when 8 then CI.CuentaDos when 9 then CI.CuentaTres when 10 then CI.CuentaCuatro when 11 then CI.CuentaCinco when 12 then CI.FalabellaCredito when 13 then CI.FalabellaDebito when 14 then CI.Nequi when 15 then CI.DaviPlata when 16 then CI.CodensaCredito when 17 then CI.BonosSodexho when 18 then CI.BonosBigPass when 19 then CI.BonosRegalo end), 0) as Valor
  from CI
  cross join (select 1 as N, 'EFECTIVO' as MedioPago
      union all select 2 as N, 'CHEQUE' as MedioPago
      union all select 3 as N, 'TARJETA DÉBITO' as MedioPago
      union all select 4 as N, 'TARJETA CRÉDITO' as MedioPago
      union all select 5 as N, 'BONOS' as MedioPago
      union all select 6 as N, 'VISA CRÉDITO' as MedioPago
      union all select 7 as N, 'CUENTA UNO' as MedioPago
      union all select 8 as N, 'CUENTA DOS' as MedioPago
      union all select 9 as N, 'CUENTA TRES' as MedioPago
      union all select 10 as N, 'CUENTA CUATRO' as MedioPago
      union all select 11 as N, 'CUENTA CINCO' as MedioPago
      union all select 12 as N, 'FALABELLA CRÉDITO' as MedioPago
      union all select 13 as N, 'FALABELLA DÉBITO' as MedioPago
      union all select 14 as N, 'NEQUI' as MedioPago
      union all select 15 as N, 'DAVIPLATA' as MedioPago
      union all select 16 as N, 'CODENSA CRÉDITO' as MedioPago
      union all select 17 as N, 'BONOS SODEXHO' as MedioPago
      union all select 18 as N, 'BONOS BIG PASS' as MedioPago
      union all select 19 as N, 'BONOS REGALO' as MedioPago) M
  where CI.Anulado = 0 and (@FechaInicial is null or CI.Fecha >= @FechaInicial) and (@FechaFinal is null or CI.Fecha < dateadd(day, 1, @FechaFinal)) and (@IdCliente is null or exists (select 1 from FacturasVenta F where F.Id = CI.IdFactura and F.IdCliente = @IdCliente)) and (@IdsResoluciones is null or exists (select 1 from FacturasVenta F where F.Id = CI.IdFactura and (@IdsResoluciones is null or charindex(',' + convert(varchar(20), F.IdResolucion) + ',', ',' + replace(@IdsResoluciones, ' ', '') + ',') > 0)))
  group by M.N, M.MedioPago
  order by M.N
END
GO

-- ---------------------------------------------------------------------------
-- Procedimientos que las migraciones cambian después: se dejan en la forma que
-- esas migraciones esperan encontrar (M008/M010, M016, M022/M029, M026)
-- ---------------------------------------------------------------------------

CREATE PROCEDURE [dbo].[ConsultarFacturasVenta]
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
  set @sql='
  select
  F.Id,
  F.IdEmpresa,
  F.IdProyecto,
  PROY.Nombre as Proyecto,
  F.Numero,
  case when F.IdResolucion=7 then ''APA: ''+F.Numero when F.IdResolucion=8 then ''OTR: ''+F.Numero when F.IdResolucion=2 then ''FVI: ''+F.Numero when F.IdResolucion=101 then ''COT: ''+F.Numero when F.IdResolucion=1101 then ''MAN: ''+F.Numero else ''FV: ''+F.Numero end as NumeroListado,
  F.Fecha,
  CL.NombreComercial as NombreComercialCliente,
  case when CL.RazonSocial is null then '''' else CL.RazonSocial end + case when CL.NombreComercial is null then '''' else '' - ''+CL.NombreComercial end + case when CL.Nombres is null then '''' else CL.Nombres end + case when CL.Apellidos is null then '''' else '' '' + CL.Apellidos end 
  as NombresApellidosNombreComercialRazonSocial,
  ltrim(rtrim(case 
  when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores](''TiposDocumentoIdentidad'',''NIT'') then CL.NumeroDocumentoIdentidad+''-''+CL.DigitoVerificacionDocumentoIdentidad 
  when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores](''TiposDocumentoIdentidad'',''CC'') then CL.NumeroDocumentoIdentidad
  when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores](''TiposDocumentoIdentidad'',''CE'') then CL.NumeroDocumentoIdentidad end))
  as NumeroDocumentoIdentidadCompleto,
  CL.NumeroDocumentoIdentidad as NumeroDocumentoIdentidadCliente,
  F.IdResolucion,  
  F.IdFormaPago,
  case when F.IdResolucion=101 then '''' when F.IdFormaPago=1 then ''CONTADO'' WHEN F.IdFormaPago=2 THEN ''CRÉDITO'' END AS FormaPago,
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

  case when F.Anulado=1 OR F.IdResolucion=101 then 0 else (F.TotalNeto+case when (select sum(ND.total) from NotasDebito ND where ND.IdFactura=F.Id and ND.Anulado=0) is null 
  then 0 else (select sum(ND.total) from NotasDebito ND where ND.IdFactura=F.Id and ND.Anulado=0) end -
  case when (select sum(NC.total) from NotasCredito NC where NC.IdFactura=F.Id and NC.Anulado=0) is null 
  then 0 else (select sum(NC.total) from NotasCredito NC where NC.IdFactura=F.Id and NC.Anulado=0) end)-
  (select case when SUM(CID.Valor)>0 then SUM(CID.Valor) else 0 end from CIDetalle CID inner join CI on CI.Id=CID.IdCI
   where CID.IdFactura=F.Id and CI.Anulado=0) end as SaldoFactura,
   F.TotalDescuento,
   F.TotalIva,
   F.ImpuestoBolsa,
   F.Anulado,
  case when F.Anulado=1 then ''SI'' when F.Anulado=0 then ''NO'' END as AnuladoSiNo,
  FVApa.Numero as NumeroFacturaApartado,
  F.Observaciones,  
  F.IdEmpleadoElaboro,
  E.Nombres +'' ''+E.ApellidoPrimero + case when E.ApellidoSegundo is null then '''' else '' '' + E.ApellidoSegundo end  as EmpleadoElaboro,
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
  case when FVApa.IdResolucion=7 then ''APA: ''+FVApa.Numero when FVApa.IdResolucion=2 then ''FVI: ''+FVApa.Numero else ''FV: ''+FVApa.Numero end as NumeroFacturaApartadoListado,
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
'
if @Id is not null
begin
  set @sql=@sql + ' and F.Id='''+convert(varchar(20),@Id)+''''
end
if @IdEmpresa is not null
begin
  set @sql=@sql + ' and F.IdEmpresa='''+convert(varchar(20),@IdEmpresa)+''''
end
if @IdProyecto is not null
begin
  set @sql=@sql + ' and F.IdProyecto='''+convert(varchar(20),@IdProyecto)+''''
end
if @Numero is not null
begin
  set @sql=@sql + ' and F.Numero like ''%'+REPLACE(@Numero,'''','''''')+'%'''
end
if @NumeroExacto is not null
begin
  set @sql=@sql + ' and F.Numero = '''+REPLACE(@NumeroExacto,'''','''''')+''''
end
if @IdResolucion is not null
begin
  set @sql=@sql + ' and F.IdResolucion='''+convert(varchar(20),@IdResolucion)+''''
end
if @IdResolucionApartados is not null
begin
  set @sql=@sql + ' and F.IdResolucion<>'''+convert(varchar(20),@IdResolucionApartados)+''''
end
if @Fecha is not null
begin
  set @sql=@sql + ' and F.Fecha='''+convert(varchar(20),@Fecha)+''''
end
if @FechaInicial is not null
begin
  set @sql=@sql + ' and F.Fecha >= '''+convert(varchar(20),@FechaInicial )+''''
end
if @FechaFinal is not null
begin
  set @sql=@sql + ' and F.Fecha < '''+convert(varchar(20),DATEADD (DAY , 1 , @FechaFinal))+''''
end
if @IdFormaPago is not null
begin
  set @sql=@sql + ' and F.IdFormaPago='''+convert(varchar(20),@IdFormaPago)+''''
end
if @FechaVencimiento is not null
begin
  set @sql=@sql + ' and F.FechaVencimiento='''+convert(varchar(20),@FechaVencimiento)+''''
end
if @FechaInicialVencimiento is not null
begin
  set @sql=@sql + ' and F.FechaVencimiento >= '''+convert(varchar(20),@FechaInicialVencimiento )+''''
end
if @FechaFinalVencimiento is not null
begin
  set @sql=@sql + ' and F.FechaVencimiento < '''+convert(varchar(20),DATEADD (DAY , 1 , @FechaFinalVencimiento))+''''
end
if @IdCliente is not null
begin
  set @sql=@sql + ' and F.IdCliente='''+convert(varchar(20),@IdCliente)+''''
end
if @TotalBruto is not null
begin
  set @sql=@sql + ' and F.TotalBruto='''+convert(varchar(20),@TotalBruto)+''''
end
if @TotalDescuento is not null
begin
  set @sql=@sql + ' and F.TotalDescuento='''+convert(varchar(20),@TotalDescuento)+''''
end
if @TotalIva is not null
begin
  set @sql=@sql + ' and F.TotalIva='''+convert(varchar(20),@TotalIva)+''''
end
if @ReteIva is not null
begin
  set @sql=@sql + ' and F.ReteIva='''+convert(varchar(20),@ReteIva)+''''
end
if @ReteIca is not null
begin
  set @sql=@sql + ' and F.ReteIca='''+convert(varchar(20),@ReteIca)+''''
end
if @ReteRenta is not null
begin
  set @sql=@sql + ' and F.ReteRenta='''+convert(varchar(20),@ReteRenta)+''''
end
if @Ajuste is not null
begin
  set @sql=@sql + ' and F.Ajuste='''+convert(varchar(20),@Ajuste)+''''
end
if @TotalNeto is not null
begin
  set @sql=@sql + ' and F.TotalNeto='''+convert(varchar(20),@TotalNeto)+''''
end
if @Observaciones is not null
begin
  set @sql=@sql + ' and F.Observaciones like ''%'+REPLACE(@Observaciones,'''','''''')+'%'''
end
if @Anulado is not null
begin
  set @sql=@sql + ' and F.Anulado='''+convert(varchar(20),@Anulado)+''''
end
if @IdEmpleadoElaboro is not null
begin
  set @sql=@sql + ' and F.IdEmpleadoElaboro='''+convert(varchar(20),@IdEmpleadoElaboro)+''''
end
if @DineroRecibido is not null
begin
  set @sql=@sql + ' and F.DineroRecibido='''+convert(varchar(20),@DineroRecibido)+''''
end
if @DineroDevuelto is not null
begin
  set @sql=@sql + ' and F.DineroDevuelto='''+convert(varchar(20),@DineroDevuelto)+''''
end
if @IdFacturaApartado is not null
begin
  set @sql=@sql + ' and F.IdFacturaApartado='''+convert(varchar(20),@IdFacturaApartado)+''''
end
if @PorcentajeReteRenta is not null
begin
  set @sql=@sql + ' and F.PorcentajeReteRenta='''+convert(varchar(20),@PorcentajeReteRenta)+''''
end
if @PorcentajeReteIva is not null
begin
  set @sql=@sql + ' and F.PorcentajeReteIva='''+convert(varchar(20),@PorcentajeReteIva)+''''
end
if @PorcentajeReteIca is not null
begin
  set @sql=@sql + ' and F.PorcentajeReteIca='''+convert(varchar(20),@PorcentajeReteIca)+''''
end
if @BaseRetenciones is not null
begin
  set @sql=@sql + ' and F.BaseRetenciones='''+convert(varchar(20),@BaseRetenciones)+''''
end
if @SerieNumero is not null
begin
  set @sql=@sql + ' and F.SerieNumero like ''%'+REPLACE(@SerieNumero,'''','''''')+'%'''
end
if @Som is not null
begin
  set @sql=@sql + ' and F.Som like ''%'+REPLACE(@Som,'''','''''')+'%'''
end
if @TotalAPagar is not null
begin
  set @sql=@sql + ' and F.TotalAPagar='''+convert(varchar(20),@TotalAPagar)+''''
end
if @ComisionBase is not null
begin
  set @sql=@sql + ' and F.ComisionBase='''+convert(varchar(20),@ComisionBase)+''''
end
if @ComisionIva is not null
begin
  set @sql=@sql + ' and F.ComisionIva='''+convert(varchar(20),@ComisionIva)+''''
end
if @IdUsuarioInserto is not null
begin
  set @sql=@sql + ' and F.IdUsuarioInserto='''+convert(varchar(20),@IdUsuarioInserto)+''''
end
if @FechaInserto is not null
begin
  set @sql=@sql + ' and F.FechaInserto='''+convert(varchar(20),@FechaInserto)+''''
end
if @IdUsuarioModifico is not null
begin
  set @sql=@sql + ' and F.IdUsuarioModifico='''+convert(varchar(20),@IdUsuarioModifico)+''''
end
if @FechaModifico is not null
begin
  set @sql=@sql + ' and F.FechaModifico='''+convert(varchar(20),@FechaModifico)+''''
end
if @SaldoMayorA is not null
begin
  set @sql=@sql + ' and (case when F.Anulado=1 then 0 else (F.TotalNeto+case when (select sum(ND.total) from NotasDebito ND where ND.IdFactura=F.Id and ND.Anulado=0) is null 
  then 0 else (select sum(ND.total) from NotasDebito ND where ND.IdFactura=F.Id and ND.Anulado=0) end -
  case when (select sum(NC.total) from NotasCredito NC where NC.IdFactura=F.Id and NC.Anulado=0) is null 
  then 0 else (select sum(NC.total) from NotasCredito NC where NC.IdFactura=F.Id and NC.Anulado=0) end)-
  (select case when SUM(CID.Valor)>0 then SUM(CID.Valor) else 0 end from CIDetalle CID inner join CI on CI.Id=CID.IdCI
   where CID.IdFactura=F.Id and CI.Anulado=0) end) > '''+convert(varchar(20),@SaldoMayorA)+''''
end
if @NumeroDocumentoIdentidad is not null
begin
  set @sql=@sql + ' and CL.NumeroDocumentoIdentidad = '''+REPLACE(@NumeroDocumentoIdentidad,'''','''''')+''''
end
if @IdResoluciones is not null
begin
  set @sql=@sql + ' and charindex('','' + convert(varchar(20),F.IdResolucion) + '','', '','' + '''+REPLACE(REPLACE(@IdResoluciones,' ',''),'''','''''')+''' + '','') > 0'
end
if @IdResolucionesNoMostrar is not null
begin
  set @sql=@sql + ' and charindex('','' + convert(varchar(20),F.IdResolucion) + '','', '','' + '''+REPLACE(REPLACE(@IdResolucionesNoMostrar,' ',''),'''','''''')+''' + '','') = 0'
end
if @TotalInicial is not null
begin
  set @sql=@sql + ' and F.TotalNeto>='''+convert(varchar(20),@TotalInicial)+''''
end
if @TotalFinal is not null
begin
  set @sql=@sql + ' and F.TotalNeto<='''+convert(varchar(20),@TotalFinal)+''''
end
if @CorrelativoUnicoCarga is not null
begin
  set @sql=@sql + ' and F.CorrelativoUnicoCarga = '''+REPLACE(@CorrelativoUnicoCarga,'''','''''')+''''
end
set @sql=@sql + ' order by Id desc'

exec(@sql)
END
GO

CREATE PROCEDURE [dbo].[ConsultarParametrosSistema]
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
        P.IdUsuarioInserto,
        P.FechaInserto,
        P.IdUsuarioModifico,
        P.FechaModifico
    FROM ParametrosSistema P
END
GO

CREATE PROCEDURE [dbo].[IngresarNominas]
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

CREATE PROCEDURE [dbo].[IngresarNotasCredito]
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
  @FechaModifico as datetime = NULL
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
  FechaModifico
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
  getdate()
)
select SCOPE_IDENTITY()
end
GO

-- ---------------------------------------------------------------------------
-- Procedimientos por tabla: Consultar (filtros opcionales), Ingresar (devuelve el Id nuevo),
-- Modificar (solo los valores enviados), Eliminar y Anular
-- ---------------------------------------------------------------------------

CREATE PROCEDURE [dbo].[ConsultarReportes]
  @Id as int = NULL,
  @Tipo as nvarchar(250) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @NombreMostrar as nvarchar(250) = NULL,
  @Impresora as nvarchar(250) = NULL,
  @PorDefecto as bit = NULL,
  @FePorCorreo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Reportes T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Tipo is null or T.Tipo like '%' + @Tipo + '%')
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@NombreMostrar is null or T.NombreMostrar like '%' + @NombreMostrar + '%')
    and (@Impresora is null or T.Impresora like '%' + @Impresora + '%')
    and (@PorDefecto is null or T.PorDefecto = @PorDefecto)
    and (@FePorCorreo is null or T.FePorCorreo = @FePorCorreo)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarReportes]
  @Id as int = NULL,
  @Tipo as nvarchar(250) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @NombreMostrar as nvarchar(250) = NULL,
  @Impresora as nvarchar(250) = NULL,
  @PorDefecto as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Reportes(Tipo, Nombre, NombreMostrar, Impresora, PorDefecto, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@Tipo, @Nombre, @NombreMostrar, @Impresora, @PorDefecto, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarReportes]
  @Id as int = NULL,
  @Tipo as nvarchar(250) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @NombreMostrar as nvarchar(250) = NULL,
  @Impresora as nvarchar(250) = NULL,
  @PorDefecto as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Reportes set
    Tipo = ISNULL(@Tipo, Tipo),
    Nombre = ISNULL(@Nombre, Nombre),
    NombreMostrar = ISNULL(@NombreMostrar, NombreMostrar),
    Impresora = ISNULL(@Impresora, Impresora),
    PorDefecto = ISNULL(@PorDefecto, PorDefecto),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarReportes]
  @Id as int = NULL,
  @Tipo as nvarchar(250) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @NombreMostrar as nvarchar(250) = NULL,
  @Impresora as nvarchar(250) = NULL,
  @PorDefecto as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Reportes where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarQuavovel_ClientesRegistrados]
  @Id as int = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Email as nvarchar(250) = NULL,
  @Notificaciones as bit = NULL,
  @Contrasena as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Quavovel_ClientesRegistrados T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Nombres is null or T.Nombres like '%' + @Nombres + '%')
    and (@Email is null or T.Email like '%' + @Email + '%')
    and (@Notificaciones is null or T.Notificaciones = @Notificaciones)
    and (@Contrasena is null or T.Contrasena like '%' + @Contrasena + '%')
    and (@Activo is null or T.Activo = @Activo)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarQuavovel_ClientesRegistrados]
  @Id as int = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Email as nvarchar(250) = NULL,
  @Notificaciones as bit = NULL,
  @Contrasena as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Quavovel_ClientesRegistrados(Nombres, Email, Notificaciones, Contrasena, Activo, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@Nombres, @Email, @Notificaciones, @Contrasena, @Activo, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarQuavovel_ClientesRegistrados]
  @Id as int = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Email as nvarchar(250) = NULL,
  @Notificaciones as bit = NULL,
  @Contrasena as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Quavovel_ClientesRegistrados set
    Nombres = ISNULL(@Nombres, Nombres),
    Email = ISNULL(@Email, Email),
    Notificaciones = ISNULL(@Notificaciones, Notificaciones),
    Contrasena = ISNULL(@Contrasena, Contrasena),
    Activo = ISNULL(@Activo, Activo),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarQuavovel_ClientesRegistrados]
  @Id as int = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Email as nvarchar(250) = NULL,
  @Notificaciones as bit = NULL,
  @Contrasena as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Quavovel_ClientesRegistrados where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarMovimientos]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdConMovimientos as int = NULL,
  @Fecha as datetime = NULL,
  @IdTipo as int = NULL,
  @IdSubTipo as int = NULL,
  @IdBodegaPrimaria as int = NULL,
  @IdBodegaSecundaria as int = NULL,
  @IdProyecto as int = NULL,
  @IdEmpleado as int = NULL,
  @IdHerramienta as int = NULL,
  @IdEstado as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @CodigoHerramienta as nvarchar(50) = NULL,
  @ReferenciaHerramienta as nvarchar(250) = NULL,
  @NombreHerramienta as nvarchar(250) = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Movimientos T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdConMovimientos is null or T.IdConMovimientos = @IdConMovimientos)
    and (@Fecha is null or T.Fecha = @Fecha)
    and (@IdTipo is null or T.IdTipo = @IdTipo)
    and (@IdSubTipo is null or T.IdSubTipo = @IdSubTipo)
    and (@IdBodegaPrimaria is null or T.IdBodegaPrimaria = @IdBodegaPrimaria)
    and (@IdBodegaSecundaria is null or T.IdBodegaSecundaria = @IdBodegaSecundaria)
    and (@IdProyecto is null or T.IdProyecto = @IdProyecto)
    and (@IdEmpleado is null or T.IdEmpleado = @IdEmpleado)
    and (@IdHerramienta is null or T.IdHerramienta = @IdHerramienta)
    and (@IdEstado is null or T.IdEstado = @IdEstado)
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@FechaInicial is null or T.Fecha >= @FechaInicial)
    and (@FechaFinal is null or T.Fecha < dateadd(day, 1, @FechaFinal))
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarMovimientos]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdConMovimientos as int = NULL,
  @Fecha as datetime = NULL,
  @IdTipo as int = NULL,
  @IdSubTipo as int = NULL,
  @IdBodegaPrimaria as int = NULL,
  @IdBodegaSecundaria as int = NULL,
  @IdProyecto as int = NULL,
  @IdEmpleado as int = NULL,
  @IdHerramienta as int = NULL,
  @IdEstado as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Movimientos(IdEmpresa, IdConMovimientos, Fecha, IdTipo, IdSubTipo, IdBodegaPrimaria, IdBodegaSecundaria, IdProyecto, IdEmpleado, IdHerramienta, IdEstado, Observaciones, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @IdConMovimientos, @Fecha, @IdTipo, @IdSubTipo, @IdBodegaPrimaria, @IdBodegaSecundaria, @IdProyecto, @IdEmpleado, @IdHerramienta, @IdEstado, @Observaciones, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarMovimientos]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Fecha as datetime = NULL,
  @IdTipo as int = NULL,
  @IdSubTipo as int = NULL,
  @IdBodegaPrimaria as int = NULL,
  @IdBodegaSecundaria as int = NULL,
  @IdProyecto as int = NULL,
  @IdEmpleado as int = NULL,
  @IdHerramienta as int = NULL,
  @IdEstado as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Movimientos set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    Fecha = ISNULL(@Fecha, Fecha),
    IdTipo = ISNULL(@IdTipo, IdTipo),
    IdSubTipo = ISNULL(@IdSubTipo, IdSubTipo),
    IdBodegaPrimaria = ISNULL(@IdBodegaPrimaria, IdBodegaPrimaria),
    IdBodegaSecundaria = ISNULL(@IdBodegaSecundaria, IdBodegaSecundaria),
    IdProyecto = ISNULL(@IdProyecto, IdProyecto),
    IdEmpleado = ISNULL(@IdEmpleado, IdEmpleado),
    IdHerramienta = ISNULL(@IdHerramienta, IdHerramienta),
    IdEstado = ISNULL(@IdEstado, IdEstado),
    Observaciones = ISNULL(@Observaciones, Observaciones),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarMovimientos]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Fecha as datetime = NULL,
  @IdTipo as int = NULL,
  @IdSubTipo as int = NULL,
  @IdBodegaPrimaria as int = NULL,
  @IdBodegaSecundaria as int = NULL,
  @IdProyecto as int = NULL,
  @IdEmpleado as int = NULL,
  @IdHerramienta as int = NULL,
  @IdEstado as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Movimientos where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarImprimirListados]
  @Id as int = NULL,
  @IdItem as int = NULL,
  @SaldoNuevoPedido as decimal(18,2) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from ImprimirListados T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdItem is null or T.IdItem = @IdItem)
    and (@SaldoNuevoPedido is null or T.SaldoNuevoPedido = @SaldoNuevoPedido)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarImprimirListados]
  @Id as int = NULL,
  @IdItem as int = NULL,
  @SaldoNuevoPedido as decimal(18,2) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ImprimirListados(IdItem, SaldoNuevoPedido)
  values(@IdItem, @SaldoNuevoPedido)
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarImprimirListados]
  @Id as int = NULL,
  @IdItem as int = NULL,
  @SaldoNuevoPedido as decimal(18,2) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ImprimirListados set
    IdItem = ISNULL(@IdItem, IdItem),
    SaldoNuevoPedido = ISNULL(@SaldoNuevoPedido, SaldoNuevoPedido)
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarImprimirListados]
  @Id as int = NULL,
  @IdItem as int = NULL,
  @SaldoNuevoPedido as decimal(18,2) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from ImprimirListados where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarClientesXRuta]
  @Id as int = NULL,
  @IdRuta as int = NULL,
  @IdCliente as int = NULL,
  @Orden as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from ClientesXRuta T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdRuta is null or T.IdRuta = @IdRuta)
    and (@IdCliente is null or T.IdCliente = @IdCliente)
    and (@Orden is null or T.Orden = @Orden)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarClientesXRuta]
  @Id as int = NULL,
  @IdRuta as int = NULL,
  @IdCliente as int = NULL,
  @Orden as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ClientesXRuta(IdRuta, IdCliente, Orden, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdRuta, @IdCliente, @Orden, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarClientesXRuta]
  @Id as int = NULL,
  @IdRuta as int = NULL,
  @IdCliente as int = NULL,
  @Orden as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ClientesXRuta set
    IdRuta = ISNULL(@IdRuta, IdRuta),
    IdCliente = ISNULL(@IdCliente, IdCliente),
    Orden = ISNULL(@Orden, Orden),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarClientesXRuta]
  @Id as int = NULL,
  @IdRuta as int = NULL,
  @IdCliente as int = NULL,
  @Orden as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from ClientesXRuta where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarProductosXProveedor]
  @Id as int = NULL,
  @IdProducto as int = NULL,
  @IdProveedor as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from ProductosXProveedor T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdProducto is null or T.IdProducto = @IdProducto)
    and (@IdProveedor is null or T.IdProveedor = @IdProveedor)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarProductosXProveedor]
  @Id as int = NULL,
  @IdProducto as int = NULL,
  @IdProveedor as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ProductosXProveedor(IdProducto, IdProveedor, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdProducto, @IdProveedor, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarProductosXProveedor]
  @Id as int = NULL,
  @IdProducto as int = NULL,
  @IdProveedor as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ProductosXProveedor set
    IdProducto = ISNULL(@IdProducto, IdProducto),
    IdProveedor = ISNULL(@IdProveedor, IdProveedor),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarProductosXProveedor]
  @Id as int = NULL,
  @IdProducto as int = NULL,
  @IdProveedor as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from ProductosXProveedor where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarQuavovel_MarcasMoto]
  @Id as int = NULL,
  @Marca as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Quavovel_MarcasMoto T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Marca is null or T.Marca like '%' + @Marca + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarQuavovel_MarcasMoto]
  @Id as int = NULL,
  @Marca as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Quavovel_MarcasMoto(Marca, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@Marca, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarQuavovel_MarcasMoto]
  @Id as int = NULL,
  @Marca as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Quavovel_MarcasMoto set
    Marca = ISNULL(@Marca, Marca),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarQuavovel_MarcasMoto]
  @Id as int = NULL,
  @Marca as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Quavovel_MarcasMoto where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarResolucionesFacturaVenta]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @NumeroInicial as int = NULL,
  @NumeroFinal as int = NULL,
  @NumeroActual as int = NULL,
  @Resolucion as nvarchar(250) = NULL,
  @Orden as int = NULL,
  @Activo as bit = NULL,
  @Prefijo as nvarchar(50) = NULL,
  @Tipo as int = NULL,
  @FechaExpedicion as datetime = NULL,
  @DuracionMeses as int = NULL,
  @resolution_id as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from ResolucionesFacturaVenta T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@NumeroInicial is null or T.NumeroInicial = @NumeroInicial)
    and (@NumeroFinal is null or T.NumeroFinal = @NumeroFinal)
    and (@NumeroActual is null or T.NumeroActual = @NumeroActual)
    and (@Resolucion is null or T.Resolucion like '%' + @Resolucion + '%')
    and (@Orden is null or T.Orden = @Orden)
    and (@Activo is null or T.Activo = @Activo)
    and (@Prefijo is null or T.Prefijo like '%' + @Prefijo + '%')
    and (@Tipo is null or T.Tipo = @Tipo)
    and (@FechaExpedicion is null or T.FechaExpedicion = @FechaExpedicion)
    and (@DuracionMeses is null or T.DuracionMeses = @DuracionMeses)
    and (@resolution_id is null or T.resolution_id = @resolution_id)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Orden, T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarResolucionesFacturaVenta]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @NumeroInicial as int = NULL,
  @NumeroFinal as int = NULL,
  @NumeroActual as int = NULL,
  @Resolucion as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ResolucionesFacturaVenta(IdEmpresa, NumeroInicial, NumeroFinal, NumeroActual, Resolucion, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @NumeroInicial, @NumeroFinal, @NumeroActual, @Resolucion, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarResolucionesFacturaVenta]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @NumeroInicial as int = NULL,
  @NumeroFinal as int = NULL,
  @NumeroActual as int = NULL,
  @Resolucion as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ResolucionesFacturaVenta set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    NumeroInicial = ISNULL(@NumeroInicial, NumeroInicial),
    NumeroFinal = ISNULL(@NumeroFinal, NumeroFinal),
    NumeroActual = ISNULL(@NumeroActual, NumeroActual),
    Resolucion = ISNULL(@Resolucion, Resolucion),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCargos]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @SalarioBasico as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Cargos T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@SalarioBasico is null or T.SalarioBasico = @SalarioBasico)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarCargos]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @SalarioBasico as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Cargos(Nombre, SalarioBasico, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@Nombre, @SalarioBasico, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarCargos]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @SalarioBasico as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Cargos set
    Nombre = ISNULL(@Nombre, Nombre),
    SalarioBasico = ISNULL(@SalarioBasico, SalarioBasico),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarCargos]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @SalarioBasico as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Cargos where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarHerramientas]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdFamiliaHer as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdFacturaCompra as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @ReferenciaExacta as nvarchar(250) = NULL,
  @CodigoExacto as nvarchar(50) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Herramientas T
  where 1=1
    and (@ReferenciaExacta is null or T.Referencia = @ReferenciaExacta)
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdFamiliaHer is null or T.IdFamiliaHer = @IdFamiliaHer)
    and (@Codigo is null or T.Codigo like '%' + @Codigo + '%')
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@IdMarca is null or T.IdMarca = @IdMarca)
    and (@Referencia is null or T.Referencia like '%' + @Referencia + '%')
    and (@Foto is null or T.Foto like '%' + @Foto + '%')
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@IdFacturaCompra is null or T.IdFacturaCompra = @IdFacturaCompra)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@CodigoExacto is null or T.Codigo = @CodigoExacto)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarHerramientasEnBodega]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdFamiliaHer as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @ReferenciaExacta as nvarchar(250) = NULL,
  @CodigoExacto as nvarchar(50) = NULL,
  @IdBodega as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Herramientas T
  where 1=1
    and exists (select 1 from Movimientos M where M.IdHerramienta = T.Id) and (select top 1 M.IdProyecto from Movimientos M where M.IdHerramienta = T.Id order by M.Fecha desc, M.Id desc) is null and (@IdBodega is null or (select top 1 M.IdBodegaSecundaria from Movimientos M where M.IdHerramienta = T.Id order by M.Fecha desc, M.Id desc) = @IdBodega)
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdFamiliaHer is null or T.IdFamiliaHer = @IdFamiliaHer)
    and (@Codigo is null or T.Codigo like '%' + @Codigo + '%')
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@IdMarca is null or T.IdMarca = @IdMarca)
    and (@Referencia is null or T.Referencia like '%' + @Referencia + '%')
    and (@Foto is null or T.Foto like '%' + @Foto + '%')
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@CodigoExacto is null or T.Codigo = @CodigoExacto)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarHerramientasEnProyecto]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdFamiliaHer as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @ReferenciaExacta as nvarchar(250) = NULL,
  @CodigoExacto as nvarchar(50) = NULL,
  @IdProyecto as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Herramientas T
  where 1=1
    and (select top 1 M.IdProyecto from Movimientos M where M.IdHerramienta = T.Id order by M.Fecha desc, M.Id desc) is not null
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdFamiliaHer is null or T.IdFamiliaHer = @IdFamiliaHer)
    and (@Codigo is null or T.Codigo like '%' + @Codigo + '%')
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@IdMarca is null or T.IdMarca = @IdMarca)
    and (@Referencia is null or T.Referencia like '%' + @Referencia + '%')
    and (@Foto is null or T.Foto like '%' + @Foto + '%')
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@CodigoExacto is null or T.Codigo = @CodigoExacto)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarHerramientasSinMovimientos]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdFamiliaHer as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @ReferenciaExacta as nvarchar(250) = NULL,
  @CodigoExacto as nvarchar(50) = NULL,
  @IdBodega as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Herramientas T
  where 1=1
    and not exists (select 1 from Movimientos M where M.IdHerramienta = T.Id)
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdFamiliaHer is null or T.IdFamiliaHer = @IdFamiliaHer)
    and (@Codigo is null or T.Codigo like '%' + @Codigo + '%')
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@IdMarca is null or T.IdMarca = @IdMarca)
    and (@Referencia is null or T.Referencia like '%' + @Referencia + '%')
    and (@Foto is null or T.Foto like '%' + @Foto + '%')
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@CodigoExacto is null or T.Codigo = @CodigoExacto)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarHerramientas]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdFamiliaHer as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdFacturaCompra as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Herramientas(IdEmpresa, IdFamiliaHer, Codigo, Nombre, IdMarca, Referencia, Foto, Observaciones, IdFacturaCompra, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @IdFamiliaHer, @Codigo, @Nombre, @IdMarca, @Referencia, @Foto, @Observaciones, @IdFacturaCompra, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarHerramientas]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdFamiliaHer as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdFacturaCompra as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Herramientas set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    IdFamiliaHer = ISNULL(@IdFamiliaHer, IdFamiliaHer),
    Codigo = ISNULL(@Codigo, Codigo),
    Nombre = ISNULL(@Nombre, Nombre),
    IdMarca = ISNULL(@IdMarca, IdMarca),
    Referencia = ISNULL(@Referencia, Referencia),
    Foto = ISNULL(@Foto, Foto),
    Observaciones = ISNULL(@Observaciones, Observaciones),
    IdFacturaCompra = ISNULL(@IdFacturaCompra, IdFacturaCompra),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarHerramientas]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdFamiliaHer as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdFacturaCompra as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Herramientas where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarHerramientasFoto]
  @Id as int = NULL,
  @Foto as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Herramientas set
    Foto = ISNULL(@Foto, Foto),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarHerramientasFacturaCompra]
  @Id as int = NULL,
  @IdFacturaCompra as int = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Herramientas set
    IdFacturaCompra = ISNULL(@IdFacturaCompra, IdFacturaCompra),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[IngresarKardex]
  @Id as int = NULL,
  @Tipo as nvarchar(250) = NULL,
  @Fecha as datetime = NULL,
  @Factura as nvarchar(250) = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValUniBruto as decimal(18,2) = NULL,
  @CostoBruto as decimal(18,2) = NULL,
  @ValUniDes as decimal(18,2) = NULL,
  @ValDes as decimal(18,2) = NULL,
  @ValUniCDes as decimal(18,2) = NULL,
  @CostoCDes as decimal(18,2) = NULL,
  @ValUniIva as decimal(18,2) = NULL,
  @ValIva as decimal(18,2) = NULL,
  @ValUniCIva as decimal(18,2) = NULL,
  @CostoCIva as decimal(18,2) = NULL,
  @CantidadSaldo as decimal(18,2) = NULL,
  @CostoSaldo as decimal(18,2) = NULL,
  @CostoUnitario as decimal(18,2) = NULL,
  @Descripcion as nvarchar(max) = NULL,
  @IdProducto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdNc as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Kardex(Tipo, Fecha, Factura, Cantidad, ValUniBruto, CostoBruto, ValUniDes, ValDes, ValUniCDes, CostoCDes, ValUniIva, ValIva, ValUniCIva, CostoCIva, CantidadSaldo, CostoSaldo, CostoUnitario, Descripcion, IdProducto, FechaInserto, IdNc)
  values(@Tipo, @Fecha, @Factura, @Cantidad, @ValUniBruto, @CostoBruto, @ValUniDes, @ValDes, @ValUniCDes, @CostoCDes, @ValUniIva, @ValIva, @ValUniCIva, @CostoCIva, @CantidadSaldo, @CostoSaldo, @CostoUnitario, @Descripcion, @IdProducto, getdate(), @IdNc)
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ConsultarTablas]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdEmpleadoInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdEmpleadoModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Tablas T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@IdEmpleadoInserto is null or T.IdEmpleadoInserto = @IdEmpleadoInserto)
    and (@IdEmpleadoModifico is null or T.IdEmpleadoModifico = @IdEmpleadoModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarTablas]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdEmpleadoInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdEmpleadoModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Tablas(Nombre, IdEmpleadoInserto, FechaInserto, IdEmpleadoModifico, FechaModifico)
  values(@Nombre, @IdEmpleadoInserto, getdate(), @IdEmpleadoModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarTablas]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdEmpleadoInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdEmpleadoModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Tablas set
    Nombre = ISNULL(@Nombre, Nombre),
    IdEmpleadoModifico = ISNULL(@IdEmpleadoModifico, IdEmpleadoModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarTablas]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdEmpleadoInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdEmpleadoModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Tablas where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[IngresarParametrosSistema]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @CeInicial as int = NULL,
  @CiInicial as int = NULL,
  @DiasAvisoFVCredito as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ParametrosSistema(IdEmpresa, CeInicial, CiInicial, DiasAvisoFVCredito, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @CeInicial, @CiInicial, @DiasAvisoFVCredito, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarParametrosSistema]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @CeInicial as int = NULL,
  @CiInicial as int = NULL,
  @DiasAvisoFVCredito as int = NULL,
  @NotasCreditoInicial as int = NULL,
  @NotasDebitoInicial as int = NULL,
  @IdTipoBusquedaProducto as int = NULL,
  @InicialesCliente as nvarchar(50) = NULL,
  @CotizacionesInicial as int = NULL,
  @VigenciaCotizacion as int = NULL,
  @ConnectionStringWindows as nvarchar(max) = NULL,
  @IdTipoBusquedaProductoPor as int = NULL,
  @MensajeFacturaVenta as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ParametrosSistema set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    CeInicial = ISNULL(@CeInicial, CeInicial),
    CiInicial = ISNULL(@CiInicial, CiInicial),
    DiasAvisoFVCredito = ISNULL(@DiasAvisoFVCredito, DiasAvisoFVCredito),
    NotasCreditoInicial = ISNULL(@NotasCreditoInicial, NotasCreditoInicial),
    NotasDebitoInicial = ISNULL(@NotasDebitoInicial, NotasDebitoInicial),
    IdTipoBusquedaProducto = ISNULL(@IdTipoBusquedaProducto, IdTipoBusquedaProducto),
    InicialesCliente = ISNULL(@InicialesCliente, InicialesCliente),
    CotizacionesInicial = ISNULL(@CotizacionesInicial, CotizacionesInicial),
    VigenciaCotizacion = ISNULL(@VigenciaCotizacion, VigenciaCotizacion),
    ConnectionStringWindows = ISNULL(@ConnectionStringWindows, ConnectionStringWindows),
    IdTipoBusquedaProductoPor = ISNULL(@IdTipoBusquedaProductoPor, IdTipoBusquedaProductoPor),
    MensajeFacturaVenta = ISNULL(@MensajeFacturaVenta, MensajeFacturaVenta),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasCompraDetalle]
  @Id as int = NULL,
  @IdFacturaCompra as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdHerramienta as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorBruto as decimal(18,2) = NULL,
  @PorDescuento as decimal(18,2) = NULL,
  @ValorDescuento as decimal(18,2) = NULL,
  @PorIva as decimal(18,2) = NULL,
  @ValorIva as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdTipoCalculo as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from FacturasCompraDetalle T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdFacturaCompra is null or T.IdFacturaCompra = @IdFacturaCompra)
    and (@IdTipoItem is null or T.IdTipoItem = @IdTipoItem)
    and (@IdProducto is null or T.IdProducto = @IdProducto)
    and (@IdHerramienta is null or T.IdHerramienta = @IdHerramienta)
    and (@Cantidad is null or T.Cantidad = @Cantidad)
    and (@ValorUnitario is null or T.ValorUnitario = @ValorUnitario)
    and (@ValorBruto is null or T.ValorBruto = @ValorBruto)
    and (@PorDescuento is null or T.PorDescuento = @PorDescuento)
    and (@ValorDescuento is null or T.ValorDescuento = @ValorDescuento)
    and (@PorIva is null or T.PorIva = @PorIva)
    and (@ValorIva is null or T.ValorIva = @ValorIva)
    and (@ValorNeto is null or T.ValorNeto = @ValorNeto)
    and (@IdTipoCalculo is null or T.IdTipoCalculo = @IdTipoCalculo)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarFacturasCompraDetalle]
  @Id as int = NULL,
  @IdFacturaCompra as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdHerramienta as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorBruto as decimal(18,2) = NULL,
  @PorDescuento as decimal(18,2) = NULL,
  @ValorDescuento as decimal(18,2) = NULL,
  @PorIva as decimal(18,2) = NULL,
  @ValorIva as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdTipoCalculo as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into FacturasCompraDetalle(IdFacturaCompra, IdTipoItem, IdProducto, IdHerramienta, Cantidad, ValorUnitario, ValorBruto, PorDescuento, ValorDescuento, PorIva, ValorIva, ValorNeto, IdTipoCalculo, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdFacturaCompra, @IdTipoItem, @IdProducto, @IdHerramienta, @Cantidad, @ValorUnitario, @ValorBruto, @PorDescuento, @ValorDescuento, @PorIva, @ValorIva, @ValorNeto, @IdTipoCalculo, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarFacturasCompraDetalle]
  @Id as int = NULL,
  @IdFacturaCompra as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdHerramienta as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorBruto as decimal(18,2) = NULL,
  @PorDescuento as decimal(18,2) = NULL,
  @ValorDescuento as decimal(18,2) = NULL,
  @PorIva as decimal(18,2) = NULL,
  @ValorIva as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdTipoCalculo as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasCompraDetalle set
    IdFacturaCompra = ISNULL(@IdFacturaCompra, IdFacturaCompra),
    IdTipoItem = ISNULL(@IdTipoItem, IdTipoItem),
    IdProducto = ISNULL(@IdProducto, IdProducto),
    IdHerramienta = ISNULL(@IdHerramienta, IdHerramienta),
    Cantidad = ISNULL(@Cantidad, Cantidad),
    ValorUnitario = ISNULL(@ValorUnitario, ValorUnitario),
    ValorBruto = ISNULL(@ValorBruto, ValorBruto),
    PorDescuento = ISNULL(@PorDescuento, PorDescuento),
    ValorDescuento = ISNULL(@ValorDescuento, ValorDescuento),
    PorIva = ISNULL(@PorIva, PorIva),
    ValorIva = ISNULL(@ValorIva, ValorIva),
    ValorNeto = ISNULL(@ValorNeto, ValorNeto),
    IdTipoCalculo = ISNULL(@IdTipoCalculo, IdTipoCalculo),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarFacturasCompraDetalle]
  @Id as int = NULL,
  @IdFacturaCompra as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdHerramienta as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorBruto as decimal(18,2) = NULL,
  @PorDescuento as decimal(18,2) = NULL,
  @ValorDescuento as decimal(18,2) = NULL,
  @PorIva as decimal(18,2) = NULL,
  @ValorIva as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdTipoCalculo as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from FacturasCompraDetalle where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarDocumentosSoporte]
  @Id as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdResolucion as int = NULL,
  @Fecha as datetime = NULL,
  @IdFormaPago as int = NULL,
  @FechaVencimiento as datetime = NULL,
  @IdProveedor as int = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @PorcentajeReteRenta as decimal(18,2) = NULL,
  @PorcentajeReteIca as decimal(18,2) = NULL,
  @BaseRetenciones as decimal(18,2) = NULL,
  @is_valid as bit = NULL,
  @is_restored as bit = NULL,
  @algorithm as nvarchar(max) = NULL,
  @class as nvarchar(50) = NULL,
  @number as nvarchar(50) = NULL,
  @uuid as nvarchar(max) = NULL,
  @issue_date as datetime = NULL,
  @expedition_date as datetime = NULL,
  @zip_key as nvarchar(max) = NULL,
  @status_code as nvarchar(50) = NULL,
  @status_description as nvarchar(max) = NULL,
  @status_message as nvarchar(max) = NULL,
  @mail_sending_message as nvarchar(max) = NULL,
  @xml_name as nvarchar(max) = NULL,
  @zip_name as nvarchar(max) = NULL,
  @signature as nvarchar(max) = NULL,
  @qr_code as nvarchar(max) = NULL,
  @qr_data as nvarchar(max) = NULL,
  @qr_link as nvarchar(max) = NULL,
  @pdf_download_link as nvarchar(max) = NULL,
  @xml_base64_bytes as nvarchar(max) = NULL,
  @application_response_base64_bytes as nvarchar(max) = NULL,
  @attached_document_base64_bytes as nvarchar(max) = NULL,
  @pdf_base64_bytes as nvarchar(max) = NULL,
  @zip_base64_bytes as nvarchar(max) = NULL,
  @type_environment_id as int = NULL,
  @JsonSoenac as nvarchar(max) = NULL,
  @RespuestaSoenac as nvarchar(max) = NULL,
  @errors_messages_1 as nvarchar(max) = NULL,
  @errors_messages_2 as nvarchar(max) = NULL,
  @errors_messages_3 as nvarchar(max) = NULL,
  @NumeroExacto as nvarchar(50) = NULL,
  @IdResoluciones as nvarchar(max) = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from DocumentosSoporte T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Numero is null or T.Numero like '%' + @Numero + '%')
    and (@IdResolucion is null or T.IdResolucion = @IdResolucion)
    and (@Fecha is null or T.Fecha = @Fecha)
    and (@IdFormaPago is null or T.IdFormaPago = @IdFormaPago)
    and (@FechaVencimiento is null or T.FechaVencimiento = @FechaVencimiento)
    and (@IdProveedor is null or T.IdProveedor = @IdProveedor)
    and (@TotalBruto is null or T.TotalBruto = @TotalBruto)
    and (@ReteIca is null or T.ReteIca = @ReteIca)
    and (@ReteRenta is null or T.ReteRenta = @ReteRenta)
    and (@TotalNeto is null or T.TotalNeto = @TotalNeto)
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@IdEmpleadoElaboro is null or T.IdEmpleadoElaboro = @IdEmpleadoElaboro)
    and (@PorcentajeReteRenta is null or T.PorcentajeReteRenta = @PorcentajeReteRenta)
    and (@PorcentajeReteIca is null or T.PorcentajeReteIca = @PorcentajeReteIca)
    and (@BaseRetenciones is null or T.BaseRetenciones = @BaseRetenciones)
    and (@is_valid is null or T.is_valid = @is_valid)
    and (@is_restored is null or T.is_restored = @is_restored)
    and (@algorithm is null or T.algorithm like '%' + @algorithm + '%')
    and (@class is null or T.class like '%' + @class + '%')
    and (@number is null or T.number like '%' + @number + '%')
    and (@uuid is null or T.uuid like '%' + @uuid + '%')
    and (@issue_date is null or T.issue_date = @issue_date)
    and (@expedition_date is null or T.expedition_date = @expedition_date)
    and (@zip_key is null or T.zip_key like '%' + @zip_key + '%')
    and (@status_code is null or T.status_code like '%' + @status_code + '%')
    and (@status_description is null or T.status_description like '%' + @status_description + '%')
    and (@status_message is null or T.status_message like '%' + @status_message + '%')
    and (@mail_sending_message is null or T.mail_sending_message like '%' + @mail_sending_message + '%')
    and (@xml_name is null or T.xml_name like '%' + @xml_name + '%')
    and (@zip_name is null or T.zip_name like '%' + @zip_name + '%')
    and (@signature is null or T.signature like '%' + @signature + '%')
    and (@qr_code is null or T.qr_code like '%' + @qr_code + '%')
    and (@qr_data is null or T.qr_data like '%' + @qr_data + '%')
    and (@qr_link is null or T.qr_link like '%' + @qr_link + '%')
    and (@pdf_download_link is null or T.pdf_download_link like '%' + @pdf_download_link + '%')
    and (@xml_base64_bytes is null or T.xml_base64_bytes like '%' + @xml_base64_bytes + '%')
    and (@application_response_base64_bytes is null or T.application_response_base64_bytes like '%' + @application_response_base64_bytes + '%')
    and (@attached_document_base64_bytes is null or T.attached_document_base64_bytes like '%' + @attached_document_base64_bytes + '%')
    and (@pdf_base64_bytes is null or T.pdf_base64_bytes like '%' + @pdf_base64_bytes + '%')
    and (@zip_base64_bytes is null or T.zip_base64_bytes like '%' + @zip_base64_bytes + '%')
    and (@type_environment_id is null or T.type_environment_id = @type_environment_id)
    and (@JsonSoenac is null or T.JsonSoenac like '%' + @JsonSoenac + '%')
    and (@RespuestaSoenac is null or T.RespuestaSoenac like '%' + @RespuestaSoenac + '%')
    and (@errors_messages_1 is null or T.errors_messages_1 like '%' + @errors_messages_1 + '%')
    and (@errors_messages_2 is null or T.errors_messages_2 like '%' + @errors_messages_2 + '%')
    and (@errors_messages_3 is null or T.errors_messages_3 like '%' + @errors_messages_3 + '%')
    and (@NumeroExacto is null or T.Numero = @NumeroExacto)
    and (@FechaInicial is null or T.Fecha >= @FechaInicial)
    and (@FechaFinal is null or T.Fecha < dateadd(day, 1, @FechaFinal))
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarDocumentosSoporte]
  @Id as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdResolucion as int = NULL,
  @Fecha as datetime = NULL,
  @IdFormaPago as int = NULL,
  @FechaVencimiento as datetime = NULL,
  @IdProveedor as int = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @PorcentajeReteRenta as decimal(18,2) = NULL,
  @PorcentajeReteIca as decimal(18,2) = NULL,
  @BaseRetenciones as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into DocumentosSoporte(Numero, IdResolucion, Fecha, IdFormaPago, FechaVencimiento, IdProveedor, TotalBruto, ReteIca, ReteRenta, TotalNeto, Observaciones, IdEmpleadoElaboro, PorcentajeReteRenta, PorcentajeReteIca, BaseRetenciones, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@Numero, @IdResolucion, @Fecha, @IdFormaPago, @FechaVencimiento, @IdProveedor, @TotalBruto, @ReteIca, @ReteRenta, @TotalNeto, @Observaciones, @IdEmpleadoElaboro, @PorcentajeReteRenta, @PorcentajeReteIca, @BaseRetenciones, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarDocumentosSoporte]
  @Id as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdResolucion as int = NULL,
  @Fecha as datetime = NULL,
  @IdFormaPago as int = NULL,
  @FechaVencimiento as datetime = NULL,
  @IdProveedor as int = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @PorcentajeReteRenta as decimal(18,2) = NULL,
  @PorcentajeReteIca as decimal(18,2) = NULL,
  @BaseRetenciones as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update DocumentosSoporte set
    Numero = ISNULL(@Numero, Numero),
    IdResolucion = ISNULL(@IdResolucion, IdResolucion),
    Fecha = ISNULL(@Fecha, Fecha),
    IdFormaPago = ISNULL(@IdFormaPago, IdFormaPago),
    FechaVencimiento = ISNULL(@FechaVencimiento, FechaVencimiento),
    IdProveedor = ISNULL(@IdProveedor, IdProveedor),
    TotalBruto = ISNULL(@TotalBruto, TotalBruto),
    ReteIca = ISNULL(@ReteIca, ReteIca),
    ReteRenta = ISNULL(@ReteRenta, ReteRenta),
    TotalNeto = ISNULL(@TotalNeto, TotalNeto),
    Observaciones = ISNULL(@Observaciones, Observaciones),
    IdEmpleadoElaboro = ISNULL(@IdEmpleadoElaboro, IdEmpleadoElaboro),
    PorcentajeReteRenta = ISNULL(@PorcentajeReteRenta, PorcentajeReteRenta),
    PorcentajeReteIca = ISNULL(@PorcentajeReteIca, PorcentajeReteIca),
    BaseRetenciones = ISNULL(@BaseRetenciones, BaseRetenciones),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarDocumentosSoporteJsonSoenac]
  @Id as int = NULL,
  @JsonSoenac as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update DocumentosSoporte set
    JsonSoenac = ISNULL(@JsonSoenac, JsonSoenac),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarDocumentosSoporteNotaAjusteJsonSoenac]
  @Id as int = NULL,
  @JsonSoenac_NC as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update DocumentosSoporte set
    JsonSoenac_NC = ISNULL(@JsonSoenac_NC, JsonSoenac_NC),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarDocumentosSoporteRespuestaSoenac]
  @Id as int = NULL,
  @is_valid as bit = NULL,
  @is_restored as bit = NULL,
  @algorithm as nvarchar(max) = NULL,
  @class as nvarchar(50) = NULL,
  @number as nvarchar(50) = NULL,
  @uuid as nvarchar(max) = NULL,
  @issue_date as datetime = NULL,
  @expedition_date as datetime = NULL,
  @zip_key as nvarchar(max) = NULL,
  @status_code as nvarchar(50) = NULL,
  @status_description as nvarchar(max) = NULL,
  @status_message as nvarchar(max) = NULL,
  @mail_sending_message as nvarchar(max) = NULL,
  @xml_name as nvarchar(max) = NULL,
  @zip_name as nvarchar(max) = NULL,
  @signature as nvarchar(max) = NULL,
  @qr_code as nvarchar(max) = NULL,
  @qr_data as nvarchar(max) = NULL,
  @qr_link as nvarchar(max) = NULL,
  @pdf_download_link as nvarchar(max) = NULL,
  @xml_base64_bytes as nvarchar(max) = NULL,
  @application_response_base64_bytes as nvarchar(max) = NULL,
  @attached_document_base64_bytes as nvarchar(max) = NULL,
  @pdf_base64_bytes as nvarchar(max) = NULL,
  @zip_base64_bytes as nvarchar(max) = NULL,
  @type_environment_id as int = NULL,
  @JsonSoenac as nvarchar(max) = NULL,
  @RespuestaSoenac as nvarchar(max) = NULL,
  @errors_messages_1 as nvarchar(max) = NULL,
  @errors_messages_2 as nvarchar(max) = NULL,
  @errors_messages_3 as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update DocumentosSoporte set
    is_valid = ISNULL(@is_valid, is_valid),
    is_restored = ISNULL(@is_restored, is_restored),
    algorithm = ISNULL(@algorithm, algorithm),
    class = ISNULL(@class, class),
    number = ISNULL(@number, number),
    uuid = ISNULL(@uuid, uuid),
    issue_date = ISNULL(@issue_date, issue_date),
    expedition_date = ISNULL(@expedition_date, expedition_date),
    zip_key = ISNULL(@zip_key, zip_key),
    status_code = ISNULL(@status_code, status_code),
    status_description = ISNULL(@status_description, status_description),
    status_message = ISNULL(@status_message, status_message),
    mail_sending_message = ISNULL(@mail_sending_message, mail_sending_message),
    xml_name = ISNULL(@xml_name, xml_name),
    zip_name = ISNULL(@zip_name, zip_name),
    signature = ISNULL(@signature, signature),
    qr_code = ISNULL(@qr_code, qr_code),
    qr_data = ISNULL(@qr_data, qr_data),
    qr_link = ISNULL(@qr_link, qr_link),
    pdf_download_link = ISNULL(@pdf_download_link, pdf_download_link),
    xml_base64_bytes = ISNULL(@xml_base64_bytes, xml_base64_bytes),
    application_response_base64_bytes = ISNULL(@application_response_base64_bytes, application_response_base64_bytes),
    attached_document_base64_bytes = ISNULL(@attached_document_base64_bytes, attached_document_base64_bytes),
    pdf_base64_bytes = ISNULL(@pdf_base64_bytes, pdf_base64_bytes),
    zip_base64_bytes = ISNULL(@zip_base64_bytes, zip_base64_bytes),
    type_environment_id = ISNULL(@type_environment_id, type_environment_id),
    JsonSoenac = ISNULL(@JsonSoenac, JsonSoenac),
    RespuestaSoenac = ISNULL(@RespuestaSoenac, RespuestaSoenac),
    errors_messages_1 = ISNULL(@errors_messages_1, errors_messages_1),
    errors_messages_2 = ISNULL(@errors_messages_2, errors_messages_2),
    errors_messages_3 = ISNULL(@errors_messages_3, errors_messages_3),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarDocumentosSoporteNotaAjusteRespuestaSoenac]
  @Id as int = NULL,
  @is_valid_NC as bit = NULL,
  @is_restored_NC as bit = NULL,
  @algorithm_NC as nvarchar(max) = NULL,
  @class_NC as nvarchar(50) = NULL,
  @number_NC as nvarchar(50) = NULL,
  @uuid_NC as nvarchar(max) = NULL,
  @issue_date_NC as datetime = NULL,
  @expedition_date_NC as datetime = NULL,
  @zip_key_NC as nvarchar(max) = NULL,
  @status_code_NC as nvarchar(50) = NULL,
  @status_description_NC as nvarchar(max) = NULL,
  @status_message_NC as nvarchar(max) = NULL,
  @mail_sending_message_NC as nvarchar(max) = NULL,
  @xml_name_NC as nvarchar(max) = NULL,
  @zip_name_NC as nvarchar(max) = NULL,
  @signature_NC as nvarchar(max) = NULL,
  @qr_code_NC as nvarchar(max) = NULL,
  @qr_data_NC as nvarchar(max) = NULL,
  @qr_link_NC as nvarchar(max) = NULL,
  @pdf_download_link_NC as nvarchar(max) = NULL,
  @xml_base64_bytes_NC as nvarchar(max) = NULL,
  @application_response_base64_bytes_NC as nvarchar(max) = NULL,
  @attached_document_base64_bytes_NC as nvarchar(max) = NULL,
  @pdf_base64_bytes_NC as nvarchar(max) = NULL,
  @zip_base64_bytes_NC as nvarchar(max) = NULL,
  @type_environment_id_NC as int = NULL,
  @JsonSoenac_NC as nvarchar(max) = NULL,
  @RespuestaSoenac_NC as nvarchar(max) = NULL,
  @errors_messages_1_NC as nvarchar(max) = NULL,
  @errors_messages_2_NC as nvarchar(max) = NULL,
  @errors_messages_3_NC as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update DocumentosSoporte set
    is_valid_NC = ISNULL(@is_valid_NC, is_valid_NC),
    is_restored_NC = ISNULL(@is_restored_NC, is_restored_NC),
    algorithm_NC = ISNULL(@algorithm_NC, algorithm_NC),
    class_NC = ISNULL(@class_NC, class_NC),
    number_NC = ISNULL(@number_NC, number_NC),
    uuid_NC = ISNULL(@uuid_NC, uuid_NC),
    issue_date_NC = ISNULL(@issue_date_NC, issue_date_NC),
    expedition_date_NC = ISNULL(@expedition_date_NC, expedition_date_NC),
    zip_key_NC = ISNULL(@zip_key_NC, zip_key_NC),
    status_code_NC = ISNULL(@status_code_NC, status_code_NC),
    status_description_NC = ISNULL(@status_description_NC, status_description_NC),
    status_message_NC = ISNULL(@status_message_NC, status_message_NC),
    mail_sending_message_NC = ISNULL(@mail_sending_message_NC, mail_sending_message_NC),
    xml_name_NC = ISNULL(@xml_name_NC, xml_name_NC),
    zip_name_NC = ISNULL(@zip_name_NC, zip_name_NC),
    signature_NC = ISNULL(@signature_NC, signature_NC),
    qr_code_NC = ISNULL(@qr_code_NC, qr_code_NC),
    qr_data_NC = ISNULL(@qr_data_NC, qr_data_NC),
    qr_link_NC = ISNULL(@qr_link_NC, qr_link_NC),
    pdf_download_link_NC = ISNULL(@pdf_download_link_NC, pdf_download_link_NC),
    xml_base64_bytes_NC = ISNULL(@xml_base64_bytes_NC, xml_base64_bytes_NC),
    application_response_base64_bytes_NC = ISNULL(@application_response_base64_bytes_NC, application_response_base64_bytes_NC),
    attached_document_base64_bytes_NC = ISNULL(@attached_document_base64_bytes_NC, attached_document_base64_bytes_NC),
    pdf_base64_bytes_NC = ISNULL(@pdf_base64_bytes_NC, pdf_base64_bytes_NC),
    zip_base64_bytes_NC = ISNULL(@zip_base64_bytes_NC, zip_base64_bytes_NC),
    type_environment_id_NC = ISNULL(@type_environment_id_NC, type_environment_id_NC),
    JsonSoenac_NC = ISNULL(@JsonSoenac_NC, JsonSoenac_NC),
    RespuestaSoenac_NC = ISNULL(@RespuestaSoenac_NC, RespuestaSoenac_NC),
    errors_messages_1_NC = ISNULL(@errors_messages_1_NC, errors_messages_1_NC),
    errors_messages_2_NC = ISNULL(@errors_messages_2_NC, errors_messages_2_NC),
    errors_messages_3_NC = ISNULL(@errors_messages_3_NC, errors_messages_3_NC),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarDocumentosSoporte]
  @Id as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdResolucion as int = NULL,
  @Fecha as datetime = NULL,
  @IdFormaPago as int = NULL,
  @FechaVencimiento as datetime = NULL,
  @IdProveedor as int = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @PorcentajeReteRenta as decimal(18,2) = NULL,
  @PorcentajeReteIca as decimal(18,2) = NULL,
  @BaseRetenciones as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from DocumentosSoporte where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarQuavovel_ReferenciasMoto]
  @Id as int = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Quavovel_ReferenciasMoto T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdMarca is null or T.IdMarca = @IdMarca)
    and (@Referencia is null or T.Referencia like '%' + @Referencia + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarQuavovel_ReferenciasMoto]
  @Id as int = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Quavovel_ReferenciasMoto(IdMarca, Referencia, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdMarca, @Referencia, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarQuavovel_ReferenciasMoto]
  @Id as int = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Quavovel_ReferenciasMoto set
    IdMarca = ISNULL(@IdMarca, IdMarca),
    Referencia = ISNULL(@Referencia, Referencia),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarQuavovel_ReferenciasMoto]
  @Id as int = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Quavovel_ReferenciasMoto where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarNotasDebitoDetalle]
  @Id as int = NULL,
  @IdNotaDebito as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @MovProductos as bit = NULL,
  @IdProducto as int = NULL,
  @IdKardex as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from NotasDebitoDetalle T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdNotaDebito is null or T.IdNotaDebito = @IdNotaDebito)
    and (@Concepto is null or T.Concepto like '%' + @Concepto + '%')
    and (@Valor is null or T.Valor = @Valor)
    and (@MovProductos is null or T.MovProductos = @MovProductos)
    and (@IdProducto is null or T.IdProducto = @IdProducto)
    and (@IdKardex is null or T.IdKardex = @IdKardex)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarNotasDebitoDetalle]
  @Id as int = NULL,
  @IdNotaDebito as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @MovProductos as bit = NULL,
  @IdProducto as int = NULL,
  @IdKardex as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into NotasDebitoDetalle(IdNotaDebito, Concepto, Valor, MovProductos, IdProducto, IdKardex, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdNotaDebito, @Concepto, @Valor, @MovProductos, @IdProducto, @IdKardex, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarNotasDebitoDetalle]
  @Id as int = NULL,
  @IdNotaDebito as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @MovProductos as bit = NULL,
  @IdProducto as int = NULL,
  @IdKardex as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update NotasDebitoDetalle set
    IdNotaDebito = ISNULL(@IdNotaDebito, IdNotaDebito),
    Concepto = ISNULL(@Concepto, Concepto),
    Valor = ISNULL(@Valor, Valor),
    MovProductos = ISNULL(@MovProductos, MovProductos),
    IdProducto = ISNULL(@IdProducto, IdProducto),
    IdKardex = ISNULL(@IdKardex, IdKardex),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarNotasDebitoDetalle]
  @Id as int = NULL,
  @IdNotaDebito as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @MovProductos as bit = NULL,
  @IdProducto as int = NULL,
  @IdKardex as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from NotasDebitoDetalle where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarProductosXListasPrecios]
  @Id as int = NULL,
  @IdListasPrecios as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdServicio as int = NULL,
  @PrecioLista as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @CodigoProducto as nvarchar(50) = NULL,
  @NombreProducto as nvarchar(250) = NULL,
  @CodigoServicio as nvarchar(50) = NULL,
  @NombreServicio as nvarchar(250) = NULL,
  @CodigoProductoServicio as nvarchar(50) = NULL,
  @NombreProductoServicio as nvarchar(250) = NULL,
  @ReferenciaProducto as nvarchar(250) = NULL,
  @IdFamiliaProducto as int = NULL,
  @IdMarcaProducto as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    X.*,
    X.PrecioCompra * (1 + isnull(X.Iva, 0) / 100) as PrecioCompraConIva,
    X.PrecioLista - X.PrecioVenta as VariacionPrecioVenta,
    (X.PrecioLista - X.PrecioVenta) / nullif(X.PrecioVenta, 0) as PorVariacionPrecioVenta,
    X.PrecioLista / (1 + isnull(X.Iva, 0) / 100) - X.PrecioCompra as UtilidadPrecioLista,
    (X.PrecioLista - X.PrecioVenta) / (1 + isnull(X.Iva, 0) / 100) as VariacionUtilidad,
    ((X.PrecioLista - X.PrecioVenta) / (1 + isnull(X.Iva, 0) / 100)) / nullif(X.PrecioVenta / (1 + isnull(X.Iva, 0) / 100) - X.PrecioCompra, 0) as PorVariacionUtilidad,
    X.PrecioVenta - X.PrecioLista as ValorDescuento
  from (
  select
    T.*,
    LP.Nombre as NombreListasPrecios,
    case when T.IdTipoItem=1 then 'PRODUCTO' else 'SERVICIO' end as TipoItem,
    case when T.IdTipoItem=1 then P.Nombre else S.Nombre end as ProductoServicio,
    case when T.IdTipoItem=1 then P.Codigo else S.Codigo end as CodigoProductoServicio,
    MAR.Valor as MarcaProducto,
    FAM.Valor as FamiliaProducto,
    case when T.IdTipoItem=1 then P.Iva else S.Iva end as Iva,
    case when T.IdTipoItem=1 then P.ImpuestoConsumo else S.ImpuestoConsumo end as ImpuestoConsumo,
    case when T.IdTipoItem=1 then P.PrecioCompra else S.PrecioCosto end as PrecioCompra,
    case when T.IdTipoItem=1 then P.Utilidad else S.Utilidad end as Utilidad,
    case when T.IdTipoItem=1 then P.PrecioVenta else S.PrecioVenta end as PrecioVenta,
    isnull(LP.Automatica, 0) as Automatica,
    case when LP.Automatica=1 then 'SI' else 'NO' end as AutomaticaSiNo,
    isnull(LP.PorAutomatica, 0) as PorAutomatica
  from ProductosXListasPrecios T
  left join ListasPrecios LP on LP.Id = T.IdListasPrecios
  left join Productos P on P.Id = T.IdProducto and T.IdTipoItem = 1
  left join Servicios S on S.Id = T.IdServicio and T.IdTipoItem <> 1
  left join ValoresXTabla MAR on MAR.Id = P.IdMarca
  left join ValoresXTabla FAM on FAM.Id = P.IdFamiliaProducto
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdListasPrecios is null or T.IdListasPrecios = @IdListasPrecios)
    and (@IdTipoItem is null or T.IdTipoItem = @IdTipoItem)
    and (@IdProducto is null or T.IdProducto = @IdProducto)
    and (@IdServicio is null or T.IdServicio = @IdServicio)
    and (@PrecioLista is null or T.PrecioLista = @PrecioLista)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@CodigoProducto is null or P.Codigo like '%' + @CodigoProducto + '%')
    and (@NombreProducto is null or P.Nombre like '%' + @NombreProducto + '%')
    and (@CodigoServicio is null or S.Codigo like '%' + @CodigoServicio + '%')
    and (@NombreServicio is null or S.Nombre like '%' + @NombreServicio + '%')
    and (@CodigoProductoServicio is null or isnull(P.Codigo, S.Codigo) like '%' + @CodigoProductoServicio + '%')
    and (@NombreProductoServicio is null or isnull(P.Nombre, S.Nombre) like '%' + @NombreProductoServicio + '%')
    and (@ReferenciaProducto is null or P.Referencia like '%' + @ReferenciaProducto + '%')
    and (@IdFamiliaProducto is null or P.IdFamiliaProducto = @IdFamiliaProducto)
    and (@IdMarcaProducto is null or P.IdMarca = @IdMarcaProducto)
  ) X
  order by X.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarProductosXListasPrecios]
  @Id as int = NULL,
  @IdListasPrecios as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdServicio as int = NULL,
  @PrecioLista as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ProductosXListasPrecios(IdListasPrecios, IdTipoItem, IdProducto, IdServicio, PrecioLista, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdListasPrecios, @IdTipoItem, @IdProducto, @IdServicio, @PrecioLista, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarProductosXListasPrecios]
  @Id as int = NULL,
  @IdListasPrecios as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdServicio as int = NULL,
  @PrecioLista as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ProductosXListasPrecios set
    IdListasPrecios = ISNULL(@IdListasPrecios, IdListasPrecios),
    IdTipoItem = ISNULL(@IdTipoItem, IdTipoItem),
    IdProducto = ISNULL(@IdProducto, IdProducto),
    IdServicio = ISNULL(@IdServicio, IdServicio),
    PrecioLista = ISNULL(@PrecioLista, PrecioLista),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarProductosXListasPrecios]
  @Id as int = NULL,
  @IdListasPrecios as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdServicio as int = NULL,
  @PrecioLista as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from ProductosXListasPrecios where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarClientes]
  @Id as int = NULL,
  @IdCiudad as int = NULL,
  @IdEmpresa as int = NULL,
  @IdTipoDocumentoIdentidad as int = NULL,
  @NumeroDocumentoIdentidad as nvarchar(50) = NULL,
  @DigitoVerificacionDocumentoIdentidad as nvarchar(250) = NULL,
  @IdTipoContribuyente as int = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @NombreComercial as nvarchar(250) = NULL,
  @RazonSocial as nvarchar(250) = NULL,
  @IdRegimenIva as int = NULL,
  @ReteRenta as bit = NULL,
  @ReteIca as bit = NULL,
  @ReteIva as bit = NULL,
  @Direccion as nvarchar(max) = NULL,
  @Telefono as nvarchar(250) = NULL,
  @PaginaWeb as nvarchar(250) = NULL,
  @Email as nvarchar(250) = NULL,
  @IdSector as int = NULL,
  @IdActividad as int = NULL,
  @PorDefecto as bit = NULL,
  @Activo as bit = NULL,
  @IdZona as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @NumeroDocumentoIdentidadExacto as nvarchar(50) = NULL,
  @NumeroDocumentoIdentidadCompletoExacto as nvarchar(50) = NULL,
  @NumeroDocumentoIdentidadCompleto as nvarchar(50) = NULL,
  @NombresApellidosNombreComercialRazonSocial as nvarchar(250) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    C.*,
    VAC.Valor as Actividad,
    case when C.Activo=1 then 'SI' else 'NO' end as ActivoSiNo,
    CIU.Mpio as Ciudad,
    LP.Nombre as ListasPrecios_Nombre,
    isnull(C.Nombres, '') + ' ' + isnull(C.Apellidos, '') as NombreCompleto,
    isnull(C.RazonSocial, '') + case when C.NombreComercial is null then '' else ' - ' + C.NombreComercial end + isnull(C.Nombres, '') + case when C.Apellidos is null then '' else ' ' + C.Apellidos end as NombresApellidosNombreComercialRazonSocial,
    ltrim(rtrim(case when C.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','NIT') then C.NumeroDocumentoIdentidad+'-'+C.DigitoVerificacionDocumentoIdentidad when C.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','CC') then C.NumeroDocumentoIdentidad end)) as NumeroDocumentoIdentidadCompleto,
    VRI.Valor as RegimenIva,
    case when C.ReteIca=1 then 'SI' else 'NO' end as ReteIcaSiNo,
    case when C.ReteIva=1 then 'SI' else 'NO' end as ReteIvaSiNo,
    case when C.ReteRenta=1 then 'SI' else 'NO' end as ReteRentaSiNo,
    VSE.Valor as Sector,
    VTC.Valor as TipoContribuyente,
    VTD.Valor as TipoDocumentoIdentidad,
    ZC.Nombre as Zona
  from Clientes C
  left join ValoresXTabla VAC on VAC.Id = C.IdActividad
  left join Ciudades CIU on CIU.Id = C.IdCiudad
  left join ListasPrecios LP on LP.Id = C.IdListasPrecios
  left join ValoresXTabla VRI on VRI.Id = C.IdRegimenIva
  left join ValoresXTabla VSE on VSE.Id = C.IdSector
  left join ValoresXTabla VTC on VTC.Id = C.IdTipoContribuyente
  left join ValoresXTabla VTD on VTD.Id = C.IdTipoDocumentoIdentidad
  left join ZonasClientes ZC on ZC.Id = C.IdZona
  where 1=1
    and (@Id is null or C.Id = @Id)
    and (@IdCiudad is null or C.IdCiudad = @IdCiudad)
    and (@IdEmpresa is null or C.IdEmpresa = @IdEmpresa)
    and (@IdTipoDocumentoIdentidad is null or C.IdTipoDocumentoIdentidad = @IdTipoDocumentoIdentidad)
    and (@NumeroDocumentoIdentidad is null or C.NumeroDocumentoIdentidad like '%' + @NumeroDocumentoIdentidad + '%')
    and (@DigitoVerificacionDocumentoIdentidad is null or C.DigitoVerificacionDocumentoIdentidad like '%' + @DigitoVerificacionDocumentoIdentidad + '%')
    and (@IdTipoContribuyente is null or C.IdTipoContribuyente = @IdTipoContribuyente)
    and (@Nombres is null or C.Nombres like '%' + @Nombres + '%')
    and (@Apellidos is null or C.Apellidos like '%' + @Apellidos + '%')
    and (@NombreComercial is null or C.NombreComercial like '%' + @NombreComercial + '%')
    and (@RazonSocial is null or C.RazonSocial like '%' + @RazonSocial + '%')
    and (@IdRegimenIva is null or C.IdRegimenIva = @IdRegimenIva)
    and (@ReteRenta is null or C.ReteRenta = @ReteRenta)
    and (@ReteIca is null or C.ReteIca = @ReteIca)
    and (@ReteIva is null or C.ReteIva = @ReteIva)
    and (@Direccion is null or C.Direccion like '%' + @Direccion + '%')
    and (@Telefono is null or C.Telefono like '%' + @Telefono + '%')
    and (@PaginaWeb is null or C.PaginaWeb like '%' + @PaginaWeb + '%')
    and (@Email is null or C.Email like '%' + @Email + '%')
    and (@IdSector is null or C.IdSector = @IdSector)
    and (@IdActividad is null or C.IdActividad = @IdActividad)
    and (@PorDefecto is null or C.PorDefecto = @PorDefecto)
    and (@Activo is null or C.Activo = @Activo)
    and (@IdZona is null or C.IdZona = @IdZona)
    and (@IdUsuarioInserto is null or C.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or C.IdUsuarioModifico = @IdUsuarioModifico)
    and (@NumeroDocumentoIdentidadExacto is null or C.NumeroDocumentoIdentidad = @NumeroDocumentoIdentidadExacto)
    and (@NumeroDocumentoIdentidadCompletoExacto is null or isnull(ltrim(rtrim(case when C.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','NIT') then C.NumeroDocumentoIdentidad+'-'+C.DigitoVerificacionDocumentoIdentidad when C.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','CC') then C.NumeroDocumentoIdentidad end)), C.NumeroDocumentoIdentidad) = @NumeroDocumentoIdentidadCompletoExacto)
    and (@NumeroDocumentoIdentidadCompleto is null or isnull(ltrim(rtrim(case when C.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','NIT') then C.NumeroDocumentoIdentidad+'-'+C.DigitoVerificacionDocumentoIdentidad when C.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','CC') then C.NumeroDocumentoIdentidad end)), C.NumeroDocumentoIdentidad) like '%' + @NumeroDocumentoIdentidadCompleto + '%')
    and (@NombresApellidosNombreComercialRazonSocial is null or isnull(C.RazonSocial, '') + case when C.NombreComercial is null then '' else ' - ' + C.NombreComercial end + isnull(C.Nombres, '') + case when C.Apellidos is null then '' else ' ' + C.Apellidos end like '%' + @NombresApellidosNombreComercialRazonSocial + '%')
  order by C.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarClientes]
  @Id as int = NULL,
  @IdCiudad as int = NULL,
  @IdEmpresa as int = NULL,
  @IdTipoDocumentoIdentidad as int = NULL,
  @NumeroDocumentoIdentidad as nvarchar(50) = NULL,
  @DigitoVerificacionDocumentoIdentidad as nvarchar(250) = NULL,
  @IdTipoContribuyente as int = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @NombreComercial as nvarchar(250) = NULL,
  @RazonSocial as nvarchar(250) = NULL,
  @IdRegimenIva as int = NULL,
  @ReteRenta as bit = NULL,
  @ReteIca as bit = NULL,
  @ReteIva as bit = NULL,
  @Direccion as nvarchar(max) = NULL,
  @Telefono as nvarchar(250) = NULL,
  @PaginaWeb as nvarchar(250) = NULL,
  @Email as nvarchar(250) = NULL,
  @IdSector as int = NULL,
  @IdActividad as int = NULL,
  @PorDefecto as bit = NULL,
  @Activo as bit = NULL,
  @IdZona as int = NULL,
  @Od_Esf as nvarchar(250) = NULL,
  @Od_Cil as nvarchar(250) = NULL,
  @Od_Eje as nvarchar(250) = NULL,
  @Od_Add as nvarchar(250) = NULL,
  @Od_Dp as nvarchar(250) = NULL,
  @Od_Alt as nvarchar(250) = NULL,
  @Oi_Esf as nvarchar(250) = NULL,
  @Oi_Cil as nvarchar(250) = NULL,
  @Oi_Eje as nvarchar(250) = NULL,
  @Oi_Add as nvarchar(250) = NULL,
  @Oi_Dp as nvarchar(250) = NULL,
  @Oi_Alt as nvarchar(250) = NULL,
  @DiasVencimiento as int = NULL,
  @IdListasPrecios as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Clientes(IdCiudad, IdEmpresa, IdTipoDocumentoIdentidad, NumeroDocumentoIdentidad, DigitoVerificacionDocumentoIdentidad, IdTipoContribuyente, Nombres, Apellidos, NombreComercial, RazonSocial, IdRegimenIva, ReteRenta, ReteIca, ReteIva, Direccion, Telefono, PaginaWeb, Email, IdSector, IdActividad, PorDefecto, Activo, IdZona, Od_Esf, Od_Cil, Od_Eje, Od_Add, Od_Dp, Od_Alt, Oi_Esf, Oi_Cil, Oi_Eje, Oi_Add, Oi_Dp, Oi_Alt, DiasVencimiento, IdListasPrecios, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdCiudad, @IdEmpresa, @IdTipoDocumentoIdentidad, @NumeroDocumentoIdentidad, @DigitoVerificacionDocumentoIdentidad, @IdTipoContribuyente, @Nombres, @Apellidos, @NombreComercial, @RazonSocial, @IdRegimenIva, @ReteRenta, @ReteIca, @ReteIva, @Direccion, @Telefono, @PaginaWeb, @Email, @IdSector, @IdActividad, @PorDefecto, @Activo, @IdZona, @Od_Esf, @Od_Cil, @Od_Eje, @Od_Add, @Od_Dp, @Od_Alt, @Oi_Esf, @Oi_Cil, @Oi_Eje, @Oi_Add, @Oi_Dp, @Oi_Alt, @DiasVencimiento, @IdListasPrecios, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarClientes]
  @Id as int = NULL,
  @IdCiudad as int = NULL,
  @IdEmpresa as int = NULL,
  @IdTipoDocumentoIdentidad as int = NULL,
  @NumeroDocumentoIdentidad as nvarchar(50) = NULL,
  @DigitoVerificacionDocumentoIdentidad as nvarchar(250) = NULL,
  @IdTipoContribuyente as int = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @NombreComercial as nvarchar(250) = NULL,
  @RazonSocial as nvarchar(250) = NULL,
  @IdRegimenIva as int = NULL,
  @ReteRenta as bit = NULL,
  @ReteIca as bit = NULL,
  @ReteIva as bit = NULL,
  @Direccion as nvarchar(max) = NULL,
  @Telefono as nvarchar(250) = NULL,
  @PaginaWeb as nvarchar(250) = NULL,
  @Email as nvarchar(250) = NULL,
  @IdSector as int = NULL,
  @IdActividad as int = NULL,
  @PorDefecto as bit = NULL,
  @Activo as bit = NULL,
  @IdZona as int = NULL,
  @Od_Esf as nvarchar(250) = NULL,
  @Od_Cil as nvarchar(250) = NULL,
  @Od_Eje as nvarchar(250) = NULL,
  @Od_Add as nvarchar(250) = NULL,
  @Od_Dp as nvarchar(250) = NULL,
  @Od_Alt as nvarchar(250) = NULL,
  @Oi_Esf as nvarchar(250) = NULL,
  @Oi_Cil as nvarchar(250) = NULL,
  @Oi_Eje as nvarchar(250) = NULL,
  @Oi_Add as nvarchar(250) = NULL,
  @Oi_Dp as nvarchar(250) = NULL,
  @Oi_Alt as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Clientes set
    IdCiudad = ISNULL(@IdCiudad, IdCiudad),
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    IdTipoDocumentoIdentidad = ISNULL(@IdTipoDocumentoIdentidad, IdTipoDocumentoIdentidad),
    NumeroDocumentoIdentidad = ISNULL(@NumeroDocumentoIdentidad, NumeroDocumentoIdentidad),
    DigitoVerificacionDocumentoIdentidad = ISNULL(@DigitoVerificacionDocumentoIdentidad, DigitoVerificacionDocumentoIdentidad),
    IdTipoContribuyente = ISNULL(@IdTipoContribuyente, IdTipoContribuyente),
    Nombres = ISNULL(@Nombres, Nombres),
    Apellidos = ISNULL(@Apellidos, Apellidos),
    NombreComercial = ISNULL(@NombreComercial, NombreComercial),
    RazonSocial = ISNULL(@RazonSocial, RazonSocial),
    IdRegimenIva = ISNULL(@IdRegimenIva, IdRegimenIva),
    ReteRenta = ISNULL(@ReteRenta, ReteRenta),
    ReteIca = ISNULL(@ReteIca, ReteIca),
    ReteIva = ISNULL(@ReteIva, ReteIva),
    Direccion = ISNULL(@Direccion, Direccion),
    Telefono = ISNULL(@Telefono, Telefono),
    PaginaWeb = ISNULL(@PaginaWeb, PaginaWeb),
    Email = ISNULL(@Email, Email),
    IdSector = ISNULL(@IdSector, IdSector),
    IdActividad = ISNULL(@IdActividad, IdActividad),
    PorDefecto = ISNULL(@PorDefecto, PorDefecto),
    Activo = ISNULL(@Activo, Activo),
    IdZona = ISNULL(@IdZona, IdZona),
    Od_Esf = ISNULL(@Od_Esf, Od_Esf),
    Od_Cil = ISNULL(@Od_Cil, Od_Cil),
    Od_Eje = ISNULL(@Od_Eje, Od_Eje),
    Od_Add = ISNULL(@Od_Add, Od_Add),
    Od_Dp = ISNULL(@Od_Dp, Od_Dp),
    Od_Alt = ISNULL(@Od_Alt, Od_Alt),
    Oi_Esf = ISNULL(@Oi_Esf, Oi_Esf),
    Oi_Cil = ISNULL(@Oi_Cil, Oi_Cil),
    Oi_Eje = ISNULL(@Oi_Eje, Oi_Eje),
    Oi_Add = ISNULL(@Oi_Add, Oi_Add),
    Oi_Dp = ISNULL(@Oi_Dp, Oi_Dp),
    Oi_Alt = ISNULL(@Oi_Alt, Oi_Alt),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarClientesDatosFormulaOptica]
  @Id as int = NULL,
  @Od_Esf as nvarchar(250) = NULL,
  @Od_Cil as nvarchar(250) = NULL,
  @Od_Eje as nvarchar(250) = NULL,
  @Od_Add as nvarchar(250) = NULL,
  @Od_Dp as nvarchar(250) = NULL,
  @Od_Alt as nvarchar(250) = NULL,
  @Oi_Esf as nvarchar(250) = NULL,
  @Oi_Cil as nvarchar(250) = NULL,
  @Oi_Eje as nvarchar(250) = NULL,
  @Oi_Add as nvarchar(250) = NULL,
  @Oi_Dp as nvarchar(250) = NULL,
  @Oi_Alt as nvarchar(250) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Clientes set
    Od_Esf = ISNULL(@Od_Esf, Od_Esf),
    Od_Cil = ISNULL(@Od_Cil, Od_Cil),
    Od_Eje = ISNULL(@Od_Eje, Od_Eje),
    Od_Add = ISNULL(@Od_Add, Od_Add),
    Od_Dp = ISNULL(@Od_Dp, Od_Dp),
    Od_Alt = ISNULL(@Od_Alt, Od_Alt),
    Oi_Esf = ISNULL(@Oi_Esf, Oi_Esf),
    Oi_Cil = ISNULL(@Oi_Cil, Oi_Cil),
    Oi_Eje = ISNULL(@Oi_Eje, Oi_Eje),
    Oi_Add = ISNULL(@Oi_Add, Oi_Add),
    Oi_Dp = ISNULL(@Oi_Dp, Oi_Dp),
    Oi_Alt = ISNULL(@Oi_Alt, Oi_Alt),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarVersiones]
  @Id as int = NULL,
  @Pagina as nvarchar(250) = NULL,
  @Funcionalidad as nvarchar(250) = NULL,
  @Fecha as datetime = NULL,
  @Version as nvarchar(250) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Versiones T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Pagina is null or T.Pagina like '%' + @Pagina + '%')
    and (@Funcionalidad is null or T.Funcionalidad like '%' + @Funcionalidad + '%')
    and (@Fecha is null or T.Fecha = @Fecha)
    and (@Version is null or T.Version like '%' + @Version + '%')
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarVersiones]
  @Id as int = NULL,
  @Pagina as nvarchar(250) = NULL,
  @Funcionalidad as nvarchar(250) = NULL,
  @Fecha as datetime = NULL,
  @Version as nvarchar(250) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Versiones(Pagina, Funcionalidad, Fecha, Version)
  values(@Pagina, @Funcionalidad, @Fecha, @Version)
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarVersiones]
  @Id as int = NULL,
  @Pagina as nvarchar(250) = NULL,
  @Funcionalidad as nvarchar(250) = NULL,
  @Fecha as datetime = NULL,
  @Version as nvarchar(250) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Versiones set
    Pagina = ISNULL(@Pagina, Pagina),
    Funcionalidad = ISNULL(@Funcionalidad, Funcionalidad),
    Fecha = ISNULL(@Fecha, Fecha),
    Version = ISNULL(@Version, Version)
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarVersiones]
  @Id as int = NULL,
  @Pagina as nvarchar(250) = NULL,
  @Funcionalidad as nvarchar(250) = NULL,
  @Fecha as datetime = NULL,
  @Version as nvarchar(250) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Versiones where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarEmpresas]
  @Id as int = NULL,
  @IdClienteNube as int = NULL,
  @IdTipoIdentidad as int = NULL,
  @NumIdentidad as nvarchar(50) = NULL,
  @NombreComercial as nvarchar(250) = NULL,
  @RazonSocial as nvarchar(250) = NULL,
  @Telefono as nvarchar(250) = NULL,
  @Direccion as nvarchar(250) = NULL,
  @IdCiudad as int = NULL,
  @IdRegimenTributario as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @NumIdentidadExacto as nvarchar(250) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Empresas T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdClienteNube is null or T.IdClienteNube = @IdClienteNube)
    and (@IdTipoIdentidad is null or T.IdTipoIdentidad = @IdTipoIdentidad)
    and (@NumIdentidad is null or T.NumIdentidad like '%' + @NumIdentidad + '%')
    and (@NombreComercial is null or T.NombreComercial like '%' + @NombreComercial + '%')
    and (@RazonSocial is null or T.RazonSocial like '%' + @RazonSocial + '%')
    and (@Telefono is null or T.Telefono like '%' + @Telefono + '%')
    and (@Direccion is null or T.Direccion like '%' + @Direccion + '%')
    and (@IdCiudad is null or T.IdCiudad = @IdCiudad)
    and (@IdRegimenTributario is null or T.IdRegimenTributario = @IdRegimenTributario)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@NumIdentidadExacto is null or T.NumIdentidad = @NumIdentidadExacto)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[ModificarEmpresas]
  @Id as int = NULL,
  @IdClienteNube as int = NULL,
  @IdTipoIdentidad as int = NULL,
  @NumIdentidad as nvarchar(50) = NULL,
  @NombreComercial as nvarchar(250) = NULL,
  @RazonSocial as nvarchar(250) = NULL,
  @Telefono as nvarchar(250) = NULL,
  @Direccion as nvarchar(250) = NULL,
  @IdCiudad as int = NULL,
  @IdRegimenTributario as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Empresas set
    IdClienteNube = ISNULL(@IdClienteNube, IdClienteNube),
    IdTipoIdentidad = ISNULL(@IdTipoIdentidad, IdTipoIdentidad),
    NumIdentidad = ISNULL(@NumIdentidad, NumIdentidad),
    NombreComercial = ISNULL(@NombreComercial, NombreComercial),
    RazonSocial = ISNULL(@RazonSocial, RazonSocial),
    Telefono = ISNULL(@Telefono, Telefono),
    Direccion = ISNULL(@Direccion, Direccion),
    IdCiudad = ISNULL(@IdCiudad, IdCiudad),
    IdRegimenTributario = ISNULL(@IdRegimenTributario, IdRegimenTributario),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarRutas]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @NombreExacto as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Rutas T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@NombreExacto is null or T.Nombre = @NombreExacto)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarRutas]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Rutas(Nombre, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@Nombre, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarRutas]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Rutas set
    Nombre = ISNULL(@Nombre, Nombre),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarRutas]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Rutas where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasCompraRecepcion]
  @Id as int = NULL,
  @is_valid as bit = NULL,
  @date as datetime = NULL,
  @number as nvarchar(50) = NULL,
  @uuid as nvarchar(250) = NULL,
  @issue_date as datetime = NULL,
  @expedition_date as datetime = NULL,
  @due_date as datetime = NULL,
  @name as nvarchar(250) = NULL,
  @identification_number as nvarchar(50) = NULL,
  @total as decimal(18,2) = NULL,
  @IdUltimoAcuse as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from FacturasCompraRecepcion T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@is_valid is null or T.is_valid = @is_valid)
    and (@date is null or T.date = @date)
    and (@number is null or T.number like '%' + @number + '%')
    and (@uuid is null or T.uuid like '%' + @uuid + '%')
    and (@issue_date is null or T.issue_date = @issue_date)
    and (@expedition_date is null or T.expedition_date = @expedition_date)
    and (@due_date is null or T.due_date = @due_date)
    and (@name is null or T.name like '%' + @name + '%')
    and (@identification_number is null or T.identification_number like '%' + @identification_number + '%')
    and (@total is null or T.total = @total)
    and (@IdUltimoAcuse is null or T.IdUltimoAcuse = @IdUltimoAcuse)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarFacturasCompraRecepcion]
  @Id as int = NULL,
  @is_valid as bit = NULL,
  @date as datetime = NULL,
  @number as nvarchar(50) = NULL,
  @uuid as nvarchar(250) = NULL,
  @issue_date as datetime = NULL,
  @expedition_date as datetime = NULL,
  @due_date as datetime = NULL,
  @name as nvarchar(250) = NULL,
  @identification_number as nvarchar(50) = NULL,
  @total as decimal(18,2) = NULL,
  @IdUltimoAcuse as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into FacturasCompraRecepcion(is_valid, date, number, uuid, issue_date, expedition_date, due_date, name, identification_number, total, IdUltimoAcuse, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@is_valid, @date, @number, @uuid, @issue_date, @expedition_date, @due_date, @name, @identification_number, @total, @IdUltimoAcuse, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarFacturasCompraRecepcion]
  @Id as int = NULL,
  @is_valid as bit = NULL,
  @date as datetime = NULL,
  @number as nvarchar(50) = NULL,
  @uuid as nvarchar(250) = NULL,
  @issue_date as datetime = NULL,
  @expedition_date as datetime = NULL,
  @due_date as datetime = NULL,
  @name as nvarchar(250) = NULL,
  @identification_number as nvarchar(50) = NULL,
  @total as decimal(18,2) = NULL,
  @IdUltimoAcuse as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasCompraRecepcion set
    is_valid = ISNULL(@is_valid, is_valid),
    date = ISNULL(@date, date),
    number = ISNULL(@number, number),
    uuid = ISNULL(@uuid, uuid),
    issue_date = ISNULL(@issue_date, issue_date),
    expedition_date = ISNULL(@expedition_date, expedition_date),
    due_date = ISNULL(@due_date, due_date),
    name = ISNULL(@name, name),
    identification_number = ISNULL(@identification_number, identification_number),
    total = ISNULL(@total, total),
    IdUltimoAcuse = ISNULL(@IdUltimoAcuse, IdUltimoAcuse),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarFacturasCompraRecepcion]
  @Id as int = NULL,
  @is_valid as bit = NULL,
  @date as datetime = NULL,
  @number as nvarchar(50) = NULL,
  @uuid as nvarchar(250) = NULL,
  @issue_date as datetime = NULL,
  @expedition_date as datetime = NULL,
  @due_date as datetime = NULL,
  @name as nvarchar(250) = NULL,
  @identification_number as nvarchar(50) = NULL,
  @total as decimal(18,2) = NULL,
  @IdUltimoAcuse as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from FacturasCompraRecepcion where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCI]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @NumeroExacto as nvarchar(50) = NULL,
  @Fecha as datetime = NULL,
  @NumCheque as nvarchar(250) = NULL,
  @ValorCheque as decimal(18,2) = NULL,
  @IdCuentaBancoCheque as int = NULL,
  @SucursalCheque as nvarchar(250) = NULL,
  @Efectivo as decimal(18,2) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdEmpleadoReviso as int = NULL,
  @IdEmpleadoAprobo as int = NULL,
  @IdEmpleadoContabilizo as int = NULL,
  @IdTipoRecibidoDe as int = NULL,
  @IdRecibidoDe as int = NULL,
  @DireccionOtro as nvarchar(max) = NULL,
  @IdCiudadDireccionOtro as int = NULL,
  @IdTipoIdentidadOtro as int = NULL,
  @NunIdentidadOtro as nvarchar(250) = NULL,
  @RecibidoDeOtro as nvarchar(250) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdProyecto as int = NULL,
  @Total as decimal(18,2) = NULL,
  @Anulado as bit = NULL,
  @IdCiudad as int = NULL,
  @IdFactura as int = NULL,
  @InicialFactura as bit = NULL,
  @FechaCheque as datetime = NULL,
  @TDebito as decimal(18,2) = NULL,
  @TCredito as decimal(18,2) = NULL,
  @TBonos as decimal(18,2) = NULL,
  @VisaCredito as decimal(18,2) = NULL,
  @CuentaCuatro as decimal(18,2) = NULL,
  @CuentaDos as decimal(18,2) = NULL,
  @CuentaUno as decimal(18,2) = NULL,
  @FalabellaCredito as decimal(18,2) = NULL,
  @FalabellaDebito as decimal(18,2) = NULL,
  @Nequi as decimal(18,2) = NULL,
  @CuentaTres as decimal(18,2) = NULL,
  @DaviPlata as decimal(18,2) = NULL,
  @CodensaCredito as decimal(18,2) = NULL,
  @CuentaCinco as decimal(18,2) = NULL,
  @BonosSodexho as decimal(18,2) = NULL,
  @BonosBigPass as decimal(18,2) = NULL,
  @BonosRegalo as decimal(18,2) = NULL,
  @IdFacturaApartado as int = NULL,
  @IdVale as int = NULL,
  @TotalBase as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @TotalInicial as decimal(18,2) = NULL,
  @TotalFinal as decimal(18,2) = NULL,
  @IdResolucionPropietario as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from CI T
  where 1=1
    and (@TotalInicial is null or T.Total >= @TotalInicial)
    and (@TotalFinal is null or T.Total <= @TotalFinal)
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@Numero is null or T.Numero like '%' + @Numero + '%')
    and (@NumeroExacto is null or T.Numero = @NumeroExacto)
    and (@Fecha is null or T.Fecha = @Fecha)
    and (@NumCheque is null or T.NumCheque like '%' + @NumCheque + '%')
    and (@ValorCheque is null or T.ValorCheque = @ValorCheque)
    and (@IdCuentaBancoCheque is null or T.IdCuentaBancoCheque = @IdCuentaBancoCheque)
    and (@SucursalCheque is null or T.SucursalCheque like '%' + @SucursalCheque + '%')
    and (@Efectivo is null or T.Efectivo = @Efectivo)
    and (@IdEmpleadoElaboro is null or T.IdEmpleadoElaboro = @IdEmpleadoElaboro)
    and (@IdEmpleadoReviso is null or T.IdEmpleadoReviso = @IdEmpleadoReviso)
    and (@IdEmpleadoAprobo is null or T.IdEmpleadoAprobo = @IdEmpleadoAprobo)
    and (@IdEmpleadoContabilizo is null or T.IdEmpleadoContabilizo = @IdEmpleadoContabilizo)
    and (@IdTipoRecibidoDe is null or T.IdTipoRecibidoDe = @IdTipoRecibidoDe)
    and (@IdRecibidoDe is null or T.IdRecibidoDe = @IdRecibidoDe)
    and (@DireccionOtro is null or T.DireccionOtro like '%' + @DireccionOtro + '%')
    and (@IdCiudadDireccionOtro is null or T.IdCiudadDireccionOtro = @IdCiudadDireccionOtro)
    and (@IdTipoIdentidadOtro is null or T.IdTipoIdentidadOtro = @IdTipoIdentidadOtro)
    and (@NunIdentidadOtro is null or T.NunIdentidadOtro like '%' + @NunIdentidadOtro + '%')
    and (@RecibidoDeOtro is null or T.RecibidoDeOtro like '%' + @RecibidoDeOtro + '%')
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@IdProyecto is null or T.IdProyecto = @IdProyecto)
    and (@Total is null or T.Total = @Total)
    and (@Anulado is null or T.Anulado = @Anulado)
    and (@IdCiudad is null or T.IdCiudad = @IdCiudad)
    and (@IdFactura is null or T.IdFactura = @IdFactura)
    and (@InicialFactura is null or T.InicialFactura = @InicialFactura)
    and (@FechaCheque is null or T.FechaCheque = @FechaCheque)
    and (@TDebito is null or T.TDebito = @TDebito)
    and (@TCredito is null or T.TCredito = @TCredito)
    and (@TBonos is null or T.TBonos = @TBonos)
    and (@VisaCredito is null or T.VisaCredito = @VisaCredito)
    and (@CuentaCuatro is null or T.CuentaCuatro = @CuentaCuatro)
    and (@CuentaDos is null or T.CuentaDos = @CuentaDos)
    and (@CuentaUno is null or T.CuentaUno = @CuentaUno)
    and (@FalabellaCredito is null or T.FalabellaCredito = @FalabellaCredito)
    and (@FalabellaDebito is null or T.FalabellaDebito = @FalabellaDebito)
    and (@Nequi is null or T.Nequi = @Nequi)
    and (@CuentaTres is null or T.CuentaTres = @CuentaTres)
    and (@DaviPlata is null or T.DaviPlata = @DaviPlata)
    and (@CodensaCredito is null or T.CodensaCredito = @CodensaCredito)
    and (@CuentaCinco is null or T.CuentaCinco = @CuentaCinco)
    and (@BonosSodexho is null or T.BonosSodexho = @BonosSodexho)
    and (@BonosBigPass is null or T.BonosBigPass = @BonosBigPass)
    and (@BonosRegalo is null or T.BonosRegalo = @BonosRegalo)
    and (@IdFacturaApartado is null or T.IdFacturaApartado = @IdFacturaApartado)
    and (@IdVale is null or T.IdVale = @IdVale)
    and (@TotalBase is null or T.TotalBase = @TotalBase)
    and (@TotalIva is null or T.TotalIva = @TotalIva)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@FechaInicial is null or T.Fecha >= @FechaInicial)
    and (@FechaFinal is null or T.Fecha < dateadd(day, 1, @FechaFinal))
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarCI]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @Fecha as datetime = NULL,
  @NumCheque as nvarchar(250) = NULL,
  @ValorCheque as decimal(18,2) = NULL,
  @IdCuentaBancoCheque as int = NULL,
  @SucursalCheque as nvarchar(250) = NULL,
  @Efectivo as decimal(18,2) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdEmpleadoReviso as int = NULL,
  @IdEmpleadoAprobo as int = NULL,
  @IdEmpleadoContabilizo as int = NULL,
  @IdTipoRecibidoDe as int = NULL,
  @IdRecibidoDe as int = NULL,
  @DireccionOtro as nvarchar(max) = NULL,
  @IdCiudadDireccionOtro as int = NULL,
  @IdTipoIdentidadOtro as int = NULL,
  @NunIdentidadOtro as nvarchar(250) = NULL,
  @RecibidoDeOtro as nvarchar(250) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdProyecto as int = NULL,
  @Total as decimal(18,2) = NULL,
  @Anulado as bit = NULL,
  @IdCiudad as int = NULL,
  @IdFactura as int = NULL,
  @InicialFactura as bit = NULL,
  @FechaCheque as datetime = NULL,
  @TDebito as decimal(18,2) = NULL,
  @TCredito as decimal(18,2) = NULL,
  @TBonos as decimal(18,2) = NULL,
  @VisaCredito as decimal(18,2) = NULL,
  @CuentaCuatro as decimal(18,2) = NULL,
  @CuentaDos as decimal(18,2) = NULL,
  @CuentaUno as decimal(18,2) = NULL,
  @FalabellaCredito as decimal(18,2) = NULL,
  @FalabellaDebito as decimal(18,2) = NULL,
  @Nequi as decimal(18,2) = NULL,
  @CuentaTres as decimal(18,2) = NULL,
  @DaviPlata as decimal(18,2) = NULL,
  @CodensaCredito as decimal(18,2) = NULL,
  @CuentaCinco as decimal(18,2) = NULL,
  @BonosSodexho as decimal(18,2) = NULL,
  @BonosBigPass as decimal(18,2) = NULL,
  @BonosRegalo as decimal(18,2) = NULL,
  @IdFacturaApartado as int = NULL,
  @IdVale as int = NULL,
  @TotalBase as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into CI(IdEmpresa, Numero, Fecha, NumCheque, ValorCheque, IdCuentaBancoCheque, SucursalCheque, Efectivo, IdEmpleadoElaboro, IdEmpleadoReviso, IdEmpleadoAprobo, IdEmpleadoContabilizo, IdTipoRecibidoDe, IdRecibidoDe, DireccionOtro, IdCiudadDireccionOtro, IdTipoIdentidadOtro, NunIdentidadOtro, RecibidoDeOtro, Observaciones, IdProyecto, Total, Anulado, IdCiudad, IdFactura, InicialFactura, FechaCheque, TDebito, TCredito, TBonos, VisaCredito, CuentaCuatro, CuentaDos, CuentaUno, FalabellaCredito, FalabellaDebito, Nequi, CuentaTres, DaviPlata, CodensaCredito, CuentaCinco, BonosSodexho, BonosBigPass, BonosRegalo, IdFacturaApartado, IdVale, TotalBase, TotalIva, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @Numero, @Fecha, @NumCheque, @ValorCheque, @IdCuentaBancoCheque, @SucursalCheque, @Efectivo, @IdEmpleadoElaboro, @IdEmpleadoReviso, @IdEmpleadoAprobo, @IdEmpleadoContabilizo, @IdTipoRecibidoDe, @IdRecibidoDe, @DireccionOtro, @IdCiudadDireccionOtro, @IdTipoIdentidadOtro, @NunIdentidadOtro, @RecibidoDeOtro, @Observaciones, @IdProyecto, @Total, @Anulado, @IdCiudad, @IdFactura, @InicialFactura, @FechaCheque, @TDebito, @TCredito, @TBonos, @VisaCredito, @CuentaCuatro, @CuentaDos, @CuentaUno, @FalabellaCredito, @FalabellaDebito, @Nequi, @CuentaTres, @DaviPlata, @CodensaCredito, @CuentaCinco, @BonosSodexho, @BonosBigPass, @BonosRegalo, @IdFacturaApartado, @IdVale, @TotalBase, @TotalIva, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarCI]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @Fecha as datetime = NULL,
  @NumCheque as nvarchar(250) = NULL,
  @ValorCheque as decimal(18,2) = NULL,
  @IdCuentaBancoCheque as int = NULL,
  @SucursalCheque as nvarchar(250) = NULL,
  @Efectivo as decimal(18,2) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdEmpleadoReviso as int = NULL,
  @IdEmpleadoAprobo as int = NULL,
  @IdEmpleadoContabilizo as int = NULL,
  @IdTipoRecibidoDe as int = NULL,
  @IdRecibidoDe as int = NULL,
  @DireccionOtro as nvarchar(max) = NULL,
  @IdCiudadDireccionOtro as int = NULL,
  @IdTipoIdentidadOtro as int = NULL,
  @NunIdentidadOtro as nvarchar(250) = NULL,
  @RecibidoDeOtro as nvarchar(250) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdProyecto as int = NULL,
  @Total as decimal(18,2) = NULL,
  @Anulado as bit = NULL,
  @IdCiudad as int = NULL,
  @IdFactura as int = NULL,
  @FechaCheque as datetime = NULL,
  @TDebito as decimal(18,2) = NULL,
  @TCredito as decimal(18,2) = NULL,
  @TBonos as decimal(18,2) = NULL,
  @VisaCredito as decimal(18,2) = NULL,
  @CuentaCuatro as decimal(18,2) = NULL,
  @CuentaDos as decimal(18,2) = NULL,
  @CuentaUno as decimal(18,2) = NULL,
  @FalabellaCredito as decimal(18,2) = NULL,
  @FalabellaDebito as decimal(18,2) = NULL,
  @Nequi as decimal(18,2) = NULL,
  @CuentaTres as decimal(18,2) = NULL,
  @DaviPlata as decimal(18,2) = NULL,
  @CodensaCredito as decimal(18,2) = NULL,
  @CuentaCinco as decimal(18,2) = NULL,
  @BonosSodexho as decimal(18,2) = NULL,
  @BonosBigPass as decimal(18,2) = NULL,
  @BonosRegalo as decimal(18,2) = NULL,
  @IdFacturaApartado as int = NULL,
  @IdVale as int = NULL,
  @TotalBase as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CI set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    Numero = ISNULL(@Numero, Numero),
    Fecha = ISNULL(@Fecha, Fecha),
    NumCheque = ISNULL(@NumCheque, NumCheque),
    ValorCheque = ISNULL(@ValorCheque, ValorCheque),
    IdCuentaBancoCheque = ISNULL(@IdCuentaBancoCheque, IdCuentaBancoCheque),
    SucursalCheque = ISNULL(@SucursalCheque, SucursalCheque),
    Efectivo = ISNULL(@Efectivo, Efectivo),
    IdEmpleadoElaboro = ISNULL(@IdEmpleadoElaboro, IdEmpleadoElaboro),
    IdEmpleadoReviso = ISNULL(@IdEmpleadoReviso, IdEmpleadoReviso),
    IdEmpleadoAprobo = ISNULL(@IdEmpleadoAprobo, IdEmpleadoAprobo),
    IdEmpleadoContabilizo = ISNULL(@IdEmpleadoContabilizo, IdEmpleadoContabilizo),
    IdTipoRecibidoDe = ISNULL(@IdTipoRecibidoDe, IdTipoRecibidoDe),
    IdRecibidoDe = ISNULL(@IdRecibidoDe, IdRecibidoDe),
    DireccionOtro = ISNULL(@DireccionOtro, DireccionOtro),
    IdCiudadDireccionOtro = ISNULL(@IdCiudadDireccionOtro, IdCiudadDireccionOtro),
    IdTipoIdentidadOtro = ISNULL(@IdTipoIdentidadOtro, IdTipoIdentidadOtro),
    NunIdentidadOtro = ISNULL(@NunIdentidadOtro, NunIdentidadOtro),
    RecibidoDeOtro = ISNULL(@RecibidoDeOtro, RecibidoDeOtro),
    Observaciones = ISNULL(@Observaciones, Observaciones),
    IdProyecto = ISNULL(@IdProyecto, IdProyecto),
    Total = ISNULL(@Total, Total),
    Anulado = ISNULL(@Anulado, Anulado),
    IdCiudad = ISNULL(@IdCiudad, IdCiudad),
    IdFactura = ISNULL(@IdFactura, IdFactura),
    FechaCheque = ISNULL(@FechaCheque, FechaCheque),
    TDebito = ISNULL(@TDebito, TDebito),
    TCredito = ISNULL(@TCredito, TCredito),
    TBonos = ISNULL(@TBonos, TBonos),
    VisaCredito = ISNULL(@VisaCredito, VisaCredito),
    CuentaCuatro = ISNULL(@CuentaCuatro, CuentaCuatro),
    CuentaDos = ISNULL(@CuentaDos, CuentaDos),
    CuentaUno = ISNULL(@CuentaUno, CuentaUno),
    FalabellaCredito = ISNULL(@FalabellaCredito, FalabellaCredito),
    FalabellaDebito = ISNULL(@FalabellaDebito, FalabellaDebito),
    Nequi = ISNULL(@Nequi, Nequi),
    CuentaTres = ISNULL(@CuentaTres, CuentaTres),
    DaviPlata = ISNULL(@DaviPlata, DaviPlata),
    CodensaCredito = ISNULL(@CodensaCredito, CodensaCredito),
    CuentaCinco = ISNULL(@CuentaCinco, CuentaCinco),
    BonosSodexho = ISNULL(@BonosSodexho, BonosSodexho),
    BonosBigPass = ISNULL(@BonosBigPass, BonosBigPass),
    BonosRegalo = ISNULL(@BonosRegalo, BonosRegalo),
    IdFacturaApartado = ISNULL(@IdFacturaApartado, IdFacturaApartado),
    IdVale = ISNULL(@IdVale, IdVale),
    TotalBase = ISNULL(@TotalBase, TotalBase),
    TotalIva = ISNULL(@TotalIva, TotalIva),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[AnularCI]
  @Id as int = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CI set Anulado = 1, IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico), FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarZonasClientes]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from ZonasClientes T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarZonasClientes]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ZonasClientes(Nombre, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@Nombre, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarZonasClientes]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ZonasClientes set
    Nombre = ISNULL(@Nombre, Nombre),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarZonasClientes]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from ZonasClientes where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarProcesosXPerfil]
  @Id as int = NULL,
  @IdPerfil as int = NULL,
  @IdProceso as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from ProcesosXPerfil T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdPerfil is null or T.IdPerfil = @IdPerfil)
    and (@IdProceso is null or T.IdProceso = @IdProceso)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarProcesosXPerfil]
  @Id as int = NULL,
  @IdPerfil as int = NULL,
  @IdProceso as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ProcesosXPerfil(IdPerfil, IdProceso, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdPerfil, @IdProceso, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarProcesosXPerfil]
  @Id as int = NULL,
  @IdPerfil as int = NULL,
  @IdProceso as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ProcesosXPerfil set
    IdPerfil = ISNULL(@IdPerfil, IdPerfil),
    IdProceso = ISNULL(@IdProceso, IdProceso),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarProcesosXPerfil]
  @Id as int = NULL,
  @IdPerfil as int = NULL,
  @IdProceso as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from ProcesosXPerfil where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[IngresarFacturasVenta]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdProyecto as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdResolucion as int = NULL,
  @Fecha as datetime = NULL,
  @IdFormaPago as int = NULL,
  @FechaVencimiento as datetime = NULL,
  @IdCliente as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Anulado as bit = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdFacturaApartado as int = NULL,
  @SerieNumero as nvarchar(50) = NULL,
  @Som as nvarchar(max) = NULL,
  @Od_Esf as nvarchar(20) = NULL,
  @Od_Cil as nvarchar(20) = NULL,
  @Od_Eje as nvarchar(20) = NULL,
  @Od_Add as nvarchar(20) = NULL,
  @Od_Dp as nvarchar(20) = NULL,
  @Od_Alt as nvarchar(20) = NULL,
  @Oi_Esf as nvarchar(20) = NULL,
  @Oi_Cil as nvarchar(20) = NULL,
  @Oi_Eje as nvarchar(20) = NULL,
  @Oi_Add as nvarchar(20) = NULL,
  @Oi_Dp as nvarchar(20) = NULL,
  @Oi_Alt as nvarchar(20) = NULL,
  @IdDispositivoFacturacion as int = NULL,
  @CorrelativoUnicoCarga as nvarchar(50) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @TotalDescuento as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @ReteIva as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @Ajuste as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @DineroRecibido as decimal(18,2) = NULL,
  @DineroDevuelto as decimal(18,2) = NULL,
  @BaseRetenciones as decimal(18,2) = NULL,
  @TotalAPagar as decimal(18,2) = NULL,
  @ComisionBase as decimal(18,2) = NULL,
  @ComisionIva as decimal(18,2) = NULL,
  @IvaGeneralUsado as decimal(18,2) = NULL,
  @ImpuestoBolsa as decimal(18,2) = NULL,
  @PorcentajeReteRenta as decimal(4,3) = NULL,
  @PorcentajeReteIva as decimal(4,3) = NULL,
  @PorcentajeReteIca as decimal(6,5) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into FacturasVenta(IdEmpresa, IdProyecto, Numero, IdResolucion, Fecha, IdFormaPago, FechaVencimiento, IdCliente, Observaciones, Anulado, IdEmpleadoElaboro, IdFacturaApartado, SerieNumero, Som, Od_Esf, Od_Cil, Od_Eje, Od_Add, Od_Dp, Od_Alt, Oi_Esf, Oi_Cil, Oi_Eje, Oi_Add, Oi_Dp, Oi_Alt, IdDispositivoFacturacion, CorrelativoUnicoCarga, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico, TotalBruto, TotalDescuento, TotalIva, ReteIva, ReteIca, ReteRenta, Ajuste, TotalNeto, DineroRecibido, DineroDevuelto, BaseRetenciones, TotalAPagar, ComisionBase, ComisionIva, IvaGeneralUsado, ImpuestoBolsa, PorcentajeReteRenta, PorcentajeReteIva, PorcentajeReteIca)
  values(@IdEmpresa, @IdProyecto, @Numero, @IdResolucion, @Fecha, @IdFormaPago, @FechaVencimiento, @IdCliente, @Observaciones, @Anulado, @IdEmpleadoElaboro, @IdFacturaApartado, @SerieNumero, @Som, @Od_Esf, @Od_Cil, @Od_Eje, @Od_Add, @Od_Dp, @Od_Alt, @Oi_Esf, @Oi_Cil, @Oi_Eje, @Oi_Add, @Oi_Dp, @Oi_Alt, @IdDispositivoFacturacion, @CorrelativoUnicoCarga, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate(), @TotalBruto, @TotalDescuento, @TotalIva, @ReteIva, @ReteIca, @ReteRenta, @Ajuste, @TotalNeto, @DineroRecibido, @DineroDevuelto, @BaseRetenciones, @TotalAPagar, @ComisionBase, @ComisionIva, @IvaGeneralUsado, @ImpuestoBolsa, @PorcentajeReteRenta, @PorcentajeReteIva, @PorcentajeReteIca)
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarFacturasVenta]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdProyecto as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdResolucion as int = NULL,
  @Fecha as datetime = NULL,
  @IdFormaPago as int = NULL,
  @FechaVencimiento as datetime = NULL,
  @IdCliente as int = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @TotalDescuento as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @ReteIva as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @Ajuste as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Anulado as bit = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @PorcentajeReteIca as decimal(6,5) = NULL,
  @PorcentajeReteIva as decimal(4,3) = NULL,
  @PorcentajeReteRenta as decimal(4,3) = NULL,
  @BaseRetenciones as decimal(18,2) = NULL,
  @SerieNumero as nvarchar(50) = NULL,
  @Som as nvarchar(max) = NULL,
  @TotalAPagar as decimal(18,2) = NULL,
  @ComisionBase as decimal(18,2) = NULL,
  @ComisionIva as decimal(18,2) = NULL,
  @DineroRecibido as decimal(18,2) = NULL,
  @DineroDevuelto as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasVenta set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    IdProyecto = ISNULL(@IdProyecto, IdProyecto),
    Numero = ISNULL(@Numero, Numero),
    IdResolucion = ISNULL(@IdResolucion, IdResolucion),
    Fecha = ISNULL(@Fecha, Fecha),
    IdFormaPago = ISNULL(@IdFormaPago, IdFormaPago),
    FechaVencimiento = ISNULL(@FechaVencimiento, FechaVencimiento),
    IdCliente = ISNULL(@IdCliente, IdCliente),
    TotalBruto = ISNULL(@TotalBruto, TotalBruto),
    TotalDescuento = ISNULL(@TotalDescuento, TotalDescuento),
    TotalIva = ISNULL(@TotalIva, TotalIva),
    ReteIva = ISNULL(@ReteIva, ReteIva),
    ReteIca = ISNULL(@ReteIca, ReteIca),
    ReteRenta = ISNULL(@ReteRenta, ReteRenta),
    Ajuste = ISNULL(@Ajuste, Ajuste),
    TotalNeto = ISNULL(@TotalNeto, TotalNeto),
    Observaciones = ISNULL(@Observaciones, Observaciones),
    Anulado = ISNULL(@Anulado, Anulado),
    IdEmpleadoElaboro = ISNULL(@IdEmpleadoElaboro, IdEmpleadoElaboro),
    PorcentajeReteIca = ISNULL(@PorcentajeReteIca, PorcentajeReteIca),
    PorcentajeReteIva = ISNULL(@PorcentajeReteIva, PorcentajeReteIva),
    PorcentajeReteRenta = ISNULL(@PorcentajeReteRenta, PorcentajeReteRenta),
    BaseRetenciones = ISNULL(@BaseRetenciones, BaseRetenciones),
    SerieNumero = ISNULL(@SerieNumero, SerieNumero),
    Som = ISNULL(@Som, Som),
    TotalAPagar = ISNULL(@TotalAPagar, TotalAPagar),
    ComisionBase = ISNULL(@ComisionBase, ComisionBase),
    ComisionIva = ISNULL(@ComisionIva, ComisionIva),
    DineroRecibido = ISNULL(@DineroRecibido, DineroRecibido),
    DineroDevuelto = ISNULL(@DineroDevuelto, DineroDevuelto),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarFacturasVentaWindows]
  @Id as int = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @TotalDescuento as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @ReteIva as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @DineroRecibido as decimal(18,2) = NULL,
  @DineroDevuelto as decimal(18,2) = NULL,
  @PorcentajeReteIca as decimal(6,5) = NULL,
  @PorcentajeReteIva as decimal(4,3) = NULL,
  @PorcentajeReteRenta as decimal(4,3) = NULL,
  @BaseRetenciones as decimal(18,2) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdCliente as int = NULL,
  @FechaVencimiento as datetime = NULL,
  @SerieNumero as nvarchar(50) = NULL,
  @Som as nvarchar(max) = NULL,
  @TotalAPagar as decimal(18,2) = NULL,
  @ComisionBase as decimal(18,2) = NULL,
  @ComisionIva as decimal(18,2) = NULL,
  @Od_Esf as nvarchar(20) = NULL,
  @Od_Cil as nvarchar(20) = NULL,
  @Od_Eje as nvarchar(20) = NULL,
  @Od_Add as nvarchar(20) = NULL,
  @Od_Dp as nvarchar(20) = NULL,
  @Od_Alt as nvarchar(20) = NULL,
  @Oi_Esf as nvarchar(20) = NULL,
  @Oi_Cil as nvarchar(20) = NULL,
  @Oi_Eje as nvarchar(20) = NULL,
  @Oi_Add as nvarchar(20) = NULL,
  @Oi_Dp as nvarchar(20) = NULL,
  @Oi_Alt as nvarchar(20) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasVenta set
    TotalBruto = ISNULL(@TotalBruto, TotalBruto),
    TotalDescuento = ISNULL(@TotalDescuento, TotalDescuento),
    TotalIva = ISNULL(@TotalIva, TotalIva),
    ReteIva = ISNULL(@ReteIva, ReteIva),
    ReteIca = ISNULL(@ReteIca, ReteIca),
    ReteRenta = ISNULL(@ReteRenta, ReteRenta),
    TotalNeto = ISNULL(@TotalNeto, TotalNeto),
    Observaciones = ISNULL(@Observaciones, Observaciones),
    DineroRecibido = ISNULL(@DineroRecibido, DineroRecibido),
    DineroDevuelto = ISNULL(@DineroDevuelto, DineroDevuelto),
    PorcentajeReteIca = ISNULL(@PorcentajeReteIca, PorcentajeReteIca),
    PorcentajeReteIva = ISNULL(@PorcentajeReteIva, PorcentajeReteIva),
    PorcentajeReteRenta = ISNULL(@PorcentajeReteRenta, PorcentajeReteRenta),
    BaseRetenciones = ISNULL(@BaseRetenciones, BaseRetenciones),
    IdEmpleadoElaboro = ISNULL(@IdEmpleadoElaboro, IdEmpleadoElaboro),
    IdCliente = ISNULL(@IdCliente, IdCliente),
    FechaVencimiento = ISNULL(@FechaVencimiento, FechaVencimiento),
    SerieNumero = ISNULL(@SerieNumero, SerieNumero),
    Som = ISNULL(@Som, Som),
    TotalAPagar = ISNULL(@TotalAPagar, TotalAPagar),
    ComisionBase = ISNULL(@ComisionBase, ComisionBase),
    ComisionIva = ISNULL(@ComisionIva, ComisionIva),
    Od_Esf = ISNULL(@Od_Esf, Od_Esf),
    Od_Cil = ISNULL(@Od_Cil, Od_Cil),
    Od_Eje = ISNULL(@Od_Eje, Od_Eje),
    Od_Add = ISNULL(@Od_Add, Od_Add),
    Od_Dp = ISNULL(@Od_Dp, Od_Dp),
    Od_Alt = ISNULL(@Od_Alt, Od_Alt),
    Oi_Esf = ISNULL(@Oi_Esf, Oi_Esf),
    Oi_Cil = ISNULL(@Oi_Cil, Oi_Cil),
    Oi_Eje = ISNULL(@Oi_Eje, Oi_Eje),
    Oi_Add = ISNULL(@Oi_Add, Oi_Add),
    Oi_Dp = ISNULL(@Oi_Dp, Oi_Dp),
    Oi_Alt = ISNULL(@Oi_Alt, Oi_Alt),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarFacturasVentaFacturaApartado]
  @Id as int = NULL,
  @IdFacturaApartado as int = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasVenta set
    IdFacturaApartado = ISNULL(@IdFacturaApartado, IdFacturaApartado),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarFacturasVentaJson]
  @Id as int = NULL,
  @Json as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasVenta set
    Json = ISNULL(@Json, Json),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarFacturasVentaCorrelativoUnicoCarga]
  @Id as int = NULL,
  @CorrelativoUnicoCarga as nvarchar(50) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasVenta set
    CorrelativoUnicoCarga = ISNULL(@CorrelativoUnicoCarga, CorrelativoUnicoCarga),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarFacturasVentaRespuestaSoenac]
  @Id as int = NULL,
  @is_valid as bit = NULL,
  @is_restored as bit = NULL,
  @algorithm as nvarchar(max) = NULL,
  @class as nvarchar(50) = NULL,
  @number as nvarchar(50) = NULL,
  @uuid as nvarchar(max) = NULL,
  @issue_date as datetime = NULL,
  @expedition_date as datetime = NULL,
  @zip_key as nvarchar(max) = NULL,
  @status_code as nvarchar(50) = NULL,
  @status_description as nvarchar(max) = NULL,
  @status_message as nvarchar(max) = NULL,
  @mail_sending_message as nvarchar(max) = NULL,
  @xml_name as nvarchar(max) = NULL,
  @zip_name as nvarchar(max) = NULL,
  @signature as nvarchar(max) = NULL,
  @qr_code as nvarchar(max) = NULL,
  @qr_data as nvarchar(max) = NULL,
  @qr_link as nvarchar(max) = NULL,
  @pdf_download_link as nvarchar(max) = NULL,
  @xml_base64_bytes as nvarchar(max) = NULL,
  @application_response_base64_bytes as nvarchar(max) = NULL,
  @attached_document_base64_bytes as nvarchar(max) = NULL,
  @pdf_base64_bytes as nvarchar(max) = NULL,
  @zip_base64_bytes as nvarchar(max) = NULL,
  @type_environment_id as int = NULL,
  @JsonSoenac as nvarchar(max) = NULL,
  @RespuestaSoenac as nvarchar(max) = NULL,
  @errors_messages_1 as nvarchar(max) = NULL,
  @errors_messages_2 as nvarchar(max) = NULL,
  @errors_messages_3 as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasVenta set
    is_valid = ISNULL(@is_valid, is_valid),
    is_restored = ISNULL(@is_restored, is_restored),
    algorithm = ISNULL(@algorithm, algorithm),
    class = ISNULL(@class, class),
    number = ISNULL(@number, number),
    uuid = ISNULL(@uuid, uuid),
    issue_date = ISNULL(@issue_date, issue_date),
    expedition_date = ISNULL(@expedition_date, expedition_date),
    zip_key = ISNULL(@zip_key, zip_key),
    status_code = ISNULL(@status_code, status_code),
    status_description = ISNULL(@status_description, status_description),
    status_message = ISNULL(@status_message, status_message),
    mail_sending_message = ISNULL(@mail_sending_message, mail_sending_message),
    xml_name = ISNULL(@xml_name, xml_name),
    zip_name = ISNULL(@zip_name, zip_name),
    signature = ISNULL(@signature, signature),
    qr_code = ISNULL(@qr_code, qr_code),
    qr_data = ISNULL(@qr_data, qr_data),
    qr_link = ISNULL(@qr_link, qr_link),
    pdf_download_link = ISNULL(@pdf_download_link, pdf_download_link),
    xml_base64_bytes = ISNULL(@xml_base64_bytes, xml_base64_bytes),
    application_response_base64_bytes = ISNULL(@application_response_base64_bytes, application_response_base64_bytes),
    attached_document_base64_bytes = ISNULL(@attached_document_base64_bytes, attached_document_base64_bytes),
    pdf_base64_bytes = ISNULL(@pdf_base64_bytes, pdf_base64_bytes),
    zip_base64_bytes = ISNULL(@zip_base64_bytes, zip_base64_bytes),
    type_environment_id = ISNULL(@type_environment_id, type_environment_id),
    JsonSoenac = ISNULL(@JsonSoenac, JsonSoenac),
    RespuestaSoenac = ISNULL(@RespuestaSoenac, RespuestaSoenac),
    errors_messages_1 = ISNULL(@errors_messages_1, errors_messages_1),
    errors_messages_2 = ISNULL(@errors_messages_2, errors_messages_2),
    errors_messages_3 = ISNULL(@errors_messages_3, errors_messages_3),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarFacturasVentaJsonSoenac]
  @Id as int = NULL,
  @JsonSoenac as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasVenta set
    JsonSoenac = ISNULL(@JsonSoenac, JsonSoenac),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarFacturasVentaQRBase64]
  @Id as int = NULL,
  @QRBase64 as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasVenta set
    QRBase64 = ISNULL(@QRBase64, QRBase64),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarFacturasVentaPDFBase64FE]
  @Id as int = NULL,
  @PDFBase64FE as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasVenta set
    PDFBase64FE = ISNULL(@PDFBase64FE, PDFBase64FE),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturaCompraDetalleXBodega]
  @Id as int = NULL,
  @IdFacturaCompraDetalle as int = NULL,
  @IdTipoBodega as int = NULL,
  @IdBodega as int = NULL,
  @IdPuntoVenta as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from FacturaCompraDetalleXBodega T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdFacturaCompraDetalle is null or T.IdFacturaCompraDetalle = @IdFacturaCompraDetalle)
    and (@IdTipoBodega is null or T.IdTipoBodega = @IdTipoBodega)
    and (@IdBodega is null or T.IdBodega = @IdBodega)
    and (@IdPuntoVenta is null or T.IdPuntoVenta = @IdPuntoVenta)
    and (@Cantidad is null or T.Cantidad = @Cantidad)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarFacturaCompraDetalleXBodega]
  @Id as int = NULL,
  @IdFacturaCompraDetalle as int = NULL,
  @IdTipoBodega as int = NULL,
  @IdBodega as int = NULL,
  @IdPuntoVenta as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into FacturaCompraDetalleXBodega(IdFacturaCompraDetalle, IdTipoBodega, IdBodega, IdPuntoVenta, Cantidad, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdFacturaCompraDetalle, @IdTipoBodega, @IdBodega, @IdPuntoVenta, @Cantidad, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarFacturaCompraDetalleXBodega]
  @Id as int = NULL,
  @IdFacturaCompraDetalle as int = NULL,
  @IdTipoBodega as int = NULL,
  @IdBodega as int = NULL,
  @IdPuntoVenta as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturaCompraDetalleXBodega set
    IdFacturaCompraDetalle = ISNULL(@IdFacturaCompraDetalle, IdFacturaCompraDetalle),
    IdTipoBodega = ISNULL(@IdTipoBodega, IdTipoBodega),
    IdBodega = ISNULL(@IdBodega, IdBodega),
    IdPuntoVenta = ISNULL(@IdPuntoVenta, IdPuntoVenta),
    Cantidad = ISNULL(@Cantidad, Cantidad),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarFacturaCompraDetalleXBodega]
  @Id as int = NULL,
  @IdFacturaCompraDetalle as int = NULL,
  @IdTipoBodega as int = NULL,
  @IdBodega as int = NULL,
  @IdPuntoVenta as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from FacturaCompraDetalleXBodega where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarPuntosVenta]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Direccion as nvarchar(max) = NULL,
  @IdCiudad as int = NULL,
  @TelFijo as nvarchar(250) = NULL,
  @TelCelular as nvarchar(250) = NULL,
  @IdEmpleadoAdmor as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from PuntosVenta T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@Direccion is null or T.Direccion like '%' + @Direccion + '%')
    and (@IdCiudad is null or T.IdCiudad = @IdCiudad)
    and (@TelFijo is null or T.TelFijo like '%' + @TelFijo + '%')
    and (@TelCelular is null or T.TelCelular like '%' + @TelCelular + '%')
    and (@IdEmpleadoAdmor is null or T.IdEmpleadoAdmor = @IdEmpleadoAdmor)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarPuntosVenta]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Direccion as nvarchar(max) = NULL,
  @IdCiudad as int = NULL,
  @TelFijo as nvarchar(250) = NULL,
  @TelCelular as nvarchar(250) = NULL,
  @IdEmpleadoAdmor as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into PuntosVenta(IdEmpresa, Nombre, Direccion, IdCiudad, TelFijo, TelCelular, IdEmpleadoAdmor, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @Nombre, @Direccion, @IdCiudad, @TelFijo, @TelCelular, @IdEmpleadoAdmor, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarPuntosVenta]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Direccion as nvarchar(max) = NULL,
  @IdCiudad as int = NULL,
  @TelFijo as nvarchar(250) = NULL,
  @TelCelular as nvarchar(250) = NULL,
  @IdEmpleadoAdmor as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update PuntosVenta set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    Nombre = ISNULL(@Nombre, Nombre),
    Direccion = ISNULL(@Direccion, Direccion),
    IdCiudad = ISNULL(@IdCiudad, IdCiudad),
    TelFijo = ISNULL(@TelFijo, TelFijo),
    TelCelular = ISNULL(@TelCelular, TelCelular),
    IdEmpleadoAdmor = ISNULL(@IdEmpleadoAdmor, IdEmpleadoAdmor),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarPuntosVenta]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Direccion as nvarchar(max) = NULL,
  @IdCiudad as int = NULL,
  @TelFijo as nvarchar(250) = NULL,
  @TelCelular as nvarchar(250) = NULL,
  @IdEmpleadoAdmor as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from PuntosVenta where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarDocumentosXProyecto]
  @Id as int = NULL,
  @IdProyecto as int = NULL,
  @Documento as nvarchar(250) = NULL,
  @Descripcion as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from DocumentosXProyecto T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdProyecto is null or T.IdProyecto = @IdProyecto)
    and (@Documento is null or T.Documento like '%' + @Documento + '%')
    and (@Descripcion is null or T.Descripcion like '%' + @Descripcion + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarDocumentosXProyecto]
  @Id as int = NULL,
  @IdProyecto as int = NULL,
  @Documento as nvarchar(250) = NULL,
  @Descripcion as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into DocumentosXProyecto(IdProyecto, Documento, Descripcion, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdProyecto, @Documento, @Descripcion, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarDocumentosXProyecto]
  @Id as int = NULL,
  @IdProyecto as int = NULL,
  @Documento as nvarchar(250) = NULL,
  @Descripcion as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update DocumentosXProyecto set
    IdProyecto = ISNULL(@IdProyecto, IdProyecto),
    Documento = ISNULL(@Documento, Documento),
    Descripcion = ISNULL(@Descripcion, Descripcion),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarDocumentosXProyecto]
  @Id as int = NULL,
  @IdProyecto as int = NULL,
  @Documento as nvarchar(250) = NULL,
  @Descripcion as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from DocumentosXProyecto where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarNotasDebito]
  @Id as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdFactura as int = NULL,
  @Fecha as datetime = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdEmpleadoReviso as int = NULL,
  @IdEmpleadoAprobo as int = NULL,
  @IdEmpleadoContabilizo as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Anulado as bit = NULL,
  @Total as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @TotalInicial as decimal(18,2) = NULL,
  @TotalFinal as decimal(18,2) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from NotasDebito T
  where 1=1
    and (@TotalInicial is null or T.Total >= @TotalInicial)
    and (@TotalFinal is null or T.Total <= @TotalFinal)
    and (@Id is null or T.Id = @Id)
    and (@Numero is null or T.Numero like '%' + @Numero + '%')
    and (@IdFactura is null or T.IdFactura = @IdFactura)
    and (@Fecha is null or T.Fecha = @Fecha)
    and (@IdEmpleadoElaboro is null or T.IdEmpleadoElaboro = @IdEmpleadoElaboro)
    and (@IdEmpleadoReviso is null or T.IdEmpleadoReviso = @IdEmpleadoReviso)
    and (@IdEmpleadoAprobo is null or T.IdEmpleadoAprobo = @IdEmpleadoAprobo)
    and (@IdEmpleadoContabilizo is null or T.IdEmpleadoContabilizo = @IdEmpleadoContabilizo)
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@Anulado is null or T.Anulado = @Anulado)
    and (@Total is null or T.Total = @Total)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@FechaInicial is null or T.Fecha >= @FechaInicial)
    and (@FechaFinal is null or T.Fecha < dateadd(day, 1, @FechaFinal))
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarNotasDebito]
  @Id as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdFactura as int = NULL,
  @Fecha as datetime = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdEmpleadoReviso as int = NULL,
  @IdEmpleadoAprobo as int = NULL,
  @IdEmpleadoContabilizo as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Anulado as bit = NULL,
  @Total as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into NotasDebito(Numero, IdFactura, Fecha, IdEmpleadoElaboro, IdEmpleadoReviso, IdEmpleadoAprobo, IdEmpleadoContabilizo, Observaciones, Anulado, Total, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@Numero, @IdFactura, @Fecha, @IdEmpleadoElaboro, @IdEmpleadoReviso, @IdEmpleadoAprobo, @IdEmpleadoContabilizo, @Observaciones, @Anulado, @Total, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarNotasDebito]
  @Id as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdFactura as int = NULL,
  @Fecha as datetime = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdEmpleadoReviso as int = NULL,
  @IdEmpleadoAprobo as int = NULL,
  @IdEmpleadoContabilizo as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Anulado as bit = NULL,
  @Total as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update NotasDebito set
    Numero = ISNULL(@Numero, Numero),
    IdFactura = ISNULL(@IdFactura, IdFactura),
    Fecha = ISNULL(@Fecha, Fecha),
    IdEmpleadoElaboro = ISNULL(@IdEmpleadoElaboro, IdEmpleadoElaboro),
    IdEmpleadoReviso = ISNULL(@IdEmpleadoReviso, IdEmpleadoReviso),
    IdEmpleadoAprobo = ISNULL(@IdEmpleadoAprobo, IdEmpleadoAprobo),
    IdEmpleadoContabilizo = ISNULL(@IdEmpleadoContabilizo, IdEmpleadoContabilizo),
    Observaciones = ISNULL(@Observaciones, Observaciones),
    Anulado = ISNULL(@Anulado, Anulado),
    Total = ISNULL(@Total, Total),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarNotasDebito]
  @Id as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdFactura as int = NULL,
  @Fecha as datetime = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdEmpleadoReviso as int = NULL,
  @IdEmpleadoAprobo as int = NULL,
  @IdEmpleadoContabilizo as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Anulado as bit = NULL,
  @Total as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from NotasDebito where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCiudades]
  @Id as int = NULL,
  @CodPais as nvarchar(250) = NULL,
  @Pais as nvarchar(250) = NULL,
  @CodDepto as nvarchar(250) = NULL,
  @Depto as nvarchar(250) = NULL,
  @CodMpio as nvarchar(250) = NULL,
  @Mpio as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInsercion as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*,
    T.Mpio + ' - ' + T.Depto as Ciudad
  from Ciudades T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@CodPais is null or T.CodPais like '%' + @CodPais + '%')
    and (@Pais is null or T.Pais like '%' + @Pais + '%')
    and (@CodDepto is null or T.CodDepto like '%' + @CodDepto + '%')
    and (@Depto is null or T.Depto like '%' + @Depto + '%')
    and (@CodMpio is null or T.CodMpio like '%' + @CodMpio + '%')
    and (@Mpio is null or T.Mpio like '%' + @Mpio + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@FechaInsercion is null or T.FechaInsercion = @FechaInsercion)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarCiudades]
  @Id as int = NULL,
  @CodPais as nvarchar(250) = NULL,
  @Pais as nvarchar(250) = NULL,
  @CodDepto as nvarchar(250) = NULL,
  @Depto as nvarchar(250) = NULL,
  @CodMpio as nvarchar(250) = NULL,
  @Mpio as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInsercion as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Ciudades(CodPais, Pais, CodDepto, Depto, CodMpio, Mpio, IdUsuarioInserto, FechaInsercion, IdUsuarioModifico, FechaModifico)
  values(@CodPais, @Pais, @CodDepto, @Depto, @CodMpio, @Mpio, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarCiudades]
  @Id as int = NULL,
  @CodPais as nvarchar(250) = NULL,
  @Pais as nvarchar(250) = NULL,
  @CodDepto as nvarchar(250) = NULL,
  @Depto as nvarchar(250) = NULL,
  @CodMpio as nvarchar(250) = NULL,
  @Mpio as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInsercion as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Ciudades set
    CodPais = ISNULL(@CodPais, CodPais),
    Pais = ISNULL(@Pais, Pais),
    CodDepto = ISNULL(@CodDepto, CodDepto),
    Depto = ISNULL(@Depto, Depto),
    CodMpio = ISNULL(@CodMpio, CodMpio),
    Mpio = ISNULL(@Mpio, Mpio),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarCiudades]
  @Id as int = NULL,
  @CodPais as nvarchar(250) = NULL,
  @Pais as nvarchar(250) = NULL,
  @CodDepto as nvarchar(250) = NULL,
  @Depto as nvarchar(250) = NULL,
  @CodMpio as nvarchar(250) = NULL,
  @Mpio as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInsercion as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Ciudades where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarNotasCredito]
  @Id as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdFactura as int = NULL,
  @Fecha as datetime = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdEmpleadoReviso as int = NULL,
  @IdEmpleadoAprobo as int = NULL,
  @IdEmpleadoContabilizo as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Anulado as bit = NULL,
  @Total as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @TotalInicial as decimal(18,2) = NULL,
  @TotalFinal as decimal(18,2) = NULL,
  @IdCliente as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*,
    case when T.Anulado=1 then 'SI' else 'NO' end as AnuladoSiNo,
    EApr.Nombres + ' ' + EApr.ApellidoPrimero + isnull(' ' + EApr.ApellidoSegundo, '') as EmpleadoAproboCompleto,
    ECon.Nombres + ' ' + ECon.ApellidoPrimero + isnull(' ' + ECon.ApellidoSegundo, '') as EmpleadoContabilizoCompleto,
    EEla.Nombres + ' ' + EEla.ApellidoPrimero + isnull(' ' + EEla.ApellidoSegundo, '') as EmpleadoElaboro,
    EEla.Nombres + ' ' + EEla.ApellidoPrimero + isnull(' ' + EEla.ApellidoSegundo, '') as EmpleadoElaboroCompleto,
    ERev.Nombres + ' ' + ERev.ApellidoPrimero + isnull(' ' + ERev.ApellidoSegundo, '') as EmpleadoRevisoCompleto,
    FV.Numero as NumeroFactura,
    case when FV.IdResolucion=7 then 'APA: '+FV.Numero when FV.IdResolucion=8 then 'OTR: '+FV.Numero when FV.IdResolucion=2 then 'FVI: '+FV.Numero when FV.IdResolucion=101 then 'COT: '+FV.Numero when FV.IdResolucion=1101 then 'MAN: '+FV.Numero else 'FV: '+FV.Numero end as NumeroFacturaListado,
    FV.TotalNeto as TotalFactura,
    CL.NombreComercial as NombreComercialCliente,
    isnull(CL.RazonSocial, '') + case when CL.NombreComercial is null then '' else ' - ' + CL.NombreComercial end + isnull(CL.Nombres, '') + case when CL.Apellidos is null then '' else ' ' + CL.Apellidos end as NombresApellidosNombreComercialRazonSocial,
    ltrim(rtrim(case when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','NIT') then CL.NumeroDocumentoIdentidad+'-'+CL.DigitoVerificacionDocumentoIdentidad when CL.IdTipoDocumentoIdentidad=[dbo].[fn_Enumeradores]('TiposDocumentoIdentidad','CC') then CL.NumeroDocumentoIdentidad end)) as NumeroDocumentoIdentidadCompleto
  from NotasCredito T
  left join Empleados EApr on EApr.Id = T.IdEmpleadoAprobo
  left join Empleados ECon on ECon.Id = T.IdEmpleadoContabilizo
  left join Empleados EEla on EEla.Id = T.IdEmpleadoElaboro
  left join Empleados ERev on ERev.Id = T.IdEmpleadoReviso
  left join FacturasVenta FV on FV.Id = T.IdFactura
  left join Clientes CL on CL.Id = FV.IdCliente
  where 1=1
    and (@TotalInicial is null or T.Total >= @TotalInicial)
    and (@TotalFinal is null or T.Total <= @TotalFinal)
    and (@IdCliente is null or FV.IdCliente = @IdCliente)
    and (@Id is null or T.Id = @Id)
    and (@Numero is null or T.Numero like '%' + @Numero + '%')
    and (@IdFactura is null or T.IdFactura = @IdFactura)
    and (@Fecha is null or T.Fecha = @Fecha)
    and (@IdEmpleadoElaboro is null or T.IdEmpleadoElaboro = @IdEmpleadoElaboro)
    and (@IdEmpleadoReviso is null or T.IdEmpleadoReviso = @IdEmpleadoReviso)
    and (@IdEmpleadoAprobo is null or T.IdEmpleadoAprobo = @IdEmpleadoAprobo)
    and (@IdEmpleadoContabilizo is null or T.IdEmpleadoContabilizo = @IdEmpleadoContabilizo)
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@Anulado is null or T.Anulado = @Anulado)
    and (@Total is null or T.Total = @Total)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@FechaInicial is null or T.Fecha >= @FechaInicial)
    and (@FechaFinal is null or T.Fecha < dateadd(day, 1, @FechaFinal))
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[ModificarNotasCredito]
  @Id as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdFactura as int = NULL,
  @Fecha as datetime = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdEmpleadoReviso as int = NULL,
  @IdEmpleadoAprobo as int = NULL,
  @IdEmpleadoContabilizo as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Anulado as bit = NULL,
  @Total as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update NotasCredito set
    Numero = ISNULL(@Numero, Numero),
    IdFactura = ISNULL(@IdFactura, IdFactura),
    Fecha = ISNULL(@Fecha, Fecha),
    IdEmpleadoElaboro = ISNULL(@IdEmpleadoElaboro, IdEmpleadoElaboro),
    IdEmpleadoReviso = ISNULL(@IdEmpleadoReviso, IdEmpleadoReviso),
    IdEmpleadoAprobo = ISNULL(@IdEmpleadoAprobo, IdEmpleadoAprobo),
    IdEmpleadoContabilizo = ISNULL(@IdEmpleadoContabilizo, IdEmpleadoContabilizo),
    Observaciones = ISNULL(@Observaciones, Observaciones),
    Anulado = ISNULL(@Anulado, Anulado),
    Total = ISNULL(@Total, Total),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarNotasCreditoRespuestaSoenac]
  @Id as int = NULL,
  @is_valid as bit = NULL,
  @is_restored as bit = NULL,
  @algorithm as nvarchar(max) = NULL,
  @class as nvarchar(50) = NULL,
  @number as nvarchar(50) = NULL,
  @uuid as nvarchar(max) = NULL,
  @issue_date as datetime = NULL,
  @expedition_date as datetime = NULL,
  @zip_key as nvarchar(max) = NULL,
  @status_code as nvarchar(50) = NULL,
  @status_description as nvarchar(max) = NULL,
  @status_message as nvarchar(max) = NULL,
  @mail_sending_message as nvarchar(max) = NULL,
  @xml_name as nvarchar(max) = NULL,
  @zip_name as nvarchar(max) = NULL,
  @signature as nvarchar(max) = NULL,
  @qr_code as nvarchar(max) = NULL,
  @qr_data as nvarchar(max) = NULL,
  @qr_link as nvarchar(max) = NULL,
  @pdf_download_link as nvarchar(max) = NULL,
  @xml_base64_bytes as nvarchar(max) = NULL,
  @application_response_base64_bytes as nvarchar(max) = NULL,
  @attached_document_base64_bytes as nvarchar(max) = NULL,
  @pdf_base64_bytes as nvarchar(max) = NULL,
  @zip_base64_bytes as nvarchar(max) = NULL,
  @type_environment_id as int = NULL,
  @JsonSoenac as nvarchar(max) = NULL,
  @RespuestaSoenac as nvarchar(max) = NULL,
  @errors_messages_1 as nvarchar(max) = NULL,
  @errors_messages_2 as nvarchar(max) = NULL,
  @errors_messages_3 as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update NotasCredito set
    is_valid = ISNULL(@is_valid, is_valid),
    is_restored = ISNULL(@is_restored, is_restored),
    algorithm = ISNULL(@algorithm, algorithm),
    class = ISNULL(@class, class),
    number = ISNULL(@number, number),
    uuid = ISNULL(@uuid, uuid),
    issue_date = ISNULL(@issue_date, issue_date),
    expedition_date = ISNULL(@expedition_date, expedition_date),
    zip_key = ISNULL(@zip_key, zip_key),
    status_code = ISNULL(@status_code, status_code),
    status_description = ISNULL(@status_description, status_description),
    status_message = ISNULL(@status_message, status_message),
    mail_sending_message = ISNULL(@mail_sending_message, mail_sending_message),
    xml_name = ISNULL(@xml_name, xml_name),
    zip_name = ISNULL(@zip_name, zip_name),
    signature = ISNULL(@signature, signature),
    qr_code = ISNULL(@qr_code, qr_code),
    qr_data = ISNULL(@qr_data, qr_data),
    qr_link = ISNULL(@qr_link, qr_link),
    pdf_download_link = ISNULL(@pdf_download_link, pdf_download_link),
    xml_base64_bytes = ISNULL(@xml_base64_bytes, xml_base64_bytes),
    application_response_base64_bytes = ISNULL(@application_response_base64_bytes, application_response_base64_bytes),
    attached_document_base64_bytes = ISNULL(@attached_document_base64_bytes, attached_document_base64_bytes),
    pdf_base64_bytes = ISNULL(@pdf_base64_bytes, pdf_base64_bytes),
    zip_base64_bytes = ISNULL(@zip_base64_bytes, zip_base64_bytes),
    type_environment_id = ISNULL(@type_environment_id, type_environment_id),
    JsonSoenac = ISNULL(@JsonSoenac, JsonSoenac),
    RespuestaSoenac = ISNULL(@RespuestaSoenac, RespuestaSoenac),
    errors_messages_1 = ISNULL(@errors_messages_1, errors_messages_1),
    errors_messages_2 = ISNULL(@errors_messages_2, errors_messages_2),
    errors_messages_3 = ISNULL(@errors_messages_3, errors_messages_3),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarNotasCredito]
  @Id as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdFactura as int = NULL,
  @Fecha as datetime = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdEmpleadoReviso as int = NULL,
  @IdEmpleadoAprobo as int = NULL,
  @IdEmpleadoContabilizo as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Anulado as bit = NULL,
  @Total as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from NotasCredito where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarPaginasXMenuItem]
  @Id as int = NULL,
  @IdPagina as int = NULL,
  @IdMenuItem as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @SuperAdmor as bit = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from PaginasXMenuItem T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdPagina is null or T.IdPagina = @IdPagina)
    and (@IdMenuItem is null or T.IdMenuItem = @IdMenuItem)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarPaginasXMenuItem]
  @Id as int = NULL,
  @IdPagina as int = NULL,
  @IdMenuItem as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into PaginasXMenuItem(IdPagina, IdMenuItem, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdPagina, @IdMenuItem, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarPaginasXMenuItem]
  @Id as int = NULL,
  @IdPagina as int = NULL,
  @IdMenuItem as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update PaginasXMenuItem set
    IdPagina = ISNULL(@IdPagina, IdPagina),
    IdMenuItem = ISNULL(@IdMenuItem, IdMenuItem),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarPaginasXMenuItem]
  @Id as int = NULL,
  @IdPagina as int = NULL,
  @IdMenuItem as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from PaginasXMenuItem where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarPerfiles]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdEmpresa as int = NULL,
  @IdEmpleadoInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdEmpleadoModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @NombreExacto as nvarchar(250) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Perfiles T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdEmpleadoInserto is null or T.IdEmpleadoInserto = @IdEmpleadoInserto)
    and (@IdEmpleadoModifico is null or T.IdEmpleadoModifico = @IdEmpleadoModifico)
    and (@NombreExacto is null or T.Nombre = @NombreExacto)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarPerfiles]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdEmpresa as int = NULL,
  @IdEmpleadoInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdEmpleadoModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Perfiles(Nombre, IdEmpresa, IdEmpleadoInserto, FechaInserto, IdEmpleadoModifico, FechaModifico)
  values(@Nombre, @IdEmpresa, @IdEmpleadoInserto, getdate(), @IdEmpleadoModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarPerfiles]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdEmpresa as int = NULL,
  @IdEmpleadoInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdEmpleadoModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Perfiles set
    Nombre = ISNULL(@Nombre, Nombre),
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    IdEmpleadoModifico = ISNULL(@IdEmpleadoModifico, IdEmpleadoModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarPerfiles]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdEmpresa as int = NULL,
  @IdEmpleadoInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdEmpleadoModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Perfiles where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarDocumentosSoporteDetalle]
  @Id as int = NULL,
  @IdDocumentoSoporte as int = NULL,
  @CodigoProductoServicio as nvarchar(50) = NULL,
  @NombreProductoServicio as nvarchar(250) = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from DocumentosSoporteDetalle T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdDocumentoSoporte is null or T.IdDocumentoSoporte = @IdDocumentoSoporte)
    and (@CodigoProductoServicio is null or T.CodigoProductoServicio like '%' + @CodigoProductoServicio + '%')
    and (@NombreProductoServicio is null or T.NombreProductoServicio like '%' + @NombreProductoServicio + '%')
    and (@Cantidad is null or T.Cantidad = @Cantidad)
    and (@ValorUnitario is null or T.ValorUnitario = @ValorUnitario)
    and (@ValorNeto is null or T.ValorNeto = @ValorNeto)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarDocumentosSoporteDetalle]
  @Id as int = NULL,
  @IdDocumentoSoporte as int = NULL,
  @CodigoProductoServicio as nvarchar(50) = NULL,
  @NombreProductoServicio as nvarchar(250) = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into DocumentosSoporteDetalle(IdDocumentoSoporte, CodigoProductoServicio, NombreProductoServicio, Cantidad, ValorUnitario, ValorNeto, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdDocumentoSoporte, @CodigoProductoServicio, @NombreProductoServicio, @Cantidad, @ValorUnitario, @ValorNeto, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarDocumentosSoporteDetalle]
  @Id as int = NULL,
  @IdDocumentoSoporte as int = NULL,
  @CodigoProductoServicio as nvarchar(50) = NULL,
  @NombreProductoServicio as nvarchar(250) = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update DocumentosSoporteDetalle set
    IdDocumentoSoporte = ISNULL(@IdDocumentoSoporte, IdDocumentoSoporte),
    CodigoProductoServicio = ISNULL(@CodigoProductoServicio, CodigoProductoServicio),
    NombreProductoServicio = ISNULL(@NombreProductoServicio, NombreProductoServicio),
    Cantidad = ISNULL(@Cantidad, Cantidad),
    ValorUnitario = ISNULL(@ValorUnitario, ValorUnitario),
    ValorNeto = ISNULL(@ValorNeto, ValorNeto),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarDocumentosSoporteDetalle]
  @Id as int = NULL,
  @IdDocumentoSoporte as int = NULL,
  @CodigoProductoServicio as nvarchar(50) = NULL,
  @NombreProductoServicio as nvarchar(250) = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from DocumentosSoporteDetalle where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarProyectos]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdCliente as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @FechaInicioContrato as datetime = NULL,
  @FechaFinContrato as datetime = NULL,
  @Contrato as nvarchar(max) = NULL,
  @FechaActaInicio as datetime = NULL,
  @ActaInicio as nvarchar(max) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteSena as decimal(18,2) = NULL,
  @Iva as decimal(18,2) = NULL,
  @Admon as decimal(18,2) = NULL,
  @Imprevisto as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @Comision as decimal(18,2) = NULL,
  @NumPoliza as nvarchar(max) = NULL,
  @Poliza as nvarchar(max) = NULL,
  @IdCuentaBancoDefecto as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @CodigoExacto as nvarchar(50) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Proyectos T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdCliente is null or T.IdCliente = @IdCliente)
    and (@Codigo is null or T.Codigo like '%' + @Codigo + '%')
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@FechaInicioContrato is null or T.FechaInicioContrato = @FechaInicioContrato)
    and (@FechaFinContrato is null or T.FechaFinContrato = @FechaFinContrato)
    and (@Contrato is null or T.Contrato like '%' + @Contrato + '%')
    and (@FechaActaInicio is null or T.FechaActaInicio = @FechaActaInicio)
    and (@ActaInicio is null or T.ActaInicio like '%' + @ActaInicio + '%')
    and (@TotalNeto is null or T.TotalNeto = @TotalNeto)
    and (@ReteIca is null or T.ReteIca = @ReteIca)
    and (@ReteSena is null or T.ReteSena = @ReteSena)
    and (@Iva is null or T.Iva = @Iva)
    and (@Admon is null or T.Admon = @Admon)
    and (@Imprevisto is null or T.Imprevisto = @Imprevisto)
    and (@Utilidad is null or T.Utilidad = @Utilidad)
    and (@Comision is null or T.Comision = @Comision)
    and (@NumPoliza is null or T.NumPoliza like '%' + @NumPoliza + '%')
    and (@Poliza is null or T.Poliza like '%' + @Poliza + '%')
    and (@IdCuentaBancoDefecto is null or T.IdCuentaBancoDefecto = @IdCuentaBancoDefecto)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@CodigoExacto is null or T.Codigo = @CodigoExacto)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarProyectos]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdCliente as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @FechaInicioContrato as datetime = NULL,
  @FechaFinContrato as datetime = NULL,
  @Contrato as nvarchar(max) = NULL,
  @FechaActaInicio as datetime = NULL,
  @ActaInicio as nvarchar(max) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteSena as decimal(18,2) = NULL,
  @Iva as decimal(18,2) = NULL,
  @Admon as decimal(18,2) = NULL,
  @Imprevisto as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @Comision as decimal(18,2) = NULL,
  @NumPoliza as nvarchar(max) = NULL,
  @Poliza as nvarchar(max) = NULL,
  @IdCuentaBancoDefecto as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Proyectos(IdEmpresa, IdCliente, Codigo, Nombre, FechaInicioContrato, FechaFinContrato, Contrato, FechaActaInicio, ActaInicio, TotalNeto, ReteIca, ReteSena, Iva, Admon, Imprevisto, Utilidad, Comision, NumPoliza, Poliza, IdCuentaBancoDefecto, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @IdCliente, @Codigo, @Nombre, @FechaInicioContrato, @FechaFinContrato, @Contrato, @FechaActaInicio, @ActaInicio, @TotalNeto, @ReteIca, @ReteSena, @Iva, @Admon, @Imprevisto, @Utilidad, @Comision, @NumPoliza, @Poliza, @IdCuentaBancoDefecto, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarProyectos]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdCliente as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @FechaInicioContrato as datetime = NULL,
  @FechaFinContrato as datetime = NULL,
  @Contrato as nvarchar(max) = NULL,
  @FechaActaInicio as datetime = NULL,
  @ActaInicio as nvarchar(max) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteSena as decimal(18,2) = NULL,
  @Iva as decimal(18,2) = NULL,
  @Admon as decimal(18,2) = NULL,
  @Imprevisto as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @Comision as decimal(18,2) = NULL,
  @NumPoliza as nvarchar(max) = NULL,
  @Poliza as nvarchar(max) = NULL,
  @IdCuentaBancoDefecto as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Proyectos set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    IdCliente = ISNULL(@IdCliente, IdCliente),
    Codigo = ISNULL(@Codigo, Codigo),
    Nombre = ISNULL(@Nombre, Nombre),
    FechaInicioContrato = ISNULL(@FechaInicioContrato, FechaInicioContrato),
    FechaFinContrato = ISNULL(@FechaFinContrato, FechaFinContrato),
    Contrato = ISNULL(@Contrato, Contrato),
    FechaActaInicio = ISNULL(@FechaActaInicio, FechaActaInicio),
    ActaInicio = ISNULL(@ActaInicio, ActaInicio),
    TotalNeto = ISNULL(@TotalNeto, TotalNeto),
    ReteIca = ISNULL(@ReteIca, ReteIca),
    ReteSena = ISNULL(@ReteSena, ReteSena),
    Iva = ISNULL(@Iva, Iva),
    Admon = ISNULL(@Admon, Admon),
    Imprevisto = ISNULL(@Imprevisto, Imprevisto),
    Utilidad = ISNULL(@Utilidad, Utilidad),
    Comision = ISNULL(@Comision, Comision),
    NumPoliza = ISNULL(@NumPoliza, NumPoliza),
    Poliza = ISNULL(@Poliza, Poliza),
    IdCuentaBancoDefecto = ISNULL(@IdCuentaBancoDefecto, IdCuentaBancoDefecto),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarProyectos]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdCliente as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @FechaInicioContrato as datetime = NULL,
  @FechaFinContrato as datetime = NULL,
  @Contrato as nvarchar(max) = NULL,
  @FechaActaInicio as datetime = NULL,
  @ActaInicio as nvarchar(max) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteSena as decimal(18,2) = NULL,
  @Iva as decimal(18,2) = NULL,
  @Admon as decimal(18,2) = NULL,
  @Imprevisto as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @Comision as decimal(18,2) = NULL,
  @NumPoliza as nvarchar(max) = NULL,
  @Poliza as nvarchar(max) = NULL,
  @IdCuentaBancoDefecto as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Proyectos where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarProyectosContrato]
  @Id as int = NULL,
  @Contrato as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Proyectos set
    Contrato = ISNULL(@Contrato, Contrato),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarProyectosActaInicio]
  @Id as int = NULL,
  @ActaInicio as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Proyectos set
    ActaInicio = ISNULL(@ActaInicio, ActaInicio),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarProyectosPoliza]
  @Id as int = NULL,
  @Poliza as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Proyectos set
    Poliza = ISNULL(@Poliza, Poliza),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarNotasCreditoDetalle]
  @Id as int = NULL,
  @IdNotaCredito as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @MovProductos as bit = NULL,
  @IdFacturasVentaDetalle as int = NULL,
  @IdKardex as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @Anulado as bit = NULL,
  @IdFactura as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*,
    K.Cantidad,
    isnull(K.IdProducto, FVD.IdProducto) as IdProducto
  from NotasCreditoDetalle T
  left join Kardex K on K.Id = T.IdKardex
  left join FacturasVentaDetalle FVD on FVD.Id = T.IdFacturasVentaDetalle
  left join NotasCredito NC on NC.Id = T.IdNotaCredito
  where 1=1
    and (@Anulado is null or NC.Anulado = @Anulado)
    and (@IdFactura is null or NC.IdFactura = @IdFactura)
    and (@Id is null or T.Id = @Id)
    and (@IdNotaCredito is null or T.IdNotaCredito = @IdNotaCredito)
    and (@Concepto is null or T.Concepto like '%' + @Concepto + '%')
    and (@Valor is null or T.Valor = @Valor)
    and (@MovProductos is null or T.MovProductos = @MovProductos)
    and (@IdFacturasVentaDetalle is null or T.IdFacturasVentaDetalle = @IdFacturasVentaDetalle)
    and (@IdKardex is null or T.IdKardex = @IdKardex)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarNotasCreditoDetalle]
  @Id as int = NULL,
  @IdNotaCredito as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @MovProductos as bit = NULL,
  @IdFacturasVentaDetalle as int = NULL,
  @IdKardex as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into NotasCreditoDetalle(IdNotaCredito, Concepto, Valor, MovProductos, IdFacturasVentaDetalle, IdKardex, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdNotaCredito, @Concepto, @Valor, @MovProductos, @IdFacturasVentaDetalle, @IdKardex, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarNotasCreditoDetalle]
  @Id as int = NULL,
  @IdNotaCredito as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @MovProductos as bit = NULL,
  @IdFacturasVentaDetalle as int = NULL,
  @IdKardex as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update NotasCreditoDetalle set
    IdNotaCredito = ISNULL(@IdNotaCredito, IdNotaCredito),
    Concepto = ISNULL(@Concepto, Concepto),
    Valor = ISNULL(@Valor, Valor),
    MovProductos = ISNULL(@MovProductos, MovProductos),
    IdFacturasVentaDetalle = ISNULL(@IdFacturasVentaDetalle, IdFacturasVentaDetalle),
    IdKardex = ISNULL(@IdKardex, IdKardex),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarNotasCreditoDetalle]
  @Id as int = NULL,
  @IdNotaCredito as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @MovProductos as bit = NULL,
  @IdFacturasVentaDetalle as int = NULL,
  @IdKardex as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from NotasCreditoDetalle where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCotizacionesDetalle]
  @Id as int = NULL,
  @IdCotizacion as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdServicio as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorBruto as decimal(18,2) = NULL,
  @PorDescuento as decimal(18,2) = NULL,
  @ValorDescuento as decimal(18,2) = NULL,
  @PorIva as decimal(18,2) = NULL,
  @ValorIva as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from CotizacionesDetalle T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdCotizacion is null or T.IdCotizacion = @IdCotizacion)
    and (@IdTipoItem is null or T.IdTipoItem = @IdTipoItem)
    and (@IdProducto is null or T.IdProducto = @IdProducto)
    and (@IdServicio is null or T.IdServicio = @IdServicio)
    and (@Cantidad is null or T.Cantidad = @Cantidad)
    and (@ValorUnitario is null or T.ValorUnitario = @ValorUnitario)
    and (@ValorBruto is null or T.ValorBruto = @ValorBruto)
    and (@PorDescuento is null or T.PorDescuento = @PorDescuento)
    and (@ValorDescuento is null or T.ValorDescuento = @ValorDescuento)
    and (@PorIva is null or T.PorIva = @PorIva)
    and (@ValorIva is null or T.ValorIva = @ValorIva)
    and (@ValorNeto is null or T.ValorNeto = @ValorNeto)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarCotizacionesDetalle]
  @Id as int = NULL,
  @IdCotizacion as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdServicio as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorBruto as decimal(18,2) = NULL,
  @PorDescuento as decimal(18,2) = NULL,
  @ValorDescuento as decimal(18,2) = NULL,
  @PorIva as decimal(18,2) = NULL,
  @ValorIva as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into CotizacionesDetalle(IdCotizacion, IdTipoItem, IdProducto, IdServicio, Cantidad, ValorUnitario, ValorBruto, PorDescuento, ValorDescuento, PorIva, ValorIva, ValorNeto, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdCotizacion, @IdTipoItem, @IdProducto, @IdServicio, @Cantidad, @ValorUnitario, @ValorBruto, @PorDescuento, @ValorDescuento, @PorIva, @ValorIva, @ValorNeto, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarCotizacionesDetalle]
  @Id as int = NULL,
  @IdCotizacion as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdServicio as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorBruto as decimal(18,2) = NULL,
  @PorDescuento as decimal(18,2) = NULL,
  @ValorDescuento as decimal(18,2) = NULL,
  @PorIva as decimal(18,2) = NULL,
  @ValorIva as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CotizacionesDetalle set
    IdCotizacion = ISNULL(@IdCotizacion, IdCotizacion),
    IdTipoItem = ISNULL(@IdTipoItem, IdTipoItem),
    IdProducto = ISNULL(@IdProducto, IdProducto),
    IdServicio = ISNULL(@IdServicio, IdServicio),
    Cantidad = ISNULL(@Cantidad, Cantidad),
    ValorUnitario = ISNULL(@ValorUnitario, ValorUnitario),
    ValorBruto = ISNULL(@ValorBruto, ValorBruto),
    PorDescuento = ISNULL(@PorDescuento, PorDescuento),
    ValorDescuento = ISNULL(@ValorDescuento, ValorDescuento),
    PorIva = ISNULL(@PorIva, PorIva),
    ValorIva = ISNULL(@ValorIva, ValorIva),
    ValorNeto = ISNULL(@ValorNeto, ValorNeto),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarCotizacionesDetalle]
  @Id as int = NULL,
  @IdCotizacion as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdServicio as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorBruto as decimal(18,2) = NULL,
  @PorDescuento as decimal(18,2) = NULL,
  @ValorDescuento as decimal(18,2) = NULL,
  @PorIva as decimal(18,2) = NULL,
  @ValorIva as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from CotizacionesDetalle where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCIDetalle]
  @Id as int = NULL,
  @IdCI as int = NULL,
  @IdCuenta as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @IdFactura as int = NULL,
  @Base as decimal(18,2) = NULL,
  @Iva as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @InicialFactura as bit = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*,
    PUC.Nombre as NombreCuenta,
    PUC.Cuenta,
    PUC.Razon as RazonCuenta,
    F.Numero as NumeroFactura,
    case when F.IdResolucion=7 then 'APA: '+F.Numero when F.IdResolucion=8 then 'OTR: '+F.Numero when F.IdResolucion=2 then 'FVI: '+F.Numero when F.IdResolucion=101 then 'COT: '+F.Numero when F.IdResolucion=1101 then 'MAN: '+F.Numero else 'FV: '+F.Numero end as NumeroFacturaListado,
    CI.Numero,
    CI.Fecha,
    CI.InicialFactura,
    CI.Efectivo,
    CI.TDebito,
    CI.TCredito,
    CI.ValorCheque,
    CI.NumCheque,
    CI.IdCuentaBancoCheque,
    CI.SucursalCheque,
    CI.FechaCheque,
    CI.Anulado,
    case when CI.Anulado=1 then 'SI' else 'NO' end as AnuladoSiNo,
    CI.IdVale,
    (select count(*) from CIDetalle D inner join FacturasVenta FV on FV.Id = D.IdFactura where D.IdCI = T.IdCI and FV.IdFormaPago = 1) as DetallesConFacturaContado
  from CIDetalle T
  left join CI on CI.Id = T.IdCI
  left join Puc PUC on PUC.Id = T.IdCuenta
  left join FacturasVenta F on F.Id = T.IdFactura
  where 1=1
    and (@InicialFactura is null or CI.InicialFactura = @InicialFactura)
    and (@Id is null or T.Id = @Id)
    and (@IdCI is null or T.IdCI = @IdCI)
    and (@IdCuenta is null or T.IdCuenta = @IdCuenta)
    and (@Concepto is null or T.Concepto like '%' + @Concepto + '%')
    and (@Valor is null or T.Valor = @Valor)
    and (@IdFactura is null or T.IdFactura = @IdFactura)
    and (@Base is null or T.Base = @Base)
    and (@Iva is null or T.Iva = @Iva)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarCIDetalle]
  @Id as int = NULL,
  @IdCI as int = NULL,
  @IdCuenta as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @IdFactura as int = NULL,
  @Base as decimal(18,2) = NULL,
  @Iva as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into CIDetalle(IdCI, IdCuenta, Concepto, Valor, IdFactura, Base, Iva, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdCI, @IdCuenta, @Concepto, @Valor, @IdFactura, @Base, @Iva, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarCIDetalle]
  @Id as int = NULL,
  @IdCI as int = NULL,
  @IdCuenta as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @IdFactura as int = NULL,
  @Base as decimal(18,2) = NULL,
  @Iva as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CIDetalle set
    IdCI = ISNULL(@IdCI, IdCI),
    IdCuenta = ISNULL(@IdCuenta, IdCuenta),
    Concepto = ISNULL(@Concepto, Concepto),
    Valor = ISNULL(@Valor, Valor),
    IdFactura = ISNULL(@IdFactura, IdFactura),
    Base = ISNULL(@Base, Base),
    Iva = ISNULL(@Iva, Iva),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarCIDetalle]
  @Id as int = NULL,
  @IdCI as int = NULL,
  @IdCuenta as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @IdFactura as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from CIDetalle where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarMovimientosProducto]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdConMovimientos as int = NULL,
  @Fecha as datetime = NULL,
  @IdTipo as int = NULL,
  @IdSubTipo as int = NULL,
  @IdBodegaPrimaria as int = NULL,
  @IdBodegaSecundaria as int = NULL,
  @IdProducto as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from MovimientosProducto T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdConMovimientos is null or T.IdConMovimientos = @IdConMovimientos)
    and (@Fecha is null or T.Fecha = @Fecha)
    and (@IdTipo is null or T.IdTipo = @IdTipo)
    and (@IdSubTipo is null or T.IdSubTipo = @IdSubTipo)
    and (@IdBodegaPrimaria is null or T.IdBodegaPrimaria = @IdBodegaPrimaria)
    and (@IdBodegaSecundaria is null or T.IdBodegaSecundaria = @IdBodegaSecundaria)
    and (@IdProducto is null or T.IdProducto = @IdProducto)
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarMovimientosProducto]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdConMovimientos as int = NULL,
  @Fecha as datetime = NULL,
  @IdTipo as int = NULL,
  @IdSubTipo as int = NULL,
  @IdBodegaPrimaria as int = NULL,
  @IdBodegaSecundaria as int = NULL,
  @IdProducto as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into MovimientosProducto(IdEmpresa, IdConMovimientos, Fecha, IdTipo, IdSubTipo, IdBodegaPrimaria, IdBodegaSecundaria, IdProducto, Observaciones, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @IdConMovimientos, @Fecha, @IdTipo, @IdSubTipo, @IdBodegaPrimaria, @IdBodegaSecundaria, @IdProducto, @Observaciones, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarMovimientosProducto]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdConMovimientos as int = NULL,
  @Fecha as datetime = NULL,
  @IdTipo as int = NULL,
  @IdSubTipo as int = NULL,
  @IdBodegaPrimaria as int = NULL,
  @IdBodegaSecundaria as int = NULL,
  @IdProducto as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update MovimientosProducto set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    IdConMovimientos = ISNULL(@IdConMovimientos, IdConMovimientos),
    Fecha = ISNULL(@Fecha, Fecha),
    IdTipo = ISNULL(@IdTipo, IdTipo),
    IdSubTipo = ISNULL(@IdSubTipo, IdSubTipo),
    IdBodegaPrimaria = ISNULL(@IdBodegaPrimaria, IdBodegaPrimaria),
    IdBodegaSecundaria = ISNULL(@IdBodegaSecundaria, IdBodegaSecundaria),
    IdProducto = ISNULL(@IdProducto, IdProducto),
    Observaciones = ISNULL(@Observaciones, Observaciones),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarMovimientosProducto]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdConMovimientos as int = NULL,
  @Fecha as datetime = NULL,
  @IdTipo as int = NULL,
  @IdSubTipo as int = NULL,
  @IdBodegaPrimaria as int = NULL,
  @IdBodegaSecundaria as int = NULL,
  @IdProducto as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from MovimientosProducto where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarVales]
  @Id as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdCliente as int = NULL,
  @Fecha as datetime = NULL,
  @FechaVencimiento as datetime = NULL,
  @Valor as decimal(18,2) = NULL,
  @Anulado as bit = NULL,
  @IdFacturaVentaUsado as int = NULL,
  @ValorUsado as decimal(18,2) = NULL,
  @IdFacturaVentaGenerado as int = NULL,
  @IdNc as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @FechaInicialVencimiento as datetime = NULL,
  @FechaFinalVencimiento as datetime = NULL,
  @ValorInicial as decimal(18,2) = NULL,
  @ValorFinal as decimal(18,2) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*,
    case when T.Anulado=1 then 'SI' else 'NO' end as AnuladoSiNo,
    CL.NombreComercial as NombreComercialCliente,
    isnull(CL.RazonSocial, '') + case when CL.NombreComercial is null then '' else ' - ' + CL.NombreComercial end + isnull(CL.Nombres, '') + case when CL.Apellidos is null then '' else ' ' + CL.Apellidos end as NombresApellidosNombreComercialRazonSocial,
    CL.NumeroDocumentoIdentidad as NumeroDocumentoIdentidadCliente,
    FVG.Numero as NumeroFacturaVentaGenerado,
    case when FVG.IdResolucion=7 then 'APA: '+FVG.Numero when FVG.IdResolucion=8 then 'OTR: '+FVG.Numero when FVG.IdResolucion=2 then 'FVI: '+FVG.Numero when FVG.IdResolucion=101 then 'COT: '+FVG.Numero when FVG.IdResolucion=1101 then 'MAN: '+FVG.Numero else 'FV: '+FVG.Numero end as NumeroFacturaVentaGeneradoListado,
    FVU.Numero as NumeroFacturaVentaUsado,
    case when FVU.IdResolucion=7 then 'APA: '+FVU.Numero when FVU.IdResolucion=8 then 'OTR: '+FVU.Numero when FVU.IdResolucion=2 then 'FVI: '+FVU.Numero when FVU.IdResolucion=101 then 'COT: '+FVU.Numero when FVU.IdResolucion=1101 then 'MAN: '+FVU.Numero else 'FV: '+FVU.Numero end as NumeroFacturaVentaUsadoListado,
    NCR.Numero as NumeroNotaCredito,
    VTI.Valor as TipoIdentidadCliente
  from Vales T
  left join Clientes CL on CL.Id = T.IdCliente
  left join FacturasVenta FVG on FVG.Id = T.IdFacturaVentaGenerado
  left join FacturasVenta FVU on FVU.Id = T.IdFacturaVentaUsado
  left join NotasCredito NCR on NCR.Id = T.IdNc
  left join ValoresXTabla VTI on VTI.Id = CL.IdTipoDocumentoIdentidad
  where 1=1
    and (@FechaInicialVencimiento is null or T.FechaVencimiento >= @FechaInicialVencimiento)
    and (@FechaFinalVencimiento is null or T.FechaVencimiento < dateadd(day, 1, @FechaFinalVencimiento))
    and (@ValorInicial is null or T.Valor >= @ValorInicial)
    and (@ValorFinal is null or T.Valor <= @ValorFinal)
    and (@Id is null or T.Id = @Id)
    and (@Numero is null or T.Numero like '%' + @Numero + '%')
    and (@IdCliente is null or T.IdCliente = @IdCliente)
    and (@Fecha is null or T.Fecha = @Fecha)
    and (@FechaVencimiento is null or T.FechaVencimiento = @FechaVencimiento)
    and (@Valor is null or T.Valor = @Valor)
    and (@Anulado is null or T.Anulado = @Anulado)
    and (@IdFacturaVentaUsado is null or T.IdFacturaVentaUsado = @IdFacturaVentaUsado)
    and (@ValorUsado is null or T.ValorUsado = @ValorUsado)
    and (@IdFacturaVentaGenerado is null or T.IdFacturaVentaGenerado = @IdFacturaVentaGenerado)
    and (@IdNc is null or T.IdNc = @IdNc)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@FechaInicial is null or T.Fecha >= @FechaInicial)
    and (@FechaFinal is null or T.Fecha < dateadd(day, 1, @FechaFinal))
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarVales]
  @Id as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdCliente as int = NULL,
  @Fecha as datetime = NULL,
  @FechaVencimiento as datetime = NULL,
  @Valor as decimal(18,2) = NULL,
  @Anulado as bit = NULL,
  @IdFacturaVentaUsado as int = NULL,
  @IdFacturaVentaGenerado as int = NULL,
  @IdNc as int = NULL,
  @ValorUsado as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Vales(Numero, IdCliente, Fecha, FechaVencimiento, Valor, Anulado, IdFacturaVentaUsado, IdFacturaVentaGenerado, IdNc, ValorUsado, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@Numero, @IdCliente, @Fecha, @FechaVencimiento, @Valor, @Anulado, @IdFacturaVentaUsado, @IdFacturaVentaGenerado, @IdNc, @ValorUsado, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarVales]
  @Id as int = NULL,
  @IdCliente as int = NULL,
  @Fecha as datetime = NULL,
  @FechaVencimiento as datetime = NULL,
  @Valor as decimal(18,2) = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Vales set
    IdCliente = ISNULL(@IdCliente, IdCliente),
    Fecha = ISNULL(@Fecha, Fecha),
    FechaVencimiento = ISNULL(@FechaVencimiento, FechaVencimiento),
    Valor = ISNULL(@Valor, Valor),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarValesFacturaValorUsado]
  @Id as int = NULL,
  @IdFacturaVentaUsado as int = NULL,
  @ValorUsado as decimal(18,2) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Vales set
    IdFacturaVentaUsado = ISNULL(@IdFacturaVentaUsado, IdFacturaVentaUsado),
    ValorUsado = ISNULL(@ValorUsado, ValorUsado),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[AnularVales]
  @Id as int = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Vales set Anulado = 1, IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico), FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarPuc]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Cuenta as nvarchar(250) = NULL,
  @CuentaExacta as nvarchar(250) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Razon as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdCuentaPadre as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*,
    T.Cuenta + ' - ' + T.Nombre as NombreCuenta
  from Puc T
  where 1=1
    and (@CuentaExacta is null or T.Cuenta = @CuentaExacta)
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@Cuenta is null or T.Cuenta like '%' + @Cuenta + '%')
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@Razon is null or T.Razon like '%' + @Razon + '%')
    and (@Activo is null or T.Activo = @Activo)
    and (@IdCuentaPadre is null or T.IdCuentaPadre = @IdCuentaPadre)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarPuc]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Cuenta as nvarchar(250) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Razon as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdCuentaPadre as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Puc(IdEmpresa, Cuenta, Nombre, Razon, Activo, IdCuentaPadre, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @Cuenta, @Nombre, @Razon, @Activo, @IdCuentaPadre, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarPuc]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Cuenta as nvarchar(250) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Razon as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdCuentaPadre as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Puc set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    Cuenta = ISNULL(@Cuenta, Cuenta),
    Nombre = ISNULL(@Nombre, Nombre),
    Razon = ISNULL(@Razon, Razon),
    Activo = ISNULL(@Activo, Activo),
    IdCuentaPadre = ISNULL(@IdCuentaPadre, IdCuentaPadre),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarPuc]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Cuenta as nvarchar(250) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Razon as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdCuentaPadre as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Puc where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarClientesNube]
  @Id as int = NULL,
  @IdTipoIdentidad as int = NULL,
  @NumIdentidad as nvarchar(250) = NULL,
  @NombreComercial as nvarchar(250) = NULL,
  @RazonSocial as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @NumIdentidadExacto as nvarchar(250) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from ClientesNube T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdTipoIdentidad is null or T.IdTipoIdentidad = @IdTipoIdentidad)
    and (@NumIdentidad is null or T.NumIdentidad like '%' + @NumIdentidad + '%')
    and (@NombreComercial is null or T.NombreComercial like '%' + @NombreComercial + '%')
    and (@RazonSocial is null or T.RazonSocial like '%' + @RazonSocial + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@NumIdentidadExacto is null or T.NumIdentidad = @NumIdentidadExacto)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarClientesNube]
  @Id as int = NULL,
  @IdTipoIdentidad as int = NULL,
  @NumIdentidad as nvarchar(250) = NULL,
  @NombreComercial as nvarchar(250) = NULL,
  @RazonSocial as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ClientesNube(IdTipoIdentidad, NumIdentidad, NombreComercial, RazonSocial, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdTipoIdentidad, @NumIdentidad, @NombreComercial, @RazonSocial, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarClientesNube]
  @Id as int = NULL,
  @IdTipoIdentidad as int = NULL,
  @NumIdentidad as nvarchar(250) = NULL,
  @NombreComercial as nvarchar(250) = NULL,
  @RazonSocial as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ClientesNube set
    IdTipoIdentidad = ISNULL(@IdTipoIdentidad, IdTipoIdentidad),
    NumIdentidad = ISNULL(@NumIdentidad, NumIdentidad),
    NombreComercial = ISNULL(@NombreComercial, NombreComercial),
    RazonSocial = ISNULL(@RazonSocial, RazonSocial),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarClientesNube]
  @Id as int = NULL,
  @IdTipoIdentidad as int = NULL,
  @NumIdentidad as nvarchar(250) = NULL,
  @NombreComercial as nvarchar(250) = NULL,
  @RazonSocial as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from ClientesNube where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarFacturasCompra]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdProyecto as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @Fecha as datetime = NULL,
  @IdFormaPago as int = NULL,
  @FechaVencimiento as datetime = NULL,
  @IdProveedor as int = NULL,
  @Vendedor as nvarchar(250) = NULL,
  @IdOrdenCompra as int = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @TotalDescuento as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @ReteIva as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @Ajuste as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @Entrego as nvarchar(250) = NULL,
  @IdEmpleadoRecibio as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Anulado as bit = NULL,
  @IdResolucion as int = NULL,
  @Flete as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @FechaInicialVencimiento as datetime = NULL,
  @FechaFinalVencimiento as datetime = NULL,
  @SaldoMayorA as decimal(18,2) = NULL,
  @IdProducto as int = NULL,
  @NumeroExacto as nvarchar(50) = NULL,
  @TotalInicial as decimal(18,2) = NULL,
  @TotalFinal as decimal(18,2) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*,
    PV.NombreComercial as NombreComercialProveedor,
    case when T.IdResolucion=7 then 'APA: '+T.Numero when T.IdResolucion=8 then 'OTR: '+T.Numero when T.IdResolucion=2 then 'FVI: '+T.Numero when T.IdResolucion=101 then 'COT: '+T.Numero when T.IdResolucion=1101 then 'MAN: '+T.Numero else 'FV: '+T.Numero end as NumeroListado,
    PR.Nombre as Proyecto,
    case when T.IdFormaPago=1 then 'CONTADO' when T.IdFormaPago=2 then 'CRÉDITO' else '' end as FormaPago,
    R.Resolucion,
    isnull((select sum(CED.Valor) from CEDetalle CED inner join CE on CE.Id = CED.IdCE where CED.IdFactura = T.Id and CE.Anulado = 0), 0) as AbonadoFactura,
    isnull(T.TotalNeto, 0) - isnull((select sum(CED.Valor) from CEDetalle CED inner join CE on CE.Id = CED.IdCE where CED.IdFactura = T.Id and CE.Anulado = 0), 0) as SaldoFactura
  from FacturasCompra T
  left join Proveedores PV on PV.Id = T.IdProveedor
  left join Proyectos PR on PR.Id = T.IdProyecto
  left join ResolucionesFacturaVenta R on R.Id = T.IdResolucion
  where 1=1
    and (@FechaInicialVencimiento is null or T.FechaVencimiento >= @FechaInicialVencimiento)
    and (@FechaFinalVencimiento is null or T.FechaVencimiento < dateadd(day, 1, @FechaFinalVencimiento))
    and (@TotalInicial is null or T.TotalNeto >= @TotalInicial)
    and (@TotalFinal is null or T.TotalNeto <= @TotalFinal)
    and (@IdProducto is null or exists (select 1 from FacturasCompraDetalle FCD where FCD.IdFacturaCompra = T.Id and FCD.IdProducto = @IdProducto))
    and (@SaldoMayorA is null or isnull(T.TotalNeto, 0) - isnull((select sum(CED.Valor) from CEDetalle CED inner join CE on CE.Id = CED.IdCE where CED.IdFactura = T.Id and CE.Anulado = 0), 0) > @SaldoMayorA)
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdProyecto is null or T.IdProyecto = @IdProyecto)
    and (@Numero is null or T.Numero like '%' + @Numero + '%')
    and (@Fecha is null or T.Fecha = @Fecha)
    and (@IdFormaPago is null or T.IdFormaPago = @IdFormaPago)
    and (@FechaVencimiento is null or T.FechaVencimiento = @FechaVencimiento)
    and (@IdProveedor is null or T.IdProveedor = @IdProveedor)
    and (@Vendedor is null or T.Vendedor like '%' + @Vendedor + '%')
    and (@IdOrdenCompra is null or T.IdOrdenCompra = @IdOrdenCompra)
    and (@TotalBruto is null or T.TotalBruto = @TotalBruto)
    and (@TotalDescuento is null or T.TotalDescuento = @TotalDescuento)
    and (@TotalIva is null or T.TotalIva = @TotalIva)
    and (@ReteIva is null or T.ReteIva = @ReteIva)
    and (@ReteIca is null or T.ReteIca = @ReteIca)
    and (@ReteRenta is null or T.ReteRenta = @ReteRenta)
    and (@Ajuste is null or T.Ajuste = @Ajuste)
    and (@TotalNeto is null or T.TotalNeto = @TotalNeto)
    and (@Entrego is null or T.Entrego like '%' + @Entrego + '%')
    and (@IdEmpleadoRecibio is null or T.IdEmpleadoRecibio = @IdEmpleadoRecibio)
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@Anulado is null or T.Anulado = @Anulado)
    and (@IdResolucion is null or T.IdResolucion = @IdResolucion)
    and (@Flete is null or T.Flete = @Flete)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@FechaInicial is null or T.Fecha >= @FechaInicial)
    and (@FechaFinal is null or T.Fecha < dateadd(day, 1, @FechaFinal))
    and (@NumeroExacto is null or T.Numero = @NumeroExacto)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarFacturasCompra]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdProyecto as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @Fecha as datetime = NULL,
  @IdFormaPago as int = NULL,
  @FechaVencimiento as datetime = NULL,
  @IdProveedor as int = NULL,
  @Vendedor as nvarchar(250) = NULL,
  @IdOrdenCompra as int = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @TotalDescuento as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @ReteIva as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @Ajuste as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @Entrego as nvarchar(250) = NULL,
  @IdEmpleadoRecibio as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Anulado as bit = NULL,
  @IdResolucion as int = NULL,
  @Flete as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into FacturasCompra(IdEmpresa, IdProyecto, Numero, Fecha, IdFormaPago, FechaVencimiento, IdProveedor, Vendedor, IdOrdenCompra, TotalBruto, TotalDescuento, TotalIva, ReteIva, ReteIca, ReteRenta, Ajuste, TotalNeto, Entrego, IdEmpleadoRecibio, Observaciones, Anulado, IdResolucion, Flete, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @IdProyecto, @Numero, @Fecha, @IdFormaPago, @FechaVencimiento, @IdProveedor, @Vendedor, @IdOrdenCompra, @TotalBruto, @TotalDescuento, @TotalIva, @ReteIva, @ReteIca, @ReteRenta, @Ajuste, @TotalNeto, @Entrego, @IdEmpleadoRecibio, @Observaciones, @Anulado, @IdResolucion, @Flete, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarFacturasCompra]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdProyecto as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @Fecha as datetime = NULL,
  @IdFormaPago as int = NULL,
  @FechaVencimiento as datetime = NULL,
  @IdProveedor as int = NULL,
  @Vendedor as nvarchar(250) = NULL,
  @IdOrdenCompra as int = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @TotalDescuento as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @ReteIva as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @Ajuste as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @Entrego as nvarchar(250) = NULL,
  @IdEmpleadoRecibio as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Anulado as bit = NULL,
  @IdResolucion as int = NULL,
  @Flete as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update FacturasCompra set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    IdProyecto = ISNULL(@IdProyecto, IdProyecto),
    Numero = ISNULL(@Numero, Numero),
    Fecha = ISNULL(@Fecha, Fecha),
    IdFormaPago = ISNULL(@IdFormaPago, IdFormaPago),
    FechaVencimiento = ISNULL(@FechaVencimiento, FechaVencimiento),
    IdProveedor = ISNULL(@IdProveedor, IdProveedor),
    Vendedor = ISNULL(@Vendedor, Vendedor),
    IdOrdenCompra = ISNULL(@IdOrdenCompra, IdOrdenCompra),
    TotalBruto = ISNULL(@TotalBruto, TotalBruto),
    TotalDescuento = ISNULL(@TotalDescuento, TotalDescuento),
    TotalIva = ISNULL(@TotalIva, TotalIva),
    ReteIva = ISNULL(@ReteIva, ReteIva),
    ReteIca = ISNULL(@ReteIca, ReteIca),
    ReteRenta = ISNULL(@ReteRenta, ReteRenta),
    Ajuste = ISNULL(@Ajuste, Ajuste),
    TotalNeto = ISNULL(@TotalNeto, TotalNeto),
    Entrego = ISNULL(@Entrego, Entrego),
    IdEmpleadoRecibio = ISNULL(@IdEmpleadoRecibio, IdEmpleadoRecibio),
    Observaciones = ISNULL(@Observaciones, Observaciones),
    Anulado = ISNULL(@Anulado, Anulado),
    IdResolucion = ISNULL(@IdResolucion, IdResolucion),
    Flete = ISNULL(@Flete, Flete),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarFacturasCompra]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdProyecto as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @Fecha as datetime = NULL,
  @IdFormaPago as int = NULL,
  @FechaVencimiento as datetime = NULL,
  @IdProveedor as int = NULL,
  @Vendedor as nvarchar(250) = NULL,
  @IdOrdenCompra as int = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @TotalDescuento as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @ReteIva as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @Ajuste as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @Entrego as nvarchar(250) = NULL,
  @IdEmpleadoRecibio as int = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Anulado as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from FacturasCompra where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCE]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @Fecha as datetime = NULL,
  @NumCheque as nvarchar(250) = NULL,
  @ValorCheque as decimal(18,2) = NULL,
  @IdCuentaBancoCheque as int = NULL,
  @SucursalCheque as nvarchar(250) = NULL,
  @Efectivo as decimal(18,2) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdEmpleadoReviso as int = NULL,
  @IdEmpleadoAprobo as int = NULL,
  @IdEmpleadoContabilizo as int = NULL,
  @IdTipoPagadoA as int = NULL,
  @IdPagadoA as int = NULL,
  @IdTipoIdentidadOtro as int = NULL,
  @NunIdentidadOtro as nvarchar(250) = NULL,
  @OtroPagadoA as nvarchar(250) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdProyecto as int = NULL,
  @Total as decimal(18,2) = NULL,
  @Anulado as bit = NULL,
  @IdCiudad as int = NULL,
  @IdFactura as int = NULL,
  @IdFacturaVenta as int = NULL,
  @IdNc as int = NULL,
  @InicialFactura as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL,
  @TotalInicial as decimal(18,2) = NULL,
  @TotalFinal as decimal(18,2) = NULL,
  @IdConceptosContables as nvarchar(max) = NULL,
  @NumeroExacto as nvarchar(50) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*,
    case when T.Anulado=1 then 'SI' else 'NO' end as AnuladoSiNo,
    PUC.Nombre as NombreCuentaBancoCheque,
    PUC.Cuenta as CuentaBancoCheque,
    PUC.Razon as RazonCuentaBancoCheque,
    (select top 1 D.IdConceptoContable from CEDetalle D where D.IdCE = T.Id order by D.Id) as IdConceptoContable,
    (select top 1 CC.Nombre from CEDetalle D inner join ConceptosContables CC on CC.Id = D.IdConceptoContable where D.IdCE = T.Id order by D.Id) as ConceptoContable,
    EEL.Nombres + ' ' + EEL.ApellidoPrimero + isnull(' ' + EEL.ApellidoSegundo, '') as EmpleadoElaboro,
    EEL.Nombres + ' ' + EEL.ApellidoPrimero + isnull(' ' + EEL.ApellidoSegundo, '') as EmpleadoElaboroCompleto,
    ERE.Nombres + ' ' + ERE.ApellidoPrimero + isnull(' ' + ERE.ApellidoSegundo, '') as EmpleadoRevisoCompleto,
    EAP.Nombres + ' ' + EAP.ApellidoPrimero + isnull(' ' + EAP.ApellidoSegundo, '') as EmpleadoAproboCompleto,
    ECO.Nombres + ' ' + ECO.ApellidoPrimero + isnull(' ' + ECO.ApellidoSegundo, '') as EmpleadoContabilizoCompleto,
    T.IdTipoPagadoA as IdTipoPagadoA1,
    case T.IdTipoPagadoA when 1 then 'EMPLEADO' when 2 then 'OTRO' when 3 then 'PROVEEDOR' when 4 then 'CLIENTE' else '' end as TipoPagadoA,
    case T.IdTipoPagadoA
      when 1 then EPA.Nombres + ' ' + EPA.ApellidoPrimero + isnull(' ' + EPA.ApellidoSegundo, '')
      when 3 then isnull(PPA.NombreComercial, PPA.RazonSocial)
      when 4 then isnull(CPA.RazonSocial, '') + case when CPA.NombreComercial is null then '' else ' - ' + CPA.NombreComercial end + isnull(CPA.Nombres, '') + case when CPA.Apellidos is null then '' else ' ' + CPA.Apellidos end
    end as PagadoA,
    case T.IdTipoPagadoA
      when 1 then EPA.NumIdentidad + ' - ' + EPA.Nombres + ' ' + EPA.ApellidoPrimero + isnull(' ' + EPA.ApellidoSegundo, '')
      when 3 then PPA.NumIdentidad + ' - ' + isnull(PPA.NombreComercial, PPA.RazonSocial)
      when 4 then CPA.NumeroDocumentoIdentidad + ' - ' + isnull(CPA.RazonSocial, '') + case when CPA.NombreComercial is null then '' else ' - ' + CPA.NombreComercial end + isnull(CPA.Nombres, '') + case when CPA.Apellidos is null then '' else ' ' + CPA.Apellidos end
    end as PagadoACompleto,
    case T.IdTipoPagadoA
      when 1 then EPA.Nombres + ' ' + EPA.ApellidoPrimero + isnull(' ' + EPA.ApellidoSegundo, '')
      when 2 then T.OtroPagadoA
      when 3 then isnull(PPA.NombreComercial, PPA.RazonSocial)
      when 4 then isnull(CPA.RazonSocial, '') + case when CPA.NombreComercial is null then '' else ' - ' + CPA.NombreComercial end + isnull(CPA.Nombres, '') + case when CPA.Apellidos is null then '' else ' ' + CPA.Apellidos end
      else ''
    end as PagadoATodos,
    TIO.Valor as TipoIdentidadOtro,
    PR.Nombre as Proyecto,
    CIU.Mpio + ' - ' + CIU.Depto as Ciudad,
    NC.IdFactura as IdFacturaVenta,
    (select count(*) from CEDetalle D inner join FacturasCompra FC on FC.Id = D.IdFactura where D.IdCE = T.Id and FC.IdFormaPago = 1) as DetallesConFacturaContado,
    isnull(PFC.NombreComercial, PFC.RazonSocial) as ProveedorFacturaCompra
  from CE T
  left join Puc PUC on PUC.Id = T.IdCuentaBancoCheque
  left join Empleados EEL on EEL.Id = T.IdEmpleadoElaboro
  left join Empleados ERE on ERE.Id = T.IdEmpleadoReviso
  left join Empleados EAP on EAP.Id = T.IdEmpleadoAprobo
  left join Empleados ECO on ECO.Id = T.IdEmpleadoContabilizo
  left join Empleados EPA on EPA.Id = T.IdPagadoA and T.IdTipoPagadoA = 1
  left join Proveedores PPA on PPA.Id = T.IdPagadoA and T.IdTipoPagadoA = 3
  left join Clientes CPA on CPA.Id = T.IdPagadoA and T.IdTipoPagadoA = 4
  left join ValoresXTabla TIO on TIO.Id = T.IdTipoIdentidadOtro
  left join Proyectos PR on PR.Id = T.IdProyecto
  left join Ciudades CIU on CIU.Id = T.IdCiudad
  left join NotasCredito NC on NC.Id = T.IdNc
  left join FacturasCompra FCT on FCT.Id = T.IdFactura
  left join Proveedores PFC on PFC.Id = FCT.IdProveedor
  where 1=1
    and (@IdFacturaVenta is null or NC.IdFactura = @IdFacturaVenta)
    and (@TotalInicial is null or T.Total >= @TotalInicial)
    and (@TotalFinal is null or T.Total <= @TotalFinal)
    and (@IdConceptosContables is null or exists (select 1 from CEDetalle D where D.IdCE = T.Id and ',' + @IdConceptosContables + ',' like '%,' + convert(nvarchar(20), D.IdConceptoContable) + ',%'))
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@Numero is null or T.Numero like '%' + @Numero + '%')
    and (@Fecha is null or T.Fecha = @Fecha)
    and (@NumCheque is null or T.NumCheque like '%' + @NumCheque + '%')
    and (@ValorCheque is null or T.ValorCheque = @ValorCheque)
    and (@IdCuentaBancoCheque is null or T.IdCuentaBancoCheque = @IdCuentaBancoCheque)
    and (@SucursalCheque is null or T.SucursalCheque like '%' + @SucursalCheque + '%')
    and (@Efectivo is null or T.Efectivo = @Efectivo)
    and (@IdEmpleadoElaboro is null or T.IdEmpleadoElaboro = @IdEmpleadoElaboro)
    and (@IdEmpleadoReviso is null or T.IdEmpleadoReviso = @IdEmpleadoReviso)
    and (@IdEmpleadoAprobo is null or T.IdEmpleadoAprobo = @IdEmpleadoAprobo)
    and (@IdEmpleadoContabilizo is null or T.IdEmpleadoContabilizo = @IdEmpleadoContabilizo)
    and (@IdTipoPagadoA is null or T.IdTipoPagadoA = @IdTipoPagadoA)
    and (@IdPagadoA is null or T.IdPagadoA = @IdPagadoA)
    and (@IdTipoIdentidadOtro is null or T.IdTipoIdentidadOtro = @IdTipoIdentidadOtro)
    and (@NunIdentidadOtro is null or T.NunIdentidadOtro like '%' + @NunIdentidadOtro + '%')
    and (@OtroPagadoA is null or T.OtroPagadoA like '%' + @OtroPagadoA + '%')
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@IdProyecto is null or T.IdProyecto = @IdProyecto)
    and (@Total is null or T.Total = @Total)
    and (@Anulado is null or T.Anulado = @Anulado)
    and (@IdCiudad is null or T.IdCiudad = @IdCiudad)
    and (@IdFactura is null or T.IdFactura = @IdFactura)
    and (@IdNc is null or T.IdNc = @IdNc)
    and (@InicialFactura is null or T.InicialFactura = @InicialFactura)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@FechaInicial is null or T.Fecha >= @FechaInicial)
    and (@FechaFinal is null or T.Fecha < dateadd(day, 1, @FechaFinal))
    and (@NumeroExacto is null or T.Numero = @NumeroExacto)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarCE]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @Fecha as datetime = NULL,
  @NumCheque as nvarchar(250) = NULL,
  @ValorCheque as decimal(18,2) = NULL,
  @IdCuentaBancoCheque as int = NULL,
  @SucursalCheque as nvarchar(250) = NULL,
  @Efectivo as decimal(18,2) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdEmpleadoReviso as int = NULL,
  @IdEmpleadoAprobo as int = NULL,
  @IdEmpleadoContabilizo as int = NULL,
  @IdTipoPagadoA as int = NULL,
  @IdPagadoA as int = NULL,
  @IdTipoIdentidadOtro as int = NULL,
  @NunIdentidadOtro as nvarchar(250) = NULL,
  @OtroPagadoA as nvarchar(250) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdProyecto as int = NULL,
  @IdFactura as int = NULL,
  @IdNc as int = NULL,
  @InicialFactura as bit = NULL,
  @Total as decimal(18,2) = NULL,
  @Anulado as bit = NULL,
  @IdCiudad as int = NULL,
  @FechaCheque as datetime = NULL,
  @TDebito as decimal(18,2) = NULL,
  @TCredito as decimal(18,2) = NULL,
  @TBonos as decimal(18,2) = NULL,
  @VisaCredito as decimal(18,2) = NULL,
  @CuentaCuatro as decimal(18,2) = NULL,
  @CuentaDos as decimal(18,2) = NULL,
  @CuentaUno as decimal(18,2) = NULL,
  @FalabellaCredito as decimal(18,2) = NULL,
  @FalabellaDebito as decimal(18,2) = NULL,
  @Nequi as decimal(18,2) = NULL,
  @CuentaTres as decimal(18,2) = NULL,
  @DaviPlata as decimal(18,2) = NULL,
  @CodensaCredito as decimal(18,2) = NULL,
  @CuentaCinco as decimal(18,2) = NULL,
  @BonosSodexho as decimal(18,2) = NULL,
  @BonosBigpass as decimal(18,2) = NULL,
  @BonosRegalo as decimal(18,2) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into CE(IdEmpresa, Numero, Fecha, NumCheque, ValorCheque, IdCuentaBancoCheque, SucursalCheque, Efectivo, IdEmpleadoElaboro, IdEmpleadoReviso, IdEmpleadoAprobo, IdEmpleadoContabilizo, IdTipoPagadoA, IdPagadoA, IdTipoIdentidadOtro, NunIdentidadOtro, OtroPagadoA, Observaciones, IdProyecto, IdFactura, IdNc, InicialFactura, Total, Anulado, IdCiudad, FechaCheque, TDebito, TCredito, TBonos, VisaCredito, CuentaCuatro, CuentaDos, CuentaUno, FalabellaCredito, FalabellaDebito, Nequi, CuentaTres, DaviPlata, CodensaCredito, CuentaCinco, BonosSodexho, BonosBigpass, BonosRegalo, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @Numero, @Fecha, @NumCheque, @ValorCheque, @IdCuentaBancoCheque, @SucursalCheque, @Efectivo, @IdEmpleadoElaboro, @IdEmpleadoReviso, @IdEmpleadoAprobo, @IdEmpleadoContabilizo, @IdTipoPagadoA, @IdPagadoA, @IdTipoIdentidadOtro, @NunIdentidadOtro, @OtroPagadoA, @Observaciones, @IdProyecto, @IdFactura, @IdNc, @InicialFactura, @Total, @Anulado, @IdCiudad, @FechaCheque, @TDebito, @TCredito, @TBonos, @VisaCredito, @CuentaCuatro, @CuentaDos, @CuentaUno, @FalabellaCredito, @FalabellaDebito, @Nequi, @CuentaTres, @DaviPlata, @CodensaCredito, @CuentaCinco, @BonosSodexho, @BonosBigpass, @BonosRegalo, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarCE]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @Fecha as datetime = NULL,
  @NumCheque as nvarchar(250) = NULL,
  @ValorCheque as decimal(18,2) = NULL,
  @IdCuentaBancoCheque as int = NULL,
  @SucursalCheque as nvarchar(250) = NULL,
  @Efectivo as decimal(18,2) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdEmpleadoReviso as int = NULL,
  @IdEmpleadoAprobo as int = NULL,
  @IdEmpleadoContabilizo as int = NULL,
  @IdTipoPagadoA as int = NULL,
  @IdPagadoA as int = NULL,
  @IdTipoIdentidadOtro as int = NULL,
  @NunIdentidadOtro as nvarchar(250) = NULL,
  @OtroPagadoA as nvarchar(250) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdProyecto as int = NULL,
  @IdFactura as int = NULL,
  @IdNc as int = NULL,
  @Total as decimal(18,2) = NULL,
  @Anulado as bit = NULL,
  @IdCiudad as int = NULL,
  @FechaCheque as datetime = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CE set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    Numero = ISNULL(@Numero, Numero),
    Fecha = ISNULL(@Fecha, Fecha),
    NumCheque = ISNULL(@NumCheque, NumCheque),
    ValorCheque = ISNULL(@ValorCheque, ValorCheque),
    IdCuentaBancoCheque = ISNULL(@IdCuentaBancoCheque, IdCuentaBancoCheque),
    SucursalCheque = ISNULL(@SucursalCheque, SucursalCheque),
    Efectivo = ISNULL(@Efectivo, Efectivo),
    IdEmpleadoElaboro = ISNULL(@IdEmpleadoElaboro, IdEmpleadoElaboro),
    IdEmpleadoReviso = ISNULL(@IdEmpleadoReviso, IdEmpleadoReviso),
    IdEmpleadoAprobo = ISNULL(@IdEmpleadoAprobo, IdEmpleadoAprobo),
    IdEmpleadoContabilizo = ISNULL(@IdEmpleadoContabilizo, IdEmpleadoContabilizo),
    IdTipoPagadoA = ISNULL(@IdTipoPagadoA, IdTipoPagadoA),
    IdPagadoA = ISNULL(@IdPagadoA, IdPagadoA),
    IdTipoIdentidadOtro = ISNULL(@IdTipoIdentidadOtro, IdTipoIdentidadOtro),
    NunIdentidadOtro = ISNULL(@NunIdentidadOtro, NunIdentidadOtro),
    OtroPagadoA = ISNULL(@OtroPagadoA, OtroPagadoA),
    Observaciones = ISNULL(@Observaciones, Observaciones),
    IdProyecto = ISNULL(@IdProyecto, IdProyecto),
    IdFactura = ISNULL(@IdFactura, IdFactura),
    IdNc = ISNULL(@IdNc, IdNc),
    Total = ISNULL(@Total, Total),
    Anulado = ISNULL(@Anulado, Anulado),
    IdCiudad = ISNULL(@IdCiudad, IdCiudad),
    FechaCheque = ISNULL(@FechaCheque, FechaCheque),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[AnularCE]
  @Id as int = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update CE set Anulado = 1, IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico), FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarMenuItemsXPerfil]
  @Id as int = NULL,
  @IdMenuItem as int = NULL,
  @IdPerfil as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from MenuItemsXPerfil T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdMenuItem is null or T.IdMenuItem = @IdMenuItem)
    and (@IdPerfil is null or T.IdPerfil = @IdPerfil)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarMenuItemsXPerfil]
  @Id as int = NULL,
  @IdMenuItem as int = NULL,
  @IdPerfil as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into MenuItemsXPerfil(IdMenuItem, IdPerfil, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdMenuItem, @IdPerfil, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarMenuItemsXPerfil]
  @Id as int = NULL,
  @IdMenuItem as int = NULL,
  @IdPerfil as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update MenuItemsXPerfil set
    IdMenuItem = ISNULL(@IdMenuItem, IdMenuItem),
    IdPerfil = ISNULL(@IdPerfil, IdPerfil),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarMenuItemsXPerfil]
  @Id as int = NULL,
  @IdMenuItem as int = NULL,
  @IdPerfil as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from MenuItemsXPerfil where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarListasPrecios]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @NombreExacto as nvarchar(250) = NULL,
  @IdEmpleado as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from ListasPrecios T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@NombreExacto is null or T.Nombre = @NombreExacto)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarListasPrecios]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ListasPrecios(Nombre, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@Nombre, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarListasPrecios]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ListasPrecios set
    Nombre = ISNULL(@Nombre, Nombre),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarListasPrecios]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from ListasPrecios where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[IngresarPerfilesXUsuario]
  @Id as int = NULL,
  @IdUsuario as int = NULL,
  @IdPerfil as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into PerfilesXUsuario(IdUsuario, IdPerfil, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdUsuario, @IdPerfil, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarPerfilesXUsuario]
  @Id as int = NULL,
  @IdUsuario as int = NULL,
  @IdPerfil as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update PerfilesXUsuario set
    IdUsuario = ISNULL(@IdUsuario, IdUsuario),
    IdPerfil = ISNULL(@IdPerfil, IdPerfil),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarPerfilesXUsuario]
  @Id as int = NULL,
  @IdUsuario as int = NULL,
  @IdPerfil as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from PerfilesXUsuario where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarProductos]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdFamiliaProducto as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUnidad as int = NULL,
  @CantidadMinima as decimal(18,2) = NULL,
  @Iva as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @PrecioVenta as decimal(18,2) = NULL,
  @SaldoActual as decimal(18,2) = NULL,
  @ObservacionesAjuste as nvarchar(max) = NULL,
  @Ajustado as bit = NULL,
  @SaldoInicial as decimal(18,2) = NULL,
  @PrecioCompra as decimal(18,2) = NULL,
  @Activo as bit = NULL,
  @ExcluidoIva as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @CodigoExacto as nvarchar(50) = NULL,
  @Talla as nvarchar(250) = NULL,
  @Top as int = NULL,
  @OrdenarProductosPor as nvarchar(250) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  if @Top is null set @Top = 2147483647
  select top (@Top)
    T.*,
    FAM.Valor as FamiliaProducto,
    MAR.Valor as Marca,
    case when T.DocumentoRequerido=1 then 'SI' else 'NO' end as DocumentoRequeridoSiNo,
    case when T.ExcluidoIva=1 then 'SI' else 'NO' end as ExcluidoIvaSiNo,
    case when T.ExcluidoIva=1 then 'SI' else '-' end as ExcluidoIvaSiNoOGuion,
    case when isnull(T.Iva, 0)=0 then '-' else convert(varchar(20), T.Iva) end as IvaOGuion,
    case when isnull(T.ImpuestoConsumo, 0)=0 then '-' else convert(varchar(20), T.ImpuestoConsumo) end as ImpuestoConsumoOGuion,
    case when isnull(T.ImpuestoConsumo, 0)<>0 then 'INC' else 'IVA' end as TipoImpuesto,
    case when isnull(T.ImpuestoConsumo, 0)<>0 then T.ImpuestoConsumo else T.Iva end as Impuesto,
    TIS.Valor as TipoImpuestoSaludable,
    case when T.ImpuestoSaludable is null then null else convert(varchar(20), T.ImpuestoSaludable) + '%' end as ImpuestoSaludableConSigno,
    T.PrecioCompra * (1 + isnull(T.Iva, 0) / 100) as PrecioCompraConImpuesto,
    T.PrecioVenta / (1 + isnull(T.Iva, 0) / 100) as PrecioVentaSinImpuesto,
    (select top 1 IL.SaldoNuevoPedido from ImprimirListados IL where IL.IdItem = T.Id order by IL.Id desc) as SaldoNuevoProducto
  from Productos T
  left join ValoresXTabla FAM on FAM.Id = T.IdFamiliaProducto
  left join ValoresXTabla MAR on MAR.Id = T.IdMarca
  left join ValoresXTabla TIS on TIS.Id = T.IdTipoImpuestoSaludable
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdFamiliaProducto is null or T.IdFamiliaProducto = @IdFamiliaProducto)
    and (@Codigo is null or T.Codigo like '%' + @Codigo + '%')
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@IdMarca is null or T.IdMarca = @IdMarca)
    and (@Referencia is null or T.Referencia like '%' + @Referencia + '%')
    and (@Foto is null or T.Foto like '%' + @Foto + '%')
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@IdUnidad is null or T.IdUnidad = @IdUnidad)
    and (@CantidadMinima is null or T.CantidadMinima = @CantidadMinima)
    and (@Iva is null or T.Iva = @Iva)
    and (@Utilidad is null or T.Utilidad = @Utilidad)
    and (@PrecioVenta is null or T.PrecioVenta = @PrecioVenta)
    and (@SaldoActual is null or T.SaldoActual = @SaldoActual)
    and (@ObservacionesAjuste is null or T.ObservacionesAjuste like '%' + @ObservacionesAjuste + '%')
    and (@Ajustado is null or T.Ajustado = @Ajustado)
    and (@SaldoInicial is null or T.SaldoInicial = @SaldoInicial)
    and (@PrecioCompra is null or T.PrecioCompra = @PrecioCompra)
    and (@Activo is null or T.Activo = @Activo)
    and (@ExcluidoIva is null or T.ExcluidoIva = @ExcluidoIva)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@CodigoExacto is null or T.Codigo = @CodigoExacto)
    and (@Talla is null or T.Talla like '%' + @Talla + '%')
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarProductos]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdFamiliaProducto as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUnidad as int = NULL,
  @CantidadMinima as decimal(18,2) = NULL,
  @Iva as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @PrecioVenta as decimal(18,2) = NULL,
  @SaldoActual as decimal(18,2) = NULL,
  @ObservacionesAjuste as nvarchar(max) = NULL,
  @Ajustado as bit = NULL,
  @SaldoInicial as decimal(18,2) = NULL,
  @PrecioCompra as decimal(18,2) = NULL,
  @Activo as bit = NULL,
  @Talla as nvarchar(250) = NULL,
  @ImpuestoConsumo as decimal(18,2) = NULL,
  @DocumentoRequerido as bit = NULL,
  @ExcluidoIva as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Productos(IdEmpresa, IdFamiliaProducto, Codigo, Nombre, IdMarca, Referencia, Foto, Observaciones, IdUnidad, CantidadMinima, Iva, Utilidad, PrecioVenta, SaldoActual, ObservacionesAjuste, Ajustado, SaldoInicial, PrecioCompra, Activo, Talla, ImpuestoConsumo, DocumentoRequerido, ExcluidoIva, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @IdFamiliaProducto, @Codigo, @Nombre, @IdMarca, @Referencia, @Foto, @Observaciones, @IdUnidad, @CantidadMinima, @Iva, @Utilidad, @PrecioVenta, @SaldoActual, @ObservacionesAjuste, @Ajustado, @SaldoInicial, @PrecioCompra, @Activo, @Talla, @ImpuestoConsumo, @DocumentoRequerido, @ExcluidoIva, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarProductos]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdFamiliaProducto as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUnidad as int = NULL,
  @CantidadMinima as decimal(18,2) = NULL,
  @Iva as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @PrecioVenta as decimal(18,2) = NULL,
  @SaldoActual as decimal(18,2) = NULL,
  @ObservacionesAjuste as nvarchar(max) = NULL,
  @Ajustado as bit = NULL,
  @SaldoInicial as decimal(18,2) = NULL,
  @PrecioCompra as decimal(18,2) = NULL,
  @Activo as bit = NULL,
  @Talla as nvarchar(250) = NULL,
  @ImpuestoConsumo as decimal(18,2) = NULL,
  @DocumentoRequerido as bit = NULL,
  @ExcluidoIva as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Productos set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    IdFamiliaProducto = ISNULL(@IdFamiliaProducto, IdFamiliaProducto),
    Codigo = ISNULL(@Codigo, Codigo),
    Nombre = ISNULL(@Nombre, Nombre),
    IdMarca = ISNULL(@IdMarca, IdMarca),
    Referencia = ISNULL(@Referencia, Referencia),
    Foto = ISNULL(@Foto, Foto),
    Observaciones = ISNULL(@Observaciones, Observaciones),
    IdUnidad = ISNULL(@IdUnidad, IdUnidad),
    CantidadMinima = ISNULL(@CantidadMinima, CantidadMinima),
    Iva = ISNULL(@Iva, Iva),
    Utilidad = ISNULL(@Utilidad, Utilidad),
    PrecioVenta = ISNULL(@PrecioVenta, PrecioVenta),
    SaldoActual = ISNULL(@SaldoActual, SaldoActual),
    ObservacionesAjuste = ISNULL(@ObservacionesAjuste, ObservacionesAjuste),
    Ajustado = ISNULL(@Ajustado, Ajustado),
    SaldoInicial = ISNULL(@SaldoInicial, SaldoInicial),
    PrecioCompra = ISNULL(@PrecioCompra, PrecioCompra),
    Activo = ISNULL(@Activo, Activo),
    Talla = ISNULL(@Talla, Talla),
    ImpuestoConsumo = ISNULL(@ImpuestoConsumo, ImpuestoConsumo),
    DocumentoRequerido = ISNULL(@DocumentoRequerido, DocumentoRequerido),
    ExcluidoIva = ISNULL(@ExcluidoIva, ExcluidoIva),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarProductosFoto]
  @Id as int = NULL,
  @Foto as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Productos set
    Foto = ISNULL(@Foto, Foto),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarProductosPrecioVenta]
  @Id as int = NULL,
  @PrecioVenta as decimal(18,2) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Productos set
    PrecioVenta = ISNULL(@PrecioVenta, PrecioVenta),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarProductosAjustesInv]
  @Id as int = NULL,
  @ObservacionesAjuste as nvarchar(max) = NULL,
  @Ajustado as bit = NULL,
  @SaldoInicial as decimal(18,2) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Productos set
    ObservacionesAjuste = ISNULL(@ObservacionesAjuste, ObservacionesAjuste),
    Ajustado = ISNULL(@Ajustado, Ajustado),
    SaldoInicial = ISNULL(@SaldoInicial, SaldoInicial),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarProductosPrecioCompra]
  @Id as int = NULL,
  @PrecioCompra as decimal(18,2) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Productos set
    PrecioCompra = ISNULL(@PrecioCompra, PrecioCompra),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarProductosIva]
  @Id as int = NULL,
  @Iva as decimal(18,2) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Productos set
    Iva = ISNULL(@Iva, Iva),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarProductosStockBajo]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdFamiliaProducto as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdMarca as int = NULL,
  @Referencia as nvarchar(250) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdUnidad as int = NULL,
  @CantidadMinima as decimal(18,2) = NULL,
  @Iva as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @PrecioVenta as decimal(18,2) = NULL,
  @SaldoActual as decimal(18,2) = NULL,
  @ObservacionesAjuste as nvarchar(max) = NULL,
  @Ajustado as bit = NULL,
  @SaldoInicial as decimal(18,2) = NULL,
  @PrecioCompra as decimal(18,2) = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @CodigoExacto as nvarchar(50) = NULL,
  @Talla as nvarchar(250) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Productos T
  where 1=1
    and T.SaldoActual <= isnull(T.CantidadMinima, 0)
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdFamiliaProducto is null or T.IdFamiliaProducto = @IdFamiliaProducto)
    and (@Codigo is null or T.Codigo like '%' + @Codigo + '%')
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@IdMarca is null or T.IdMarca = @IdMarca)
    and (@Referencia is null or T.Referencia like '%' + @Referencia + '%')
    and (@Foto is null or T.Foto like '%' + @Foto + '%')
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@IdUnidad is null or T.IdUnidad = @IdUnidad)
    and (@CantidadMinima is null or T.CantidadMinima = @CantidadMinima)
    and (@Iva is null or T.Iva = @Iva)
    and (@Utilidad is null or T.Utilidad = @Utilidad)
    and (@PrecioVenta is null or T.PrecioVenta = @PrecioVenta)
    and (@SaldoActual is null or T.SaldoActual = @SaldoActual)
    and (@ObservacionesAjuste is null or T.ObservacionesAjuste like '%' + @ObservacionesAjuste + '%')
    and (@Ajustado is null or T.Ajustado = @Ajustado)
    and (@SaldoInicial is null or T.SaldoInicial = @SaldoInicial)
    and (@PrecioCompra is null or T.PrecioCompra = @PrecioCompra)
    and (@Activo is null or T.Activo = @Activo)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@CodigoExacto is null or T.Codigo = @CodigoExacto)
    and (@Talla is null or T.Talla like '%' + @Talla + '%')
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarContactosCliente]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdCliente as int = NULL,
  @Sexo as nvarchar(250) = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @TelOficina as nvarchar(250) = NULL,
  @TelCelular1 as nvarchar(250) = NULL,
  @TelCelular2 as nvarchar(250) = NULL,
  @EmailEmpresarial as nvarchar(250) = NULL,
  @EmailPersonal as nvarchar(250) = NULL,
  @Twitter as nvarchar(250) = NULL,
  @Facebook as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @NombreCompleto as nvarchar(250) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*,
    isnull(T.Nombres, '') + ' ' + isnull(T.Apellidos, '') as NombreCompleto
  from ContactosCliente T
  where 1=1
    and (@NombreCompleto is null or isnull(T.Nombres, '') + ' ' + isnull(T.Apellidos, '') like '%' + @NombreCompleto + '%')
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdCliente is null or T.IdCliente = @IdCliente)
    and (@Sexo is null or T.Sexo like '%' + @Sexo + '%')
    and (@Nombres is null or T.Nombres like '%' + @Nombres + '%')
    and (@Apellidos is null or T.Apellidos like '%' + @Apellidos + '%')
    and (@TelOficina is null or T.TelOficina like '%' + @TelOficina + '%')
    and (@TelCelular1 is null or T.TelCelular1 like '%' + @TelCelular1 + '%')
    and (@TelCelular2 is null or T.TelCelular2 like '%' + @TelCelular2 + '%')
    and (@EmailEmpresarial is null or T.EmailEmpresarial like '%' + @EmailEmpresarial + '%')
    and (@EmailPersonal is null or T.EmailPersonal like '%' + @EmailPersonal + '%')
    and (@Twitter is null or T.Twitter like '%' + @Twitter + '%')
    and (@Facebook is null or T.Facebook like '%' + @Facebook + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarContactosCliente]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdCliente as int = NULL,
  @Sexo as nvarchar(250) = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @TelOficina as nvarchar(250) = NULL,
  @TelCelular1 as nvarchar(250) = NULL,
  @TelCelular2 as nvarchar(250) = NULL,
  @EmailEmpresarial as nvarchar(250) = NULL,
  @EmailPersonal as nvarchar(250) = NULL,
  @Twitter as nvarchar(250) = NULL,
  @Facebook as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ContactosCliente(IdEmpresa, IdCliente, Sexo, Nombres, Apellidos, TelOficina, TelCelular1, TelCelular2, EmailEmpresarial, EmailPersonal, Twitter, Facebook, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @IdCliente, @Sexo, @Nombres, @Apellidos, @TelOficina, @TelCelular1, @TelCelular2, @EmailEmpresarial, @EmailPersonal, @Twitter, @Facebook, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarContactosCliente]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdCliente as int = NULL,
  @Sexo as nvarchar(250) = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @TelOficina as nvarchar(250) = NULL,
  @TelCelular1 as nvarchar(250) = NULL,
  @TelCelular2 as nvarchar(250) = NULL,
  @EmailEmpresarial as nvarchar(250) = NULL,
  @EmailPersonal as nvarchar(250) = NULL,
  @Twitter as nvarchar(250) = NULL,
  @Facebook as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ContactosCliente set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    IdCliente = ISNULL(@IdCliente, IdCliente),
    Sexo = ISNULL(@Sexo, Sexo),
    Nombres = ISNULL(@Nombres, Nombres),
    Apellidos = ISNULL(@Apellidos, Apellidos),
    TelOficina = ISNULL(@TelOficina, TelOficina),
    TelCelular1 = ISNULL(@TelCelular1, TelCelular1),
    TelCelular2 = ISNULL(@TelCelular2, TelCelular2),
    EmailEmpresarial = ISNULL(@EmailEmpresarial, EmailEmpresarial),
    EmailPersonal = ISNULL(@EmailPersonal, EmailPersonal),
    Twitter = ISNULL(@Twitter, Twitter),
    Facebook = ISNULL(@Facebook, Facebook),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarContactosCliente]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdCliente as int = NULL,
  @Sexo as nvarchar(250) = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @TelOficina as nvarchar(250) = NULL,
  @TelCelular1 as nvarchar(250) = NULL,
  @TelCelular2 as nvarchar(250) = NULL,
  @EmailEmpresarial as nvarchar(250) = NULL,
  @EmailPersonal as nvarchar(250) = NULL,
  @Twitter as nvarchar(250) = NULL,
  @Facebook as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from ContactosCliente where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarQuavovel_Clientes]
  @Id as int = NULL,
  @IdBradavelClientes as int = NULL,
  @FechaNacimiento as datetime = NULL,
  @Sexo as int = NULL,
  @Facebook as nvarchar(250) = NULL,
  @Twitter as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Quavovel_Clientes T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdBradavelClientes is null or T.IdBradavelClientes = @IdBradavelClientes)
    and (@FechaNacimiento is null or T.FechaNacimiento = @FechaNacimiento)
    and (@Sexo is null or T.Sexo = @Sexo)
    and (@Facebook is null or T.Facebook like '%' + @Facebook + '%')
    and (@Twitter is null or T.Twitter like '%' + @Twitter + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarQuavovel_Clientes]
  @Id as int = NULL,
  @IdBradavelClientes as int = NULL,
  @FechaNacimiento as datetime = NULL,
  @Sexo as int = NULL,
  @Facebook as nvarchar(250) = NULL,
  @Twitter as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Quavovel_Clientes(IdBradavelClientes, FechaNacimiento, Sexo, Facebook, Twitter, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdBradavelClientes, @FechaNacimiento, @Sexo, @Facebook, @Twitter, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarQuavovel_Clientes]
  @Id as int = NULL,
  @IdBradavelClientes as int = NULL,
  @FechaNacimiento as datetime = NULL,
  @Sexo as int = NULL,
  @Facebook as nvarchar(250) = NULL,
  @Twitter as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Quavovel_Clientes set
    IdBradavelClientes = ISNULL(@IdBradavelClientes, IdBradavelClientes),
    FechaNacimiento = ISNULL(@FechaNacimiento, FechaNacimiento),
    Sexo = ISNULL(@Sexo, Sexo),
    Facebook = ISNULL(@Facebook, Facebook),
    Twitter = ISNULL(@Twitter, Twitter),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarQuavovel_Clientes]
  @Id as int = NULL,
  @IdBradavelClientes as int = NULL,
  @FechaNacimiento as datetime = NULL,
  @Sexo as int = NULL,
  @Facebook as nvarchar(250) = NULL,
  @Twitter as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Quavovel_Clientes where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarProveedores]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdTipoIdentidad as int = NULL,
  @NumIdentidad as nvarchar(250) = NULL,
  @NombreComercial as nvarchar(250) = NULL,
  @RazonSocial as nvarchar(250) = NULL,
  @IdCiudad as int = NULL,
  @Vereda as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @NumIdentidadExacto as nvarchar(250) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*,
    CIU.Mpio as Ciudad,
    isnull(T.RazonSocial, '') + case when T.NombreComercial is null then '' else ' - ' + T.NombreComercial end as NombreCompleto,
    VTD.Valor as TipoIdentidad,
    case when isnull(T.Activo, 1)=1 then 'SI' else 'NO' end as ActivoSiNo,
    CIU.Depto + '-' + CIU.Mpio + isnull('-' + T.Vereda, '') as CiudadVereda
  from Proveedores T
  left join Ciudades CIU on CIU.Id = T.IdCiudad
  left join ValoresXTabla VTD on VTD.Id = T.IdTipoIdentidad
  where 1=1
    and (@Activo is null or isnull(T.Activo, 1) = @Activo)
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdTipoIdentidad is null or T.IdTipoIdentidad = @IdTipoIdentidad)
    and (@NumIdentidad is null or T.NumIdentidad like '%' + @NumIdentidad + '%')
    and (@NombreComercial is null or T.NombreComercial like '%' + @NombreComercial + '%')
    and (@RazonSocial is null or T.RazonSocial like '%' + @RazonSocial + '%')
    and (@IdCiudad is null or T.IdCiudad = @IdCiudad)
    and (@Vereda is null or T.Vereda like '%' + @Vereda + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@NumIdentidadExacto is null or T.NumIdentidad = @NumIdentidadExacto)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarProveedores]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdTipoIdentidad as int = NULL,
  @NumIdentidad as nvarchar(250) = NULL,
  @NombreComercial as nvarchar(250) = NULL,
  @RazonSocial as nvarchar(250) = NULL,
  @IdCiudad as int = NULL,
  @Vereda as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Proveedores(IdEmpresa, IdTipoIdentidad, NumIdentidad, NombreComercial, RazonSocial, IdCiudad, Vereda, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @IdTipoIdentidad, @NumIdentidad, @NombreComercial, @RazonSocial, @IdCiudad, @Vereda, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarProveedores]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdTipoIdentidad as int = NULL,
  @NumIdentidad as nvarchar(250) = NULL,
  @NombreComercial as nvarchar(250) = NULL,
  @RazonSocial as nvarchar(250) = NULL,
  @IdCiudad as int = NULL,
  @Vereda as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Proveedores set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    IdTipoIdentidad = ISNULL(@IdTipoIdentidad, IdTipoIdentidad),
    NumIdentidad = ISNULL(@NumIdentidad, NumIdentidad),
    NombreComercial = ISNULL(@NombreComercial, NombreComercial),
    RazonSocial = ISNULL(@RazonSocial, RazonSocial),
    IdCiudad = ISNULL(@IdCiudad, IdCiudad),
    Vereda = ISNULL(@Vereda, Vereda),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarProveedores]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdTipoIdentidad as int = NULL,
  @NumIdentidad as nvarchar(250) = NULL,
  @NombreComercial as nvarchar(250) = NULL,
  @RazonSocial as nvarchar(250) = NULL,
  @IdCiudad as int = NULL,
  @Vereda as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Proveedores where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarLicenciasIncapDiasNoRemu]
  @Id as int = NULL,
  @IdEmpleado as int = NULL,
  @IdTipoLicenciaIncapDiasNoRemu as int = NULL,
  @FechaInicio as datetime = NULL,
  @FechaFin as datetime = NULL,
  @Comprobante as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from LicenciasIncapDiasNoRemu T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdEmpleado is null or T.IdEmpleado = @IdEmpleado)
    and (@IdTipoLicenciaIncapDiasNoRemu is null or T.IdTipoLicenciaIncapDiasNoRemu = @IdTipoLicenciaIncapDiasNoRemu)
    and (@FechaInicio is null or T.FechaInicio = @FechaInicio)
    and (@FechaFin is null or T.FechaFin = @FechaFin)
    and (@Comprobante is null or T.Comprobante like '%' + @Comprobante + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarLicenciasIncapDiasNoRemu]
  @Id as int = NULL,
  @IdEmpleado as int = NULL,
  @IdTipoLicenciaIncapDiasNoRemu as int = NULL,
  @FechaInicio as datetime = NULL,
  @FechaFin as datetime = NULL,
  @Comprobante as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into LicenciasIncapDiasNoRemu(IdEmpleado, IdTipoLicenciaIncapDiasNoRemu, FechaInicio, FechaFin, Comprobante, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpleado, @IdTipoLicenciaIncapDiasNoRemu, @FechaInicio, @FechaFin, @Comprobante, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarLicenciasIncapDiasNoRemu]
  @Id as int = NULL,
  @IdEmpleado as int = NULL,
  @IdTipoLicenciaIncapDiasNoRemu as int = NULL,
  @FechaInicio as datetime = NULL,
  @FechaFin as datetime = NULL,
  @Comprobante as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update LicenciasIncapDiasNoRemu set
    IdEmpleado = ISNULL(@IdEmpleado, IdEmpleado),
    IdTipoLicenciaIncapDiasNoRemu = ISNULL(@IdTipoLicenciaIncapDiasNoRemu, IdTipoLicenciaIncapDiasNoRemu),
    FechaInicio = ISNULL(@FechaInicio, FechaInicio),
    FechaFin = ISNULL(@FechaFin, FechaFin),
    Comprobante = ISNULL(@Comprobante, Comprobante),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarLicenciasIncapDiasNoRemu]
  @Id as int = NULL,
  @IdEmpleado as int = NULL,
  @IdTipoLicenciaIncapDiasNoRemu as int = NULL,
  @FechaInicio as datetime = NULL,
  @FechaFin as datetime = NULL,
  @Comprobante as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from LicenciasIncapDiasNoRemu where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarLicenciasIncapDiasNoRemuComprobante]
  @Id as int = NULL,
  @Comprobante as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update LicenciasIncapDiasNoRemu set
    Comprobante = ISNULL(@Comprobante, Comprobante),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarContactosProveedor]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdProveedor as int = NULL,
  @Sexo as nvarchar(250) = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @TelOficina as nvarchar(250) = NULL,
  @TelCelular1 as nvarchar(250) = NULL,
  @TelCelular2 as nvarchar(250) = NULL,
  @EmailEmpresarial as nvarchar(250) = NULL,
  @EmailPersonal as nvarchar(250) = NULL,
  @Twitter as nvarchar(250) = NULL,
  @Facebook as nvarchar(250) = NULL,
  @Cargo as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @NombreCompleto as nvarchar(250) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from ContactosProveedor T
  where 1=1
    and (@NombreCompleto is null or isnull(T.Nombres, '') + ' ' + isnull(T.Apellidos, '') like '%' + @NombreCompleto + '%')
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdProveedor is null or T.IdProveedor = @IdProveedor)
    and (@Sexo is null or T.Sexo like '%' + @Sexo + '%')
    and (@Nombres is null or T.Nombres like '%' + @Nombres + '%')
    and (@Apellidos is null or T.Apellidos like '%' + @Apellidos + '%')
    and (@TelOficina is null or T.TelOficina like '%' + @TelOficina + '%')
    and (@TelCelular1 is null or T.TelCelular1 like '%' + @TelCelular1 + '%')
    and (@TelCelular2 is null or T.TelCelular2 like '%' + @TelCelular2 + '%')
    and (@EmailEmpresarial is null or T.EmailEmpresarial like '%' + @EmailEmpresarial + '%')
    and (@EmailPersonal is null or T.EmailPersonal like '%' + @EmailPersonal + '%')
    and (@Twitter is null or T.Twitter like '%' + @Twitter + '%')
    and (@Facebook is null or T.Facebook like '%' + @Facebook + '%')
    and (@Cargo is null or T.Cargo like '%' + @Cargo + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarContactosProveedor]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdProveedor as int = NULL,
  @Sexo as nvarchar(250) = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @TelOficina as nvarchar(250) = NULL,
  @TelCelular1 as nvarchar(250) = NULL,
  @TelCelular2 as nvarchar(250) = NULL,
  @EmailEmpresarial as nvarchar(250) = NULL,
  @EmailPersonal as nvarchar(250) = NULL,
  @Twitter as nvarchar(250) = NULL,
  @Facebook as nvarchar(250) = NULL,
  @Cargo as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ContactosProveedor(IdEmpresa, IdProveedor, Sexo, Nombres, Apellidos, TelOficina, TelCelular1, TelCelular2, EmailEmpresarial, EmailPersonal, Twitter, Facebook, Cargo, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @IdProveedor, @Sexo, @Nombres, @Apellidos, @TelOficina, @TelCelular1, @TelCelular2, @EmailEmpresarial, @EmailPersonal, @Twitter, @Facebook, @Cargo, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarContactosProveedor]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdProveedor as int = NULL,
  @Sexo as nvarchar(250) = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @TelOficina as nvarchar(250) = NULL,
  @TelCelular1 as nvarchar(250) = NULL,
  @TelCelular2 as nvarchar(250) = NULL,
  @EmailEmpresarial as nvarchar(250) = NULL,
  @EmailPersonal as nvarchar(250) = NULL,
  @Twitter as nvarchar(250) = NULL,
  @Facebook as nvarchar(250) = NULL,
  @Cargo as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ContactosProveedor set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    IdProveedor = ISNULL(@IdProveedor, IdProveedor),
    Sexo = ISNULL(@Sexo, Sexo),
    Nombres = ISNULL(@Nombres, Nombres),
    Apellidos = ISNULL(@Apellidos, Apellidos),
    TelOficina = ISNULL(@TelOficina, TelOficina),
    TelCelular1 = ISNULL(@TelCelular1, TelCelular1),
    TelCelular2 = ISNULL(@TelCelular2, TelCelular2),
    EmailEmpresarial = ISNULL(@EmailEmpresarial, EmailEmpresarial),
    EmailPersonal = ISNULL(@EmailPersonal, EmailPersonal),
    Twitter = ISNULL(@Twitter, Twitter),
    Facebook = ISNULL(@Facebook, Facebook),
    Cargo = ISNULL(@Cargo, Cargo),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarContactosProveedor]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdProveedor as int = NULL,
  @Sexo as nvarchar(250) = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @TelOficina as nvarchar(250) = NULL,
  @TelCelular1 as nvarchar(250) = NULL,
  @TelCelular2 as nvarchar(250) = NULL,
  @EmailEmpresarial as nvarchar(250) = NULL,
  @EmailPersonal as nvarchar(250) = NULL,
  @Twitter as nvarchar(250) = NULL,
  @Facebook as nvarchar(250) = NULL,
  @Cargo as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from ContactosProveedor where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarConceptosContables]
  @Id as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdCuenta as int = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @CodigoExacto as nvarchar(50) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*,
    case when T.Activo=1 then 'SI' else 'NO' end as ActivoSiNo,
    PUC.Cuenta as CuentaPuc
  from ConceptosContables T
  left join Puc PUC on PUC.Id = T.IdCuenta
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Codigo is null or T.Codigo like '%' + @Codigo + '%')
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@IdCuenta is null or T.IdCuenta = @IdCuenta)
    and (@Activo is null or T.Activo = @Activo)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@CodigoExacto is null or T.Codigo = @CodigoExacto)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarConceptosContables]
  @Id as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdCuenta as int = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ConceptosContables(Codigo, Nombre, IdCuenta, Activo, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@Codigo, @Nombre, @IdCuenta, @Activo, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarConceptosContables]
  @Id as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdCuenta as int = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ConceptosContables set
    Codigo = ISNULL(@Codigo, Codigo),
    Nombre = ISNULL(@Nombre, Nombre),
    IdCuenta = ISNULL(@IdCuenta, IdCuenta),
    Activo = ISNULL(@Activo, Activo),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarConceptosContables]
  @Id as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdCuenta as int = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from ConceptosContables where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarServicios]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Iva as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @PrecioCosto as decimal(18,2) = NULL,
  @PrecioVenta as decimal(18,2) = NULL,
  @Activo as bit = NULL,
  @ImpuestoConsumo as decimal(18,2) = NULL,
  @DocumentoRequerido as bit = NULL,
  @PorFecha as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @CodigoExacto as nvarchar(50) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Servicios T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@Codigo is null or T.Codigo like '%' + @Codigo + '%')
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@Iva is null or T.Iva = @Iva)
    and (@Utilidad is null or T.Utilidad = @Utilidad)
    and (@PrecioCosto is null or T.PrecioCosto = @PrecioCosto)
    and (@PrecioVenta is null or T.PrecioVenta = @PrecioVenta)
    and (@Activo is null or T.Activo = @Activo)
    and (@ImpuestoConsumo is null or T.ImpuestoConsumo = @ImpuestoConsumo)
    and (@DocumentoRequerido is null or T.DocumentoRequerido = @DocumentoRequerido)
    and (@PorFecha is null or T.PorFecha = @PorFecha)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@CodigoExacto is null or T.Codigo = @CodigoExacto)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarServicios]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Iva as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @PrecioCosto as decimal(18,2) = NULL,
  @PrecioVenta as decimal(18,2) = NULL,
  @Activo as bit = NULL,
  @IdFamiliaServicios as int = NULL,
  @ImpuestoConsumo as decimal(18,2) = NULL,
  @DocumentoRequerido as bit = NULL,
  @PorFecha as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Servicios(IdEmpresa, Codigo, Nombre, Observaciones, Iva, Utilidad, PrecioCosto, PrecioVenta, Activo, IdFamiliaServicios, ImpuestoConsumo, DocumentoRequerido, PorFecha, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @Codigo, @Nombre, @Observaciones, @Iva, @Utilidad, @PrecioCosto, @PrecioVenta, @Activo, @IdFamiliaServicios, @ImpuestoConsumo, @DocumentoRequerido, @PorFecha, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarServicios]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @Iva as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @PrecioCosto as decimal(18,2) = NULL,
  @PrecioVenta as decimal(18,2) = NULL,
  @Activo as bit = NULL,
  @IdFamiliaServicios as int = NULL,
  @ImpuestoConsumo as decimal(18,2) = NULL,
  @DocumentoRequerido as bit = NULL,
  @PorFecha as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Servicios set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    Codigo = ISNULL(@Codigo, Codigo),
    Nombre = ISNULL(@Nombre, Nombre),
    Observaciones = ISNULL(@Observaciones, Observaciones),
    Iva = ISNULL(@Iva, Iva),
    Utilidad = ISNULL(@Utilidad, Utilidad),
    PrecioCosto = ISNULL(@PrecioCosto, PrecioCosto),
    PrecioVenta = ISNULL(@PrecioVenta, PrecioVenta),
    Activo = ISNULL(@Activo, Activo),
    IdFamiliaServicios = ISNULL(@IdFamiliaServicios, IdFamiliaServicios),
    ImpuestoConsumo = ISNULL(@ImpuestoConsumo, ImpuestoConsumo),
    DocumentoRequerido = ISNULL(@DocumentoRequerido, DocumentoRequerido),
    PorFecha = ISNULL(@PorFecha, PorFecha),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarNominas]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdEmpleado as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @NumeroExacto as nvarchar(50) = NULL,
  @IdPeriodoPago as int = NULL,
  @IdTipoTrabajador as int = NULL,
  @IdSubTipoTrabajador as int = NULL,
  @PensionAltoRiesgo as bit = NULL,
  @SalarioIntegral as bit = NULL,
  @IdTipoContrato as int = NULL,
  @SalarioBasico as decimal(18,2) = NULL,
  @FechaAdmision as datetime = NULL,
  @FechaInicio as datetime = NULL,
  @FechaFin as datetime = NULL,
  @DiasPeriodo as int = NULL,
  @FechaEmision as datetime = NULL,
  @IdFormaPagoSoenac as int = NULL,
  @IdMedioPago as int = NULL,
  @Banco as nvarchar(250) = NULL,
  @IdTipoCuentaBanco as int = NULL,
  @NumeroCuentaBanco as nvarchar(50) = NULL,
  @FechaPago as datetime = NULL,
  @DiasTrabajadosPeriodo as int = NULL,
  @SalarioPeriodo as decimal(18,2) = NULL,
  @AuxilioTransporte as decimal(18,2) = NULL,
  @VacacionesComunesCantidadDias as int = NULL,
  @VacacionesComunesPago as decimal(18,2) = NULL,
  @VacacionesCompensadasCantidadDias as decimal(18,2) = NULL,
  @VacacionesCompensadasPago as decimal(18,2) = NULL,
  @DiasCalculoPrima as int = NULL,
  @PagoPrima as decimal(18,2) = NULL,
  @PagoCesantias as decimal(18,2) = NULL,
  @PorcentajeInteresCesantias as decimal(18,2) = NULL,
  @PagoInteresCesantias as decimal(18,2) = NULL,
  @PorcentajeSalud as decimal(18,2) = NULL,
  @PagoSalud as decimal(18,2) = NULL,
  @PorcentajePension as decimal(18,2) = NULL,
  @PagoPension as decimal(18,2) = NULL,
  @Redondeo as decimal(18,2) = NULL,
  @TotalDevengado as decimal(18,2) = NULL,
  @TotalDeducido as decimal(18,2) = NULL,
  @TotalDocumento as decimal(18,2) = NULL,
  @is_valid as bit = NULL,
  @is_restored as bit = NULL,
  @algorithm as nvarchar(250) = NULL,
  @class as nvarchar(50) = NULL,
  @number as nvarchar(50) = NULL,
  @uuid as nvarchar(250) = NULL,
  @issue_date as datetime = NULL,
  @expedition_date as datetime = NULL,
  @zip_key as nvarchar(max) = NULL,
  @status_code as nvarchar(50) = NULL,
  @status_description as nvarchar(250) = NULL,
  @status_message as nvarchar(max) = NULL,
  @mail_sending_message as nvarchar(max) = NULL,
  @xml_name as nvarchar(max) = NULL,
  @zip_name as nvarchar(max) = NULL,
  @signature as nvarchar(max) = NULL,
  @qr_code as nvarchar(max) = NULL,
  @qr_data as nvarchar(max) = NULL,
  @qr_link as nvarchar(max) = NULL,
  @pdf_download_link as nvarchar(max) = NULL,
  @xml_base64_bytes as nvarchar(max) = NULL,
  @application_response_base64_bytes as nvarchar(max) = NULL,
  @attached_document_base64_bytes as nvarchar(max) = NULL,
  @pdf_base64_bytes as nvarchar(max) = NULL,
  @zip_base64_bytes as nvarchar(max) = NULL,
  @type_environment_id as int = NULL,
  @JsonSoenac as nvarchar(max) = NULL,
  @RespuestaSoenac as nvarchar(max) = NULL,
  @errors_messages_1 as nvarchar(max) = NULL,
  @errors_messages_2 as nvarchar(max) = NULL,
  @errors_messages_3 as nvarchar(max) = NULL,
  @Anho as int = NULL,
  @Mes as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*,
    E.Nombres + ' ' + E.ApellidoPrimero + isnull(' ' + E.ApellidoSegundo, '') as NombreCompleto,
    TC.Valor as TipoContrato,
    year(T.FechaInicio) as Anho,
    month(T.FechaInicio) as Mes,
    MP.Valor as MedioPago,
    TCB.Valor as TipoCuentaBanco,
    (select max(A.Id) from Nominas A where A.IdDocumentoAjustado = T.Id) as IdDocumentoAjustadoPor
  from Nominas T
  left join Empleados E on E.Id = T.IdEmpleado
  left join ValoresXTabla TC on TC.Id = T.IdTipoContrato
  left join ValoresXTabla MP on MP.Id = T.IdMedioPago
  left join ValoresXTabla TCB on TCB.Id = T.IdTipoCuentaBanco
  where 1=1
    and (@Anho is null or year(T.FechaInicio) = @Anho)
    and (@Mes is null or month(T.FechaInicio) = @Mes)
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdEmpleado is null or T.IdEmpleado = @IdEmpleado)
    and (@Numero is null or T.Numero like '%' + @Numero + '%')
    and (@NumeroExacto is null or T.Numero = @NumeroExacto)
    and (@IdPeriodoPago is null or T.IdPeriodoPago = @IdPeriodoPago)
    and (@IdTipoTrabajador is null or T.IdTipoTrabajador = @IdTipoTrabajador)
    and (@IdSubTipoTrabajador is null or T.IdSubTipoTrabajador = @IdSubTipoTrabajador)
    and (@PensionAltoRiesgo is null or T.PensionAltoRiesgo = @PensionAltoRiesgo)
    and (@SalarioIntegral is null or T.SalarioIntegral = @SalarioIntegral)
    and (@IdTipoContrato is null or T.IdTipoContrato = @IdTipoContrato)
    and (@SalarioBasico is null or T.SalarioBasico = @SalarioBasico)
    and (@FechaAdmision is null or T.FechaAdmision = @FechaAdmision)
    and (@FechaInicio is null or T.FechaInicio = @FechaInicio)
    and (@FechaFin is null or T.FechaFin = @FechaFin)
    and (@DiasPeriodo is null or T.DiasPeriodo = @DiasPeriodo)
    and (@FechaEmision is null or T.FechaEmision = @FechaEmision)
    and (@IdFormaPagoSoenac is null or T.IdFormaPagoSoenac = @IdFormaPagoSoenac)
    and (@IdMedioPago is null or T.IdMedioPago = @IdMedioPago)
    and (@Banco is null or T.Banco like '%' + @Banco + '%')
    and (@IdTipoCuentaBanco is null or T.IdTipoCuentaBanco = @IdTipoCuentaBanco)
    and (@NumeroCuentaBanco is null or T.NumeroCuentaBanco like '%' + @NumeroCuentaBanco + '%')
    and (@FechaPago is null or T.FechaPago = @FechaPago)
    and (@DiasTrabajadosPeriodo is null or T.DiasTrabajadosPeriodo = @DiasTrabajadosPeriodo)
    and (@SalarioPeriodo is null or T.SalarioPeriodo = @SalarioPeriodo)
    and (@AuxilioTransporte is null or T.AuxilioTransporte = @AuxilioTransporte)
    and (@VacacionesComunesCantidadDias is null or T.VacacionesComunesCantidadDias = @VacacionesComunesCantidadDias)
    and (@VacacionesComunesPago is null or T.VacacionesComunesPago = @VacacionesComunesPago)
    and (@VacacionesCompensadasCantidadDias is null or T.VacacionesCompensadasCantidadDias = @VacacionesCompensadasCantidadDias)
    and (@VacacionesCompensadasPago is null or T.VacacionesCompensadasPago = @VacacionesCompensadasPago)
    and (@DiasCalculoPrima is null or T.DiasCalculoPrima = @DiasCalculoPrima)
    and (@PagoPrima is null or T.PagoPrima = @PagoPrima)
    and (@PagoCesantias is null or T.PagoCesantias = @PagoCesantias)
    and (@PorcentajeInteresCesantias is null or T.PorcentajeInteresCesantias = @PorcentajeInteresCesantias)
    and (@PagoInteresCesantias is null or T.PagoInteresCesantias = @PagoInteresCesantias)
    and (@PorcentajeSalud is null or T.PorcentajeSalud = @PorcentajeSalud)
    and (@PagoSalud is null or T.PagoSalud = @PagoSalud)
    and (@PorcentajePension is null or T.PorcentajePension = @PorcentajePension)
    and (@PagoPension is null or T.PagoPension = @PagoPension)
    and (@Redondeo is null or T.Redondeo = @Redondeo)
    and (@TotalDevengado is null or T.TotalDevengado = @TotalDevengado)
    and (@TotalDeducido is null or T.TotalDeducido = @TotalDeducido)
    and (@TotalDocumento is null or T.TotalDocumento = @TotalDocumento)
    and (@is_valid is null or T.is_valid = @is_valid)
    and (@is_restored is null or T.is_restored = @is_restored)
    and (@algorithm is null or T.algorithm like '%' + @algorithm + '%')
    and (@class is null or T.class like '%' + @class + '%')
    and (@number is null or T.number like '%' + @number + '%')
    and (@uuid is null or T.uuid like '%' + @uuid + '%')
    and (@issue_date is null or T.issue_date = @issue_date)
    and (@expedition_date is null or T.expedition_date = @expedition_date)
    and (@zip_key is null or T.zip_key like '%' + @zip_key + '%')
    and (@status_code is null or T.status_code like '%' + @status_code + '%')
    and (@status_description is null or T.status_description like '%' + @status_description + '%')
    and (@status_message is null or T.status_message like '%' + @status_message + '%')
    and (@mail_sending_message is null or T.mail_sending_message like '%' + @mail_sending_message + '%')
    and (@xml_name is null or T.xml_name like '%' + @xml_name + '%')
    and (@zip_name is null or T.zip_name like '%' + @zip_name + '%')
    and (@signature is null or T.signature like '%' + @signature + '%')
    and (@qr_code is null or T.qr_code like '%' + @qr_code + '%')
    and (@qr_data is null or T.qr_data like '%' + @qr_data + '%')
    and (@qr_link is null or T.qr_link like '%' + @qr_link + '%')
    and (@pdf_download_link is null or T.pdf_download_link like '%' + @pdf_download_link + '%')
    and (@xml_base64_bytes is null or T.xml_base64_bytes like '%' + @xml_base64_bytes + '%')
    and (@application_response_base64_bytes is null or T.application_response_base64_bytes like '%' + @application_response_base64_bytes + '%')
    and (@attached_document_base64_bytes is null or T.attached_document_base64_bytes like '%' + @attached_document_base64_bytes + '%')
    and (@pdf_base64_bytes is null or T.pdf_base64_bytes like '%' + @pdf_base64_bytes + '%')
    and (@zip_base64_bytes is null or T.zip_base64_bytes like '%' + @zip_base64_bytes + '%')
    and (@type_environment_id is null or T.type_environment_id = @type_environment_id)
    and (@JsonSoenac is null or T.JsonSoenac like '%' + @JsonSoenac + '%')
    and (@RespuestaSoenac is null or T.RespuestaSoenac like '%' + @RespuestaSoenac + '%')
    and (@errors_messages_1 is null or T.errors_messages_1 like '%' + @errors_messages_1 + '%')
    and (@errors_messages_2 is null or T.errors_messages_2 like '%' + @errors_messages_2 + '%')
    and (@errors_messages_3 is null or T.errors_messages_3 like '%' + @errors_messages_3 + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarNotasAjusteEliminacion]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdPeriodoPago as int = NULL,
  @IdTipoDocumento as int = NULL,
  @IdDocumentoAjustado as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Nominas(IdEmpresa, Numero, IdPeriodoPago, IdTipoDocumento, IdDocumentoAjustado, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @Numero, @IdPeriodoPago, @IdTipoDocumento, @IdDocumentoAjustado, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarNominas]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdEmpleado as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdPeriodoPago as int = NULL,
  @IdTipoTrabajador as int = NULL,
  @IdSubTipoTrabajador as int = NULL,
  @PensionAltoRiesgo as bit = NULL,
  @SalarioIntegral as bit = NULL,
  @IdTipoContrato as int = NULL,
  @SalarioBasico as decimal(18,2) = NULL,
  @FechaAdmision as datetime = NULL,
  @FechaInicio as datetime = NULL,
  @FechaFin as datetime = NULL,
  @DiasPeriodo as int = NULL,
  @FechaEmision as datetime = NULL,
  @IdFormaPagoSoenac as int = NULL,
  @IdMedioPago as int = NULL,
  @Banco as nvarchar(250) = NULL,
  @IdTipoCuentaBanco as int = NULL,
  @NumeroCuentaBanco as nvarchar(50) = NULL,
  @FechaPago as datetime = NULL,
  @DiasTrabajadosPeriodo as int = NULL,
  @SalarioPeriodo as decimal(18,2) = NULL,
  @AuxilioTransporte as decimal(18,2) = NULL,
  @DiasCalculoPrima as int = NULL,
  @PagoPrima as decimal(18,2) = NULL,
  @PorcentajeSalud as decimal(18,2) = NULL,
  @PagoSalud as decimal(18,2) = NULL,
  @PorcentajePension as decimal(18,2) = NULL,
  @PagoPension as decimal(18,2) = NULL,
  @Redondeo as decimal(18,2) = NULL,
  @TotalDevengado as decimal(18,2) = NULL,
  @TotalDeducido as decimal(18,2) = NULL,
  @TotalDocumento as decimal(18,2) = NULL,
  @is_valid as bit = NULL,
  @is_restored as bit = NULL,
  @algorithm as nvarchar(250) = NULL,
  @class as nvarchar(50) = NULL,
  @number as nvarchar(50) = NULL,
  @uuid as nvarchar(250) = NULL,
  @issue_date as datetime = NULL,
  @expedition_date as datetime = NULL,
  @zip_key as nvarchar(max) = NULL,
  @status_code as nvarchar(50) = NULL,
  @status_description as nvarchar(250) = NULL,
  @status_message as nvarchar(max) = NULL,
  @mail_sending_message as nvarchar(max) = NULL,
  @xml_name as nvarchar(max) = NULL,
  @zip_name as nvarchar(max) = NULL,
  @signature as nvarchar(max) = NULL,
  @qr_code as nvarchar(max) = NULL,
  @qr_data as nvarchar(max) = NULL,
  @qr_link as nvarchar(max) = NULL,
  @pdf_download_link as nvarchar(max) = NULL,
  @xml_base64_bytes as nvarchar(max) = NULL,
  @application_response_base64_bytes as nvarchar(max) = NULL,
  @attached_document_base64_bytes as nvarchar(max) = NULL,
  @pdf_base64_bytes as nvarchar(max) = NULL,
  @zip_base64_bytes as nvarchar(max) = NULL,
  @type_environment_id as int = NULL,
  @JsonSoenac as nvarchar(max) = NULL,
  @RespuestaSoenac as nvarchar(max) = NULL,
  @errors_messages_1 as nvarchar(max) = NULL,
  @errors_messages_2 as nvarchar(max) = NULL,
  @errors_messages_3 as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Nominas set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    IdEmpleado = ISNULL(@IdEmpleado, IdEmpleado),
    Numero = ISNULL(@Numero, Numero),
    IdPeriodoPago = ISNULL(@IdPeriodoPago, IdPeriodoPago),
    IdTipoTrabajador = ISNULL(@IdTipoTrabajador, IdTipoTrabajador),
    IdSubTipoTrabajador = ISNULL(@IdSubTipoTrabajador, IdSubTipoTrabajador),
    PensionAltoRiesgo = ISNULL(@PensionAltoRiesgo, PensionAltoRiesgo),
    SalarioIntegral = ISNULL(@SalarioIntegral, SalarioIntegral),
    IdTipoContrato = ISNULL(@IdTipoContrato, IdTipoContrato),
    SalarioBasico = ISNULL(@SalarioBasico, SalarioBasico),
    FechaAdmision = ISNULL(@FechaAdmision, FechaAdmision),
    FechaInicio = ISNULL(@FechaInicio, FechaInicio),
    FechaFin = ISNULL(@FechaFin, FechaFin),
    DiasPeriodo = ISNULL(@DiasPeriodo, DiasPeriodo),
    FechaEmision = ISNULL(@FechaEmision, FechaEmision),
    IdFormaPagoSoenac = ISNULL(@IdFormaPagoSoenac, IdFormaPagoSoenac),
    IdMedioPago = ISNULL(@IdMedioPago, IdMedioPago),
    Banco = ISNULL(@Banco, Banco),
    IdTipoCuentaBanco = ISNULL(@IdTipoCuentaBanco, IdTipoCuentaBanco),
    NumeroCuentaBanco = ISNULL(@NumeroCuentaBanco, NumeroCuentaBanco),
    FechaPago = ISNULL(@FechaPago, FechaPago),
    DiasTrabajadosPeriodo = ISNULL(@DiasTrabajadosPeriodo, DiasTrabajadosPeriodo),
    SalarioPeriodo = ISNULL(@SalarioPeriodo, SalarioPeriodo),
    AuxilioTransporte = ISNULL(@AuxilioTransporte, AuxilioTransporte),
    DiasCalculoPrima = ISNULL(@DiasCalculoPrima, DiasCalculoPrima),
    PagoPrima = ISNULL(@PagoPrima, PagoPrima),
    PorcentajeSalud = ISNULL(@PorcentajeSalud, PorcentajeSalud),
    PagoSalud = ISNULL(@PagoSalud, PagoSalud),
    PorcentajePension = ISNULL(@PorcentajePension, PorcentajePension),
    PagoPension = ISNULL(@PagoPension, PagoPension),
    Redondeo = ISNULL(@Redondeo, Redondeo),
    TotalDevengado = ISNULL(@TotalDevengado, TotalDevengado),
    TotalDeducido = ISNULL(@TotalDeducido, TotalDeducido),
    TotalDocumento = ISNULL(@TotalDocumento, TotalDocumento),
    is_valid = ISNULL(@is_valid, is_valid),
    is_restored = ISNULL(@is_restored, is_restored),
    algorithm = ISNULL(@algorithm, algorithm),
    class = ISNULL(@class, class),
    number = ISNULL(@number, number),
    uuid = ISNULL(@uuid, uuid),
    issue_date = ISNULL(@issue_date, issue_date),
    expedition_date = ISNULL(@expedition_date, expedition_date),
    zip_key = ISNULL(@zip_key, zip_key),
    status_code = ISNULL(@status_code, status_code),
    status_description = ISNULL(@status_description, status_description),
    status_message = ISNULL(@status_message, status_message),
    mail_sending_message = ISNULL(@mail_sending_message, mail_sending_message),
    xml_name = ISNULL(@xml_name, xml_name),
    zip_name = ISNULL(@zip_name, zip_name),
    signature = ISNULL(@signature, signature),
    qr_code = ISNULL(@qr_code, qr_code),
    qr_data = ISNULL(@qr_data, qr_data),
    qr_link = ISNULL(@qr_link, qr_link),
    pdf_download_link = ISNULL(@pdf_download_link, pdf_download_link),
    xml_base64_bytes = ISNULL(@xml_base64_bytes, xml_base64_bytes),
    application_response_base64_bytes = ISNULL(@application_response_base64_bytes, application_response_base64_bytes),
    attached_document_base64_bytes = ISNULL(@attached_document_base64_bytes, attached_document_base64_bytes),
    pdf_base64_bytes = ISNULL(@pdf_base64_bytes, pdf_base64_bytes),
    zip_base64_bytes = ISNULL(@zip_base64_bytes, zip_base64_bytes),
    type_environment_id = ISNULL(@type_environment_id, type_environment_id),
    JsonSoenac = ISNULL(@JsonSoenac, JsonSoenac),
    RespuestaSoenac = ISNULL(@RespuestaSoenac, RespuestaSoenac),
    errors_messages_1 = ISNULL(@errors_messages_1, errors_messages_1),
    errors_messages_2 = ISNULL(@errors_messages_2, errors_messages_2),
    errors_messages_3 = ISNULL(@errors_messages_3, errors_messages_3),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarNominasRespuestaSoenac]
  @Id as int = NULL,
  @is_valid as bit = NULL,
  @is_restored as bit = NULL,
  @algorithm as nvarchar(250) = NULL,
  @class as nvarchar(50) = NULL,
  @number as nvarchar(50) = NULL,
  @uuid as nvarchar(250) = NULL,
  @issue_date as datetime = NULL,
  @expedition_date as datetime = NULL,
  @zip_key as nvarchar(max) = NULL,
  @status_code as nvarchar(50) = NULL,
  @status_description as nvarchar(250) = NULL,
  @status_message as nvarchar(max) = NULL,
  @mail_sending_message as nvarchar(max) = NULL,
  @xml_name as nvarchar(max) = NULL,
  @zip_name as nvarchar(max) = NULL,
  @signature as nvarchar(max) = NULL,
  @qr_code as nvarchar(max) = NULL,
  @qr_data as nvarchar(max) = NULL,
  @qr_link as nvarchar(max) = NULL,
  @pdf_download_link as nvarchar(max) = NULL,
  @xml_base64_bytes as nvarchar(max) = NULL,
  @application_response_base64_bytes as nvarchar(max) = NULL,
  @attached_document_base64_bytes as nvarchar(max) = NULL,
  @pdf_base64_bytes as nvarchar(max) = NULL,
  @zip_base64_bytes as nvarchar(max) = NULL,
  @type_environment_id as int = NULL,
  @JsonSoenac as nvarchar(max) = NULL,
  @RespuestaSoenac as nvarchar(max) = NULL,
  @errors_messages_1 as nvarchar(max) = NULL,
  @errors_messages_2 as nvarchar(max) = NULL,
  @errors_messages_3 as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Nominas set
    is_valid = ISNULL(@is_valid, is_valid),
    is_restored = ISNULL(@is_restored, is_restored),
    algorithm = ISNULL(@algorithm, algorithm),
    class = ISNULL(@class, class),
    number = ISNULL(@number, number),
    uuid = ISNULL(@uuid, uuid),
    issue_date = ISNULL(@issue_date, issue_date),
    expedition_date = ISNULL(@expedition_date, expedition_date),
    zip_key = ISNULL(@zip_key, zip_key),
    status_code = ISNULL(@status_code, status_code),
    status_description = ISNULL(@status_description, status_description),
    status_message = ISNULL(@status_message, status_message),
    mail_sending_message = ISNULL(@mail_sending_message, mail_sending_message),
    xml_name = ISNULL(@xml_name, xml_name),
    zip_name = ISNULL(@zip_name, zip_name),
    signature = ISNULL(@signature, signature),
    qr_code = ISNULL(@qr_code, qr_code),
    qr_data = ISNULL(@qr_data, qr_data),
    qr_link = ISNULL(@qr_link, qr_link),
    pdf_download_link = ISNULL(@pdf_download_link, pdf_download_link),
    xml_base64_bytes = ISNULL(@xml_base64_bytes, xml_base64_bytes),
    application_response_base64_bytes = ISNULL(@application_response_base64_bytes, application_response_base64_bytes),
    attached_document_base64_bytes = ISNULL(@attached_document_base64_bytes, attached_document_base64_bytes),
    pdf_base64_bytes = ISNULL(@pdf_base64_bytes, pdf_base64_bytes),
    zip_base64_bytes = ISNULL(@zip_base64_bytes, zip_base64_bytes),
    type_environment_id = ISNULL(@type_environment_id, type_environment_id),
    JsonSoenac = ISNULL(@JsonSoenac, JsonSoenac),
    RespuestaSoenac = ISNULL(@RespuestaSoenac, RespuestaSoenac),
    errors_messages_1 = ISNULL(@errors_messages_1, errors_messages_1),
    errors_messages_2 = ISNULL(@errors_messages_2, errors_messages_2),
    errors_messages_3 = ISNULL(@errors_messages_3, errors_messages_3),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarNominas]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdEmpleado as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdPeriodoPago as int = NULL,
  @IdTipoTrabajador as int = NULL,
  @IdSubTipoTrabajador as int = NULL,
  @PensionAltoRiesgo as bit = NULL,
  @SalarioIntegral as bit = NULL,
  @IdTipoContrato as int = NULL,
  @SalarioBasico as decimal(18,2) = NULL,
  @FechaAdmision as datetime = NULL,
  @FechaInicio as datetime = NULL,
  @FechaFin as datetime = NULL,
  @DiasPeriodo as int = NULL,
  @FechaEmision as datetime = NULL,
  @IdFormaPagoSoenac as int = NULL,
  @IdMedioPago as int = NULL,
  @FechaPago as datetime = NULL,
  @DiasTrabajadosPeriodo as int = NULL,
  @SalarioPeriodo as decimal(18,2) = NULL,
  @AuxilioTransporte as decimal(18,2) = NULL,
  @PorcentajeSalud as decimal(18,2) = NULL,
  @PagoSalud as decimal(18,2) = NULL,
  @PorcentajePension as decimal(18,2) = NULL,
  @PagoPension as decimal(18,2) = NULL,
  @Redondeo as decimal(18,2) = NULL,
  @TotalDevengado as decimal(18,2) = NULL,
  @TotalDeducido as decimal(18,2) = NULL,
  @TotalDocumento as decimal(18,2) = NULL,
  @is_valid as bit = NULL,
  @is_restored as bit = NULL,
  @algorithm as nvarchar(250) = NULL,
  @class as nvarchar(50) = NULL,
  @number as nvarchar(50) = NULL,
  @uuid as nvarchar(250) = NULL,
  @issue_date as datetime = NULL,
  @expedition_date as datetime = NULL,
  @zip_key as nvarchar(max) = NULL,
  @status_code as nvarchar(50) = NULL,
  @status_description as nvarchar(250) = NULL,
  @status_message as nvarchar(max) = NULL,
  @mail_sending_message as nvarchar(max) = NULL,
  @xml_name as nvarchar(max) = NULL,
  @zip_name as nvarchar(max) = NULL,
  @signature as nvarchar(max) = NULL,
  @qr_code as nvarchar(max) = NULL,
  @qr_data as nvarchar(max) = NULL,
  @qr_link as nvarchar(max) = NULL,
  @pdf_download_link as nvarchar(max) = NULL,
  @xml_base64_bytes as nvarchar(max) = NULL,
  @application_response_base64_bytes as nvarchar(max) = NULL,
  @attached_document_base64_bytes as nvarchar(max) = NULL,
  @pdf_base64_bytes as nvarchar(max) = NULL,
  @zip_base64_bytes as nvarchar(max) = NULL,
  @type_environment_id as int = NULL,
  @JsonSoenac as nvarchar(max) = NULL,
  @RespuestaSoenac as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Nominas where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCEDetalle]
  @Id as int = NULL,
  @IdCE as int = NULL,
  @IdCuenta as int = NULL,
  @IdConceptoContable as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @IdFactura as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from CEDetalle T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdCE is null or T.IdCE = @IdCE)
    and (@IdCuenta is null or T.IdCuenta = @IdCuenta)
    and (@IdConceptoContable is null or T.IdConceptoContable = @IdConceptoContable)
    and (@Concepto is null or T.Concepto like '%' + @Concepto + '%')
    and (@Valor is null or T.Valor = @Valor)
    and (@IdFactura is null or T.IdFactura = @IdFactura)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarCEDetalle]
  @Id as int = NULL,
  @IdCE as int = NULL,
  @IdCuenta as int = NULL,
  @IdConceptoContable as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @IdFactura as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into CEDetalle(IdCE, IdCuenta, IdConceptoContable, Concepto, Valor, IdFactura, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdCE, @IdCuenta, @IdConceptoContable, @Concepto, @Valor, @IdFactura, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[EliminarCEDetalle]
  @Id as int = NULL,
  @IdCE as int = NULL,
  @IdCuenta as int = NULL,
  @IdConceptoContable as int = NULL,
  @Concepto as nvarchar(max) = NULL,
  @Valor as decimal(18,2) = NULL,
  @IdFactura as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from CEDetalle where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarBodegas]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Direccion as nvarchar(max) = NULL,
  @IdCiudad as int = NULL,
  @TelFijo as nvarchar(250) = NULL,
  @TelCelular as nvarchar(250) = NULL,
  @IdEmpleadoAdmor as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Bodegas T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@Direccion is null or T.Direccion like '%' + @Direccion + '%')
    and (@IdCiudad is null or T.IdCiudad = @IdCiudad)
    and (@TelFijo is null or T.TelFijo like '%' + @TelFijo + '%')
    and (@TelCelular is null or T.TelCelular like '%' + @TelCelular + '%')
    and (@IdEmpleadoAdmor is null or T.IdEmpleadoAdmor = @IdEmpleadoAdmor)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarBodegas]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Direccion as nvarchar(max) = NULL,
  @IdCiudad as int = NULL,
  @TelFijo as nvarchar(250) = NULL,
  @TelCelular as nvarchar(250) = NULL,
  @IdEmpleadoAdmor as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Bodegas(IdEmpresa, Nombre, Direccion, IdCiudad, TelFijo, TelCelular, IdEmpleadoAdmor, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @Nombre, @Direccion, @IdCiudad, @TelFijo, @TelCelular, @IdEmpleadoAdmor, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarBodegas]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Direccion as nvarchar(max) = NULL,
  @IdCiudad as int = NULL,
  @TelFijo as nvarchar(250) = NULL,
  @TelCelular as nvarchar(250) = NULL,
  @IdEmpleadoAdmor as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Bodegas set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    Nombre = ISNULL(@Nombre, Nombre),
    Direccion = ISNULL(@Direccion, Direccion),
    IdCiudad = ISNULL(@IdCiudad, IdCiudad),
    TelFijo = ISNULL(@TelFijo, TelFijo),
    TelCelular = ISNULL(@TelCelular, TelCelular),
    IdEmpleadoAdmor = ISNULL(@IdEmpleadoAdmor, IdEmpleadoAdmor),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarBodegas]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Direccion as nvarchar(max) = NULL,
  @IdCiudad as int = NULL,
  @TelFijo as nvarchar(250) = NULL,
  @TelCelular as nvarchar(250) = NULL,
  @IdEmpleadoAdmor as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Bodegas where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarTiposContrato]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Prestaciones as bit = NULL,
  @FechaFinConocida as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from TiposContrato T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@Prestaciones is null or T.Prestaciones = @Prestaciones)
    and (@FechaFinConocida is null or T.FechaFinConocida = @FechaFinConocida)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarTiposContrato]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Prestaciones as bit = NULL,
  @FechaFinConocida as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into TiposContrato(Nombre, Prestaciones, FechaFinConocida, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@Nombre, @Prestaciones, @FechaFinConocida, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarTiposContrato]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Prestaciones as bit = NULL,
  @FechaFinConocida as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update TiposContrato set
    Nombre = ISNULL(@Nombre, Nombre),
    Prestaciones = ISNULL(@Prestaciones, Prestaciones),
    FechaFinConocida = ISNULL(@FechaFinConocida, FechaFinConocida),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarTiposContrato]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Prestaciones as bit = NULL,
  @FechaFinConocida as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from TiposContrato where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarEmpleados]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdTipoIdentidad as int = NULL,
  @NumIdentidad as nvarchar(250) = NULL,
  @Nombres as nvarchar(250) = NULL,
  @ApellidoPrimero as nvarchar(250) = NULL,
  @ApellidoSegundo as nvarchar(250) = NULL,
  @FechaNacimiento as datetime = NULL,
  @Sexo as nvarchar(250) = NULL,
  @IdEstadoCivil as int = NULL,
  @GrupoSanguineo as nvarchar(250) = NULL,
  @Rh as nvarchar(250) = NULL,
  @TelCasa as nvarchar(250) = NULL,
  @IdCiudadCasa as int = NULL,
  @DirCasa as nvarchar(250) = NULL,
  @EmailEmpresarial as nvarchar(250) = NULL,
  @TelCelular1 as nvarchar(250) = NULL,
  @TelCelular2 as nvarchar(250) = NULL,
  @TallaPantalon as nvarchar(250) = NULL,
  @TallaCamisa as nvarchar(250) = NULL,
  @TallaCalzado as nvarchar(250) = NULL,
  @NombreEmergencia as nvarchar(250) = NULL,
  @TelEmergencia as nvarchar(250) = NULL,
  @HojaVida as nvarchar(max) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Sigla as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @NombreCompleto as nvarchar(250) = NULL,
  @NumIdentidadExacto as nvarchar(250) = NULL,
  @IdEmpleadosNoMostrar as nvarchar(max) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*,
    T.Nombres + ' ' + T.ApellidoPrimero + isnull(' ' + T.ApellidoSegundo, '') as NombreCompleto
  from Empleados T
  where 1=1
    and (@NombreCompleto is null or T.Nombres + ' ' + T.ApellidoPrimero + isnull(' ' + T.ApellidoSegundo, '') like '%' + @NombreCompleto + '%')
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@IdTipoIdentidad is null or T.IdTipoIdentidad = @IdTipoIdentidad)
    and (@NumIdentidad is null or T.NumIdentidad like '%' + @NumIdentidad + '%')
    and (@Nombres is null or T.Nombres like '%' + @Nombres + '%')
    and (@ApellidoPrimero is null or T.ApellidoPrimero like '%' + @ApellidoPrimero + '%')
    and (@ApellidoSegundo is null or T.ApellidoSegundo like '%' + @ApellidoSegundo + '%')
    and (@FechaNacimiento is null or T.FechaNacimiento = @FechaNacimiento)
    and (@Sexo is null or T.Sexo like '%' + @Sexo + '%')
    and (@IdEstadoCivil is null or T.IdEstadoCivil = @IdEstadoCivil)
    and (@GrupoSanguineo is null or T.GrupoSanguineo like '%' + @GrupoSanguineo + '%')
    and (@Rh is null or T.Rh like '%' + @Rh + '%')
    and (@TelCasa is null or T.TelCasa like '%' + @TelCasa + '%')
    and (@IdCiudadCasa is null or T.IdCiudadCasa = @IdCiudadCasa)
    and (@DirCasa is null or T.DirCasa like '%' + @DirCasa + '%')
    and (@EmailEmpresarial is null or T.EmailEmpresarial like '%' + @EmailEmpresarial + '%')
    and (@TelCelular1 is null or T.TelCelular1 like '%' + @TelCelular1 + '%')
    and (@TelCelular2 is null or T.TelCelular2 like '%' + @TelCelular2 + '%')
    and (@TallaPantalon is null or T.TallaPantalon like '%' + @TallaPantalon + '%')
    and (@TallaCamisa is null or T.TallaCamisa like '%' + @TallaCamisa + '%')
    and (@TallaCalzado is null or T.TallaCalzado like '%' + @TallaCalzado + '%')
    and (@NombreEmergencia is null or T.NombreEmergencia like '%' + @NombreEmergencia + '%')
    and (@TelEmergencia is null or T.TelEmergencia like '%' + @TelEmergencia + '%')
    and (@HojaVida is null or T.HojaVida like '%' + @HojaVida + '%')
    and (@Foto is null or T.Foto like '%' + @Foto + '%')
    and (@Sigla is null or T.Sigla like '%' + @Sigla + '%')
    and (@Activo is null or T.Activo = @Activo)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@NumIdentidadExacto is null or T.NumIdentidad = @NumIdentidadExacto)
    and (@IdEmpleadosNoMostrar is null or charindex(',' + convert(varchar(20), T.Id) + ',', ',' + replace(@IdEmpleadosNoMostrar, ' ', '') + ',') = 0)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarEmpleados]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdTipoIdentidad as int = NULL,
  @NumIdentidad as nvarchar(250) = NULL,
  @Nombres as nvarchar(250) = NULL,
  @ApellidoPrimero as nvarchar(250) = NULL,
  @ApellidoSegundo as nvarchar(250) = NULL,
  @FechaNacimiento as datetime = NULL,
  @Sexo as nvarchar(250) = NULL,
  @IdEstadoCivil as int = NULL,
  @GrupoSanguineo as nvarchar(250) = NULL,
  @Rh as nvarchar(250) = NULL,
  @TelCasa as nvarchar(250) = NULL,
  @IdCiudadCasa as int = NULL,
  @DirCasa as nvarchar(250) = NULL,
  @EmailEmpresarial as nvarchar(250) = NULL,
  @TelCelular1 as nvarchar(250) = NULL,
  @TelCelular2 as nvarchar(250) = NULL,
  @TallaPantalon as nvarchar(250) = NULL,
  @TallaCamisa as nvarchar(250) = NULL,
  @TallaCalzado as nvarchar(250) = NULL,
  @NombreEmergencia as nvarchar(250) = NULL,
  @TelEmergencia as nvarchar(250) = NULL,
  @HojaVida as nvarchar(max) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Sigla as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Empleados(IdEmpresa, IdTipoIdentidad, NumIdentidad, Nombres, ApellidoPrimero, ApellidoSegundo, FechaNacimiento, Sexo, IdEstadoCivil, GrupoSanguineo, Rh, TelCasa, IdCiudadCasa, DirCasa, EmailEmpresarial, TelCelular1, TelCelular2, TallaPantalon, TallaCamisa, TallaCalzado, NombreEmergencia, TelEmergencia, HojaVida, Foto, Sigla, Activo, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpresa, @IdTipoIdentidad, @NumIdentidad, @Nombres, @ApellidoPrimero, @ApellidoSegundo, @FechaNacimiento, @Sexo, @IdEstadoCivil, @GrupoSanguineo, @Rh, @TelCasa, @IdCiudadCasa, @DirCasa, @EmailEmpresarial, @TelCelular1, @TelCelular2, @TallaPantalon, @TallaCamisa, @TallaCalzado, @NombreEmergencia, @TelEmergencia, @HojaVida, @Foto, @Sigla, @Activo, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarEmpleados]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdTipoIdentidad as int = NULL,
  @NumIdentidad as nvarchar(250) = NULL,
  @Nombres as nvarchar(250) = NULL,
  @ApellidoPrimero as nvarchar(250) = NULL,
  @ApellidoSegundo as nvarchar(250) = NULL,
  @FechaNacimiento as datetime = NULL,
  @Sexo as nvarchar(250) = NULL,
  @IdEstadoCivil as int = NULL,
  @GrupoSanguineo as nvarchar(250) = NULL,
  @Rh as nvarchar(250) = NULL,
  @TelCasa as nvarchar(250) = NULL,
  @IdCiudadCasa as int = NULL,
  @DirCasa as nvarchar(250) = NULL,
  @EmailEmpresarial as nvarchar(250) = NULL,
  @TelCelular1 as nvarchar(250) = NULL,
  @TelCelular2 as nvarchar(250) = NULL,
  @TallaPantalon as nvarchar(250) = NULL,
  @TallaCamisa as nvarchar(250) = NULL,
  @TallaCalzado as nvarchar(250) = NULL,
  @NombreEmergencia as nvarchar(250) = NULL,
  @TelEmergencia as nvarchar(250) = NULL,
  @HojaVida as nvarchar(max) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Sigla as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Empleados set
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    IdTipoIdentidad = ISNULL(@IdTipoIdentidad, IdTipoIdentidad),
    NumIdentidad = ISNULL(@NumIdentidad, NumIdentidad),
    Nombres = ISNULL(@Nombres, Nombres),
    ApellidoPrimero = ISNULL(@ApellidoPrimero, ApellidoPrimero),
    ApellidoSegundo = ISNULL(@ApellidoSegundo, ApellidoSegundo),
    FechaNacimiento = ISNULL(@FechaNacimiento, FechaNacimiento),
    Sexo = ISNULL(@Sexo, Sexo),
    IdEstadoCivil = ISNULL(@IdEstadoCivil, IdEstadoCivil),
    GrupoSanguineo = ISNULL(@GrupoSanguineo, GrupoSanguineo),
    Rh = ISNULL(@Rh, Rh),
    TelCasa = ISNULL(@TelCasa, TelCasa),
    IdCiudadCasa = ISNULL(@IdCiudadCasa, IdCiudadCasa),
    DirCasa = ISNULL(@DirCasa, DirCasa),
    EmailEmpresarial = ISNULL(@EmailEmpresarial, EmailEmpresarial),
    TelCelular1 = ISNULL(@TelCelular1, TelCelular1),
    TelCelular2 = ISNULL(@TelCelular2, TelCelular2),
    TallaPantalon = ISNULL(@TallaPantalon, TallaPantalon),
    TallaCamisa = ISNULL(@TallaCamisa, TallaCamisa),
    TallaCalzado = ISNULL(@TallaCalzado, TallaCalzado),
    NombreEmergencia = ISNULL(@NombreEmergencia, NombreEmergencia),
    TelEmergencia = ISNULL(@TelEmergencia, TelEmergencia),
    HojaVida = ISNULL(@HojaVida, HojaVida),
    Foto = ISNULL(@Foto, Foto),
    Sigla = ISNULL(@Sigla, Sigla),
    Activo = ISNULL(@Activo, Activo),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarEmpleados]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @IdTipoIdentidad as int = NULL,
  @NumIdentidad as nvarchar(250) = NULL,
  @Nombres as nvarchar(250) = NULL,
  @ApellidoPrimero as nvarchar(250) = NULL,
  @ApellidoSegundo as nvarchar(250) = NULL,
  @FechaNacimiento as datetime = NULL,
  @Sexo as nvarchar(250) = NULL,
  @IdEstadoCivil as int = NULL,
  @GrupoSanguineo as nvarchar(250) = NULL,
  @Rh as nvarchar(250) = NULL,
  @TelCasa as nvarchar(250) = NULL,
  @IdCiudadCasa as int = NULL,
  @DirCasa as nvarchar(250) = NULL,
  @EmailEmpresarial as nvarchar(250) = NULL,
  @TelCelular1 as nvarchar(250) = NULL,
  @TelCelular2 as nvarchar(250) = NULL,
  @TallaPantalon as nvarchar(250) = NULL,
  @TallaCamisa as nvarchar(250) = NULL,
  @TallaCalzado as nvarchar(250) = NULL,
  @NombreEmergencia as nvarchar(250) = NULL,
  @TelEmergencia as nvarchar(250) = NULL,
  @HojaVida as nvarchar(max) = NULL,
  @Foto as nvarchar(max) = NULL,
  @Sigla as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Empleados where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarEmpleadosHojaVida]
  @Id as int = NULL,
  @HojaVida as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Empleados set
    HojaVida = ISNULL(@HojaVida, HojaVida),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarEmpleadosFoto]
  @Id as int = NULL,
  @Foto as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Empleados set
    Foto = ISNULL(@Foto, Foto),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarDispositivosFacturacion]
  @Id as int = NULL,
  @NombreLogico as nvarchar(250) = NULL,
  @NombreLogicoExacto as nvarchar(250) = NULL,
  @Serial as nvarchar(250) = NULL,
  @EstablecimientoComercial as nvarchar(250) = NULL,
  @UbicacionEnEstablecimientoComercial as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from DispositivosFacturacion T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@NombreLogico is null or T.NombreLogico like '%' + @NombreLogico + '%')
    and (@NombreLogicoExacto is null or T.NombreLogico = @NombreLogicoExacto)
    and (@Serial is null or T.Serial like '%' + @Serial + '%')
    and (@EstablecimientoComercial is null or T.EstablecimientoComercial like '%' + @EstablecimientoComercial + '%')
    and (@UbicacionEnEstablecimientoComercial is null or T.UbicacionEnEstablecimientoComercial like '%' + @UbicacionEnEstablecimientoComercial + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarDispositivosFacturacion]
  @Id as int = NULL,
  @NombreLogico as nvarchar(250) = NULL,
  @Serial as nvarchar(250) = NULL,
  @EstablecimientoComercial as nvarchar(250) = NULL,
  @UbicacionEnEstablecimientoComercial as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into DispositivosFacturacion(NombreLogico, Serial, EstablecimientoComercial, UbicacionEnEstablecimientoComercial, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@NombreLogico, @Serial, @EstablecimientoComercial, @UbicacionEnEstablecimientoComercial, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarDispositivosFacturacion]
  @Id as int = NULL,
  @NombreLogico as nvarchar(250) = NULL,
  @Serial as nvarchar(250) = NULL,
  @EstablecimientoComercial as nvarchar(250) = NULL,
  @UbicacionEnEstablecimientoComercial as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update DispositivosFacturacion set
    NombreLogico = ISNULL(@NombreLogico, NombreLogico),
    Serial = ISNULL(@Serial, Serial),
    EstablecimientoComercial = ISNULL(@EstablecimientoComercial, EstablecimientoComercial),
    UbicacionEnEstablecimientoComercial = ISNULL(@UbicacionEnEstablecimientoComercial, UbicacionEnEstablecimientoComercial),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarDispositivosFacturacion]
  @Id as int = NULL,
  @NombreLogico as nvarchar(250) = NULL,
  @Serial as nvarchar(250) = NULL,
  @EstablecimientoComercial as nvarchar(250) = NULL,
  @UbicacionEnEstablecimientoComercial as nvarchar(250) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from DispositivosFacturacion where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarCotizaciones]
  @Id as int = NULL,
  @IdEmpresa as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @IdTipo as int = NULL,
  @Fecha as datetime = NULL,
  @FechaVigencia as datetime = NULL,
  @IdCliente as int = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @TotalDescuento as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @ReteIva as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @Ajuste as decimal(18,2) = NULL,
  @PorAdministracion as decimal(18,2) = NULL,
  @Administracion as decimal(18,2) = NULL,
  @PorImprevistos as decimal(18,2) = NULL,
  @Imprevistos as decimal(18,2) = NULL,
  @PorUtilidad as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @PorIvaAiu as decimal(18,2) = NULL,
  @IvaAiu as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @FechaInicial as datetime = NULL,
  @FechaFinal as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Cotizaciones T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@Numero is null or T.Numero like '%' + @Numero + '%')
    and (@IdTipo is null or T.IdTipo = @IdTipo)
    and (@Fecha is null or T.Fecha = @Fecha)
    and (@FechaVigencia is null or T.FechaVigencia = @FechaVigencia)
    and (@IdCliente is null or T.IdCliente = @IdCliente)
    and (@TotalBruto is null or T.TotalBruto = @TotalBruto)
    and (@TotalDescuento is null or T.TotalDescuento = @TotalDescuento)
    and (@TotalIva is null or T.TotalIva = @TotalIva)
    and (@ReteIva is null or T.ReteIva = @ReteIva)
    and (@ReteIca is null or T.ReteIca = @ReteIca)
    and (@ReteRenta is null or T.ReteRenta = @ReteRenta)
    and (@Ajuste is null or T.Ajuste = @Ajuste)
    and (@PorAdministracion is null or T.PorAdministracion = @PorAdministracion)
    and (@Administracion is null or T.Administracion = @Administracion)
    and (@PorImprevistos is null or T.PorImprevistos = @PorImprevistos)
    and (@Imprevistos is null or T.Imprevistos = @Imprevistos)
    and (@PorUtilidad is null or T.PorUtilidad = @PorUtilidad)
    and (@Utilidad is null or T.Utilidad = @Utilidad)
    and (@PorIvaAiu is null or T.PorIvaAiu = @PorIvaAiu)
    and (@IvaAiu is null or T.IvaAiu = @IvaAiu)
    and (@TotalNeto is null or T.TotalNeto = @TotalNeto)
    and (@Observaciones is null or T.Observaciones like '%' + @Observaciones + '%')
    and (@IdEmpleadoElaboro is null or T.IdEmpleadoElaboro = @IdEmpleadoElaboro)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@FechaInicial is null or T.Fecha >= @FechaInicial)
    and (@FechaFinal is null or T.Fecha < dateadd(day, 1, @FechaFinal))
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarCotizaciones]
  @Id as int = NULL,
  @IdTipo as int = NULL,
  @IdEmpresa as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @Fecha as datetime = NULL,
  @FechaVigencia as datetime = NULL,
  @IdCliente as int = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @TotalDescuento as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @ReteIva as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @Ajuste as decimal(18,2) = NULL,
  @PorAdministracion as decimal(18,2) = NULL,
  @Administracion as decimal(18,2) = NULL,
  @PorImprevistos as decimal(18,2) = NULL,
  @Imprevistos as decimal(18,2) = NULL,
  @PorUtilidad as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @PorIvaAiu as decimal(18,2) = NULL,
  @IvaAiu as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Cotizaciones(IdTipo, IdEmpresa, Numero, Fecha, FechaVigencia, IdCliente, TotalBruto, TotalDescuento, TotalIva, ReteIva, ReteIca, ReteRenta, Ajuste, PorAdministracion, Administracion, PorImprevistos, Imprevistos, PorUtilidad, Utilidad, PorIvaAiu, IvaAiu, TotalNeto, Observaciones, IdEmpleadoElaboro, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdTipo, @IdEmpresa, @Numero, @Fecha, @FechaVigencia, @IdCliente, @TotalBruto, @TotalDescuento, @TotalIva, @ReteIva, @ReteIca, @ReteRenta, @Ajuste, @PorAdministracion, @Administracion, @PorImprevistos, @Imprevistos, @PorUtilidad, @Utilidad, @PorIvaAiu, @IvaAiu, @TotalNeto, @Observaciones, @IdEmpleadoElaboro, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarCotizaciones]
  @Id as int = NULL,
  @IdTipo as int = NULL,
  @IdEmpresa as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @Fecha as datetime = NULL,
  @FechaVigencia as datetime = NULL,
  @IdCliente as int = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @TotalDescuento as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @ReteIva as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @Ajuste as decimal(18,2) = NULL,
  @PorAdministracion as decimal(18,2) = NULL,
  @Administracion as decimal(18,2) = NULL,
  @PorImprevistos as decimal(18,2) = NULL,
  @Imprevistos as decimal(18,2) = NULL,
  @PorUtilidad as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @PorIvaAiu as decimal(18,2) = NULL,
  @IvaAiu as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Cotizaciones set
    IdTipo = ISNULL(@IdTipo, IdTipo),
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    Numero = ISNULL(@Numero, Numero),
    Fecha = ISNULL(@Fecha, Fecha),
    FechaVigencia = ISNULL(@FechaVigencia, FechaVigencia),
    IdCliente = ISNULL(@IdCliente, IdCliente),
    TotalBruto = ISNULL(@TotalBruto, TotalBruto),
    TotalDescuento = ISNULL(@TotalDescuento, TotalDescuento),
    TotalIva = ISNULL(@TotalIva, TotalIva),
    ReteIva = ISNULL(@ReteIva, ReteIva),
    ReteIca = ISNULL(@ReteIca, ReteIca),
    ReteRenta = ISNULL(@ReteRenta, ReteRenta),
    Ajuste = ISNULL(@Ajuste, Ajuste),
    PorAdministracion = ISNULL(@PorAdministracion, PorAdministracion),
    Administracion = ISNULL(@Administracion, Administracion),
    PorImprevistos = ISNULL(@PorImprevistos, PorImprevistos),
    Imprevistos = ISNULL(@Imprevistos, Imprevistos),
    PorUtilidad = ISNULL(@PorUtilidad, PorUtilidad),
    Utilidad = ISNULL(@Utilidad, Utilidad),
    PorIvaAiu = ISNULL(@PorIvaAiu, PorIvaAiu),
    IvaAiu = ISNULL(@IvaAiu, IvaAiu),
    TotalNeto = ISNULL(@TotalNeto, TotalNeto),
    Observaciones = ISNULL(@Observaciones, Observaciones),
    IdEmpleadoElaboro = ISNULL(@IdEmpleadoElaboro, IdEmpleadoElaboro),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarCotizaciones]
  @Id as int = NULL,
  @IdTipo as int = NULL,
  @IdEmpresa as int = NULL,
  @Numero as nvarchar(50) = NULL,
  @Fecha as datetime = NULL,
  @FechaVigencia as datetime = NULL,
  @IdCliente as int = NULL,
  @TotalBruto as decimal(18,2) = NULL,
  @TotalDescuento as decimal(18,2) = NULL,
  @TotalIva as decimal(18,2) = NULL,
  @ReteIva as decimal(18,2) = NULL,
  @ReteIca as decimal(18,2) = NULL,
  @ReteRenta as decimal(18,2) = NULL,
  @Ajuste as decimal(18,2) = NULL,
  @PorAdministracion as decimal(18,2) = NULL,
  @Administracion as decimal(18,2) = NULL,
  @PorImprevistos as decimal(18,2) = NULL,
  @Imprevistos as decimal(18,2) = NULL,
  @PorUtilidad as decimal(18,2) = NULL,
  @Utilidad as decimal(18,2) = NULL,
  @PorIvaAiu as decimal(18,2) = NULL,
  @IvaAiu as decimal(18,2) = NULL,
  @TotalNeto as decimal(18,2) = NULL,
  @Observaciones as nvarchar(max) = NULL,
  @IdEmpleadoElaboro as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Cotizaciones where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarMenuItems]
  @Id as int = NULL,
  @Texto as nvarchar(250) = NULL,
  @Valor as nvarchar(250) = NULL,
  @ImageUrl as nvarchar(250) = NULL,
  @NavigateUrl as nvarchar(250) = NULL,
  @Target as nvarchar(250) = NULL,
  @IdPadre as int = NULL,
  @Nivel as int = NULL,
  @Orden as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @SuperAdmor as bit = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from MenuItems T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Texto is null or T.Texto like '%' + @Texto + '%')
    and (@Valor is null or T.Valor like '%' + @Valor + '%')
    and (@ImageUrl is null or T.ImageUrl like '%' + @ImageUrl + '%')
    and (@NavigateUrl is null or T.NavigateUrl like '%' + @NavigateUrl + '%')
    and (@Target is null or T.Target like '%' + @Target + '%')
    and (@IdPadre is null or T.IdPadre = @IdPadre)
    and (@Nivel is null or T.Nivel = @Nivel)
    and (@Orden is null or T.Orden = @Orden)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarMenuItems]
  @Id as int = NULL,
  @Texto as nvarchar(250) = NULL,
  @Valor as nvarchar(250) = NULL,
  @ImageUrl as nvarchar(250) = NULL,
  @NavigateUrl as nvarchar(250) = NULL,
  @Target as nvarchar(250) = NULL,
  @IdPadre as int = NULL,
  @Nivel as int = NULL,
  @Orden as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into MenuItems(Texto, Valor, ImageUrl, NavigateUrl, Target, IdPadre, Nivel, Orden, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@Texto, @Valor, @ImageUrl, @NavigateUrl, @Target, @IdPadre, @Nivel, @Orden, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarMenuItems]
  @Id as int = NULL,
  @Texto as nvarchar(250) = NULL,
  @Valor as nvarchar(250) = NULL,
  @ImageUrl as nvarchar(250) = NULL,
  @NavigateUrl as nvarchar(250) = NULL,
  @Target as nvarchar(250) = NULL,
  @IdPadre as int = NULL,
  @Nivel as int = NULL,
  @Orden as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update MenuItems set
    Texto = ISNULL(@Texto, Texto),
    Valor = ISNULL(@Valor, Valor),
    ImageUrl = ISNULL(@ImageUrl, ImageUrl),
    NavigateUrl = ISNULL(@NavigateUrl, NavigateUrl),
    Target = ISNULL(@Target, Target),
    IdPadre = ISNULL(@IdPadre, IdPadre),
    Nivel = ISNULL(@Nivel, Nivel),
    Orden = ISNULL(@Orden, Orden),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarMenuItems]
  @Id as int = NULL,
  @Texto as nvarchar(250) = NULL,
  @Valor as nvarchar(250) = NULL,
  @ImageUrl as nvarchar(250) = NULL,
  @NavigateUrl as nvarchar(250) = NULL,
  @Target as nvarchar(250) = NULL,
  @IdPadre as int = NULL,
  @Nivel as int = NULL,
  @Orden as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from MenuItems where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[IngresarUsuarios]
  @Id as int = NULL,
  @IdEmpleado as int = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @Email as nvarchar(250) = NULL,
  @Usuario as nvarchar(50) = NULL,
  @Contrasena as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Usuarios(IdEmpleado, Nombres, Apellidos, Email, Usuario, Contrasena, Activo, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdEmpleado, @Nombres, @Apellidos, @Email, @Usuario, @Contrasena, @Activo, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarUsuarios]
  @Id as int = NULL,
  @IdEmpleado as int = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @Email as nvarchar(250) = NULL,
  @Usuario as nvarchar(50) = NULL,
  @Contrasena as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Usuarios set
    IdEmpleado = ISNULL(@IdEmpleado, IdEmpleado),
    Nombres = ISNULL(@Nombres, Nombres),
    Apellidos = ISNULL(@Apellidos, Apellidos),
    Email = ISNULL(@Email, Email),
    Usuario = ISNULL(@Usuario, Usuario),
    Contrasena = ISNULL(@Contrasena, Contrasena),
    Activo = ISNULL(@Activo, Activo),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarUsuarios]
  @Id as int = NULL,
  @IdEmpleado as int = NULL,
  @Nombres as nvarchar(250) = NULL,
  @Apellidos as nvarchar(250) = NULL,
  @Email as nvarchar(250) = NULL,
  @Usuario as nvarchar(50) = NULL,
  @Contrasena as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Usuarios where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarValoresXTabla]
  @Id as int = NULL,
  @IdTabla as int = NULL,
  @IdEmpresa as int = NULL,
  @Valor as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @Descripcion as nvarchar(max) = NULL,
  @Orden as int = NULL,
  @IdEmpleadoInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdEmpleadoModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from ValoresXTabla T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdTabla is null or T.IdTabla = @IdTabla)
    and (@IdEmpresa is null or T.IdEmpresa = @IdEmpresa)
    and (@Valor is null or T.Valor like '%' + @Valor + '%')
    and (@Activo is null or T.Activo = @Activo)
    and (@Descripcion is null or T.Descripcion like '%' + @Descripcion + '%')
    and (@Orden is null or T.Orden = @Orden)
    and (@IdEmpleadoInserto is null or T.IdEmpleadoInserto = @IdEmpleadoInserto)
    and (@IdEmpleadoModifico is null or T.IdEmpleadoModifico = @IdEmpleadoModifico)
  order by T.Orden, T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarValoresXTabla]
  @Id as int = NULL,
  @IdTabla as int = NULL,
  @IdEmpresa as int = NULL,
  @Valor as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @Descripcion as nvarchar(max) = NULL,
  @Orden as int = NULL,
  @IdEmpleadoInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdEmpleadoModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ValoresXTabla(IdTabla, IdEmpresa, Valor, Activo, Descripcion, Orden, IdEmpleadoInserto, FechaInserto, IdEmpleadoModifico, FechaModifico)
  values(@IdTabla, @IdEmpresa, @Valor, @Activo, @Descripcion, @Orden, @IdEmpleadoInserto, getdate(), @IdEmpleadoModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarValoresXTabla]
  @Id as int = NULL,
  @IdTabla as int = NULL,
  @IdEmpresa as int = NULL,
  @Valor as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @Descripcion as nvarchar(max) = NULL,
  @Orden as int = NULL,
  @IdEmpleadoInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdEmpleadoModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ValoresXTabla set
    IdTabla = ISNULL(@IdTabla, IdTabla),
    IdEmpresa = ISNULL(@IdEmpresa, IdEmpresa),
    Valor = ISNULL(@Valor, Valor),
    Activo = ISNULL(@Activo, Activo),
    Descripcion = ISNULL(@Descripcion, Descripcion),
    Orden = ISNULL(@Orden, Orden),
    IdEmpleadoModifico = ISNULL(@IdEmpleadoModifico, IdEmpleadoModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarValoresXTabla]
  @Id as int = NULL,
  @IdTabla as int = NULL,
  @IdEmpresa as int = NULL,
  @Valor as nvarchar(250) = NULL,
  @Activo as bit = NULL,
  @Descripcion as nvarchar(max) = NULL,
  @Orden as int = NULL,
  @IdEmpleadoInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdEmpleadoModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from ValoresXTabla where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarQuavovel_Motos]
  @Id as int = NULL,
  @IdCliente as int = NULL,
  @IdMarca as int = NULL,
  @IdReferencia as int = NULL,
  @Placa as nvarchar(250) = NULL,
  @Modelo as nvarchar(250) = NULL,
  @Cilindraje as nvarchar(250) = NULL,
  @Color as nvarchar(250) = NULL,
  @NombresPropietario as nvarchar(250) = NULL,
  @KilometrajeActual as decimal(18,2) = NULL,
  @KilometrajeDiario as decimal(18,2) = NULL,
  @FechaVencimientoSeguro as datetime = NULL,
  @FechaVencimientoGases as datetime = NULL,
  @FechaVencimientoTodoRiesgo as datetime = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Quavovel_Motos T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdCliente is null or T.IdCliente = @IdCliente)
    and (@IdMarca is null or T.IdMarca = @IdMarca)
    and (@IdReferencia is null or T.IdReferencia = @IdReferencia)
    and (@Placa is null or T.Placa like '%' + @Placa + '%')
    and (@Modelo is null or T.Modelo like '%' + @Modelo + '%')
    and (@Cilindraje is null or T.Cilindraje like '%' + @Cilindraje + '%')
    and (@Color is null or T.Color like '%' + @Color + '%')
    and (@NombresPropietario is null or T.NombresPropietario like '%' + @NombresPropietario + '%')
    and (@KilometrajeActual is null or T.KilometrajeActual = @KilometrajeActual)
    and (@KilometrajeDiario is null or T.KilometrajeDiario = @KilometrajeDiario)
    and (@FechaVencimientoSeguro is null or T.FechaVencimientoSeguro = @FechaVencimientoSeguro)
    and (@FechaVencimientoGases is null or T.FechaVencimientoGases = @FechaVencimientoGases)
    and (@FechaVencimientoTodoRiesgo is null or T.FechaVencimientoTodoRiesgo = @FechaVencimientoTodoRiesgo)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarQuavovel_Motos]
  @Id as int = NULL,
  @IdCliente as int = NULL,
  @IdMarca as int = NULL,
  @IdReferencia as int = NULL,
  @Placa as nvarchar(250) = NULL,
  @Modelo as nvarchar(250) = NULL,
  @Cilindraje as nvarchar(250) = NULL,
  @Color as nvarchar(250) = NULL,
  @NombresPropietario as nvarchar(250) = NULL,
  @KilometrajeActual as decimal(18,2) = NULL,
  @KilometrajeDiario as decimal(18,2) = NULL,
  @FechaVencimientoSeguro as datetime = NULL,
  @FechaVencimientoGases as datetime = NULL,
  @FechaVencimientoTodoRiesgo as datetime = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Quavovel_Motos(IdCliente, IdMarca, IdReferencia, Placa, Modelo, Cilindraje, Color, NombresPropietario, KilometrajeActual, KilometrajeDiario, FechaVencimientoSeguro, FechaVencimientoGases, FechaVencimientoTodoRiesgo, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdCliente, @IdMarca, @IdReferencia, @Placa, @Modelo, @Cilindraje, @Color, @NombresPropietario, @KilometrajeActual, @KilometrajeDiario, @FechaVencimientoSeguro, @FechaVencimientoGases, @FechaVencimientoTodoRiesgo, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarQuavovel_Motos]
  @Id as int = NULL,
  @IdCliente as int = NULL,
  @IdMarca as int = NULL,
  @IdReferencia as int = NULL,
  @Placa as nvarchar(250) = NULL,
  @Modelo as nvarchar(250) = NULL,
  @Cilindraje as nvarchar(250) = NULL,
  @Color as nvarchar(250) = NULL,
  @NombresPropietario as nvarchar(250) = NULL,
  @KilometrajeActual as decimal(18,2) = NULL,
  @KilometrajeDiario as decimal(18,2) = NULL,
  @FechaVencimientoSeguro as datetime = NULL,
  @FechaVencimientoGases as datetime = NULL,
  @FechaVencimientoTodoRiesgo as datetime = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Quavovel_Motos set
    IdCliente = ISNULL(@IdCliente, IdCliente),
    IdMarca = ISNULL(@IdMarca, IdMarca),
    IdReferencia = ISNULL(@IdReferencia, IdReferencia),
    Placa = ISNULL(@Placa, Placa),
    Modelo = ISNULL(@Modelo, Modelo),
    Cilindraje = ISNULL(@Cilindraje, Cilindraje),
    Color = ISNULL(@Color, Color),
    NombresPropietario = ISNULL(@NombresPropietario, NombresPropietario),
    KilometrajeActual = ISNULL(@KilometrajeActual, KilometrajeActual),
    KilometrajeDiario = ISNULL(@KilometrajeDiario, KilometrajeDiario),
    FechaVencimientoSeguro = ISNULL(@FechaVencimientoSeguro, FechaVencimientoSeguro),
    FechaVencimientoGases = ISNULL(@FechaVencimientoGases, FechaVencimientoGases),
    FechaVencimientoTodoRiesgo = ISNULL(@FechaVencimientoTodoRiesgo, FechaVencimientoTodoRiesgo),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarQuavovel_Motos]
  @Id as int = NULL,
  @IdCliente as int = NULL,
  @IdMarca as int = NULL,
  @IdReferencia as int = NULL,
  @Placa as nvarchar(250) = NULL,
  @Modelo as nvarchar(250) = NULL,
  @Cilindraje as nvarchar(250) = NULL,
  @Color as nvarchar(250) = NULL,
  @NombresPropietario as nvarchar(250) = NULL,
  @KilometrajeActual as decimal(18,2) = NULL,
  @KilometrajeDiario as decimal(18,2) = NULL,
  @FechaVencimientoSeguro as datetime = NULL,
  @FechaVencimientoGases as datetime = NULL,
  @FechaVencimientoTodoRiesgo as datetime = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Quavovel_Motos where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[IngresarFacturasVentaDetalle]
  @Id as int = NULL,
  @IdFacturaVenta as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdServicio as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorBruto as decimal(18,2) = NULL,
  @PorDescuento as decimal(18,2) = NULL,
  @ValorDescuento as decimal(18,2) = NULL,
  @PorIva as decimal(18,2) = NULL,
  @ValorIva as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdQuavovel_Motos as int = NULL,
  @IdContactosCliente as int = NULL,
  @PorImpuestoConsumo as decimal(18,2) = NULL,
  @ValorImpuestoConsumo as decimal(18,2) = NULL,
  @IdTipoImpuestoSaludable as int = NULL,
  @PorcentajeImpuestoSaludable as decimal(18,2) = NULL,
  @ValorImpuestoSaludable as decimal(18,2) = NULL,
  @NumDocumentoRequerido as nvarchar(250) = NULL,
  @FechaProductoServicio as datetime = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into FacturasVentaDetalle(IdFacturaVenta, IdTipoItem, IdProducto, IdServicio, Cantidad, ValorUnitario, ValorBruto, PorDescuento, ValorDescuento, PorIva, ValorIva, ValorNeto, IdQuavovel_Motos, IdContactosCliente, PorImpuestoConsumo, ValorImpuestoConsumo, IdTipoImpuestoSaludable, PorcentajeImpuestoSaludable, ValorImpuestoSaludable, NumDocumentoRequerido, FechaProductoServicio, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdFacturaVenta, @IdTipoItem, @IdProducto, @IdServicio, @Cantidad, @ValorUnitario, @ValorBruto, @PorDescuento, @ValorDescuento, @PorIva, @ValorIva, @ValorNeto, @IdQuavovel_Motos, @IdContactosCliente, @PorImpuestoConsumo, @ValorImpuestoConsumo, @IdTipoImpuestoSaludable, @PorcentajeImpuestoSaludable, @ValorImpuestoSaludable, @NumDocumentoRequerido, @FechaProductoServicio, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[EliminarFacturasVentaDetalle]
  @Id as int = NULL,
  @IdFacturaVenta as int = NULL,
  @IdTipoItem as int = NULL,
  @IdProducto as int = NULL,
  @IdServicio as int = NULL,
  @Cantidad as decimal(18,2) = NULL,
  @ValorUnitario as decimal(18,2) = NULL,
  @ValorBruto as decimal(18,2) = NULL,
  @PorDescuento as decimal(18,2) = NULL,
  @ValorDescuento as decimal(18,2) = NULL,
  @PorIva as decimal(18,2) = NULL,
  @ValorIva as decimal(18,2) = NULL,
  @ValorNeto as decimal(18,2) = NULL,
  @IdQuavovel_Motos as int = NULL,
  @IdContactosCliente as int = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from FacturasVentaDetalle where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarContratosEmpleado]
  @Id as int = NULL,
  @IdTipoContrato as int = NULL,
  @IdEmpleado as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdCargo as int = NULL,
  @FechaInicio as datetime = NULL,
  @FechaFin as datetime = NULL,
  @ValorContrato as decimal(18,2) = NULL,
  @ValorMensual as decimal(18,2) = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Contrato as nvarchar(max) = NULL,
  @PrimaLiquidada as decimal(18,2) = NULL,
  @VacacionesLiquidadas as decimal(18,2) = NULL,
  @Cesantias as decimal(18,2) = NULL,
  @IntCesantias as decimal(18,2) = NULL,
  @FechaLiquidacion as datetime = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL,
  @IdEmpresa as int = NULL,
  @CodigoExacto as nvarchar(50) = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from ContratosEmpleado T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@IdTipoContrato is null or T.IdTipoContrato = @IdTipoContrato)
    and (@IdEmpleado is null or T.IdEmpleado = @IdEmpleado)
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@IdCargo is null or T.IdCargo = @IdCargo)
    and (@FechaInicio is null or T.FechaInicio = @FechaInicio)
    and (@FechaFin is null or T.FechaFin = @FechaFin)
    and (@ValorContrato is null or T.ValorContrato = @ValorContrato)
    and (@ValorMensual is null or T.ValorMensual = @ValorMensual)
    and (@Codigo is null or T.Codigo like '%' + @Codigo + '%')
    and (@Contrato is null or T.Contrato like '%' + @Contrato + '%')
    and (@PrimaLiquidada is null or T.PrimaLiquidada = @PrimaLiquidada)
    and (@VacacionesLiquidadas is null or T.VacacionesLiquidadas = @VacacionesLiquidadas)
    and (@Cesantias is null or T.Cesantias = @Cesantias)
    and (@IntCesantias is null or T.IntCesantias = @IntCesantias)
    and (@FechaLiquidacion is null or T.FechaLiquidacion = @FechaLiquidacion)
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
    and (@CodigoExacto is null or T.Codigo = @CodigoExacto)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarContratosEmpleado]
  @Id as int = NULL,
  @IdTipoContrato as int = NULL,
  @IdEmpleado as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdCargo as int = NULL,
  @FechaInicio as datetime = NULL,
  @FechaFin as datetime = NULL,
  @ValorContrato as decimal(18,2) = NULL,
  @ValorMensual as decimal(18,2) = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Contrato as nvarchar(max) = NULL,
  @PrimaLiquidada as decimal(18,2) = NULL,
  @VacacionesLiquidadas as decimal(18,2) = NULL,
  @Cesantias as decimal(18,2) = NULL,
  @IntCesantias as decimal(18,2) = NULL,
  @FechaLiquidacion as datetime = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into ContratosEmpleado(IdTipoContrato, IdEmpleado, Nombre, IdCargo, FechaInicio, FechaFin, ValorContrato, ValorMensual, Codigo, Contrato, PrimaLiquidada, VacacionesLiquidadas, Cesantias, IntCesantias, FechaLiquidacion, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@IdTipoContrato, @IdEmpleado, @Nombre, @IdCargo, @FechaInicio, @FechaFin, @ValorContrato, @ValorMensual, @Codigo, @Contrato, @PrimaLiquidada, @VacacionesLiquidadas, @Cesantias, @IntCesantias, @FechaLiquidacion, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarContratosEmpleado]
  @Id as int = NULL,
  @IdTipoContrato as int = NULL,
  @IdEmpleado as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdCargo as int = NULL,
  @FechaInicio as datetime = NULL,
  @FechaFin as datetime = NULL,
  @ValorContrato as decimal(18,2) = NULL,
  @ValorMensual as decimal(18,2) = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Contrato as nvarchar(max) = NULL,
  @PrimaLiquidada as decimal(18,2) = NULL,
  @VacacionesLiquidadas as decimal(18,2) = NULL,
  @Cesantias as decimal(18,2) = NULL,
  @IntCesantias as decimal(18,2) = NULL,
  @FechaLiquidacion as datetime = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ContratosEmpleado set
    IdTipoContrato = ISNULL(@IdTipoContrato, IdTipoContrato),
    IdEmpleado = ISNULL(@IdEmpleado, IdEmpleado),
    Nombre = ISNULL(@Nombre, Nombre),
    IdCargo = ISNULL(@IdCargo, IdCargo),
    FechaInicio = ISNULL(@FechaInicio, FechaInicio),
    FechaFin = ISNULL(@FechaFin, FechaFin),
    ValorContrato = ISNULL(@ValorContrato, ValorContrato),
    ValorMensual = ISNULL(@ValorMensual, ValorMensual),
    Codigo = ISNULL(@Codigo, Codigo),
    Contrato = ISNULL(@Contrato, Contrato),
    PrimaLiquidada = ISNULL(@PrimaLiquidada, PrimaLiquidada),
    VacacionesLiquidadas = ISNULL(@VacacionesLiquidadas, VacacionesLiquidadas),
    Cesantias = ISNULL(@Cesantias, Cesantias),
    IntCesantias = ISNULL(@IntCesantias, IntCesantias),
    FechaLiquidacion = ISNULL(@FechaLiquidacion, FechaLiquidacion),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarContratosEmpleado]
  @Id as int = NULL,
  @IdTipoContrato as int = NULL,
  @IdEmpleado as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @IdCargo as int = NULL,
  @FechaInicio as datetime = NULL,
  @FechaFin as datetime = NULL,
  @ValorContrato as decimal(18,2) = NULL,
  @ValorMensual as decimal(18,2) = NULL,
  @Codigo as nvarchar(50) = NULL,
  @Contrato as nvarchar(max) = NULL,
  @PrimaLiquidada as decimal(18,2) = NULL,
  @VacacionesLiquidadas as decimal(18,2) = NULL,
  @Cesantias as decimal(18,2) = NULL,
  @IntCesantias as decimal(18,2) = NULL,
  @FechaLiquidacion as datetime = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from ContratosEmpleado where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ModificarContratosEmpleadoContrato]
  @Id as int = NULL,
  @Contrato as nvarchar(max) = NULL,
  @IdUsuarioModifico as int = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update ContratosEmpleado set
    Contrato = ISNULL(@Contrato, Contrato),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[ConsultarQuavovel_PlantillasMail]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Asunto as nvarchar(250) = NULL,
  @Cuerpo as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  select
    T.*
  from Quavovel_PlantillasMail T
  where 1=1
    and (@Id is null or T.Id = @Id)
    and (@Nombre is null or T.Nombre like '%' + @Nombre + '%')
    and (@Asunto is null or T.Asunto like '%' + @Asunto + '%')
    and (@Cuerpo is null or T.Cuerpo like '%' + @Cuerpo + '%')
    and (@IdUsuarioInserto is null or T.IdUsuarioInserto = @IdUsuarioInserto)
    and (@IdUsuarioModifico is null or T.IdUsuarioModifico = @IdUsuarioModifico)
  order by T.Id
END
GO

CREATE PROCEDURE [dbo].[IngresarQuavovel_PlantillasMail]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Asunto as nvarchar(250) = NULL,
  @Cuerpo as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  insert into Quavovel_PlantillasMail(Nombre, Asunto, Cuerpo, IdUsuarioInserto, FechaInserto, IdUsuarioModifico, FechaModifico)
  values(@Nombre, @Asunto, @Cuerpo, @IdUsuarioInserto, getdate(), @IdUsuarioModifico, getdate())
  select SCOPE_IDENTITY()
END
GO

CREATE PROCEDURE [dbo].[ModificarQuavovel_PlantillasMail]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Asunto as nvarchar(250) = NULL,
  @Cuerpo as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  update Quavovel_PlantillasMail set
    Nombre = ISNULL(@Nombre, Nombre),
    Asunto = ISNULL(@Asunto, Asunto),
    Cuerpo = ISNULL(@Cuerpo, Cuerpo),
    IdUsuarioModifico = ISNULL(@IdUsuarioModifico, IdUsuarioModifico),
    FechaModifico = getdate()
  where Id = @Id
END
GO

CREATE PROCEDURE [dbo].[EliminarQuavovel_PlantillasMail]
  @Id as int = NULL,
  @Nombre as nvarchar(250) = NULL,
  @Asunto as nvarchar(250) = NULL,
  @Cuerpo as nvarchar(max) = NULL,
  @IdUsuarioInserto as int = NULL,
  @FechaInserto as datetime = NULL,
  @IdUsuarioModifico as int = NULL,
  @FechaModifico as datetime = NULL
AS
BEGIN
  SET NOCOUNT ON;
  delete from Quavovel_PlantillasMail where Id = @Id
END
GO

-- ---------------------------------------------------------------------------
-- Filas iniciales: primera empresa, parámetros, numeraciones y primer usuario
-- ---------------------------------------------------------------------------
SET IDENTITY_INSERT [dbo].[Ciudades] ON
INSERT INTO Ciudades (Id, CodPais, Pais, CodDepto, Depto, CodMpio, Mpio, IdSoenac) VALUES (149, '169', 'COLOMBIA', '11', 'BOGOTÁ D.C.', '11001', 'BOGOTÁ D.C.', 149)
SET IDENTITY_INSERT [dbo].[Ciudades] OFF
GO

INSERT INTO Tablas (Nombre) VALUES ('TiposDocumentoIdentidad')
GO

SET IDENTITY_INSERT [dbo].[ValoresXTabla] ON
INSERT INTO ValoresXTabla (Id, IdTabla, IdEmpresa, Valor, Activo, Descripcion, Orden) VALUES (1, 1, 1, 'NIT', 1, '31', 1)
INSERT INTO ValoresXTabla (Id, IdTabla, IdEmpresa, Valor, Activo, Descripcion, Orden) VALUES (2, 1, 1, 'CC', 1, '13', 2)
INSERT INTO ValoresXTabla (Id, IdTabla, IdEmpresa, Valor, Activo, Descripcion, Orden) VALUES (3, 1, 1, 'CE', 1, '22', 3)
INSERT INTO ValoresXTabla (Id, IdTabla, IdEmpresa, Valor, Activo, Descripcion, Orden) VALUES (67, 5, 1, 'NO RESPONSABLE DE IVA', 1, NULL, 1)
INSERT INTO ValoresXTabla (Id, IdTabla, IdEmpresa, Valor, Activo, Descripcion, Orden) VALUES (68, 5, 1, 'RESPONSABLE DE IVA', 1, NULL, 2)
INSERT INTO ValoresXTabla (Id, IdTabla, IdEmpresa, Valor, Activo, Descripcion, Orden) VALUES (30001, 1017, 1, 'PERSONA NATURAL', 1, NULL, 1)
INSERT INTO ValoresXTabla (Id, IdTabla, IdEmpresa, Valor, Activo, Descripcion, Orden) VALUES (30002, 1017, 1, 'PERSONA JURÍDICA', 1, NULL, 2)
INSERT INTO ValoresXTabla (Id, IdTabla, IdEmpresa, Valor, Activo, Descripcion, Orden) VALUES (60116, 2023, 1, 'BEBIDAS ULTRAPROCESADAS AZUCARADAS', 1, NULL, 2)
INSERT INTO ValoresXTabla (Id, IdTabla, IdEmpresa, Valor, Activo, Descripcion, Orden) VALUES (60117, 2023, 1, 'PRODUCTOS COMESTIBLES ULTRAPROCESADOS', 1, NULL, 3)
INSERT INTO ValoresXTabla (Id, IdTabla, IdEmpresa, Valor, Activo, Descripcion, Orden) VALUES (60122, 2023, 1, 'NINGUNO', 1, NULL, 1)
SET IDENTITY_INSERT [dbo].[ValoresXTabla] OFF
GO

INSERT INTO ClientesNube (IdTipoIdentidad, NumIdentidad, NombreComercial, RazonSocial) VALUES (1, '900123456', 'EMPRESA DE PRUEBA', 'EMPRESA DE PRUEBA S.A.S.')
GO

INSERT INTO Reportes (Tipo, Nombre, NombreMostrar, PorDefecto, FePorCorreo) VALUES ('FacturasVenta', 'FacturaVentaIxveNo', 'FACTURA DE VENTA', 1, 1)
GO

INSERT INTO Reportes (Tipo, Nombre, NombreMostrar, PorDefecto, FePorCorreo) VALUES ('NotasCredito', 'NotasCreditoTirilla', 'NOTA CRÉDITO', 1, 0)
GO

INSERT INTO Empresas (IdClienteNube, IdTipoIdentidad, NumIdentidad, NombreComercial, RazonSocial, Telefono, Direccion, IdCiudad, IdRegimenTributario)
VALUES (1, 1, '900123456', 'EMPRESA DE PRUEBA', 'EMPRESA DE PRUEBA S.A.S.', '6010000000', 'CALLE 1 # 1-01', 149, 68)
GO

INSERT INTO ParametrosSistema (IdEmpresa, CeInicial, CiInicial, DiasAvisoFVCredito, NotasDebitoInicial, NotasCreditoInicial,
  CotizacionesInicial, IdTipoBusquedaProducto, VigenciaCotizacion, IdTipoBusquedaProductoPor, MensajeFacturaVenta,
  IdTipoAgregarProducto, SinStock, VigenciaApartados, DiasAvisoApartados, VigenciaVales, TipoNegocio, NumDataSetsFacturaVenta,
  DevuelveDinero, TipoBusquedaClientePor, PorcentajeReteRenta, PorcentajeReteIva, PorcentajeReteIca, BaseRetenciones,
  ResolucionesNoCxC, GenNombreProducto, ResAutomatica, MensajeFacturaGuardada, MensajeCopiaFactura, TipoItemFacturaVentaDefecto,
  TipoAgregarServicio, NumeroFacturaCompraActual, IvaGeneral, CantidadProductos, OrdenarProductosPor, EditarRetenciones,
  EstadoInventario, ModificarFechaFacturaVenta, GuardarResolucion, ImpresionRemota, OcultarPreciosCompraVendedor,
  SeparadorCodigoProducto, CajaVendedores, FormaPago, IInterna, PreguntaVendedor, CxCAVencerHomeAutomatico,
  CxPAVencerHomeAutomatico, ProductosDebajoInventarioMinimoHomeAutomatico, ReenviarFE, TipoGeneracionCodigo, TopePos,
  IdentificadorEmpresa, DigitoVerificadorEmisor, Direccion, Ciudad, Departamento, CodigoDepartamento, AmbienteFE,
  PrefijoNC, PrefijoND, MailContacto, IdMunicipioNE, SalarioMinimoLegal, AuxilioTransporteLegal, PorcentajeSaludLegal,
  PorcentajePensionLegal, ProveedorFE, TokenSoenac, ConnectionStringWindows, IdUsuarioInserto, IdUsuarioModifico)
VALUES (1, 1, 1, 5, 1, 1,
  1, 1, 30, 1, 'GRACIAS POR SU COMPRA',
  1, 1, 30, 5, 30, -1, 1,
  1, 1, 0.025, 0.150, 0.00966, 523740,
  '7,8,101', 0, 0, 1, 0, 1,
  1, 1, 19, 50, NULL, 0,
  1, 0, 0, 0, 0,
  '-', 0, 1, 1, 0, 0,
  0, 0, 1, 1, 261870,
  '900123456', '8', 'CALLE 1 # 1-01', 'BOGOTÁ D.C.', 'BOGOTÁ D.C.', '11', '1',
  'NC', 'ND', 'empresa@example.com', 149, 1750905, 249095, 4,
  4, '2', 'soenac-pruebas', 'DATA SOURCE=127.0.0.1;INITIAL CATALOG=LORMERA;USER ID=SA;PASSWORD=CHANGE_ME', 1, 1)
GO

INSERT INTO TablaRetenciones (IdTipo, Concepto, Base, Porcentaje, IdUsuarioInserto) VALUES (1, 'COMPRAS', 523740, 2.5, 1)
INSERT INTO TablaRetenciones (IdTipo, Concepto, Base, Porcentaje, IdUsuarioInserto) VALUES (2, 'SERVICIOS', 523740, 4, 1)
GO

-- Conceptos de egreso que el programa usa por su Id (Enumeradores.ConceptosContables).
SET IDENTITY_INSERT [dbo].[ConceptosContables] ON
INSERT INTO ConceptosContables (Id, Nombre, Activo, IdUsuarioInserto) VALUES (3, 'PAGO A PROVEEDORES', 1, 1)
INSERT INTO ConceptosContables (Id, Nombre, Activo, IdUsuarioInserto) VALUES (4, 'VALORES ANTERIORES CLASIFICACIÓN CE', 1, 1)
INSERT INTO ConceptosContables (Id, Nombre, Activo, IdUsuarioInserto) VALUES (5, 'DEVOLUCIONES NOTAS CRÉDITO', 1, 1)
SET IDENTITY_INSERT [dbo].[ConceptosContables] OFF
GO

SET IDENTITY_INSERT [dbo].[ResolucionesFacturaVenta] ON
INSERT INTO ResolucionesFacturaVenta (Id, IdEmpresa, NumeroInicial, NumeroFinal, NumeroActual, Resolucion, Orden, Activo, Prefijo, Tipo, FechaExpedicion, DuracionMeses)
VALUES (2, 1, 1, 99999999, 1, 'NUMERACIÓN INTERNA', 1, 1, '', 0, NULL, NULL)
INSERT INTO ResolucionesFacturaVenta (Id, IdEmpresa, NumeroInicial, NumeroFinal, NumeroActual, Resolucion, Orden, Activo, Prefijo, Tipo, FechaExpedicion, DuracionMeses)
VALUES (7, 1, 1, 99999999, 1, 'APARTADOS', 5, 1, 'APA', 2, NULL, NULL)
INSERT INTO ResolucionesFacturaVenta (Id, IdEmpresa, NumeroInicial, NumeroFinal, NumeroActual, Resolucion, Orden, Activo, Prefijo, Tipo, FechaExpedicion, DuracionMeses)
VALUES (8, 1, 1, 99999999, 1, 'OTROS', 8, 1, 'OTR', 3, NULL, NULL)
INSERT INTO ResolucionesFacturaVenta (Id, IdEmpresa, NumeroInicial, NumeroFinal, NumeroActual, Resolucion, Orden, Activo, Prefijo, Tipo, FechaExpedicion, DuracionMeses)
VALUES (101, 1, 1, 99999999, 1, 'COTIZACIONES', 4, 1, 'COT', 5, NULL, NULL)
INSERT INTO ResolucionesFacturaVenta (Id, IdEmpresa, NumeroInicial, NumeroFinal, NumeroActual, Resolucion, Orden, Activo, Prefijo, Tipo, FechaExpedicion, DuracionMeses)
VALUES (10103, 1, 990000000, 995000000, 990000000, '18760000001', 2, 1, 'SETP', 7, '20260101', 24)
INSERT INTO ResolucionesFacturaVenta (Id, IdEmpresa, NumeroInicial, NumeroFinal, NumeroActual, Resolucion, Orden, Activo, Prefijo, Tipo, FechaExpedicion, DuracionMeses)
VALUES (10104, 1, 1, 99999999, 1, 'BORRADORES', 9, 1, 'BOR', 8, NULL, NULL)
INSERT INTO ResolucionesFacturaVenta (Id, IdEmpresa, NumeroInicial, NumeroFinal, NumeroActual, Resolucion, Orden, Activo, Prefijo, Tipo, FechaExpedicion, DuracionMeses)
VALUES (100106, 1, 1, 99999999, 1, 'NÓMINA ELECTRÓNICA', 10, 1, 'NE', 9, NULL, NULL)
INSERT INTO ResolucionesFacturaVenta (Id, IdEmpresa, NumeroInicial, NumeroFinal, NumeroActual, Resolucion, Orden, Activo, Prefijo, Tipo, FechaExpedicion, DuracionMeses)
VALUES (101109, 1, 1, 99999999, 1, 'NOTA DE AJUSTE DE NÓMINA', 11, 1, 'NA', 10, NULL, NULL)
SET IDENTITY_INSERT [dbo].[ResolucionesFacturaVenta] OFF
GO

INSERT INTO Clientes (IdCiudad, IdEmpresa, IdTipoDocumentoIdentidad, NumeroDocumentoIdentidad, DigitoVerificacionDocumentoIdentidad,
  IdTipoContribuyente, Nombres, Apellidos, NombreComercial, IdRegimenIva, ReteRenta, ReteIca, ReteIva, Direccion, Telefono, Email, PorDefecto, Activo)
VALUES (149, 1, 2, '222222222222', NULL, 30001, 'CONSUMIDOR', 'FINAL', 'CONSUMIDOR FINAL', 67, 0, 0, 0, 'CALLE 1 # 1-01', '0000000', 'consumidor@example.com', 1, 1)
GO

INSERT INTO Empleados (IdEmpresa, IdTipoIdentidad, NumIdentidad, Nombres, ApellidoPrimero, ApellidoSegundo, IdCiudadCasa, DirCasa,
  EmailEmpresarial, TelCelular1, Activo)
VALUES (1, 2, '1000000001', 'ADMINISTRADOR', 'DEL', 'SISTEMA', 149, 'CALLE 1 # 1-01', 'admin@example.com', '3000000000', 1)
GO

SET IDENTITY_INSERT [dbo].[Perfiles] ON
INSERT INTO Perfiles (Id, Nombre, IdEmpresa) VALUES (1, 'SUPERADMINISTRADOR', 1)
INSERT INTO Perfiles (Id, Nombre, IdEmpresa) VALUES (2, 'ADMINISTRADOR', 1)
INSERT INTO Perfiles (Id, Nombre, IdEmpresa) VALUES (4, 'VENDEDOR', 1)
INSERT INTO Perfiles (Id, Nombre, IdEmpresa) VALUES (7, 'VENDEDOR EXTERNO', 1)
SET IDENTITY_INSERT [dbo].[Perfiles] OFF
GO

-- Primer usuario: admin / admin (la contraseña se compara tal cual en ConsultarUsuarios).
INSERT INTO Usuarios (IdEmpleado, Nombres, Apellidos, Email, Usuario, Contrasena, Activo, Propietario, IdUsuarioInserto)
VALUES (1, 'ADMINISTRADOR', 'DEL SISTEMA', 'admin@example.com', 'admin', 'admin', 1, 0, 1)
GO

INSERT INTO PerfilesXUsuario (IdUsuario, IdPerfil, IdUsuarioInserto) VALUES (1, 1, 1)
GO

-- El equipo que crea la base queda autorizado para facturar (el inicio de sesión busca el nombre del equipo).
INSERT INTO DispositivosFacturacion (NombreLogico, Serial, EstablecimientoComercial, UbicacionEnEstablecimientoComercial, IdUsuarioInserto)
VALUES (HOST_NAME(), NULL, 'PRINCIPAL', 'CAJA 1', 1)
GO
