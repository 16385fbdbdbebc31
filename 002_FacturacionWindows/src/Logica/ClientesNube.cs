/*
 * Wraps the stored procedures for one customer record from the `Datos` connection layer, carrying
 * its fields as nullable properties. A caller sets the properties and then calls one of the four
 * methods. Each method adds one `SqlParameter` per relevant property to the command owned by this
 * instance's `Conexion`, sets the procedure name and runs it. Then it copies the result back into
 * `DT`, `IdGenerado` or `FilasAfectadas`. Only the insert and update paths normalise the text
 * fields; query and delete send them exactly as set.
 */
using System.Data;

namespace Logica
{
    #region clase

    public class ClientesNube
    {
        #region atributos

        /// <summary>
        /// Every instance creates its own `Conexion`, so two `ClientesNube` objects never share a
        /// command. All four methods read the properties at call time, so they must be assigned
        /// before the call.
        /// </summary>
        private Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// Starts as an empty table, so a caller reading `DT` before any query gets no rows rather
        /// than null. `ConsultarClientesNube` replaces it with the table that `objConexion`
        /// exposes.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Holds -1 from construction until `IngresarClientesNube` copies the value reported by
        /// `objConexion`.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// Holds -1 until `ModificarClientesNube` or `EliminarClientesNube` copies the count
        /// reported by `objConexion`.
        /// </summary>
        private int _filasAfectadas = -1;
        /// <summary>
        /// The nullable fields all start null. A property left unset is therefore handed to its
        /// `SqlParameter` as a null value rather than as a zero or a default date.
        /// </summary>
        private int? _id = null;
        private int? _idTipoIdentidad = null;
        private string _numIdentidad = null;
        private string _nombreComercial = null;
        private string _razonSocial = null;
        private int? _idUsuarioInserto = null;
        private System.DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private System.DateTime? _fechaModifico = null;
        /// <summary>
        /// Only the query path sends this value; insert, update and delete never add a
        /// `NumIdentidadExacto` parameter.
        /// </summary>
        private string _numIdentidadExacto = null;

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

        public int? IdTipoIdentidad
        {
            get { return _idTipoIdentidad; }
            set { _idTipoIdentidad = value; }
        }

        public string NumIdentidad
        {
            get { return _numIdentidad; }
            set { _numIdentidad = value; }
        }

        public string NombreComercial
        {
            get { return _nombreComercial; }
            set { _nombreComercial = value; }
        }

        public string RazonSocial
        {
            get { return _razonSocial; }
            set { _razonSocial = value; }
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

        public string NumIdentidadExacto
        {
            get { return _numIdentidadExacto; }
            set { _numIdentidadExacto = value; }
        }

        #endregion

        #region métodos

        /// <summary>
        /// Sends all ten properties untouched: no trimming and no change of case. Filter text
        /// therefore reaches the procedure exactly as typed, and any matching rules are left to it.
        /// The resulting table ends up in `DT`.
        /// </summary>
        public void ConsultarClientesNube()
        {
            var sSpConsulta = "ConsultarClientesNube";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoIdentidad", IdTipoIdentidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NumIdentidad", NumIdentidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NombreComercial", NombreComercial));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("RazonSocial", RazonSocial));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NumIdentidadExacto", NumIdentidadExacto));

            // The name is set only after the parameter list is complete and just before the run
            // call. The table is read from `objConexion` only after that call returns.
            objConexion.SpName = sSpConsulta;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Sends nine properties; `NumIdentidadExacto` is left out. The three text fields are
        /// normalised before they are added.
        /// </summary>
        public void IngresarClientesNube()
        {
            var sSpInserta = "IngresarClientesNube";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoIdentidad", IdTipoIdentidad));
            // Null stays null; otherwise outer whitespace is removed and the text is upper-cased
            // with the current culture, so "  abc sa " is stored as "ABC SA". Text made only of
            // spaces is not turned into null here; it is sent with zero length.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NumIdentidad", NumIdentidad != null ? NumIdentidad.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NombreComercial", NombreComercial != null ? NombreComercial.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("RazonSocial", RazonSocial != null ? RazonSocial.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sSpInserta;
            objConexion.InsertarComandoSP();
            // Writes the backing field directly, which has the same effect as the `IdGenerado`
            // setter.
            _idGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Applies the same trim and upper-case rule as `IngresarClientesNube`, so an edited record
        /// is sent in the same form as a new one. The row count reported afterwards is copied into
        /// `FilasAfectadas`.
        /// </summary>
        public void ModificarClientesNube()
        {
            var sSpModifica = "ModificarClientesNube";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoIdentidad", IdTipoIdentidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NumIdentidad", NumIdentidad != null ? NumIdentidad.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NombreComercial", NombreComercial != null ? NombreComercial.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("RazonSocial", RazonSocial != null ? RazonSocial.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sSpModifica;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Unlike insert and update, the text fields are passed as set, without trimming or
        /// upper-casing. The same nine parameters are sent, and the reported row count goes to
        /// `FilasAfectadas`.
        /// </summary>
        public void EliminarClientesNube()
        {
            var sSpElimina = "EliminarClientesNube";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoIdentidad", IdTipoIdentidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NumIdentidad", NumIdentidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NombreComercial", NombreComercial));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("RazonSocial", RazonSocial));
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
