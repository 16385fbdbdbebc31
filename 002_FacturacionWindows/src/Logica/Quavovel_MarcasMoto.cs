/*
 * Runs four stored procedures named after this class (query, insert, update and delete) for one
 * Marca record. The caller sets the public properties first, then calls one method. That method
 * copies the six data properties into SqlParameters on the instance's Datos.Conexion command, sets
 * the procedure name and runs it. Afterwards it copies one result back: the query's table into DT,
 * the new key into IdGenerado, or the row count into FilasAfectadas. Marca is trimmed and
 * uppercased only on insert and update. This class never clears the command's parameter collection
 * itself.
 */
using System;
using System.Data;

namespace Logica
{
    public class Quavovel_MarcasMoto
    {
        #region "Atributos de Conexion"
        /// <summary>
        /// One connection object per instance, created with it. All four methods add their
        /// parameters to its command and read their results from its DT, IdGenerado or
        /// FilasAfectadas after the call returns.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        #endregion

        #region "Atributos"
        /// <summary>
        /// Starts as an empty table, so DT is not null before ConsultarQuavovel_MarcasMoto runs.
        /// That method replaces it with the connection's table.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// -1 stays here until IngresarQuavovel_MarcasMoto copies the generated id back.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// -1 until ModificarQuavovel_MarcasMoto or EliminarQuavovel_MarcasMoto copies back the
        /// connection's affected row count.
        /// </summary>
        private int _filasAfectadas = -1;

        private Nullable<int> _id;
        private string _marca;
        private Nullable<int> _idUsuarioInserto;
        private Nullable<System.DateTime> _fechaInserto;
        private Nullable<int> _idUsuarioModifico;
        private Nullable<System.DateTime> _fechaModifico;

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

        public Nullable<int> Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Marca
        {
            get { return _marca; }
            set { _marca = value; }
        }

        public Nullable<int> IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }

        public Nullable<System.DateTime> FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }

        public Nullable<int> IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }

        public Nullable<System.DateTime> FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }

        #endregion


        /// <summary>
        /// Sends every property exactly as set, with no trimming or case change. A
        /// Nullable&lt;int&gt; or Nullable&lt;DateTime&gt; with no value boxes to null, so that
        /// parameter is added with a null Value. The result is whatever table the connection
        /// exposes after the procedure runs.
        /// </summary>
        public void ConsultarQuavovel_MarcasMoto()
        {
            string query = "ConsultarQuavovel_MarcasMoto";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Marca", this.Marca));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));

            // The procedure name is set only after all parameters are added, just before the call
            // that runs it. ConsultarComandoSP is the step that uses both.
            objConexion.SpName = query;
            objConexion.ConsultarComandoSP();
            this.DT = objConexion.DT;
        }

        /// <summary>
        /// Marca is normalized before it is sent, and the other five properties are sent as set.
        /// The Id property is still passed even though the key is read back afterwards.
        /// </summary>
        public void IngresarQuavovel_MarcasMoto()
        {
            string query = "IngresarQuavovel_MarcasMoto";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            // A null or whitespace-only Marca is sent as null, and anything else is trimmed and
            // uppercased with the current culture. For example, "  honda " becomes "HONDA" and "
            // " becomes null.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Marca", (this.Marca != null && this.Marca.Trim() != "") ? this.Marca.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));

            objConexion.SpName = query;
            objConexion.InsertarComandoSP();
            // Copied only after InsertarComandoSP returns. If that call throws, IdGenerado keeps
            // its earlier value, which starts at -1.
            this.IdGenerado = objConexion.IdGenerado;
        }

        public void ModificarQuavovel_MarcasMoto()
        {
            string query = "ModificarQuavovel_MarcasMoto";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            // Applies the same trim, uppercase and blank-to-null rule as the insert, so an updated
            // Marca reaches the procedure in the same form a new one does.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Marca", (this.Marca != null && this.Marca.Trim() != "") ? this.Marca.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));

            objConexion.SpName = query;
            objConexion.ModificarComandoSP();
            this.FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Like the query, it sends Marca raw: "honda" stays lowercase and "  " stays as spaces.
        /// The count read afterwards is the connection's affected row count.
        /// </summary>
        public void EliminarQuavovel_MarcasMoto()
        {
            string query = "EliminarQuavovel_MarcasMoto";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Marca", this.Marca));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));

            objConexion.SpName = query;
            objConexion.EliminarComandoSP();
            this.FilasAfectadas = objConexion.FilasAfectadas;
        }


    }
}
