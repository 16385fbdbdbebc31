/*
 * Keeps one shared set of user, company and configuration values, search criteria, list box
 * selections, detail tables and references to windows, all as public static fields that any code
 * in the process can read or write. Nearly every field starts at null or false. ReiniciarVariables
 * first calls Detener on RetencionBorradores and AgentePendientesAutomaticos, then puts each field
 * it lists back to null or false so the next load starts empty. Fields it leaves out, such as
 * AlcanceFacturador and the readonly VersionFacturador, keep their values through it.
 */
using FacturacionWindows.Services;
using System;
using System.Data;
using System.Windows.Forms;

namespace FacturacionWindows
{
    /// <summary>
    /// The class is not marked static, but every member is, so there is no per-instance state: each
    /// field exists once for the whole process, and a write from any form is seen by all the
    /// others.
    /// </summary>
    class VariablesGlobales
    {
        /// <summary>
        /// This is the only nullable int given a non-null start (1). ReiniciarVariables never
        /// assigns it, so it keeps whatever value it last had across a reset.
        /// </summary>
        public static int? AlcanceFacturador = 1;

        public static string NitEmpresa = null;

        /// <summary>
        /// Nullable ids use null for "no value". Reading .Value while one is null throws
        /// InvalidOperationException, so callers check HasValue or use GetValueOrDefault,
        /// especially after ReiniciarVariables has nulled them.
        /// </summary>
        public static int? IdUsuario = null;
        /// <summary>
        /// Being static readonly, this is assigned once from VersionAplicacion.Visible when the
        /// class is first initialized. No code can reassign it later, including ReiniciarVariables.
        /// </summary>
        public static readonly string VersionFacturador = VersionAplicacion.Visible;
        public static string Usuario = null;
        public static string NombreCompleto = null;
        public static int? IdEmpresa = null;
        public static int? IdTipoBusquedaProducto = null;
        public static int? IdEmpleado = null;
        public static string NombreComercialEmpresa = null;
        public static string NombreCompletoEmpleado = null;
        public static int? IdClienteNube = null;
        public static int? IdCiudadCasaLogueado = null;
        public static int? IdCiudadEmpresa = null;
        /// <summary>
        /// A plain bool, so it can never be null. False is both its start and the value
        /// ReiniciarVariables gives it.
        /// </summary>
        public static bool Propietario = false;
        public static int? IdFiltroReporte = null;
        public static int? IdResolucionUsadaFacturaVenta = null;
        public static int? IdEmpresaPerfil = null;
        /// <summary>
        /// Only the reference is stored. Setting it to null in a reset drops this field's hold on
        /// the table but does not clear its rows or dispose it.
        /// </summary>
        public static DataTable Perfiles = null;
        public static int? IdPerfil = null;
        public static string NombrePerfil = null;
        public static int? IdRegimenTributarioEmpresa = null;
        public static int? IdDispositivoFacturacion = null;
        public static int? IdTipoBusquedaProductoPor = null;
        public static string MensajeFacturaVenta = null;
        public static int? ParSinStock = null;
        public static int? VigenciaApartados = null;
        public static int? VigenciaCotizacion = null;
        public static int? DiasAvisoApartados = null;
        public static int? VigenciaVales = null;
        public static int? DiasAvisoFVCredito = null;
        public static int? TipoNegocio = null;
        public static int? IdTipoAgregarProducto = null;
        public static int? NumDataSetsFacturaVenta = null;
        public static int? DevuelveDinero = null;
        public static int? TipoBusquedaClientePor = null;
        public static string InicialesCliente = null;
        /// <summary>
        /// ReiniciarVariables nulls both connection strings, so any data access after a reset needs
        /// them assigned again first.
        /// </summary>
        public static string ConnectionStringWindows = null;
        public static string ConnectionStringWindowsRemoto = null;
        /// <summary>
        /// These rates and the base stay null until set. Arithmetic on a null decimal? yields null
        /// instead of throwing, so a missing rate produces a null result, not zero. For example,
        /// 100m * PorcentajeReteIva gives null while it is unset.
        /// </summary>
        public static decimal? PorcentajeReteRenta = null;
        public static decimal? PorcentajeReteIva = null;
        public static decimal? PorcentajeReteIca = null;
        public static decimal? BaseRetenciones = null;
        public static string ResolucionesNoCxC = null;
        /// <summary>
        /// These flags have three states. Both a test written as == true and GetValueOrDefault()
        /// make null behave like false, while .Value throws on null.
        /// </summary>
        public static bool? ResAutomatica = null;
        public static bool? MensajeFacturaGuardada = null;
        public static bool? MensajeCopiaFactura = null;
        public static int? TipoItemFacturaVentaDefecto = null;
        public static int? TipoAgregarServicio = null;
        public static decimal? IvaGeneral = null;
        public static int? CantidadProductos = null;
        public static string OrdenarProductosPor = null;
        public static bool? EditarRetenciones = null;
        public static bool? ModificarFechaFacturaVenta = null;
        public static bool? GuardarResolucion = null;
        public static bool? ImpresionRemota = null;
        public static bool? OcultarPreciosCompraVendedor = null;
        /// <summary>
        /// There is no initializer here, but a static bool? starts as null anyway, the same as its
        /// neighbours.
        /// </summary>
        public static bool? CajaVendedores;
        public static int? FormaPago = null;
        public static bool? IInterna = null;
        public static bool? PreguntaVendedor;
        public static int? ReenviarFE = null;
        public static string IdentificadorEmpresa = null;
        public static string UsuarioEmpresa = null;
        public static string AutorizacionEmpresa = null;
        public static string idArea = null;
        public static string TipoEmisor = null;
        public static string DigitoVerificadorEmisor = null;
        public static string NomComerEmisor = null;
        public static string RSocApeEmisor = null;
        public static string IdDUNS = null;
        public static string ApartadoPostal = null;
        public static string Direccion = null;
        public static string Area = null;
        public static string Ciudad = null;
        public static string Departamento = null;
        public static string CodigoDepartamento = null;
        public static string CodigoRespEmisor = null;
        public static string AmbienteFE = null;
        public static string LogoBase64 = null;
        public static string PrefijoNC = null;
        public static string PrefijoND = null;
        public static string MailContacto = null;
        public static string TokenSoenac = null;
        public static string ProveedorFE = null;
        public static decimal? TopePos = null;
        public static bool TieneActualizaciones2026 = false;
        public static bool PermitirSoloGuardar = false;
        public static string IdSoftwareFE = null;
        public static string PinSoftwareFE = null;
        public static string IdSoftwarePOSE = null;
        public static string PinSoftwarePOSE = null;

