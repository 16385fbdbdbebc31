/*
 * Wraps four stored procedures over warehouse records (query, insert, update, delete) behind one
 * object. The caller sets the nullable input properties, calls one method, then reads the matching
 * result property. Each method copies every input property into a named SqlParameter on the shared
 * Conexion command, sets the procedure name and runs it through Conexion. It then copies back DT,
 * IdGenerado or FilasAfectadas. Only the insert and update paths trim and upper-case the text
 * fields before sending them; query and delete send them as set.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Datos;


namespace Logica
{
    public class Bodegas
    {
        /// <summary>
        /// One Conexion per instance, used by all four methods. Each method adds its parameters to
        /// objConexion.ObjComando and sets SpName on it, so the parameters have to be added before
        /// the Conexion call that runs the procedure.
        /// </summary>
        Conexion objConexion = new Conexion();

        #region Propiedades de Retorno
        /// <summary>
        /// Starts as an empty table rather than null, so reading DT before ConsultarBodegas yields
        /// zero rows instead of a null reference. After a query it is reassigned from Conexion
        /// rather than filled in place.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// Stays at -1 until IngresarBodegas copies the value from Conexion, so -1 lets a caller
        /// tell that no insert result has been stored on this instance.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// Holds -1 until ModificarBodegas or EliminarBodegas copies the count from Conexion. The
        /// same field holds the result of whichever of the two ran last.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }
        #endregion

        #region Propiedades
        /// <summary>
        /// Every input property below is nullable and starts as null. A nullable with no value
        /// boxes to a null reference, so new SqlParameter(name, Id) gets a null Value rather than
        /// DBNull.Value. How an unset parameter is treated is then up to SqlClient and the
        /// procedure.
        /// </summary>
        private int? _id = null;
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private int? _idEmpresa = null;
        public int? IdEmpresa
        {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }

        private string _nombre = null;
        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        private string _direccion = null;
        public string Direccion
        {
            get { return _direccion; }
            set { _direccion = value; }
        }

        private int? _idCiudad = null;
        public int? IdCiudad
        {
            get { return _idCiudad; }
            set { _idCiudad = value; }
        }

        private string _telFijo = null;
        public string TelFijo
        {
            get { return _telFijo; }
            set { _telFijo = value; }
        }

        private string _telCelular = null;
        public string TelCelular
        {
            get { return _telCelular; }
            set { _telCelular = value; }
        }

        private int? _idEmpleadoAdmor = null;
        public int? IdEmpleadoAdmor
        {
            get { return _idEmpleadoAdmor; }
            set { _idEmpleadoAdmor = value; }
        }

        private int? _idUsuarioInserto = null;
        public int? IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }

        private DateTime? _fechaInserto = null;
        public DateTime? FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }

        private int? _idUsuarioModifico = null;
        public int? IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }

        private DateTime? _fechaModifico = null;
        public DateTime? FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }

        #endregion

        #region Métodos
        /// <summary>
        /// Sends all twelve properties as the parameters of ConsultarBodegas, whatever mix of them
        /// is set, and keeps the returned rows in DT.
        /// </summary>
        public void ConsultarBodegas()
        {
            string SPName = "ConsultarBodegas";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            // Text filters go out exactly as set, without the Trim and ToUpper that
            // IngresarBodegas and ModificarBodegas apply.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Direccion", Direccion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelFijo", TelFijo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular", TelCelular));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAdmor", IdEmpleadoAdmor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            // The procedure name goes on Conexion only after all parameters are in place, right
            // before the call that runs it.
            objConexion.SpName = SPName;
            objConexion.ConsultarComandoSP();

            // Copies the query result into this object's DT so callers never need objConexion,
            // which is private by default.
            DT = objConexion.DT;
        }

        /// <summary>
        /// Inserts a warehouse from the current properties, Id included, and leaves the key
        /// reported by Conexion in IdGenerado.
        /// </summary>
        public void IngresarBodegas()
        {
            string SPName = "IngresarBodegas";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            // Null stays null; otherwise surrounding spaces are removed and letters are
            // upper-cased with the current culture, e.g. "  bodega norte " is sent as "BODEGA
            // NORTE". The (object)null cast gives both branches of the conditional the same type.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre != null ? Nombre.Trim().ToUpper() : (object)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Direccion", Direccion != null ? Direccion.Trim().ToUpper() : (object)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
            // Phone fields get the same treatment, so " 555-0101 " is sent as "555-0101";
            // upper-casing only changes letters.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelFijo", TelFijo != null ? TelFijo.Trim().ToUpper() : (object)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular", TelCelular != null ? TelCelular.Trim().ToUpper() : (object)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAdmor", IdEmpleadoAdmor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = SPName;
            objConexion.InsertarComandoSP();

            // Read right after InsertarComandoSP. If that call throws, this line is skipped and
            // IdGenerado keeps its previous value (-1 on a fresh instance).
            IdGenerado = objConexion.IdGenerado;

        }

        /// <summary>
        /// Updates a warehouse, sending the same twelve parameters with the same text normalisation
        /// as the insert, and stores the count Conexion reports in FilasAfectadas.
        /// </summary>
        public void ModificarBodegas()
        {
            string SPName = "ModificarBodegas";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre != null ? Nombre.Trim().ToUpper() : (object)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Direccion", Direccion != null ? Direccion.Trim().ToUpper() : (object)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelFijo", TelFijo != null ? TelFijo.Trim().ToUpper() : (object)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular", TelCelular != null ? TelCelular.Trim().ToUpper() : (object)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAdmor", IdEmpleadoAdmor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = SPName;
            objConexion.ModificarComandoSP();

            // Overwrites any count left by an earlier EliminarBodegas on this instance.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Deletes through EliminarBodegas; all twelve properties are sent, and the text values go
        /// through untouched.
        /// </summary>
        public void EliminarBodegas()
        {
            string SPName = "EliminarBodegas";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Direccion", Direccion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelFijo", TelFijo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular", TelCelular));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAdmor", IdEmpleadoAdmor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = SPName;
            objConexion.EliminarComandoSP();

            // As after the update, the count is set only if EliminarComandoSP returns normally.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #endregion

    }
}
