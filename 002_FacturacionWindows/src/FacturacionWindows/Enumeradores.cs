/*
 * Holds the fixed codes the rest of the program compares against: nested enums plus two static
 * classes of string codes, all reached through Enumeradores, which has no members besides these
 * nested types. Many ideas appear more than once under separate numberings. Examples are a plain
 * set with small numbers, a set suffixed _FE, a set suffixed NE in the 50000 range, and
 * ValoresXTabla. A value only means something within its own type, and a cast between two
 * same-named enums keeps the number but not the member. Enums with no member equal to zero default
 * to an unnamed value.
 */
namespace FacturacionWindows
{
    public class Enumeradores
    {
        /// <summary>
        /// Public static string fields rather than an enum, so callers compare text such as "O-13"
        /// directly; NoAplica is "ZZ", the only value not in the O-nn pattern.
        /// </summary>
        public static class ResponsabilidadesFiscales_FE
        {
            public static string GranContribuyente = "O-13";
            public static string Autorretenedor = "O-15";
            public static string AgenteRetencionIVA = "O-23";
            public static string RegimenSimpleTributacion = "O-47";
            public static string NoAplica = "ZZ";
        }

        /// <summary>
        /// Holds one text code, so a comparison is by string: "00" does not equal "0" or the number
        /// 0.
        /// </summary>
        public static class StatusCodeNE
        {
            public static string EnvioAceptadoSatisfactoriamente = "00";
        }

        /// <summary>
        /// Ninguno is -1, apart from the real values 30 and 32; default(AcusesReciboElectronicos)
        /// is 0, which is none of the three names.
        /// </summary>
        public enum AcusesReciboElectronicos
        {
            Ninguno = -1,
            ReciboFactura = 30,
            ReciboMercancia = 32
        }

        /// <summary>
        /// Numbered the opposite way from AmbientesFE: here Produccion is 1 and Pruebas 2, there
        /// PRUEBAS is 1 and PRODUCCION 2, so (AmbientesFE)AmbienteNE.Produccion yields PRUEBAS.
        /// </summary>
        public enum AmbienteNE
        {
            Produccion = 1,
            Pruebas = 2,
        }

        public enum AmbientesFE
        {
            PRUEBAS = 1,
            PRODUCCION = 2
        }

