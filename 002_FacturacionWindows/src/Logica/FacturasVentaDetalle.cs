/*
 * Wraps the sale-invoice detail stored procedures (query, insert, delete and a query by customer
 * e-mail) behind one object whose nullable properties become SqlParameters. Each public method
 * adds named parameters to the command held by the single objConexion field, sets the procedure
 * name, and runs it through a Conexion method picked by the kind of operation. Results come back
 * through instance state: DT for the two queries, IdGenerado for the insert and FilasAfectadas for
 * the delete. Insert can run alone or inside a connection and transaction supplied by the caller.
 */
using System;
using System.Data.SqlClient;

namespace Logica
{
    /// <summary>
    /// Holds one detail line's values and the query filters; every value defaults to null.
    /// </summary>
    public class FacturasVentaDetalle
    {

        //se crean una una clase accesoria de tipo conexion
        Datos.Conexion objConexion = new Datos.Conexion();

        /// <summary>
        /// Result table of the last query method run on this instance. It starts as an empty table,
        /// so reading it before any query gives zero rows rather than null.
        /// </summary>
        public System.Data.DataTable DT { get => _dt; set => _dt = value; }

        //ESTA HACE QUE DEVUELVA EL ID GENERADO
        public int IdGenerado { get { return _idGenerado; } set { _idGenerado = value; } }
        //PARA DEVOLVER LAS FILAS AFECTADAS
        public int FilasAfectadas { get { return _filasAfectadas; } set { _filasAfectadas = value; } }

        /// <summary>
        /// Replaced by reference with objConexion.DT after a query; DataTable is a reference type,
        /// so later changes to one are seen through the other.
        /// </summary>
        System.Data.DataTable _dt = new System.Data.DataTable();
        /// <summary>
        /// -1 means no insert has run on this instance yet; only
        /// IngresarFacturasVentaDetalleConTransaccion overwrites it.
        /// </summary>
        int _idGenerado = -1;
        /// <summary>
        /// -1 means no delete has run on this instance yet; only EliminarFacturasVentaDetalle
        /// overwrites it.
        /// </summary>
        int _filasAfectadas = -1;
        /// <summary>
        /// Every column field starts null. A SqlParameter whose Value is null, as opposed to
        /// DBNull.Value, is sent without a value, so the stored procedure falls back to its
        /// declared default for that parameter, or fails if it has none.
        /// </summary>
        int? _id = null;
        int? _idFacturaVenta = null;
        int? _idTipoItem = null;
        int? _idProducto = null;
        int? _idServicio = null;
        decimal? _cantidad = null;
        decimal? _valorUnitario = null;
        decimal? _valorBruto = null;
        decimal? _porDescuento = null;
        decimal? _valorDescuento = null;
        decimal? _porIva = null;
        decimal? _valorIva = null;
        decimal? _porImpuestoConsumo = null;
        decimal? _valorImpuestoConsumo = null;
        /// <summary>
        /// These three impuesto saludable fields are sent only by the insert; neither query nor the
        /// delete passes them.
        /// </summary>
        int? _idTipoImpuestoSaludable = null;
        decimal? _porcentajeImpuestoSaludable = null;
        decimal? _valorImpuestoSaludable = null;
        decimal? _valorNeto = null;
        int? _idQuavovel_Motos = null;
        int? _idContactosCliente = null;
        /// <summary>
        /// The only reference-type column besides EmailCliente; a null string is sent as a missing
        /// value like the nullable ones.
        /// </summary>
        string _numDocumentoRequerido = null;
        DateTime? _fechaProductoServicio = null;
        int? _idUsuarioInserto = null;
        DateTime? _fechaInserto = null;
        int? _idUsuarioModifico = null;
        DateTime? _fechaModifico = null;
        /// <summary>
        /// Read only by ConsultarFacturasVentaDetalleXMailCliente.
        /// </summary>
        string _emailCliente = null;
        /// <summary>
        /// Sent by both query methods but by neither the insert nor the delete.
        /// </summary>
        int? _idCliente = null;
        bool? _anulado = null;
        /// <summary>
        /// From here down the fields are sent only by ConsultarFacturasVentaDetalle, never by the
        /// insert, the delete or the e-mail query.
        /// </summary>
        int? _top = null;
        string _ordenarProductosPor = null;
        int? _idFamiliaProducto = null;
        int? _idMarca = null;
        DateTime? _fechaInicial = null;
        DateTime? _fechaFinal = null;

