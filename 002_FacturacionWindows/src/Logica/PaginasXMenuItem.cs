/*
 * Links a page to a menu item through IdPagina and IdMenuItem, with audit fields, and reads or
 * writes those links through four stored procedures on one Datos.Conexion. The caller assigns the
 * properties, calls one operation and afterwards reads DT, IdGenerado or FilasAfectadas. Each
 * operation adds its parameters to the shared command, names the procedure and runs the matching
 * connection method. SuperAdmor is sent only by the query. Insert, modify and delete never pass
 * it.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class PaginasXMenuItem
    {
        // ****************************************
        // Variables privadas para el control de los datos
        // ****************************************
        #region Variables Privadas
        Datos.Conexion objConexion = new Datos.Conexion();

        /// <summary>
        /// Stays an empty table until ConsultarPaginasXMenuItem replaces it with the connection's
        /// result.
        /// </summary>
        DataTable _dt = new DataTable();
        /// <summary>
        /// Stays -1 until IngresarPaginasXMenuItem stores the key reported by the connection.
        /// </summary>
        int _idGenerado = -1;
        /// <summary>
        /// Stays -1 until a modify or delete stores the connection's affected-row count.
        /// </summary>
        int _filasAfectadas = -1;
        int? _id = null;
        int? _idPagina = null;
        int? _idMenuItem = null;
        int? _idUsuarioInserto = null;
        DateTime? _fechaInserto = null;
        int? _idUsuarioModifico = null;
        DateTime? _fechaModifico = null;
        /// <summary>
        /// Only ConsultarPaginasXMenuItem reads this value. The other operations ignore it.
        /// </summary>
        bool? _superAdmor = null;

        #endregion

        // ****************************************
        // Getters y Setters públicos para el control de los datos
        // ****************************************
        #region Getters y Setters

        public DataTable DT { get => _dt; set => _dt = value; }
        public int IdGenerado { get => _idGenerado; set => _idGenerado = value; }
        public int FilasAfectadas { get => _filasAfectadas; set => _filasAfectadas = value; }
        public int? Id { get => _id; set => _id = value; }
        public int? IdPagina { get => _idPagina; set => _idPagina = value; }
        public int? IdMenuItem { get => _idMenuItem; set => _idMenuItem = value; }
        public int? IdUsuarioInserto { get => _idUsuarioInserto; set => _idUsuarioInserto = value; }
        public DateTime? FechaInserto { get => _fechaInserto; set => _fechaInserto = value; }
        public int? IdUsuarioModifico { get => _idUsuarioModifico; set => _idUsuarioModifico = value; }
        public DateTime? FechaModifico { get => _fechaModifico; set => _fechaModifico = value; }
        public bool? SuperAdmor { get => _superAdmor; set => _superAdmor = value; }

        #endregion

        // ****************************************
        // Operaciones de acceso a los datos públicos para el control
        // ****************************************
        #region Operaciones

        public void ConsultarPaginasXMenuItem()
        {
            string spName = "ConsultarPaginasXMenuItem";

            // Every field is passed as assigned. There are no text fields, so nothing is trimmed
            // or upper-cased in any operation of this class.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPagina", IdPagina));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMenuItem", IdMenuItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            // This call sends eight parameters, while the other operations send seven. SuperAdmor
            // is the extra one.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SuperAdmor", SuperAdmor));

            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP();

            // The result table is copied only after ConsultarComandoSP has filled objConexion.DT.
            DT = objConexion.DT;
        }

        public void IngresarPaginasXMenuItem()
        {
            string spName = "IngresarPaginasXMenuItem";

            // Sends the same seven values as modify and delete, and leaves out SuperAdmor. Id is
            // sent as well, even though the insert reports its key through IdGenerado.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPagina", IdPagina));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMenuItem", IdMenuItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spName;
            objConexion.InsertarComandoSP();

            // Writes the backing field, so IdGenerado returns the connection's generated key.
            _idGenerado = objConexion.IdGenerado;

        }

        public void ModificarPaginasXMenuItem()
        {
            string spName = "ModificarPaginasXMenuItem";

            // Only the procedure name and the connection method differ from the insert. The
            // parameter list is identical.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPagina", IdPagina));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMenuItem", IdMenuItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();

            // The row count is copied after ModificarComandoSP returns. It overwrites any value
            // from an earlier modify or delete.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        public void EliminarPaginasXMenuItem()
        {
            string spName = "EliminarPaginasXMenuItem";

            // The delete also passes every field except SuperAdmor, not just Id. The procedure
            // decides which of them identify the rows.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPagina", IdPagina));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMenuItem", IdMenuItem));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spName;
            objConexion.EliminarComandoSP();

            // The count is read after EliminarComandoSP, in the same way as after a modify.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #endregion

    }
}
