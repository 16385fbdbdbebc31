/*
 * Holds one product's values and search filters as nullable properties and turns them into
 * stored-procedure calls through a single Datos.Conexion instance. A caller sets the properties it
 * needs and then calls one method. That method reads the current property values into SqlParameter
 * objects on objConexion.ObjComando, sets SpName, and runs ConsultarComandoSP, InsertarComandoSP
 * or ModificarComandoSP. Queries copy objConexion.DT into DT, the insert copies
 * objConexion.IdGenerado into IdGenerado, and every update copies objConexion.FilasAfectadas into
 * FilasAfectadas. The insert and the full update trim and upper-case their text fields, while the
 * queries send text exactly as given.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica {
    /// <summary>
    /// All state lives in instance fields and no method resets a property after using it, so a
    /// value set for one call is still sent by any later call on the same object that includes that
    /// parameter.
    /// </summary>
    public class Productos {
        /// <summary>
        /// Created once per Productos and shared by every method, so each method adds its
        /// parameters to this same command object. Nothing in this class removes parameters from
        /// ObjComando.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        //==========================================        
        // Inicializar las variables locales
        //==========================================
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Reads -1 until IngresarProductos completes, because only that method assigns it, from
        /// objConexion.IdGenerado.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// Reads -1 until one of the Modificar methods completes. Queries and the insert leave it
        /// unchanged, so after an insert it still shows the last update's count, or -1 if no update
        /// has run.
        /// </summary>
        private int _filasAfectadas = -1;
        /// <summary>
        /// Every nullable field starts null, and a null is handed to SqlParameter as a null Value
        /// rather than DBNull.Value. SqlClient does not send a parameter whose Value is null, so
        /// the procedure's own default for that parameter applies.
        /// </summary>
        private int? _id = null;
        private int? _idEmpresa = null;
        private int? _idFamiliaProducto = null;
        private string _codigo = null;
        private string _nombre = null;
        private int? _idMarca = null;
        private string _referencia = null;
        private string _foto = null;
        private string _observaciones = null;
        private int? _idUnidad = null;
        private decimal? _cantidadMinima = null;
        private decimal? _iva = null;
        private decimal? _utilidad = null;
        private decimal? _precioVenta = null;
        private int? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;
        private decimal? _saldoActual = null;
        private string _observacionesAjuste = null;
        private bool? _ajustado = null;
        private decimal? _saldoInicial = null;
        /// <summary>
        /// Sent only by the two product queries, ConsultarProductos and
        /// ConsultarProductosStockBajo. Codigo, by contrast, is also sent by the insert and the
        /// full update.
        /// </summary>
        private string _codigoExacto = null;
        private decimal? _precioCompra = null;
        private bool? _activo = null;
        private string _talla = null;
        /// <summary>
        /// ImpuestoConsumo and DocumentoRequerido are sent only by IngresarProductos and
        /// ModificarProductos. Neither product query passes them, so they cannot be used as search
        /// filters through this class.
        /// </summary>
        private decimal? _impuestoConsumo = null;
        private bool? _documentoRequerido = null;
        private bool? _excluidoIva = null;
        /// <summary>
        /// Used only by ConsultarProductosReporteInventario, together with FechaHasta. The string
        /// is passed through unchanged, so its format is whatever that procedure expects.
        /// </summary>
        private string _idsProductos = null;
        private DateTime? _fechaHasta = null;
        /// <summary>
        /// Top and OrdenarProductosPor are sent only by ConsultarProductos.
        /// ConsultarProductosStockBajo takes nearly the same filters but without these two.
        /// </summary>
        private int? _top = null;
        private string _ordenarProductosPor = null;

        //==========================================
        public DataTable DT {
            get { return _dt; }
            set { _dt = value; }
        }
        //==========================================
        public int IdGenerado {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }
        //==========================================
        public int FilasAfectadas {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }
        //==========================================
        public int? Id {
            get { return _id; }
            set { _id = value; }
        }
        //==========================================
        public int? IdEmpresa {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }
        //==========================================
        public int? IdFamiliaProducto {
            get { return _idFamiliaProducto; }
            set { _idFamiliaProducto = value; }
        }
        //==========================================
        public string Codigo {
            get { return _codigo; }
            set { _codigo = value; }
        }
        //==========================================
        public string Nombre {
            get { return _nombre; }
            set { _nombre = value; }
        }
        //==========================================
        public int? IdMarca {
            get { return _idMarca; }
            set { _idMarca = value; }
        }
        //==========================================
        public string Referencia {
            get { return _referencia; }
            set { _referencia = value; }
        }
        //==========================================
        public string Foto {
            get { return _foto; }
            set { _foto = value; }
        }
        //==========================================
        public string Observaciones {
            get { return _observaciones; }
            set { _observaciones = value; }
        }
        //==========================================
        public int? IdUnidad {
            get { return _idUnidad; }
            set { _idUnidad = value; }
        }
        //==========================================
        public decimal? CantidadMinima {
            get { return _cantidadMinima; }
            set { _cantidadMinima = value; }
        }
        //==========================================
        public decimal? Iva {
            get { return _iva; }
            set { _iva = value; }
        }
        //==========================================
        public decimal? Utilidad {
            get { return _utilidad; }
            set { _utilidad = value; }
        }
        //==========================================
        public decimal? PrecioVenta {
            get { return _precioVenta; }
            set { _precioVenta = value; }
        }
        //==========================================
        public int? IdUsuarioInserto {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }
        //==========================================
        public DateTime? FechaInserto {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }
        //==========================================
        public int? IdUsuarioModifico {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }
        //==========================================
        public DateTime? FechaModifico {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }
        //==========================================
        public decimal? SaldoActual {
            get { return _saldoActual; }
            set { _saldoActual = value; }
        }
        //==========================================
        public string ObservacionesAjuste {
            get { return _observacionesAjuste; }
            set { _observacionesAjuste = value; }
        }
        //==========================================
        public bool? Ajustado {
            get { return _ajustado; }
            set { _ajustado = value; }
        }
        //==========================================
        public decimal? SaldoInicial {
            get { return _saldoInicial; }
            set { _saldoInicial = value; }
        }
        //==========================================
        public string CodigoExacto {
            get { return _codigoExacto; }
            set { _codigoExacto = value; }
        }
        //==========================================
        public decimal? PrecioCompra {
            get { return _precioCompra; }
            set { _precioCompra = value; }
        }
        //==========================================
        public bool? Activo {
            get { return _activo; }
            set { _activo = value; }
        }
        //==========================================
        public string Talla {
            get { return _talla; }
            set { _talla = value; }
        }
        //==========================================
        public decimal? ImpuestoConsumo {
            get { return _impuestoConsumo; }
            set { _impuestoConsumo = value; }
        }
        //==========================================
        public bool? DocumentoRequerido {
            get { return _documentoRequerido; }
            set { _documentoRequerido = value; }
        }
        //==========================================
        public bool? ExcluidoIva {
            get { return _excluidoIva; }
            set { _excluidoIva = value; }
        }
        //==========================================
        public string IdsProductos {
            get { return _idsProductos; }
            set { _idsProductos = value; }
        }
        //==========================================
        public DateTime? FechaHasta {
            get { return _fechaHasta; }
            set { _fechaHasta = value; }
        }
        //==========================================
        public int? Top {
            get { return _top; }
            set { _top = value; }
        }
        //==========================================
        public string OrdenarProductosPor {
            get { return _ordenarProductosPor; }
            set { _ordenarProductosPor = value; }
        }
        //==========================================
        // Aquí empiezan los métodos que llaman a los SP respectivos
        //==========================================
        public void ConsultarProductos() {
            // Sends the filters exactly as set, with no trimming or case change, so " abc" and
            // "ABC" reach the procedure as different strings, even though saved rows were
            // upper-cased by the insert. Its parameter list differs from the write methods: it
            // adds CodigoExacto, Top and OrdenarProductosPor and leaves out ImpuestoConsumo and
            // DocumentoRequerido.
            string spName = "ConsultarProductos";
            
            // Each property is read at this moment, so all wanted filters must be set before the
            // call. Any filter still set from earlier use of this object narrows the search as
            // well.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFamiliaProducto", IdFamiliaProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMarca", IdMarca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Referencia", Referencia));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", Foto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUnidad", IdUnidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CantidadMinima", CantidadMinima));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Iva", Iva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Utilidad", Utilidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrecioVenta", PrecioVenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoActual", SaldoActual));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ObservacionesAjuste", ObservacionesAjuste));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajustado", Ajustado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoInicial", SaldoInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrecioCompra", PrecioCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ExcluidoIva", ExcluidoIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodigoExacto", CodigoExacto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Talla", Talla));
            // Top is an int?, and when left null it is passed like every other unset parameter.
            // This class sets no row limit of its own.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Top", Top));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("OrdenarProductosPor", OrdenarProductosPor));

            // SpName is set after the parameters and before the execute call, which runs whichever
            // procedure name is current on objConexion. Every method in this class follows this
            // same order.
            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP(); // llama al método para consultar
            // DT is read from objConexion after the call, so it holds this query's result. If
            // ConsultarComandoSP throws, this line is skipped and DT keeps its previous table.
            DT = objConexion.DT; // aquí consume y llena la tabla
        }
        //==========================================

        public void ConsultarProductosReporteInventario() {
            // Sends only IdsProductos and FechaHasta. Every other product property is ignored
            // here, so filters left over from ConsultarProductos do not affect this report.
            string spName = "ConsultarProductosReporteInventario";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdsProductos", IdsProductos));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaHasta", FechaHasta));

            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP(); // llama al método para consultar
            // As in the other queries, DT is replaced only when the call returns normally.
            DT = objConexion.DT; // aquí consume y llena la tabla
        }

        //==========================================
        public void IngresarProductos() {
            // Builds the same parameter list as ModificarProductos, and its free-text fields are
            // normalized before sending.
            string spName = "IngresarProductos";

            // Id is sent even for an insert. The value read back afterwards through
            // objConexion.IdGenerado goes into IdGenerado, and Id itself is left unchanged.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFamiliaProducto", IdFamiliaProducto));
            // Trim then ToUpper normalizes text, so " tornillo 3/8 " becomes "TORNILLO 3/8". The
            // ?. operator keeps null as null, but a value of only spaces becomes an empty string
            // and is sent as such. ToUpper follows the current culture.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMarca", IdMarca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Referencia", Referencia?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", Foto?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUnidad", IdUnidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CantidadMinima", CantidadMinima));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Iva", Iva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Utilidad", Utilidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrecioVenta", PrecioVenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoActual", SaldoActual));
            // Unlike Observaciones above, ObservacionesAjuste is sent without trimming or
            // upper-casing, both here and in ModificarProductos.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ObservacionesAjuste", ObservacionesAjuste));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajustado", Ajustado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoInicial", SaldoInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrecioCompra", PrecioCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Talla", Talla?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ImpuestoConsumo", ImpuestoConsumo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DocumentoRequerido", DocumentoRequerido));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ExcluidoIva", ExcluidoIva));
            // Both the inserted and the modified audit fields are sent, each as the caller set it.
            // This class does not fill in user ids or dates itself.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spName;
            objConexion.InsertarComandoSP(); // llama al método para insertar
            // Writes the field directly instead of going through the IdGenerado property, with the
            // same effect. The line runs only if InsertarComandoSP returns without throwing, so
            // after a failure IdGenerado keeps its earlier value, which is -1 on a fresh object.
            _idGenerado = objConexion.IdGenerado;
        }
        //==========================================
        public void ModificarProductos() {
            // Sends the same parameters as IngresarProductos, normalized the same way, including
            // the insert audit fields. Every product property goes out on each update, not only
            // the ones that changed.
            string spName = "ModificarProductos";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFamiliaProducto", IdFamiliaProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMarca", IdMarca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Referencia", Referencia?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", Foto?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUnidad", IdUnidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CantidadMinima", CantidadMinima));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Iva", Iva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Utilidad", Utilidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrecioVenta", PrecioVenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoActual", SaldoActual));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ObservacionesAjuste", ObservacionesAjuste));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajustado", Ajustado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoInicial", SaldoInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrecioCompra", PrecioCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Talla", Talla?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ImpuestoConsumo", ImpuestoConsumo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DocumentoRequerido", DocumentoRequerido));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ExcluidoIva", ExcluidoIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spName;
            objConexion.ModificarComandoSP(); // llama al método para modificar
            // Copied only after ModificarComandoSP returns normally. A value of 0 comes from
            // objConexion, while -1 on a fresh object means no update has completed yet.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        //==========================================
        public void ModificarProductosFoto() {
            // A narrow update that sends only Id, the new Foto and the modifying user. Foto is
            // trimmed and upper-cased here too, so "img/a.jpg" is sent as "IMG/A.JPG".
            string spName = "ModificarProductosFoto";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", Foto?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = spName;
            objConexion.ModificarComandoSP(); // llama al método para modificar
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        //==========================================
        public void ModificarProductosPrecioVenta() {
            // Sends only Id, PrecioVenta and IdUsuarioModifico. PrecioVenta goes as the caller set
            // it, with no rounding or range check in this class.
            string spName = "ModificarProductosPrecioVenta";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrecioVenta", PrecioVenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = spName;
            objConexion.ModificarComandoSP(); // llama al método para modificar
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        //==========================================
        public void ModificarProductoSaldoActual() {
            // Sends Id and IdUsuarioModifico but not the SaldoActual property, so whatever balance
            // the procedure stores is not taken from this object.
            string spName = "ModificarProductoSaldoActual";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = spName;
            objConexion.ModificarComandoSP(); // llama al método para modificar
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        //==========================================
        public void ModificarProductosAjustesInv() {
            // Sends Id with the adjustment fields ObservacionesAjuste, Ajustado and SaldoInicial
            // plus the modifying user. ObservacionesAjuste is passed as entered, the same as in
            // the full insert and update.
            string spName = "ModificarProductosAjustesInv";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ObservacionesAjuste", ObservacionesAjuste));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajustado", Ajustado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoInicial", SaldoInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = spName;
            objConexion.ModificarComandoSP(); // llama al método para modificar
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        public void ModificarProductosReiniciarInv() {
            // Only IdUsuarioModifico is sent, with no Id, so this class does not limit the call to
            // one product. Id and every filter property are ignored here.
            string spName = "ModificarProductosReiniciarInv";


            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = spName;
            objConexion.ModificarComandoSP(); // llama al método para modificar
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        //==========================================
        public void ModificarProductosPrecioCompra() {
            string spName = "ModificarProductosPrecioCompra";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // Both branches of the conditional give PrecioCompra's own value: null stays null, and
            // any other price passes through unchanged.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrecioCompra", PrecioCompra == null ? (decimal?)null : PrecioCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        //==========================================
        public void ModificarProductosIva() {
            // Sends Id, Iva and IdUsuarioModifico. Iva goes as the decimal the caller set, with no
            // conversion between a fraction and a percentage in this class.
            string spName = "ModificarProductosIva";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Iva", Iva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        public void ModificarProductoCalculaPCompra() {
            // Sends Id alone, without IdUsuarioModifico, so this update carries no modifying user
            // from this class.
            string spName = "ModificarProductoCalculaPCompra";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        //==========================================
        public void ConsultarProductosStockBajo() {
            // Takes the same filters as ConsultarProductos except ExcluidoIva, Top and
            // OrdenarProductosPor, and also sends them untrimmed. The low-stock condition is not
            // computed here from CantidadMinima or SaldoActual, since those two are only sent as
            // parameters like the rest.
            string spName = "ConsultarProductosStockBajo";
            
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFamiliaProducto", IdFamiliaProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMarca", IdMarca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Referencia", Referencia));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", Foto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUnidad", IdUnidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CantidadMinima", CantidadMinima));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Iva", Iva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Utilidad", Utilidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrecioVenta", PrecioVenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoActual", SaldoActual));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ObservacionesAjuste", ObservacionesAjuste));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajustado", Ajustado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoInicial", SaldoInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrecioCompra", PrecioCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodigoExacto", CodigoExacto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Talla", Talla));

            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP(); // llama al método para consultar
            // Replaces DT, so a caller that still needs the previous query's rows must keep its
            // own reference to that table before calling.
            DT = objConexion.DT; // aquí consume y llena la tabla
        }


        //==========================================
        public void ConsultarProveedoresXProducto() {
            // Sends only Id and uses the same DT as the product queries. After this call DT holds
            // this procedure's result and no longer holds the last product query's rows.
            string spName = "ConsultarProveedoresXProducto";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));

            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP(); // llama al método para consultar
            DT = objConexion.DT; // aquí consume y llena la tabla
        }

    }
}