        /// <summary>
        /// Plain pass-through properties with no checks. ValorBruto, ValorIva, ValorNeto and the
        /// other totals are not computed from Cantidad or ValorUnitario anywhere in this class, so
        /// the caller must set them consistently before inserting.
        /// </summary>
        public int? Id { get => _id; set => _id = value; }
        public int? IdFacturaVenta { get => _idFacturaVenta; set => _idFacturaVenta = value; }
        public int? IdTipoItem { get => _idTipoItem; set => _idTipoItem = value; }
        public int? IdProducto { get => _idProducto; set => _idProducto = value; }
        public int? IdServicio { get => _idServicio; set => _idServicio = value; }
        public decimal? Cantidad { get => _cantidad; set => _cantidad = value; }
        public decimal? ValorUnitario { get => _valorUnitario; set => _valorUnitario = value; }
        public decimal? ValorBruto { get => _valorBruto; set => _valorBruto = value; }
        public decimal? PorDescuento { get => _porDescuento; set => _porDescuento = value; }
        public decimal? ValorDescuento { get => _valorDescuento; set => _valorDescuento = value; }
        public decimal? PorIva { get => _porIva; set => _porIva = value; }
        public decimal? ValorIva { get => _valorIva; set => _valorIva = value; }
        public decimal? PorImpuestoConsumo { get => _porImpuestoConsumo; set => _porImpuestoConsumo = value; }
        public decimal? ValorImpuestoConsumo { get => _valorImpuestoConsumo; set => _valorImpuestoConsumo = value; }
        public int? IdTipoImpuestoSaludable { get => _idTipoImpuestoSaludable; set => _idTipoImpuestoSaludable = value; }
        public decimal? PorcentajeImpuestoSaludable { get => _porcentajeImpuestoSaludable; set => _porcentajeImpuestoSaludable = value; }
        public decimal? ValorImpuestoSaludable { get => _valorImpuestoSaludable; set => _valorImpuestoSaludable = value; }
        public decimal? ValorNeto { get => _valorNeto; set => _valorNeto = value; }
        public int? IdQuavovel_Motos { get => _idQuavovel_Motos; set => _idQuavovel_Motos = value; }
        public int? IdContactosCliente { get => _idContactosCliente; set => _idContactosCliente = value; }
        public string NumDocumentoRequerido { get => _numDocumentoRequerido; set => _numDocumentoRequerido = value; }
        public DateTime? FechaProductoServicio { get => _fechaProductoServicio; set => _fechaProductoServicio = value; }
        public int? IdUsuarioInserto { get => _idUsuarioInserto; set => _idUsuarioInserto = value; }
        public DateTime? FechaInserto { get => _fechaInserto; set => _fechaInserto = value; }
        public int? IdUsuarioModifico { get => _idUsuarioModifico; set => _idUsuarioModifico = value; }
        public DateTime? FechaModifico { get => _fechaModifico; set => _fechaModifico = value; }
        public string EmailCliente { get => _emailCliente; set => _emailCliente = value; }
        public int? IdCliente { get => _idCliente; set => _idCliente = value; }
        public bool? Anulado { get => _anulado; set => _anulado = value; }
        public int? Top { get => _top; set => _top = value; }
        public string OrdenarProductosPor { get => _ordenarProductosPor; set => _ordenarProductosPor = value; }
        public int? IdFamiliaProducto { get => _idFamiliaProducto; set => _idFamiliaProducto = value; }
        public int? IdMarca { get => _idMarca; set => _idMarca = value; }
        public DateTime? FechaInicial { get => _fechaInicial; set => _fechaInicial = value; }
        public DateTime? FechaFinal { get => _fechaFinal; set => _fechaFinal = value; }

        /// <summary>
        /// Sends every column and filter property except the impuesto saludable ones and
        /// EmailCliente, then stores the returned table in DT.
        /// </summary>
        public void ConsultarFacturasVentaDetalle()
        {
            string nombreSP = "ConsultarFacturasVentaDetalle";
            // Parameter names carry no prefix and must match the procedure's parameter names; the
            // order of Add calls does not matter because they are bound by name.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaVenta", this.IdFacturaVenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoItem", this.IdTipoItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", this.IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdServicio", this.IdServicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cantidad", this.Cantidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorUnitario", this.ValorUnitario));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorBruto", this.ValorBruto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorDescuento", this.PorDescuento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorDescuento", this.ValorDescuento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorIva", this.PorIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorIva", this.ValorIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorNeto", this.ValorNeto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdQuavovel_Motos", this.IdQuavovel_Motos));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdContactosCliente", this.IdContactosCliente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorImpuestoConsumo", this.PorImpuestoConsumo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorImpuestoConsumo", this.ValorImpuestoConsumo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumDocumentoRequerido", this.NumDocumentoRequerido));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaProductoServicio", this.FechaProductoServicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", this.IdCliente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Top", this.Top));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Anulado", this.Anulado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("OrdenarProductosPor", this.OrdenarProductosPor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFamiliaProducto", this.IdFamiliaProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMarca", this.IdMarca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", this.FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", this.FechaFinal));
            // The procedure name is set after the parameters and just before execution, so both
            // are in place when ConsultarComandoSP runs.
            objConexion.SpName = nombreSP;
            objConexion.ConsultarComandoSP();
            // DT now refers to the table filled by objConexion; IdGenerado and FilasAfectadas keep
            // whatever they held before.
            DT = objConexion.DT;
        }