        //búsqueda facturas de venta
        public static string BFVNumero = null;
        /// <summary>
        /// Search criteria live in static storage. A value written by one search window outlives
        /// that window and stays until it is overwritten or ReiniciarVariables clears it.
        /// </summary>
        public static DateTime? BFVFechaInicial = null;
        public static DateTime? BFVFechaFinal = null;
        public static int? BFVIdCliente = null;
        public static int? BFVIdFormaPago = null;
        public static int? BFVIdEmpleadoElaboro = null;
        /// <summary>
        /// This holds the list box's SelectedIndexCollection, which contains positions in the list
        /// rather than the items themselves. The positions only point at the same items while the
        /// list keeps the same contents in the same order.
        /// </summary>
        public static ListBox.SelectedIndexCollection BFVSICResoluciones = null;
        /// <summary>
        /// Lower and upper bounds are separate nullables, so either end of the range can be unset
        /// on its own. Nothing here checks that the first is not above the second.
        /// </summary>
        public static decimal? BFVTotalInicial = null;
        public static decimal? BFVTotalFinal = null;
        /// <summary>
        /// A bool? here can be null, true or false. Null is a distinct third value, not the same as
        /// false.
        /// </summary>
        public static bool? BFVEstadoDian = null;
        /// <summary>
        /// A plain bool, unlike the nullable criteria above. It can only be true or false and
        /// returns to false on a reset.
        /// </summary>
        public static bool BFVVerCuentas = false;

        //búsqueda de facturas de compra
        public static string BFCNumero = null;
        public static DateTime? BFCFechaInicial = null;
        public static DateTime? BFCFechaFinal = null;
        /// <summary>
        /// The due-date range is a second, independent pair of bounds beside the issue-date pair
        /// above, so either pair can be set without the other.
        /// </summary>
        public static DateTime? BFCFechaInicialVencimiento = null;
        public static DateTime? BFCFechaFinalVencimiento = null;
        public static int? BFCIdProveedor = null;
        public static int? BFCIdFormaPago = null;
        public static string BFCCodigoProducto = null;
        public static string BFCReferenciaProducto = null;

