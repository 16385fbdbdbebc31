/*
 * Holds the fields of one purchase-invoice detail line and moves them between the caller and the
 * database through one Datos.Conexion object per instance. The caller sets the nullable properties
 * first, then calls one of the four public methods. Each method adds the same eighteen named
 * SqlParameters in the same order, sets the stored-procedure name and hands off to the matching
 * Conexion call. Afterwards the caller reads the result: DT after a query, IdGenerado after an
 * insert, or FilasAfectadas after an update or delete.
 */
using System;
using System.Data;

namespace Logica
{
    public class FacturasCompraDetalle
    {
        /// <summary>
        /// One connection helper per instance, shared by all four methods. Its ObjComando collects
        /// the parameters and its SpName picks the procedure, so both must be set before each
        /// Conexion call that runs the command.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// Result table of the last ConsultarFacturasCompraDetalle call. Until then it is an empty
        /// DataTable with no columns, so code that reads DT before querying gets no rows rather
        /// than null.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// -1 means no insert has been run on this instance yet. Only IngresarFacturasCompraDetalle
        /// overwrites it, taking the value from objConexion.IdGenerado.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// -1 means no update or delete has been run yet, so a caller can tell that case apart from
        /// a real count of 0. Only ModificarFacturasCompraDetalle and EliminarFacturasCompraDetalle
        /// overwrite it.
        /// </summary>
        private int _filasAfectadas = -1;
        /// <summary>
        /// Every table field starts as null and stays null until the caller sets it. An unset field
        /// is still sent as a parameter, but with a null Value. ADO.NET treats a null Value, as
        /// opposed to DBNull.Value, as the parameter not being supplied, so the procedure falls
        /// back on its own default for it.
        /// </summary>
        private int? _id = null;
        private int? _idFacturaCompra = null;
        private int? _idTipoItem = null;
        private int? _idProducto = null;
        private int? _idHerramienta = null;
        /// <summary>
        /// Quantities, unit value, percentages and amounts are all decimal?, so no floating-point
        /// rounding enters between the caller and the SQL parameter. This class computes none of
        /// them; whatever the caller sets is sent unchanged.
        /// </summary>
        private decimal? _cantidad = null;
        private decimal? _valorUnitario = null;
        private decimal? _valorBruto = null;
        private decimal? _porDescuento = null;
        private decimal? _valorDescuento = null;
        private decimal? _porIva = null;
        private decimal? _valorIva = null;
        private decimal? _valorNeto = null;
        private int? _idTipoCalculo = null;
        /// <summary>
        /// Audit fields for who inserted or modified the row and when. All four methods send them
        /// like any other field, and this class never fills them itself.
        /// </summary>
        private int? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;
        #region Propiedades
        /// <summary>
        /// Public setter lets a caller replace the table, but the next query overwrites it again
        /// from objConexion.DT.
        /// </summary>
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }
        /// <summary>
        /// Meaningful only after IngresarFacturasCompraDetalle; before that it reads -1 unless a
        /// caller has set it.
        /// </summary>
        public int IdGenerado
        {

            get { return _idGenerado; }

            set { _idGenerado = value; }

        }
        /// <summary>
        /// Meaningful only after ModificarFacturasCompraDetalle or EliminarFacturasCompraDetalle;
        /// ConsultarFacturasCompraDetalle and IngresarFacturasCompraDetalle leave it unchanged.
        /// </summary>
        public int FilasAfectadas
        {

            get { return _filasAfectadas; }

            set { _filasAfectadas = value; }

        }