        /// <summary>
        /// Passing two nulls selects the non-transactional branch below, so this is the stand-alone
        /// insert.
        /// </summary>
        public void IngresarFacturasVentaDetalle()
        {
            IngresarFacturasVentaDetalleConTransaccion(null, null);
        }

        /// <summary>
        /// Inserts one detail line. Unlike the query, it sends the impuesto saludable values but
        /// not IdCliente, EmailCliente, Anulado or the filter fields (Top, OrdenarProductosPor,
        /// IdFamiliaProducto, IdMarca, FechaInicial, FechaFinal).
        /// </summary>
        public void IngresarFacturasVentaDetalleConTransaccion(SqlConnection conexion, SqlTransaction transaccion)
        {
            string nombreSP = "IngresarFacturasVentaDetalle";
            // Id is sent even on insert; when left null the procedure's default applies.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaVenta", this.IdFacturaVenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoItem", this.IdTipoItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", this.IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdServicio", this.IdServicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cantidad", this.Cantidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorUnitario", this.ValorUnitario));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorBruto", this.ValorBruto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorDescuento", this.PorDescuento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorDescuento", this.ValorDescuento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorIva", this.PorIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorIva", this.ValorIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorNeto", this.ValorNeto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdQuavovel_Motos", this.IdQuavovel_Motos));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdContactosCliente", this.IdContactosCliente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorImpuestoConsumo", this.PorImpuestoConsumo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorImpuestoConsumo", this.ValorImpuestoConsumo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoImpuestoSaludable", this.IdTipoImpuestoSaludable));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorcentajeImpuestoSaludable", this.PorcentajeImpuestoSaludable));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorImpuestoSaludable", this.ValorImpuestoSaludable));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumDocumentoRequerido", this.NumDocumentoRequerido));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaProductoServicio", this.FechaProductoServicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));
            // Same order as the query: parameters first, then the procedure name, then execution.
            objConexion.SpName = nombreSP;

            // Only when both arguments are null does the stand-alone insert run. If either one is
            // non-null, for example a connection with a null transaction, the call goes to
            // InsertarComandoSPEnTransaccion with both values as given.
            if (conexion == null && transaccion == null)
                objConexion.InsertarComandoSP();
            else
                objConexion.InsertarComandoSPEnTransaccion(conexion, transaccion);
            // Read after either branch, so IdGenerado reflects whatever objConexion reports for
            // this insert. Reading it before the first insert returns -1.
            _idGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Deletes through EliminarFacturasVentaDetalle, sending Id together with the main column
        /// values and the audit fields. Impuesto consumo, impuesto saludable, NumDocumentoRequerido
        /// and FechaProductoServicio are not sent.
        /// </summary>
        public void EliminarFacturasVentaDetalle()
        {
            string nombreSP = "EliminarFacturasVentaDetalle";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaVenta", this.IdFacturaVenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoItem", this.IdTipoItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", this.IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdServicio", this.IdServicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cantidad", this.Cantidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorUnitario", this.ValorUnitario));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorBruto", this.ValorBruto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorDescuento", this.PorDescuento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorDescuento", this.ValorDescuento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorIva", this.PorIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorIva", this.ValorIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorNeto", this.ValorNeto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdQuavovel_Motos", this.IdQuavovel_Motos));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdContactosCliente", this.IdContactosCliente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));
            // Name set last, just before EliminarComandoSP executes the command.
            objConexion.SpName = nombreSP;
            objConexion.EliminarComandoSP();
            // The row count comes from objConexion after execution; until a delete runs on this
            // instance, FilasAfectadas stays -1.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Looks up lines by customer e-mail, IdCliente and IdQuavovel_Motos only. All other filter
        /// properties are ignored by this query.
        /// </summary>
        public void ConsultarFacturasVentaDetalleXMailCliente()
        {
            // Only these three properties become parameters here, so values set on other
            // properties have no effect on this query.
            string nombreSP = "ConsultarFacturasVentaDetalleXMailCliente";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailCliente", this.EmailCliente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", this.IdCliente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdQuavovel_Motos", this.IdQuavovel_Motos));
            objConexion.SpName = nombreSP;
            // Runs through the same ConsultarComandoSP path as the general query and replaces DT
            // with the resulting table.
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }
    }
}