        public enum QuavovelPlantillasMail
        {
            BienvenidaClienteRegistrado = 2,
            RestaurarContrasena = 3
        }
        /// <summary>
        /// Only two cities are named; any other city id cast to this type is still a valid value,
        /// and ToString returns its digits, e.g. "150".
        /// </summary>
        public enum Ciudades
        {
            Bogota = 149,
            Fusagasuga = 485,
        }
        public enum Clientes
        {
            ConsumidorFinal = 1,
        }
        public enum ConceptosContables
        {
            PagoAProveedores = 3,
            ValoresAnterioresClasificacionCE = 4,
            DevolucionesNotasCredito = 5,
        }
        /// <summary>
        /// The POSE members are separate numbers, 16 and 17, not combinations of 1 and 2.
        /// </summary>
        public enum Correction_Concepts_NotasCredito
        {
            DevolucionParcial = 1,
            Anulacion = 2,
            DevolucionParcialPOSE = 16,
            AnulacionPOSE = 17,
        }
        /// <summary>
        /// Declared out of numeric order, e.g. CuentasPorPagar 1335 before Caja 599, so code must
        /// use the names rather than assume an ordering.
        /// </summary>
        public enum CuentasPuc
        {
            CuentasPorPagar = 1335,
            Caja = 599,
            Bancos = 603,
            CajaGeneral = 600,
            BancosNacionales = 604,
            Gastos_OperacionalesDeAdministracion_Diversos_Otros = 2405,
            Gastos = 2952,
            Pasivo_Proveedores_Nacionales = 1330   //ahora pasivo de proveedores
        }
        /// <summary>
        /// Ninguno is -1, so an unset value (0) is not Ninguno but an unnamed value.
        /// </summary>
        public enum DS_TipoBasadoEn
        {
            Ninguno = -1,
            Compras = 1,
            Gastos = 2,
        }
        /// <summary>
        /// Two explicit states instead of a bool; 0 matches neither Si nor No.
        /// </summary>
        public enum DevuelveDinero
        {
            Si = 1,
            No = 2,
        }
        /// <summary>
        /// RALNEFEN and EMPRESA keep the same names in Usuarios but with different numbers.
        /// </summary>
        public enum Empleados
        {
            RALNEFEN = 10,
            EMPRESA = 11,
        }
        public enum EstadosCliente
        {
            Todos = 0,
            Activo = 1,
            Inactivo = 2
        }
        /// <summary>
        /// Starts at 21, so casting 0 or a small number gives an unnamed value.
        /// </summary>
        public enum EstadosHerramientas
        {
            Bueno = 21,
            Dañado = 22,
            Perdido = 23
        }
        public enum EstadosProveedor
        {
            Todos = 0,
            Activo = 1,
            Inactivo = 2
        }
        /// <summary>
        /// Todas is -1 beside the real forms 1 to 4; Contado is 1 here but 50005 in FormasPagoNE,
        /// so the two types are not interchangeable by cast.
        /// </summary>
        public enum FormasPago
        {
            Todas = -1,
            Contado = 1,
            Credito = 2,
            Apartados = 3,
            Preguntar = 4
        }
        /// <summary>
        /// The NE-suffixed enums (FormasPagoNE, MediosPagoNE, PeriodosPagoNE, SubTiposTrabajadorNE,
        /// TiposCuentaBancoNE, TiposTrabajadorNE) share one range from 50004 to 50113, and no two
        /// of them reuse a number.
        /// </summary>
        public enum FormasPagoNE
        {
            Contado = 50005
        }
        /// <summary>
        /// Sequential ids 1 to 33 with no gaps; the next free value is 34.
        /// </summary>
        public enum InicialesClientes
        {
            LanmeLor = 1,
            GV = 2,
            IxveNo = 3,
            Quavovel = 4,
            ValreNo = 5,
            NorsaRo = 6,
            ObroNex = 7,
            PeltaVo = 8,
            CymeRel = 9,
            Branerio = 10,
            CybeVan = 11,
            JallaRio = 12,
            CyteVan = 13,
            Exito = 14,
            SolraVex = 15,
            ZaltaNixCartago = 16,
            ZaltaNixChinchina = 17,
            ZentaRioPereiraCentro = 18,
            ZaltaNixManizales = 19,
            ZaltaNixCuba = 20,
            QuabeTia = 21,
            Diosa = 22,
            TalriVik = 23,
            TortaRel = 24,
            ObmeNia = 25,
            MelvaNo = 26,
            QualaVan = 27,
            BrariBex = 28,
            CylaRa = 29,
            RalraNex = 30,
            Albo = 31,
            CyteRex = 32,
            Ixnetix = 33,
        }
        /// <summary>
        /// Payment means exist under three numberings: Efectivo is 3 here, 50004 as
        /// MediosPagoNE.EFECTIVO and 10 in TiposMediosPago_FE.
        /// </summary>
        public enum MediosPago
        {
            Credito = 1,
            Debito = 2,
            Efectivo = 3
        }
        public enum MediosPagoNE
        {
            EFECTIVO=50004,
            NEQUI_DAVIPLATA_ETC=50110,
            CHEQUE=50111,
            CONSIGNACION=50112
        }
        /// <summary>
        /// Uses the numbers 1 to 3 like SubTiposMovimientos, but 1 is PuntoVenta here, Proyecto
        /// there and Salida in TiposMovimientosKardex.
        /// </summary>
        public enum OriDesMovProductos
        {
            PuntoVenta = 1,
            Bodega = 2,
            Inicial = 3,
        }
        /// <summary>
        /// Numbers are not contiguous: after 74 they jump to blocks starting at 1072, 2072, 3078,
        /// 4084 and 5095, and 4091 and 4092 are unused, so a new page needs an explicitly chosen
        /// unused number.
        /// </summary>
        public enum Paginas
        {
            ClientesNube = 1,
            IngresarPerfil = 2,
            Perfiles = 3,
            ModificarPerfil = 4,
            IngresarClienteNube = 5,
            ModificarClienteNube = 6,
            Empresas = 7,
            IngresarEmpresa = 8,
            ModificarEmpresa = 9,
            Empleados = 10,
            IngresarEmpleado = 11,
            ModificarEmpleado = 12,
            ContratosEmpleado = 13,
            IngresarContratosEmpleado = 14,
            ModificarContratosEmpleado = 15,
            IngresarUsuario = 16,
            Usuarios = 17,
            ModificarUsuario = 18,
            IngresarLicenciasIncapDiasNr = 19,
            ModificarLicenciasIncapDiasNr = 20,
            CE = 21,
            IngresarCE = 22,
            CuentasPuc = 23,
            Clientes = 24,
            IngresarCliente = 25,
            Proyectos = 26,
            IngresarProyecto = 27,
            Bodegas = 28,
            IngresarBodega = 29,
            ModificarBodega = 30,
            Proveedores = 31,
            IngresarProveedor = 32,
            ModificarProveedor = 33,
            Herramientas = 34,
            IngresarHerramienta = 35,
            ModificarHerramienta = 36,
            IngresarContactoCliente = 37,
            ContactosCliente = 38,
            ModificarContactoCliente = 39,
            ModificarCliente = 40,
            ContactosProveedor = 41,
            IngresarContactoProveedor = 42,
            ModificarContactoProveedor = 43,
            Movimientos = 44,
            IngresarMovimiento = 45,
            ModificarMovimiento = 46,
            FacturasCompra = 47,
            Listados = 48,
            Productos = 49,
            IngresarProducto = 50,
            ModificarProducto = 51,
            IngresarFacturaCompra = 52,
            ModificarCE = 53,
            CI = 54,
            IngresarCI = 55,
            ModificarCI = 56,
            ImprimirMovimientos = 57,
            ModificarFacturaCompra = 58,
            Cotizaciones = 59,
            IngresarCotizacion = 60,
            ModificarCotizacion = 61,
            Kardex = 62,
            IngresarFacturaVenta = 63,
            ModificarFacturaVenta = 64,
            FacturasVenta = 65,
            AjusteInventario = 66,
            ReporteInventario = 67,
            Caja = 68,
            Home = 69,
            Contrasena = 70,
            ReporteIva = 71,
            NotasDebito = 72, //pag ppal nota debito
            NotasCredito = 73, //pag ppal nota credito
            IngresarNotaDebito = 74,
            ModificarNotaDebito = 1072,
            IngresarNotaCredito = 1073,
            ModificarNotaCredito = 1074,
            Servicios = 2072,
            ModificarProyecto = 2073,
            IngresarCuentaPuc = 2074,
            ModificarCuentaPuc = 2075,
            IngresarServicio = 2076,
            ModificarServicio = 2077,
            PuntosVenta = 3078,
            IngresarPuntoVenta = 3079,
            ModificarPuntoVenta = 3080,
            MovimientosProductos = 3081,
            IngresarMovProductos = 3082,
            ModificarMovProdcutos = 3083,
            VentasProductos = 3084,
            ListasPrecios = 4084,
            IngresarListasPrecios = 4085,
            ModificarListasPrecios = 4086,
            Exogena = 4087,
            Rutas = 4088,
            IngresarRutas = 4089,
            ModificarRutas = 4090,
            Vales = 4093,
            ConceptosContables = 4094,
            ModificarMoto = 5095,
            IngresarMoto = 5096
        }
        /// <summary>
        /// Only 1, 2, 4 and 7 are named; a profile id of 3, 5 or 6 casts without error but
        /// Enum.IsDefined returns false for it.
        /// </summary>
        public enum Perfiles
        {
            SUPERADMINISTRADOR = 1,
            ADMINISTRADOR = 2,
            VENDEDOR = 4,
            VENDEDOR_EXTERNO = 7
        }
        public enum PeriodosPagoNE
        {
            Mensual = 50007
        }
        public enum ProveedorFE
        {
            DBNET = 1,
            SOENAC = 2,
        }
        /// <summary>
        /// SI is 1 and NO is 2, so an unset 0 is neither.
        /// </summary>
        public enum ReenviarFE
        {
            SI = 1,
            NO = 2,
        }