        //búsqueda de vales
        public static string BVNumero = null;
        public static DateTime? BVFechaInicial = null;
        public static DateTime? BVFechaFinal = null;
        public static DateTime? BVFechaInicialVencimiento = null;
        public static DateTime? BVFechaFinalVencimiento = null;
        public static int? BVIdCliente = null;
        public static decimal? BVValorInicial = null;
        public static decimal? BVValorFinal = null;

        //búsqueda de notas de crédito
        public static int? BNCIdCliente = null;
        public static string BNCNumero = null;
        public static int? BNCIdFactura = null;
        public static int? BNCIdEmpleadoElaboro = null;
        public static DateTime? BNCFechaInicial = null;
        public static DateTime? BNCFechaFinal = null;
        public static decimal? BNCTotalInicial = null;
        public static decimal? BNCTotalFinal = null;

        //búsqueda de clientes
        public static string BCNumeroDocumentoIdentidadCompleto = null;
        public static string BCNombresApellidosNombreComercialRazonSocial = null;
        /// <summary>
        /// Null is a third state beside true and false, so a reader comparing with == false does
        /// not match an unset value.
        /// </summary>
        public static bool? BCActivo = null;

        //búsqueda de empleados
        public static string BENombreCompleto = null;
        public static string BENumIdentidad = null;
        public static bool? BEActivo = null;

        //búsqueda de proveedores
        public static string BProvNumIdentidad = null;
        public static string BProvNombreComercial = null;
        public static bool? BProvActivo = null;

        //búsqueda de ciudades
        public static string BCiuMpio = null;

        //búsqueda de centros de costo
        public static string BCCNombre = null;

        //búsqueda de productos
        public static string BPCodigoProductoHerramienta = null;
        public static string BPReferencia = null;
        public static string BPProductoHerramienta = null;
        public static int? BPIdFamiliaProducto = null;
        public static int? BPIdMarca = null;
        public static bool? BPActivo = null;

        //reportes
        public static ListBox.SelectedIndexCollection RCSIIdResolucionesFacturasVenta = null;
        public static ListBox.SelectedIndexCollection RCSIIdResolucionesFacturasCompra = null;
        public static ListBox.SelectedIndexCollection RCSIIdUsuarios = null;
        public static DateTime? RCFechaInicial = null;
        public static DateTime? RCFechaFinal = null;

        //reporte de adicionales
        public static DateTime? RBAFecha = null;

        //Adicionales Quavovel
        public static int? AdiQuavovelIdCliente = null;

        //Nominas electrónicas
        public static int? BNEIdEmpleado = null;
        public static string BNENumero = null;
        /// <summary>
        /// Year and month are plain nullable ints with no range check here, so any int value can be
        /// stored, for example a month of 13.
        /// </summary>
        public static int? BNEAnho = null;
        public static int? BNEMes = null;

        //Documentos soporte
        public static int? BDSIdProveedor = null;
        public static string BDSNumero = null;
        public static DateTime? BDSFechaInicial = null;
        public static DateTime? BDSFechaFinal = null;
        /// <summary>
        /// Stores the same kind of positional selection as the other list box collections, tied to
        /// the order of the list it was taken from.
        /// </summary>
        public static ListBox.SelectedIndexCollection BDSResoluciones = null;

        //Búsqueda de comprobantes de egreso
        public static string BCENumero = null;
        public static DateTime? BCEFechaInicial = null;
        public static DateTime? BCEFechaFinal = null;
        public static decimal? BCETotalInicial = null;
        public static decimal? BCETotalFinal = null;
        /// <summary>
        /// The payee type and payee id are independent nullables. Nothing in this class keeps them
        /// consistent when one changes without the other.
        /// </summary>
        public static int? BCEIdTipoPagadoA = null;
        public static int? BCEIdPagadoA = null;
        public static string BCENumIdentidadOtro = null;
        public static string BCEPagadoAOtro = null;
        public static int? BCEIdFacturasCompra = null;
        public static int? BCEIdFacturasVenta = null;
        public static int? BCEIdNotasCredito = null;
        public static ListBox.SelectedIndexCollection BCEIdConceptosContables = null;

