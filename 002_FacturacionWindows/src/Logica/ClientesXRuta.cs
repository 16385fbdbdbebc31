/*
 * Wraps the stored procedures for the link between a route and a customer and that customer's
 * position on the route. Callers set the nullable properties, then call a method. The method fills
 * the parameter collection of this instance's own `Conexion` command, names the procedure, runs it
 * and copies back a table, a new id or a row count. There are five operations: query, insert,
 * update, delete, and a reorder that sends only three values. None of them alter the values on the
 * way out.
 */
using System.Data;

namespace Logica
{
    #region clase

    public class ClientesXRuta
    {
        #region atributos

        /// <summary>
        /// Each instance owns a separate `Conexion`. Every method adds its parameters to that
        /// object's command, so the properties have to be assigned before the method is called.
        /// </summary>
        private Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// Empty until `ConsultarClientesXRuta` swaps in the table from `objConexion`, so reading
        /// it early yields zero rows, not null.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Stays -1 until `IngresarClientesXRuta` copies the id that `objConexion` reports.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// Stays -1 until update or delete copies a count. The reorder call does not touch it.
        /// </summary>
        private int _filasAfectadas = -1;
        private int? _id = null;
        private int? _idRuta = null;
        private int? _idCliente = null;
        /// <summary>
        /// The customer's position within the route. It is also the first value the reorder call
        /// sends.
        /// </summary>
        private int? _orden = null;
        private int? _idUsuarioInserto = null;
        private System.DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private System.DateTime? _fechaModifico = null;

        #endregion

        #region propiedades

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

        public int? IdRuta
        {
            get { return _idRuta; }
            set { _idRuta = value; }
        }

        public int? IdCliente
        {
            get { return _idCliente; }
            set { _idCliente = value; }
        }

        public int? Orden
        {
            get { return _orden; }
            set { _orden = value; }
        }

        public int? IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }

        public System.DateTime? FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }

        public int? IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }

        public System.DateTime? FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }

        #endregion

        #region métodos

        /// <summary>
        /// Sends all eight properties unchanged; the procedure decides how null values act as
        /// filters. The result table replaces `DT`.
        /// </summary>
        public void ConsultarClientesXRuta()
        {
            var sSpConsulta = "ConsultarClientesXRuta";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdRuta", IdRuta));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCliente", IdCliente));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Orden", Orden));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sSpConsulta;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Passes the same eight properties as the query, including `Id`. It stores the id reported
        /// by `objConexion` once `InsertarComandoSP` returns.
        /// </summary>
        public void IngresarClientesXRuta()
        {
            var sSpInserta = "IngresarClientesXRuta";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdRuta", IdRuta));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCliente", IdCliente));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Orden", Orden));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sSpInserta;
            objConexion.InsertarComandoSP();
            // Assigns the backing field directly instead of going through the `IdGenerado` setter;
            // the outcome is the same.
            _idGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Sends the full set of eight properties and then copies the count reported by
        /// `objConexion` into `FilasAfectadas`.
        /// </summary>
        public void ModificarClientesXRuta()
        {
            var sSpModifica = "ModificarClientesXRuta";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdRuta", IdRuta));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCliente", IdCliente));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Orden", Orden));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sSpModifica;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends only `Orden`, `IdRuta` and `IdUsuarioModifico`, in that order. It is run through
        /// the same update call as `ModificarClientesXRuta`. The other properties may hold
        /// anything, because none of them is read here.
        /// </summary>
        public void ModificarClientesXRutaReordenar()
        {
            var sSpModifica = "ModificarClientesXRutaReordenar";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Orden", Orden));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdRuta", IdRuta));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = sSpModifica;
            // No row count is copied back after this call. `FilasAfectadas` keeps whatever it held
            // before, -1 on a fresh instance.
            objConexion.ModificarComandoSP();
        }

        /// <summary>
        /// Sends all eight properties as set and stores the reported row count in `FilasAfectadas`.
        /// </summary>
        public void EliminarClientesXRuta()
        {
            var sSpElimina = "EliminarClientesXRuta";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdRuta", IdRuta));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCliente", IdCliente));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Orden", Orden));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sSpElimina;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #endregion
    }

    #endregion
}
