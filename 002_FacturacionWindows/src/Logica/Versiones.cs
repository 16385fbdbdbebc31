/*
 * Handles query, insert, update and delete for version records, each holding a page, a feature, a
 * date and a version string, through stored procedures run by a per-instance connection object.
 * Each method loads the instance's properties into SqlParameters on the connection's command,
 * names the procedure and runs it. It then copies back the result table, the generated id or the
 * affected-row count. The insert and the update normalize text by sending blank values as null and
 * the rest trimmed and uppercased. A separate parameterless query fetches the system version into
 * DT.
 */
using System;
using System.Data;

namespace Logica
{
  public class Versiones
    {
        #region propiedades
        /// <summary>
        /// One connection object per instance. Every method adds its parameters to this object's
        /// command before running.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();

        #region primitivos
        /// <summary>
        /// Empty until a query method replaces it, so DT is never null before the first query.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// Stays -1 until IngresarVersiones copies in the connection's generated id.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// Stays -1 until ModificarVersiones or EliminarVersiones stores the affected-row count.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }
        #endregion

        #region atributos
        /// <summary>
        /// Nullable attributes start null and reach the procedures as null parameter values, which
        /// ADO.NET treats as arguments not supplied.
        /// </summary>
        private int? _id = null;
        private string _pagina = null;
        private string _funcionalidad = null;
        private DateTime? _fecha= null;
        private string _version = null;
        #endregion
        #endregion

        #region getter y setter
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Pagina
        {
            get { return _pagina; }
            set { _pagina = value; }
        }

        public string Funcionalidad
        {
            get { return _funcionalidad; }
            set { _funcionalidad = value; }
        }

        public DateTime? Fecha
        {
            get { return _fecha; }
            set { _fecha = value; }
        }

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        #endregion

        #region metodos
        /// <summary>
        /// Filters use the raw property values with no trimming or case change, and the result
        /// table replaces DT.
        /// </summary>
        public void ConsultarVersiones()
        {
            string Sp = "ConsultarVersiones";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Pagina", Pagina));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Funcionalidad", Funcionalidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Version", Version));
            objConexion.SpName = Sp;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// IdGenerado is read only after InsertarComandoSP has run, so it reflects this insert.
        /// </summary>
        public void IngresarVersiones()
        {
            string Sp = "IngresarVersiones";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            // Null or whitespace-only text is sent as null, so "   " becomes null. Other text is
            // trimmed and uppercased with the current culture, so " v1.2 " becomes "V1.2".
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Pagina",  Pagina != null && Pagina.Trim()!= "" ? Pagina.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Funcionalidad",  Funcionalidad != null && Funcionalidad.Trim()!= "" ? Funcionalidad.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Version",  Version != null && Version.Trim()!= "" ? Version.Trim().ToUpper() : null));
            objConexion.SpName = Sp;
            objConexion.InsertarComandoSP();
            IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Applies the same blank-to-null and uppercase rules as the insert, then stores the
        /// connection's affected-row count.
        /// </summary>
        public void ModificarVersiones()
        {
            string Sp = "ModificarVersiones";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Pagina",  Pagina != null && Pagina.Trim()!= "" ? Pagina.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Funcionalidad",  Funcionalidad != null && Funcionalidad.Trim()!= "" ? Funcionalidad.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Version",  Version != null && Version.Trim()!= "" ? Version.Trim().ToUpper() : null));
            objConexion.SpName = Sp;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends the values as set, without normalization, and copies the row count into
        /// FilasAfectadas.
        /// </summary>
        public void EliminarVersiones()
        {
            string Sp = "EliminarVersiones";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Pagina", Pagina));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Funcionalidad", Funcionalidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Version", Version));
            objConexion.SpName = Sp;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Adds no parameters of its own and only sets the procedure name before running the query.
        /// The resulting table replaces DT.
        /// </summary>
        public void ConsultarVersionSistema()
        {
            string Sp = "ConsultarVersionSistema";
            objConexion.SpName = Sp;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }
        #endregion
    }
}