        /// <summary>
        /// Not interchangeable with TiposRegimen_FE, whose values are 48 and 49.
        /// </summary>
        public enum RegimenesIva
        {
            NoResponsableIva = 67,
            ResponsableIva = 68
        }
        public enum ResolucionesFacturasCompra
        {
            Compras1 = 1,
            Compras2 = 2
        }
        /// <summary>
        /// Same member names as TiposResolucionesFacturasVenta but different numbers: Interna is 2
        /// here and 0 there, so (TiposResolucionesFacturasVenta)ResolucionesFacturasVenta.Interna
        /// yields Apartados.
        /// </summary>
        public enum ResolucionesFacturasVenta
        {
            Interna = 2,
            DIANInicial = 6,
            Apartados = 7,
            Otros = 8,
            POSInicial = 100,
            Cotizaciones = 101,
            Manual = 1101,
            ElectronicaInicial = 10103,
            Borrador = 10104,
            Nomina=100106,
            NotaAjusteNomina=101109,
            NotaCreditoDocumentoSoporte=102000,
        }
        /// <summary>
        /// Two explicit states instead of a bool; 0 matches neither.
        /// </summary>
        public enum SinStock
        {
            PermiteSinStock = 1,
            NoPermiteSinStock = 2
        }
        public enum SubTiposMovimientos
        {
            Proyecto = 1,
            Bodega = 2,
            Inicial = 3,
        }
        public enum SubTiposTrabajadorNE
        {
            NoAplica=50008,
        }

