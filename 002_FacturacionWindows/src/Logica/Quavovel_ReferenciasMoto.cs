/*
 * Runs four stored procedures named after this class (query, insert, update and delete) for one
 * Referencia record tied to a brand key. The caller sets the properties and calls one method. That
 * method adds the seven data properties as SqlParameters to the instance's Datos.Conexion command,
 * sets the procedure name and runs it. The method then copies back the table into DT, the
 * generated key into IdGenerado, or the affected row count into FilasAfectadas. Only the insert
 * and update trim and uppercase Referencia, and they send blank text as null.
 */
using System;
using System.Data;

namespace Logica
{
    public class Quavovel_ReferenciasMoto
    {
        #region "Atributos de Conexion"
        /// <summary>
        /// One connection per instance. Every method adds parameters to its command and reads its
        /// result from it afterwards. This class never clears those parameters.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        #endregion

        #region "Atributos"
        /// <summary>
        /// Empty table until ConsultarQuavovel_ReferenciasMoto replaces it with the connection's
        /// DT.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// -1 until IngresarQuavovel_ReferenciasMoto copies the generated key back.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// -1 until ModificarQuavovel_ReferenciasMoto or EliminarQuavovel_ReferenciasMoto copies
        /// the row count back.
        /// </summary>
        private int _filasAfectadas = -1;

        private Nullable<int> _id;
        /// <summary>
        /// Key of the owning brand in Quavovel_MarcasMoto.
        /// </summary>
        private Nullable<int> _idMarca;
        /// <summary>
        /// Text normalized only on insert and update. Query and delete send it exactly as set.
        /// </summary>
        private string _referencia;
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

        public Nullable<int> IdMarca
        {
            get { return _idMarca; }
            set { _idMarca = value; }
        }

        public string Referencia
        {
            get { return _referencia; }
            set { _referencia = value; }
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
        /// Sends every property raw. An unset Id or IdMarca is passed as a parameter with a null
        /// Value, and Referencia keeps any spaces and lowercase letters.
        /// </summary>
        public void ConsultarQuavovel_ReferenciasMoto()
        {
            string query = "ConsultarQuavovel_ReferenciasMoto";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            // IdMarca is passed as set. This class does not check that it names an existing brand.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdMarca", this.IdMarca));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Referencia", this.Referencia));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));

            objConexion.SpName = query;
            objConexion.ConsultarComandoSP();
            this.DT = objConexion.DT;
        }

        /// <summary>
        /// Inserts with Referencia normalized and the keys and audit fields passed as set. The new
        /// key is copied back after InsertarComandoSP returns.
        /// </summary>
        public void IngresarQuavovel_ReferenciasMoto()
        {
            string query = "IngresarQuavovel_ReferenciasMoto";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdMarca", this.IdMarca));
            // Trimmed and uppercased with the current culture, and null or whitespace-only becomes
            // null. For example, " cb 190r " is sent as "CB 190R" and "  " as null.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Referencia", (this.Referencia != null && this.Referencia.Trim() != "") ? this.Referencia.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));

            objConexion.SpName = query;
            objConexion.InsertarComandoSP();
            // Only read after the insert call returns, so a thrown exception leaves IdGenerado at
            // its previous value, -1 at first.
            this.IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Updates using the same Referencia rule as the insert, so edited and new references reach
        /// the procedure in the same trimmed, uppercase form.
        /// </summary>
        public void ModificarQuavovel_ReferenciasMoto()
        {
            string query = "ModificarQuavovel_ReferenciasMoto";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdMarca", this.IdMarca));
            // A blank Referencia is sent as null, not as an empty string.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Referencia", (this.Referencia != null && this.Referencia.Trim() != "") ? this.Referencia.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));

            objConexion.SpName = query;
            objConexion.ModificarComandoSP();
            this.FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Deletes by passing every property raw, the same way the query does.
        /// </summary>
        public void EliminarQuavovel_ReferenciasMoto()
        {
            string query = "EliminarQuavovel_ReferenciasMoto";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdMarca", this.IdMarca));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Referencia", this.Referencia));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));

            objConexion.SpName = query;
            // Runs the procedure named just above with the seven parameters. The row count is
            // copied into FilasAfectadas only after this call returns.
            objConexion.EliminarComandoSP();
            this.FilasAfectadas = objConexion.FilasAfectadas;
        }


    }
}