        //apartados
        public static int? IdApa;



        /// <summary>
        /// Three separate ids that nothing here makes mutually exclusive. More than one can be set
        /// at the same time, and each stays set until cleared.
        /// </summary>
        public static int? IdFacturasVentaModificar = null;
        public static int? IdFacturasVentaReutilizar = null;
        public static int? IdFacturasVentaReenviar = null;
        /// <summary>
        /// These reference and nullable fields also lack initializers and so start at null.
        /// </summary>
        public static string NumApa;
        public static string Ori;
        public static string Ori2;
        public static bool? OriBuscarFacturaVenta;
        public static string ReporteAImprimir;

        //listas de precios
        public static int? IdTipoItemListasPrecios = null;
        public static int? IdProductoServicioListasPrecios = null;

        //cambiar factura de venta o nota de crédito a la de al lado
        public static int? IdFacturaVentaNC = null;

        //historial de facturas del cliente
        public static int? IdClienteHistorial = null;

        //se usa en HistorialPreciosCinco
        public static decimal? decCantidadListasPrecios = null;


        //se usa para impresión remota
        public static DataTable FacturasVentaDetalle = null;
        public static DataTable FacturasVentaDetalleInicial = null;
        public static DataTable DocumentosSoporteDetalle = null;

        //buscar items
        public static bool? ValesCliente = false;
        public static bool? Productos = false;
        public static bool? Servicios = false;
        public static bool? Clientes = false;
        public static bool? Ciudades = false;
        public static bool? FacturasVenta = false;
        public static bool? Vales = false;
        public static bool? NotasCredito = false;
        public static bool? NominasElectronicas = false;
        public static bool? ComprobantesEgreso = false;
        /// <summary>
        /// The remaining six are plain bools, so a reset puts them back to false, which matches
        /// their start.
        /// </summary>
        public static bool BusquedaProveedores = false;
        public static bool BusquedaFacturasCompra = false;
        public static bool BusquedaConceptosContables = false;
        public static bool BusquedaEmpleados = false;
        public static bool ReportarCaja = false;
        public static bool ReportarBalance = false;

        public static int? IdMarcaMoto = null;

        /// <summary>
        /// Each field holds at most one window reference. Assigning null in ReiniciarVariables only
        /// forgets the reference; it does not close or dispose a window that is still open.
        /// </summary>
        public static Form FormBuscarCE = null;
        public static Form FormBuscarDocumentosSoporte = null;
        public static Form FormBuscarFacturasCompra = null;
        public static Form FormBuscarFacturasVenta = null;
        public static Form FormBuscarNotasCredito = null;
        public static Form FormBuscarVales = null;
        public static Form FormIngresarFacturaVenta = null;
        public static Form FormIngresarCliente = null;
        public static Form FormIngresarClienteQuavovel = null;
        public static Form FormIngresarCI = null;
        public static Form FormIngresarCE = null;
        public static Form FormIngresarNC = null;
        public static Form FormIngresarVales = null;
        public static Form FormIngresarNomina = null;
        public static Form FormIngresarDocumentoSoporte = null;
        public static Form FormBuscarNominasElectronicas = null;
        public static Form FormReportarTotalesVentas = null;

        public static int? Envio_IdEmpleado = null;

