/*
 * Wraps the stored procedures for accounting concepts, each with a code, a name, a linked account
 * and an active flag. Callers fill the nullable properties and call one method. The method adds
 * the values as `SqlParameter` objects to the command of this instance's `Conexion`, names the
 * procedure and runs it. It then moves the outcome into `DT`, `IdGenerado` or `FilasAfectadas`.
 * Insert and update clean `Codigo` and `Nombre`, mapping blank text to null; query and delete pass
 * them as given.
 */
using System.Data;

namespace Logica
{
    #region clase

    public class ConceptosContables
    {
        #region atributos

        /// <summary>
        /// Private to each instance, so the parameter collections of separate objects are never
        /// mixed. Properties must be set before any method runs, since the values are read only at
        /// call time.
        /// </summary>
        private Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// An empty table until the query path replaces it, so early reads see no rows.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// -1 until `IngresarConceptosContables` copies the id reported by `objConexion`.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// -1 until update or delete copies the count reported by `objConexion`.
        /// </summary>
        private int _filasAfectadas = -1;
        private int? _id = null;
        private string _codigo = null;
        private string _nombre = null;
        private int? _idCuenta = null;
        /// <summary>
        /// Nullable so the flag can be left unset. The parameter then carries null instead of true
        /// or false, which lets a query skip filtering on it.
        /// </summary>
        private bool? _activo = null;
        private int? _idUsuarioInserto = null;
        private System.DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private System.DateTime? _fechaModifico = null;
        /// <summary>
        /// Read only by `ConsultarConceptosContables`; insert, update and delete never send it.
        /// </summary>
        private string _codigoExacto = null;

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

        public string Codigo
        {
            get { return _codigo; }
            set { _codigo = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        public int? IdCuenta
        {
            get { return _idCuenta; }
            set { _idCuenta = value; }
        }

        public bool? Activo
        {
            get { return _activo; }
            set { _activo = value; }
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

        public string CodigoExacto
        {
            get { return _codigoExacto; }
            set { _codigoExacto = value; }
        }

        #endregion

        #region métodos

        /// <summary>
        /// Sends all ten properties, text included, exactly as assigned, with no trimming or case
        /// change. The table returned by the procedure is then placed in `DT`.
        /// </summary>
        public void ConsultarConceptosContables()
        {
            var sSpConsulta = "ConsultarConceptosContables";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Codigo", Codigo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCuenta", IdCuenta));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CodigoExacto", CodigoExacto));

            // The procedure name is set after every parameter is in place and before
            // `ConsultarComandoSP`. `DT` is read only once that call has returned.
            objConexion.SpName = sSpConsulta;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Sends nine properties, leaving out `CodigoExacto`. `Codigo` and `Nombre` are cleaned
        /// first, and the new id is then stored.
        /// </summary>
        public void IngresarConceptosContables()
        {
            var sSpInserta = "IngresarConceptosContables";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            // Null or blank text becomes null. Anything else is trimmed and upper-cased with the
            // current culture: " cta1 " is sent as "CTA1" and "   " is sent as null.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Codigo", Codigo != null && Codigo.Trim() != "" ? Codigo.Trim().ToUpper() : null));
            // Same rule as `Codigo`: " venta " becomes "VENTA", while an empty or space-only name
            // is sent as null.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nombre", Nombre != null && Nombre.Trim() != "" ? Nombre.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCuenta", IdCuenta));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sSpInserta;
            objConexion.InsertarComandoSP();
            // Sets the backing field rather than the `IdGenerado` property; both hold the same
            // value afterwards.
            _idGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Uses the same blank-to-null and upper-case rule as insert, so an update cannot store a
        /// code or name differing only in case or outer spaces. The row count is copied afterwards.
        /// </summary>
        public void ModificarConceptosContables()
        {
            var sSpModifica = "ModificarConceptosContables";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Codigo", Codigo != null && Codigo.Trim() != "" ? Codigo.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nombre", Nombre != null && Nombre.Trim() != "" ? Nombre.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCuenta", IdCuenta));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sSpModifica;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends the nine properties without cleaning `Codigo` or `Nombre`. A value like " cta1 "
        /// is passed as is, even though insert would have stored it as "CTA1".
        /// </summary>
        public void EliminarConceptosContables()
        {
            var sSpElimina = "EliminarConceptosContables";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Codigo", Codigo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCuenta", IdCuenta));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sSpElimina;
            objConexion.EliminarComandoSP();
            // Copies the reported row count; until this or the update method runs,
            // `FilasAfectadas` remains -1.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #endregion
    }

    #endregion
}
