/*
 * Links a product to a supplier by passing the link's ids and its audit users and dates as named
 * stored-procedure parameters through a Conexion object. Callers set the properties, call the
 * query, insert, update or delete method, then read DT, IdGenerado or FilasAfectadas, which that
 * method copies from the connection after the procedure runs. All four methods send the same seven
 * parameters, whether or not the caller set them.
 */
using System;
using Datos;
using System.Data.SqlClient;
using System.Data;

namespace Logica
{
    /// <summary>
    /// Each instance creates its own Conexion, and all four methods add their parameters to that
    /// connection's ObjComando before naming and running the procedure.
    /// </summary>
    public class ProductosXProveedor
    {
        //Variable para conectarse a la BD
        Conexion objConexion = new Conexion();

        #region Propiedades Privadas

        /// <summary>
        /// Starts empty, so reading DT before any query gives zero rows;
        /// ConsultarProductosXProveedor replaces it with the connection's result table.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Stays -1 until IngresarProductosXProveedor copies the connection's generated id here.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// Stays -1 until the update or delete method copies the connection's affected-row count;
        /// whichever of them runs last sets the value.
        /// </summary>
        private int _filasAfectadas = -1;
        /// <summary>
        /// Unset ids and dates stay null and are still passed to the procedures, with a null value.
        /// </summary>
        private int? _id = null;
        private int? _idProducto = null;
        private int? _idProveedor = null;
        private int? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;

        #endregion

        #region Propiedades Publicas

        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public int? IdProducto
        {
            get { return _idProducto; }
            set { _idProducto = value; }
        }

        public int? IdProveedor
        {
            get { return _idProveedor; }
            set { _idProveedor = value; }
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

        #region Funciones Publicas

        /// <summary>
        /// Funcion publica que se encarga de realizar la consulta para obtener los productos por proveedor que se encuentran en la base de datos.
        /// </summary>
        public void ConsultarProductosXProveedor()
        {
            // Sends all seven properties and then runs the query procedure through
            // ConsultarComandoSP.
            string nombreSP = "ConsultarProductosXProveedor";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProveedor", IdProveedor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = nombreSP;
            objConexion.ConsultarComandoSP();

            // Results are in DT only after this line; an earlier read gives the empty initial
            // table or the result of a previous query.
            DT = objConexion.DT;
        }

        /// <summary>
        /// Funcion publica que se encarga de realizar el ingreso de productos por proveedor.
        /// </summary>
        public void IngresarProductosXProveedor()
        {
            // Sends the same seven parameters as the query, this time to the insert procedure.
            string nombreSP = "IngresarProductosXProveedor";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProveedor", IdProveedor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = nombreSP;
            objConexion.InsertarComandoSP();

            // Copied after InsertarComandoSP returns; an earlier read gives -1 or the id from a
            // previous insert on this instance.
            IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Funcion publica que se encarga de realizar la modificacion de productos por proveedor.
        /// </summary>
        public void ModificarProductosXProveedor()
        {
            // Sends the same seven parameters to the update procedure.
            string nombreSP = "ModificarProductosXProveedor";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProveedor", IdProveedor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = nombreSP;
            objConexion.ModificarComandoSP();

            // Holds the count the connection reports for this update, replacing any earlier value.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Funcion publica que se encarga de realizar el eliminacion de productos por proveedor.
        /// </summary>
        public void EliminarProductosXProveedor()
        {
            // Sends the same seven parameters to the delete procedure, including the audit fields.
            string nombreSP = "EliminarProductosXProveedor";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProveedor", IdProveedor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = nombreSP;
            objConexion.EliminarComandoSP();

            // Holds the count the connection reports for this delete, replacing any value left by
            // an earlier update.
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        #endregion
    }
}