        /// <summary>
        /// Works in two phases: it first calls Detener on the two helpers, then overwrites the
        /// listed fields one by one in source order. The method returns nothing and reports nothing
        /// on failure.
        /// </summary>
        public static void ReiniciarVariables()
        {
            //para reiniciar la empresa después de un restablecer o una restauración
            RetencionBorradores.Detener();
            // Both Detener calls run before any field is cleared. If either throws, the method
            // exits there and every field below keeps its old value.
            AgentePendientesAutomaticos.Detener();

            // Every assignment from here on sets the field to null, or to false for a plain bool,
            // which is the declared start for almost all of them.
            IdUsuario = null;
            Usuario = null;
            NombreCompleto = null;
            IdEmpresa = null;
            IdTipoBusquedaProducto = null;
            IdEmpleado = null;
            NombreComercialEmpresa = null;
            NombreCompletoEmpleado = null;
            IdClienteNube = null;
            IdCiudadCasaLogueado = null;
            IdCiudadEmpresa = null;
            // A non-nullable bool, so false is used instead of null.
            Propietario = false;
            IdFiltroReporte = null;
            IdResolucionUsadaFacturaVenta = null;
            IdEmpresaPerfil = null;
            Perfiles = null;
            IdPerfil = null;
            NombrePerfil = null;
            IdRegimenTributarioEmpresa = null;
            IdDispositivoFacturacion = null;
            IdTipoBusquedaProductoPor = null;
            MensajeFacturaVenta = null;
            ParSinStock = null;
            VigenciaApartados = null;
            VigenciaCotizacion = null;
            DiasAvisoApartados = null;
            VigenciaVales = null;
            DiasAvisoFVCredito = null;
            TipoNegocio = null;
            IdTipoAgregarProducto = null;
            NumDataSetsFacturaVenta = null;
            DevuelveDinero = null;
            TipoBusquedaClientePor = null;
            InicialesCliente = null;
            // Once these are null, any code that builds a data connection from them has no
            // connection string until one is assigned again.
            ConnectionStringWindows = null;
            ConnectionStringWindowsRemoto = null;
            PorcentajeReteRenta = null;
            PorcentajeReteIva = null;
            PorcentajeReteIca = null;
            BaseRetenciones = null;
            ResolucionesNoCxC = null;
            ResAutomatica = null;
            MensajeFacturaGuardada = null;
            MensajeCopiaFactura = null;
            TipoItemFacturaVentaDefecto = null;
            TipoAgregarServicio = null;
            IvaGeneral = null;
            CantidadProductos = null;
            OrdenarProductosPor = null;
            EditarRetenciones = null;
            ModificarFechaFacturaVenta = null;
            GuardarResolucion = null;
            ImpresionRemota = null;
            OcultarPreciosCompraVendedor = null;
            CajaVendedores = null;
            FormaPago = null;
            IInterna = null;
            PreguntaVendedor = null;

            ReenviarFE = null;
            IdentificadorEmpresa = null;
            UsuarioEmpresa = null;
            AutorizacionEmpresa = null;
            idArea = null;
            TipoEmisor = null;
            DigitoVerificadorEmisor = null;
            NomComerEmisor = null;
            RSocApeEmisor = null;
            IdDUNS = null;
            ApartadoPostal = null;
            Direccion = null;
            Area = null;
            Ciudad = null;
            Departamento = null;
            CodigoDepartamento = null;
            CodigoRespEmisor = null;
            AmbienteFE = null;
            LogoBase64 = null;
            PrefijoNC = null;
            PrefijoND = null;
            MailContacto = null;
            TokenSoenac = null;
            ProveedorFE = null;
            TopePos = null;
            IdSoftwareFE = null;
            PinSoftwareFE = null;
            IdSoftwarePOSE = null;
            PinSoftwarePOSE = null;

            //Búsqueda de facturas de venta
            BFVNumero = null;
            BFVFechaInicial = null;
            BFVFechaFinal = null;
            BFVIdCliente = null;
            BFVIdFormaPago = null;
            BFVIdEmpleadoElaboro = null;
            // Nulling this only drops the stored reference; the list box that owns the collection
            // keeps its own selection.
            BFVSICResoluciones = null;
            BFVTotalInicial = null;
            BFVTotalFinal = null;
            BFVEstadoDian = null;
            // A plain bool, so it goes back to false rather than null.
            BFVVerCuentas = false;

            //Búsqueda de facturasc de compra
            BFCNumero = null;
            BFCFechaInicial = null;
            BFCFechaFinal = null;
            BFCFechaInicialVencimiento = null;
            BFCFechaFinalVencimiento = null;
            BFCIdProveedor = null;
            BFCIdFormaPago = null;
            BFCCodigoProducto = null;
            BFCReferenciaProducto = null;

            //Búsqueda de Vales
            BVNumero = null;
            BVFechaInicial = null;
            BVFechaFinal = null;
            BVFechaInicialVencimiento = null;
            BVFechaFinalVencimiento = null;
            BVIdCliente = null;
            BVValorInicial = null;
            BVValorFinal = null;

            //Búsqueda de Nota Crédito
            BNCIdCliente = null;
            BNCNumero = null;
            BNCIdFactura = null;
            BNCIdEmpleadoElaboro = null;
            BNCFechaInicial = null;
            BNCFechaFinal = null;
            BNCTotalInicial = null;
            BNCTotalFinal = null;

            //Búsqueda de clientes
            BCNumeroDocumentoIdentidadCompleto = null;
            BCNombresApellidosNombreComercialRazonSocial = null;
            BCActivo = null;

            //búsqueda de empleados
            BENombreCompleto = null;
            BENumIdentidad = null;
            BEActivo = null;

            //búsqueda de proveedores
            BProvNumIdentidad = null;
            BProvNombreComercial = null;
            BProvActivo = null;

            //búsqueda de ciudades
            BCiuMpio = null;

            //búsqueda de centros de costo
            BCCNombre = null;

            //búsqueda de productos
            BPCodigoProductoHerramienta = null;
            BPReferencia = null;
            BPProductoHerramienta = null;
            BPIdFamiliaProducto = null;
            BPIdMarca = null;
            BPActivo = null;

            //Reportes
            RCSIIdResolucionesFacturasVenta = null;
            RCSIIdResolucionesFacturasCompra = null;
            RCSIIdUsuarios = null;
            RCFechaInicial = null;
            RCFechaFinal = null;

            //reportes de adicionales
            RBAFecha = null;

            //Adicionales Quavovel
            AdiQuavovelIdCliente = null;

            //Nominas electrónicas
            BNEIdEmpleado = null;
            BNENumero = null;
            BNEAnho = null;
            BNEMes = null;

            //Búsqueda de comprobantes de egreso
            BCENumero = null;
            BCEFechaInicial = null;
            BCEFechaFinal = null;
            BCETotalInicial = null;
            BCETotalFinal = null;
            BCEIdTipoPagadoA = null;
            BCEIdPagadoA = null;
            BCENumIdentidadOtro = null;
            BCEPagadoAOtro = null;
            BCEIdFacturasCompra = null;
            BCEIdFacturasVenta = null;
            BCEIdNotasCredito = null;
            BCEIdConceptosContables = null;

            //Apartados en facturación de venta
            IdApa = null;

            IdFacturasVentaModificar = null;
            IdFacturasVentaReutilizar = null;
            IdFacturasVentaReenviar = null;
            NumApa = null;
            Ori = null;
            Ori2 = null;
            OriBuscarFacturaVenta = null;
            ReporteAImprimir = null;

            //listas de precios
            IdTipoItemListasPrecios = null;
            IdProductoServicioListasPrecios = null;

            //cambiar factura de venta o nota de crédito a la de al lado
            IdFacturaVentaNC = null;

            //historial de facturas del cliente
            IdClienteHistorial = null;

            //se usa en HistorialPreciosCinco
            decCantidadListasPrecios = null;

            //se usa para impresión remota
            FacturasVentaDetalle = null;
            FacturasVentaDetalleInicial = null;
            DocumentosSoporteDetalle = null;

            //Buscar Items
            ValesCliente = null;
            Productos = null;
            Servicios = null;
            Clientes = null;
            Ciudades = null;
            FacturasVenta = null;
            Vales = null;
            NotasCredito = null;
            NominasElectronicas = null;
            ComprobantesEgreso = null;
            // These six are plain bools, so they return to false.
            BusquedaProveedores = false;
            BusquedaFacturasCompra = false;
            BusquedaConceptosContables = false;
            BusquedaEmpleados = false;
            ReportarCaja = false;
            ReportarBalance = false;

            IdMarcaMoto = null;

            // Only the references are cleared here; any window still on screen remains open and is
            // no longer reachable through these fields.
            FormBuscarCE = null;
            FormBuscarFacturasCompra = null;
            FormBuscarFacturasVenta = null;
            FormBuscarNotasCredito = null;
            FormBuscarVales = null;
            FormIngresarFacturaVenta = null;
            FormIngresarCliente = null;
            FormIngresarClienteQuavovel = null;
            FormIngresarCI = null;
            FormIngresarCE = null;
            FormIngresarNC = null;
            FormIngresarVales = null;
            FormIngresarNomina = null;
            FormIngresarDocumentoSoporte = null;
            FormBuscarNominasElectronicas = null;
            FormReportarTotalesVentas = null;

            // This is the last field cleared. After it, every field listed in this method is back
            // at null or false.
            Envio_IdEmpleado = null;
        }


    }
}