        #region Propiedades de Tabla
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public int? IdFacturaCompra
        {
            get { return _idFacturaCompra; }
            set { _idFacturaCompra = value; }
        }
        public int? IdTipoItem
        {
            get { return _idTipoItem; }
            set { _idTipoItem = value; }
        }
        public int? IdProducto
        {
            get { return _idProducto; }
            set { _idProducto = value; }
        }
        public int? IdHerramienta
        {
            get { return _idHerramienta; }
            set { _idHerramienta = value; }
        }
        public decimal? Cantidad
        {
            get { return _cantidad; }
            set { _cantidad = value; }
        }
        public decimal? ValorUnitario
        {
            get { return _valorUnitario; }
            set { _valorUnitario = value; }
        }
        public decimal? ValorBruto
        {
            get { return _valorBruto; }
            set { _valorBruto = value; }
        }
        public decimal? PorDescuento
        {
            get { return _porDescuento; }
            set { _porDescuento = value; }
        }
        public decimal? ValorDescuento
        {
            get { return _valorDescuento; }
            set { _valorDescuento = value; }
        }
        public decimal? PorIva
        {
            get { return _porIva; }
            set { _porIva = value; }
        }
        public decimal? ValorIva
        {
            get { return _valorIva; }
            set { _valorIva = value; }
        }
        public decimal? ValorNeto
        {
            get { return _valorNeto; }
            set { _valorNeto = value; }
        }
        public int? IdTipoCalculo
        {
            get { return _idTipoCalculo; }
            set { _idTipoCalculo = value; }
        }
        public int? IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }
        public DateTime? FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }
        public int? IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }
        public DateTime? FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }
        #endregion
        #endregion

        #region Funciones
        /// <summary>
        /// Runs the query procedure with every field of this instance as a parameter, then copies
        /// the Conexion result table into DT. Set only the fields that should filter the query; the
        /// others go out as null Values and are not supplied to the procedure.
        /// </summary>
        public void ConsultarFacturasCompraDetalle()
        {
            #region SP
            string SP = "ConsultarFacturasCompraDetalle";
            // Names carry no "@" prefix and must match the parameter names the procedure declares.
            // The value is the boxed nullable, so a set int? arrives as an int and an unset one as
            // null.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFacturaCompra", this.IdFacturaCompra));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoItem", this.IdTipoItem));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProducto", this.IdProducto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdHerramienta", this.IdHerramienta));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cantidad", this.Cantidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUnitario", this.ValorUnitario));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorBruto", this.ValorBruto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorDescuento", this.PorDescuento));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorDescuento", this.ValorDescuento));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorIva", this.PorIva));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorIva", this.ValorIva));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorNeto", this.ValorNeto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoCalculo", this.IdTipoCalculo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            // DateTime? values pass through unchanged; no time zone or default date is applied
            // here, so a null date reaches the procedure as not supplied.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            #endregion
            // SpName must be set before ConsultarComandoSP, because that call takes the procedure
            // name from the connection object rather than from this method.
            objConexion.SpName = SP;
            objConexion.ConsultarComandoSP();

            // Reads the result only after the query call has returned, so DT reflects this call
            // and not a previous one.
            DT = objConexion.DT;
        }
        /// <summary>
        /// Sends the full set of fields to the insert procedure and keeps the new identifier in
        /// IdGenerado. Id is sent too, so a caller that leaves it null lets the procedure choose
        /// the key. A caller that sets it passes that value along.
        /// </summary>
        public void IngresarFacturasCompraDetalle()
        {
            #region SP
            string SP = "IngresarFacturasCompraDetalle";
            // Same eighteen parameters and order as the query, so one set of property assignments
            // can serve all four procedures.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFacturaCompra", this.IdFacturaCompra));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoItem", this.IdTipoItem));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProducto", this.IdProducto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdHerramienta", this.IdHerramienta));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cantidad", this.Cantidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUnitario", this.ValorUnitario));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorBruto", this.ValorBruto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorDescuento", this.PorDescuento));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorDescuento", this.ValorDescuento));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorIva", this.PorIva));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorIva", this.ValorIva));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorNeto", this.ValorNeto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoCalculo", this.IdTipoCalculo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            #endregion
            objConexion.SpName = SP;
            // Runs the insert; the generated identifier comes back through objConexion.IdGenerado,
            // not through a parameter of this class.
            objConexion.InsertarComandoSP();
            // Writes the backing field directly instead of the property. The effect is the same,
            // because the IdGenerado setter only assigns _idGenerado.
            this._idGenerado = objConexion.IdGenerado;

        }
        /// <summary>
        /// Sends every field to the update procedure and stores the affected-row count. Which rows
        /// change depends on how the procedure uses Id and the other values, so the caller should
        /// set Id to the line being edited. All fields the row should keep must also be set,
        /// because unset ones go out as not supplied.
        /// </summary>
        public void ModificarFacturasCompraDetalle()
        {
            #region SP
            string SP = "ModificarFacturasCompraDetalle";
            // Id goes first here as in every method; the procedure matches parameters by name, so
            // their order on the command does not decide the match.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFacturaCompra", this.IdFacturaCompra));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoItem", this.IdTipoItem));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProducto", this.IdProducto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdHerramienta", this.IdHerramienta));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cantidad", this.Cantidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUnitario", this.ValorUnitario));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorBruto", this.ValorBruto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorDescuento", this.PorDescuento));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorDescuento", this.ValorDescuento));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorIva", this.PorIva));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorIva", this.ValorIva));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorNeto", this.ValorNeto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoCalculo", this.IdTipoCalculo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            #endregion
            objConexion.SpName = SP;

            // Runs the update. The count it reports is copied on the next line through the
            // property setter.
            objConexion.ModificarComandoSP();
            // A value of 0 after this call means the procedure ran but changed no rows. -1 can
            // still appear if Conexion reports it.
            this.FilasAfectadas = objConexion.FilasAfectadas;
        }
        /// <summary>
        /// Sends every field to the delete procedure and stores the affected-row count, in the same
        /// way as the update.
        /// </summary>
        public void EliminarFacturasCompraDetalle()
        {
            #region SP
            string SP = "EliminarFacturasCompraDetalle";
            // Even for a delete, all fields are sent; the procedure decides which of them select
            // the rows to remove, typically Id alone.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdFacturaCompra", this.IdFacturaCompra));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoItem", this.IdTipoItem));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProducto", this.IdProducto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdHerramienta", this.IdHerramienta));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cantidad", this.Cantidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUnitario", this.ValorUnitario));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorBruto", this.ValorBruto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorDescuento", this.PorDescuento));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorDescuento", this.ValorDescuento));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorIva", this.PorIva));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorIva", this.ValorIva));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorNeto", this.ValorNeto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoCalculo", this.IdTipoCalculo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));
            #endregion
            objConexion.SpName = SP;

            // Runs the delete through the same connection object used by any earlier call on this
            // instance.
            objConexion.EliminarComandoSP();
            // After a delete, FilasAfectadas tells the caller how many detail lines the procedure
            // removed, for example 1 when a single line matched its Id.
            this.FilasAfectadas = objConexion.FilasAfectadas;
        }
        #endregion
    }
}