        public enum TipoAgregarProducto
        {
            Normal = 1,
            UnPistolazo = 2,
            CambiarCantidad = 3
        }
        public enum TipoAgregarServicio
        {
            Normal = 1,
            NoCambiarCantidad = 2,
            NoCambiarCantidadSiFechaTrue = 3,
        }
        public enum TipoBusquedaClientePor
        {
            NumIdentidad = 1,
            NombreComercial = 2
        }
        public enum TipoBusquedaProductoPor
        {
            CodigoProducto = 1,
            NombreProducto = 2,
            ReferenciaProducto = 3
        }
        /// <summary>
        /// Member names keep their lowercase prefixes, and ToString returns them as written, e.g.
        /// "txtCodigoProductoServicio".
        /// </summary>
        public enum TipoBusquedaProductoVenta
        {
            imbBuscarProductoServicio = 1,
            txtCodigoProductoServicio = 2,
        }
        /// <summary>
        /// Unrelated to TiposDocumentoIdentidad, where NIT is 1 rather than 31.
        /// </summary>
        public enum TipoIdenFiscal_FE
        {
            RegistroCivil = 11,
            TarjetaIdentidad = 12,
            CedulaCiudadania = 13,
            TarjetaExtranjeria = 21,
            CedulaExtranjeria = 22,
            NIT = 31,
            Pasaporte = 41,
            DocumentoIdentificacionExtranjero = 42,
            NITOtroPais = 50,
            NUIP = 91,
        }
        /// <summary>
        /// Same names and numbers as TiposMovimientosCaja in a different declaration order, so a
        /// cast between the two keeps the member.
        /// </summary>
        public enum TipoMovimientoCaja
        {
            Todos = -1,
            Egreso = 1,
            Ingreso = 2
        }
        /// <summary>
        /// Otro is -1 and follows the positive values 1 to 7.
        /// </summary>
        public enum TipoNegocio
        {
            Ropa = 1,
            Opticas = 2,
            Talleres = 3,
            Hoteles = 4,
            Maquilas = 5,
            ReciclajeChatarrizacion = 6,
            ElconsecionarioautorizadoPosventa = 7,
            Otro = -1,
        }
        public enum TiposBodega
        {
            Bodega = 1,
            PuntoVenta = 2
        }
        public enum TiposCalculoFCD
        {
            IvaSobreBaseConDesc = 1,
            IvaSobreBaseSinDesc = 2,
        }
        public enum TiposContrato
        {
            PrestacionServicios = 1,
            Indefinido = 2,
            Definido = 3
        }
        public enum TiposContribuyente
        {
            PersonaNaturalSucesionIliquida = 30001,
            PersonaJuridica = 30002
        }
        public enum TiposCotizacion
        {
            IvaCompleto = 1,
            AIU = 2
        }
        public enum TiposCuentaBancoNE
        {
            AHORROS=50113,
        }
        /// <summary>
        /// FE is 0, so default(TiposDTE) reads as FE; TiposFactura_FE numbers NotaCredito and
        /// NotaDebito as 91 and 92, not 1 and 2.
        /// </summary>
        public enum TiposDTE
        {
            FE = 0,
            NC = 1,
            ND = 2
        }
        /// <summary>
        /// Mixes small ids with large ones (PEP 50001, CE 1000022); CE here is unrelated to
        /// Paginas.CE, which is 21.
        /// </summary>
        public enum TiposDocumentoIdentidad
        {
            NIT = 1,
            CC = 2,
            PEP = 50001,
            CE = 1000022
        }
        /// <summary>
        /// NominaElectronica is 10 while the two adjustment members are 1 and 2.
        /// </summary>
        public enum TiposDocumentoBradavelNE
        {
            NominaElectronica=10,
            NotaAjusteReemplazar=1,
            NotaAjusteEliminar=2,
        }
        public enum TiposFactura_FE
        {
            FacturaVenta = 1,
            FacturaVentaExportacion = 2,
            FacturaContingenciaFacturador = 3,
            FacturaContingenciaDIAN = 4,
            NotaCredito = 91,
            NotaDebito = 92
        }
        /// <summary>
        /// Ninguno is 60122, above the two named values, so it is neither 0 nor the lowest value;
        /// ValoresXTabla has members with these names but numbers 2023 to 2025.
        /// </summary>
        public enum TiposImpuestoSaludable
        {
            Ninguno=60122,
            BebidasUltraProcesadasAzucaradas=60116,
            ProductosComestiblesUltraProcesados=60117,
        }
        public enum TiposItemFacturaCompra
        {
            Producto = 1,
            Herramienta = 2
        }
        public enum TiposItemFacturaVenta
        {
            Producto = 1,
            Servicio = 2
        }
        /// <summary>
        /// Declared out of order (10, 49, 48, 20, 42); Enum.GetValues returns them ascending as 10,
        /// 20, 42, 48, 49, not in declaration order.
        /// </summary>
        public enum TiposMediosPago_FE
        {
            Efectivo = 10,
            TarjetaDebito = 49,
            TarjetaCredito = 48,
            Cheque = 20,
            ConsigancionBancaria = 42
        }
        /// <summary>
        /// TiposMovimientosKardex repeats Salida 1 and Entrada 2 and adds Inicial 3, which has no
        /// name in this type.
        /// </summary>
        public enum TiposMovimientos
        {
            Salida = 1,
            Entrada = 2
        }
        public enum TiposMovimientosCaja
        {
            Egreso = 1,
            Ingreso = 2,
            Todos = -1
        }
        public enum TiposMovimientosKardex
        {
            Salida = 1,
            Entrada = 2,
            Inicial = 3
        }
        /// <summary>
        /// AIU is 9, below Estandar at 10; TiposCotizacion.AIU is 2, so the two types are not
        /// interchangeable by cast.
        /// </summary>
        public enum TiposOperacionFE_FE
        {
            Estandar = 10,
            AIU = 9,
            Mandatos = 11
        }
        /// <summary>
        /// Each code here is 10 lower than its counterpart in TiposOperacionND_FE: 20/30, 22/32,
        /// 23/33.
        /// </summary>
        public enum TiposOperacionNC_FE
        {
            NCReferenciaFactura = 20,
            NCSinReferenciaFactura = 22,
            NCReferenciaFacturaV1D2242 = 23,
        }
        public enum TiposOperacionND_FE
        {
            NDReferenciaFactura = 30,
            NDSinReferenciaFactura = 32,
            NDReferenciaFacturaV1D2242 = 33
        }
        public enum TiposPagadoA
        {
            Todos = -2,
            Ninguno = -1,
            Empleado = 1,
            Otro = 2,
            Proveedor = 3,
            Cliente = 4
        }
        public enum TiposPersona_FE
        {
            PersonaJuridica = 1,
            PersonaNatural = 2
        }
        /// <summary>
        /// Otro is 2 both here and in TiposPagadoA, but Cliente is 1 here and 4 there.
        /// </summary>
        public enum TiposRecibidoDe
        {
            Ninguno = -1,
            Cliente = 1,
            Otro = 2
        }
        public enum TiposRegimen_FE
        {
            ImpuestoSobreVentasIVA = 48,
            NoResponsableIVA = 49,
        }
        public enum TiposReporte
        {
            MediaCarta = 1,
            Tirilla = 2
        }
        /// <summary>
        /// The values run from 0 to 8 and repeat the first nine values of
        /// TiposResolucionesFacturasVenta. Position 6 is Manual here and Contingencia there, so a
        /// cast between the two enums keeps the number but changes the meaning.
        /// </summary>
        /// <summary>
        /// Tipos de numeración cuya venta se envía a la DIAN al guardar: factura electrónica (7)
        /// y nota crédito (4).
        /// </summary>
        public enum ResolucionTipo
        {
            /// <summary>
            /// The numbers 4 and 7 coincide with TiposResolucion.POS and
            /// TiposResolucion.Electronica, so casting TiposResolucion.POS to this type yields
            /// NotaCreditoANDI.
            /// </summary>
            NotaCreditoANDI = 4,
            FacturaElectronica = 7,
        }
        /// <summary>
        /// Interna is 0, so default(TiposResolucion) reads as Interna.
        /// </summary>
        public enum TiposResolucion
        {
            Interna = 0,
            Computador = 1,
            Apartados = 2,
            Otros = 3,
            POS = 4,
            Cotizacion = 5,
            Manual = 6,
            Electronica = 7,
            Borrador = 8,
        }
        /// <summary>
        /// Nomina through NotaCreditoDocumentoSoporte (9 to 12) have no member in TiposResolucion,
        /// so casting them there gives unnamed values.
        /// </summary>
        public enum TiposResolucionesFacturasVenta
        {
            Interna = 0,
            Computador = 1,
            Apartados = 2,
            Otros = 3,
            POS = 4,
            Cotizaciones = 5,
            Contingencia = 6,
            Electronica = 7,
            Borrador = 8,
            Nomina=9,
            NotaAjusteNomina=10,
            DocumentoSoporte=11,
            NotaCreditoDocumentoSoporte=12,
        }
        public enum TiposRetencion
        {
            Renta = 1,
            Iva = 2,
            Ica = 3
        }
        public enum TiposTrabajadorNE
        {
            Dependiente=50009
        }
        /// <summary>
        /// The retention members ReteIVA, ReteRenta and ReteICA are 5, 6 and 7, declared after
        /// INCBolsas 22; TiposRetencion uses 1, 2 and 3 for Renta, Iva and Ica instead.
        /// </summary>
        public enum TiposTributos_FE
        {
            IVA = 1,
            INC = 4,
            INCBolsas = 22,
            ReteIVA = 5,
            ReteRenta = 6,
            ReteICA = 7,
        }
        /// <summary>
        /// The values are unrelated to Empleados even where names match: RALNEFEN is 6 here and 10
        /// there, EMPRESA is 7 here and 11 there.
        /// </summary>
        public enum Usuarios
        {
            SUPERADMINISTRADOR = 1,
            RALNEFEN = 6,
            EMPRESA = 7,
        }
        /// <summary>
        /// Several member names repeat enum names in this file, such as RegimenesIva and
        /// TiposContrato, but the numbers here say nothing about the values inside those enums.
        /// Numbering jumps from 14 to 1014 and 2018, leaving 1016, 2020 and 2021 unnamed.
        /// </summary>
        public enum ValoresXTabla
        {
            TiposDocumentoIdentidad = 1,
            EstadosCiviles = 2,
            TipoLicenciaIncapDiasNoRemu = 3,
            TipoPagadoA = 4,
            RegimenesIva = 5,
            FamiliasHerramientas = 6,
            MarcasProductos = 7,
            Unidades = 8,
            EstadosHerramientas = 9,
            FamiliasProductos = 10,
            Sectores = 11,
            Actividades = 12,
            MarcasHerramientas = 13,
            Iva = 14,
            FamiliasServicio = 1014,
            ImpuestoConsumo = 1015,
            TiposContribuyente = 1017,
            TiposContrato = 2018,
            MediosPago = 2019,
            TiposCuentaBanco = 2022,
            TiposImpuestoSaludable = 2023,
            BebidasUltraProcesadasAzucaradas = 2024,
            ProductosComestiblesUltraProcesados = 2025,
        }
    }
}
