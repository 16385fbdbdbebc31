/*
 * Moves purchase-invoice data between a caller and SQL Server stored procedures. The caller sets
 * the nullable properties, then calls one method. That method turns the relevant properties into
 * SqlParameters on the command owned by the single Conexion field, names the procedure, and runs
 * it through Conexion. The method then copies Conexion's outcome into DT, IdGenerado or
 * FilasAfectadas. The insert and update paths normalise free-text fields before sending them,
 * while the query and delete paths send them exactly as set.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Datos;

namespace Logica
{
    /// <summary>
    /// Each instance holds one Conexion, so every operation on the same instance shares the same
    /// command and its parameter collection; nothing in this class removes parameters, so any
    /// clearing between two calls on one instance depends on Conexion.
    /// </summary>
    public class FacturasCompra
    {

        /// <summary>
        /// The only route to the database for this class; every public method writes parameters to
        /// its ObjComando and reads results back from its DT, IdGenerado or FilasAfectadas.
        /// </summary>
        Conexion objConexion = new Conexion();

        /// <summary>
        /// Starts as an empty table so DT is never null before the first query; after a query it is
        /// replaced by the reference Conexion exposes, not a copy.
        /// </summary>
        DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }
        
        /// <summary>
        /// -1 marks that no insert has run on this instance; IngresarFacturasCompra overwrites it
        /// with whatever Conexion reports after the insert.
        /// </summary>
        int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// -1 marks that no update, delete or void has run yet; those three methods overwrite it
        /// with Conexion's count.
        /// </summary>
        int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        /// <summary>
        /// From here down to FechaModifico the properties mirror the invoice columns; each is
        /// nullable so an unset value reaches SqlClient as a null parameter value rather than a
        /// type default such as 0 or DateTime.MinValue.
        /// </summary>
        int? _id = null;
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        int? _idEmpresa = null;
        public int? IdEmpresa
        {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }

        int? _idProyecto = null;
        public int? IdProyecto
        {
            get { return _idProyecto; }
            set { _idProyecto = value; }
        }

        /// <summary>
        /// One of the four free-text fields (with Vendedor, Entrego, Observaciones) that the insert
        /// and update methods trim and upper-case, and turn into null when blank.
        /// </summary>
        string _numero = null;
        public string Numero
        {
            get { return _numero; }
            set { _numero = value; }
        }

        DateTime? _fecha = null;
        public DateTime? Fecha
        {
            get { return _fecha; }
            set { _fecha = value; }
        }

        int? _idFormaPago = null;
        public int? IdFormaPago
        {
            get { return _idFormaPago; }
            set { _idFormaPago = value; }
        }

        DateTime? _fechaVencimiento = null;
        public DateTime? FechaVencimiento
        {
            get { return _fechaVencimiento; }
            set { _fechaVencimiento = value; }
        }

        int? _idProveedor = null;
        public int? IdProveedor
        {
            get { return _idProveedor; }
            set { _idProveedor = value; }
        }

        string _vendedor = null;
        public string Vendedor
        {
            get { return _vendedor; }
            set { _vendedor = value; }
        }

        int? _idOrdenCompra = null;
        public int? IdOrdenCompra
        {
            get { return _idOrdenCompra; }
            set { _idOrdenCompra = value; }
        }

        /// <summary>
        /// Monetary amounts are passed through unchanged by every method; this class does no
        /// arithmetic on them, so any consistency between bruto, descuento, IVA, retentions, ajuste
        /// and neto must be kept by the caller or the procedure.
        /// </summary>
        Decimal? _totalBruto = null;
        public Decimal? TotalBruto
        {
            get { return _totalBruto; }
            set { _totalBruto = value; }
        }

        Decimal? _totalDescuento = null;
        public Decimal? TotalDescuento
        {
            get { return _totalDescuento; }
            set { _totalDescuento = value; }
        }

        Decimal? _totalIva = null;
        public Decimal? TotalIva
        {
            get { return _totalIva; }
            set { _totalIva = value; }
        }

        Decimal? _reteIva = null;
        public Decimal? ReteIva
        {
            get { return _reteIva; }
            set { _reteIva = value; }
        }

        Decimal? _reteIca = null;
        public Decimal? ReteIca
        {
            get { return _reteIca; }
            set { _reteIca = value; }
        }

        Decimal? _reteRenta = null;
        public Decimal? ReteRenta
        {
            get { return _reteRenta; }
            set { _reteRenta = value; }
        }

        Decimal? _ajuste = null;
        public Decimal? Ajuste
        {
            get { return _ajuste; }
            set { _ajuste = value; }
        }

        Decimal? _totalNeto = null;
        public Decimal? TotalNeto
        {
            get { return _totalNeto; }
            set { _totalNeto = value; }
        }

        string _entrego = null;
        public string Entrego
        {
            get { return _entrego; }
            set { _entrego = value; }
        }

        int? _idEmpleadoRecibio = null;
        public int? IdEmpleadoRecibio
        {
            get { return _idEmpleadoRecibio; }
            set { _idEmpleadoRecibio = value; }
        }

        string _observaciones = null;
        public string Observaciones
        {
            get { return _observaciones; }
            set { _observaciones = value; }
        }

        /// <summary>
        /// Sent with the full invoice by query, insert, update and delete, and on its own with Id
        /// by AnularFacturaCompra, where the caller's true or false is what gets stored.
        /// </summary>
        bool? _anulado = null;
        public bool? Anulado
        {
            get { return _anulado; }
            set { _anulado = value; }
        }

        /// <summary>
        /// Sent by the query, insert and update methods but left out of the delete parameter list,
        /// as is Flete below.
        /// </summary>
        int? _idResolucion = null;
        public int? IdResolucion
        {
            get { return _idResolucion; }
            set { _idResolucion = value; }
        }

        Decimal? _flete = null;
        public Decimal? Flete
        {
            get { return _flete; }
            set { _flete = value; }
        }

        /// <summary>
        /// Audit fields are taken from the caller like any other property; no method here fills
        /// them in with the current user or clock.
        /// </summary>
        int? _idUsuarioInserto = null;
        public int? IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }

        DateTime? _fechaInserto = null;
        public DateTime? FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }

        int? _idUsuarioModifico = null;
        public int? IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }

        DateTime? _fechaModifico = null;
        public DateTime? FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }

        /// <summary>
        /// From here on the properties are search filters, not invoice columns; they are sent only
        /// by the query methods and never by insert, update or delete.
        /// </summary>
        DateTime? _fechaInicial = null;
        public DateTime? FechaInicial
        {
            get { return _fechaInicial; }
            set { _fechaInicial = value; }
        }

        DateTime? _fechaFinal = null;
        public DateTime? FechaFinal
        {
            get { return _fechaFinal; }
            set { _fechaFinal = value; }
        }

        /// <summary>
        /// The due-date range, SaldoMayorA, TotalInicial, TotalFinal, IdProducto and NumeroExacto
        /// are used only by ConsultarFacturasCompra.
        /// </summary>
        DateTime? _fechaInicialVencimiento = null;
        public DateTime? FechaInicialVencimiento
        {
            get { return _fechaInicialVencimiento; }
            set { _fechaInicialVencimiento = value; }
        }

        DateTime? _fechaFinalVencimiento = null;
        public DateTime? FechaFinalVencimiento
        {
            get { return _fechaFinalVencimiento; }
            set { _fechaFinalVencimiento = value; }
        }

        Decimal? _saldoMayorA = null;
        public Decimal? SaldoMayorA
        {
            get { return _saldoMayorA; }
            set { _saldoMayorA = value; }
        }

        Decimal? _totalInicial = null;
        public Decimal? TotalInicial
        {
            get { return _totalInicial; }
            set { _totalInicial = value; }
        }

        Decimal? _totalFinal = null;
        public Decimal? TotalFinal
        {
            get { return _totalFinal; }
            set { _totalFinal = value; }
        }

        private int? _idProducto = null;
        public int? IdProducto
        {
            get { return _idProducto; }
            set { _idProducto = value; }
        }

        private string _numeroExacto = null;
        public string NumeroExacto
        {
            get { return _numeroExacto; }
            set { _numeroExacto = value; }
        }

        /// <summary>
        /// Carries a list of identifiers in one string, sent only by the two report queries; its
        /// format is whatever those procedures expect, since this class does not parse or build it.
        /// </summary>
        private string _idResoluciones = null;
        public string IdResoluciones
        {
            get { return _idResoluciones; }
            set { _idResoluciones = value; }
        }

        private string _idUsuarios = null;
        public string IdUsuarios
        {
            get { return _idUsuarios; }
            set { _idUsuarios = value; }
        }

        /// <summary>
        /// Runs the general search: it sends every invoice column plus every filter property,
        /// unnormalised, and leaves the rows in DT. Set the filters before calling, because each
        /// SqlParameter captures the property's value at the moment it is created.
        /// </summary>
        public void ConsultarFacturasCompra()
        {
            string spConsultarFacturasCompra = "ConsultarFacturasCompra";

            // A null nullable property boxes to a null reference here, so the parameter carries
            // null rather than DBNull.Value; the procedure is relied on to treat such parameters
            // as "no filter".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", IdProyecto));
            // Unlike the insert and update paths, text is sent raw here, so a search for " fc-1"
            // keeps its spaces and case.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", Numero));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFormaPago", IdFormaPago));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaVencimiento", FechaVencimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProveedor", IdProveedor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Vendedor", Vendedor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdOrdenCompra", IdOrdenCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBruto", TotalBruto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalDescuento", TotalDescuento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", TotalIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", ReteIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", ReteRenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajuste", Ajuste));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", TotalNeto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Entrego", Entrego));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoRecibio", IdEmpleadoRecibio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResolucion", IdResolucion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Flete", Flete));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicialVencimiento", FechaInicialVencimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinalVencimiento", FechaFinalVencimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SaldoMayorA", SaldoMayorA));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroExacto", NumeroExacto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalInicial", TotalInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalFinal", TotalFinal));

            // The procedure name must be set before ConsultarComandoSP runs, since Conexion
            // executes whatever SpName holds at that point.
            objConexion.SpName = spConsultarFacturasCompra;
            objConexion.ConsultarComandoSP();
            // Callers read results from DT only after this assignment; before the first query DT
            // is the empty table created with the field.
            DT = objConexion.DT;
        }

        /// <summary>
        /// Inserts a new invoice from the current property values and stores the new key in
        /// IdGenerado. It sends the invoice columns and audit fields but none of the search
        /// filters.
        /// </summary>
        public void IngresarFacturasCompra()
        {
            string spIngresarFacturasCompra = "IngresarFacturasCompra";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", IdProyecto));
            // Text normalisation: null, "" or all-whitespace becomes null, anything else is
            // trimmed and upper-cased. Example: "  fc-001 " is sent as "FC-001", and "   " is sent
            // as null. The same rule applies to Vendedor, Entrego and Observaciones.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", ((Numero != null && Numero.Trim() != "") ? Numero.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFormaPago", IdFormaPago));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaVencimiento", FechaVencimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProveedor", IdProveedor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Vendedor", ((Vendedor != null && Vendedor.Trim() != "") ? Vendedor.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdOrdenCompra", IdOrdenCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBruto", TotalBruto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalDescuento", TotalDescuento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", TotalIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", ReteIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", ReteRenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajuste", Ajuste));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", TotalNeto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Entrego", ((Entrego != null && Entrego.Trim() != "") ? Entrego.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoRecibio", IdEmpleadoRecibio));
            // Observaciones is upper-cased as a whole, so any mixed-case text the user typed is
            // stored in capitals; ToUpper uses the current culture.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", ((Observaciones != null && Observaciones.Trim() != "") ? Observaciones.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResolucion", IdResolucion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Flete", Flete));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            // SpName is set after all parameters are in place and just before the Conexion call,
            // the same order used by every method in this class.
            objConexion.SpName = spIngresarFacturasCompra;
            objConexion.InsertarComandoSP();
            // Writes the backing field directly; the effect is the same as setting IdGenerado, and
            // the value is whatever key Conexion reports for the inserted row.
            _idGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Updates an invoice using the same parameter list and text normalisation as the insert.
        /// It reports success through FilasAfectadas rather than a new key.
        /// </summary>
        public void ModificarFacturasCompra()
        {
            string spModificarFacturasCompra = "ModificarFacturasCompra";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", IdProyecto));
            // Keeps stored text in the same trimmed, upper-case form the insert produces, so a
            // later exact-number search sees consistent values.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", ((Numero != null && Numero.Trim() != "") ? Numero.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFormaPago", IdFormaPago));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaVencimiento", FechaVencimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProveedor", IdProveedor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Vendedor", ((Vendedor != null && Vendedor.Trim() != "") ? Vendedor.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdOrdenCompra", IdOrdenCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBruto", TotalBruto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalDescuento", TotalDescuento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", TotalIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", ReteIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", ReteRenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajuste", Ajuste));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", TotalNeto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Entrego", ((Entrego != null && Entrego.Trim() != "") ? Entrego.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoRecibio", IdEmpleadoRecibio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", ((Observaciones != null && Observaciones.Trim() != "") ? Observaciones.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResolucion", IdResolucion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Flete", Flete));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spModificarFacturasCompra;
            objConexion.ModificarComandoSP();
            // The count comes from Conexion; 0 would mean the procedure matched no row for the
            // given Id and other values, while -1 stays only if Conexion itself reports -1.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Deletes through its own procedure and reports the affected-row count. Text fields are
        /// sent raw here, so a Numero with different spacing or case than the stored, normalised
        /// value is passed as is.
        /// </summary>
        public void EliminarFacturasCompra()
        {
            string spEliminarFacturasCompra = "EliminarFacturasCompra";

            // Id is sent together with the full invoice, minus IdResolucion and Flete; which of
            // these the procedure uses to pick the row is decided by the procedure.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", IdProyecto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", Numero));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFormaPago", IdFormaPago));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaVencimiento", FechaVencimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProveedor", IdProveedor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Vendedor", Vendedor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdOrdenCompra", IdOrdenCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBruto", TotalBruto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalDescuento", TotalDescuento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", TotalIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", ReteIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", ReteRenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajuste", Ajuste));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", TotalNeto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Entrego", Entrego));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoRecibio", IdEmpleadoRecibio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spEliminarFacturasCompra;
            // Deletion goes through EliminarComandoSP, while the void operation below reuses
            // ModificarComandoSP because it only changes a flag.
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sets or clears the void flag on one invoice. It sends only Id, Anulado and
        /// IdUsuarioModifico, so every other property is ignored by this call.
        /// </summary>
        public void AnularFacturaCompra()
        {
            string spAnularFacturaCompra = "AnularFacturaCompra";

            // Anulado is passed as is, so the same method voids with true and restores with false;
            // a null Anulado sends a null value.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = spAnularFacturaCompra;
            objConexion.ModificarComandoSP();
            // FilasAfectadas tells the caller whether the Id matched a row.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Report query grouped by payment method and payment type. It reads only the five
        /// properties below and fills DT.
        /// </summary>
        public void ConsultarFacturasCompraXMedioPagoXFormaPago()
        {
            string spConsultarFacturasCompraXMedioPagoXFormaPago = "ConsultarFacturasCompraXMedioPagoXFormaPago";

            // IdResoluciones and IdUsuarios are sent as strings exactly as set, with no trimming
            // or upper-casing, unlike the single-value Id properties used by the invoice methods.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResoluciones", IdResoluciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarios", IdUsuarios));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFormaPago", IdFormaPago));
            // FechaInicial and FechaFinal are shared with ConsultarFacturasCompra, so values left
            // over from an earlier search on the same instance are sent here too.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));

            objConexion.SpName = spConsultarFacturasCompraXMedioPagoXFormaPago;
            // Uses the same query path as the general search, so DT is replaced by this report's
            // result and the previous search rows are no longer reachable through DT.
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Collection report by payment method. It takes only the resolution list and the date
        /// range, and leaves its rows in DT.
        /// </summary>
        public void ConsultarFacturasCompraRecaudoXMedioPago()
        {
            string spConsultarFacturasCompraRecaudoXMedioPago = "ConsultarFacturasCompraRecaudoXMedioPago";

            // Unlike the previous report there is no user or payment-type filter, so IdUsuarios
            // and IdFormaPago are ignored even if set.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdResoluciones", IdResoluciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));

            objConexion.SpName = spConsultarFacturasCompraRecaudoXMedioPago;
            // As with the other queries, read DT only after this method returns, since DT is
            // swapped for the table Conexion just produced.
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }
    }
}
