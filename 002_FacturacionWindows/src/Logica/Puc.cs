/*
 * Reads and writes account records for a company through stored procedures. A caller sets the
 * nullable properties and then calls one of the four methods. Each method loads the properties
 * into the parameter list of the command held by objConexion, names the procedure through SpName
 * and runs the matching Conexion operation. Results come back in three places: DT after a query,
 * IdGenerado after an insert and FilasAfectadas after an update or delete. Insert and update trim
 * and upper-case Cuenta, Nombre and Razon, while query and delete send every value as it stands.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;

namespace Logica
{
    public class Puc
    {
        /// <summary>
        /// Created once per Puc object and used by all four methods, so every parameter they add
        /// goes onto this same ObjComando instance.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// Starts as an empty table, so DT is not null before ConsultarPuc runs unless a caller
        /// assigns null to it.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT { get { return _dt; } set { _dt = value; } }
        /// <summary>
        /// Stays -1 until IngresarPuc copies the value Conexion reports, so -1 means no insert has
        /// run on this instance.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado { get { return _idGenerado; } set { _idGenerado = value; } }
        /// <summary>
        /// Stays -1 until ModificarPuc or EliminarPuc copies the count that Conexion reports.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas { get { return _filasAfectadas; } set { _filasAfectadas = value; } }
        /// <summary>
        /// This field and every data field after it is nullable and starts null. A property the
        /// caller never sets goes out as a parameter whose value is null, not as 0 or false.
        /// </summary>
        private int? _id = null;
        public int? Id { get { return _id; } set { _id = value; } }
        private int? _idEmpresa = null;
        public int? IdEmpresa { get { return _idEmpresa; } set { _idEmpresa = value; } }
        private string _cuenta = null;
        public string Cuenta { get { return _cuenta; } set { _cuenta = value; } }
        /// <summary>
        /// Only ConsultarPuc sends this value. The insert, update and delete methods never add a
        /// CuentaExacta parameter, so setting it has no effect on them.
        /// </summary>
        private string _cuentaExacta = null;
        public string CuentaExacta { get { return _cuentaExacta; } set { _cuentaExacta = value; } }
        private string _nombre = null;
        public string Nombre { get { return _nombre; } set { _nombre = value; } }
        private string _razon = null;
        public string Razon { get { return _razon; } set { _razon = value; } }
        private bool? _activo = null;
        public bool? Activo { get { return _activo; } set { _activo = value; } }
        private int? _idCuentaPadre = null;
        public int? IdCuentaPadre { get { return _idCuentaPadre; } set { _idCuentaPadre = value; } }
        private int? _idUsuarioInserto = null;
        public int? IdUsuarioInserto { get { return _idUsuarioInserto; } set { _idUsuarioInserto = value; } }
        private DateTime? _fechaInserto = null;
        public DateTime? FechaInserto { get { return _fechaInserto; } set { _fechaInserto = value; } }
        private int? _idUsuarioModifico = null;
        public int? IdUsuarioModifico { get { return _idUsuarioModifico; } set { _idUsuarioModifico = value; } }
        private DateTime? _fechaModifico = null;
        public DateTime? FechaModifico { get { return _fechaModifico; } set { _fechaModifico = value; } }

        /// <summary>
        /// Sends all twelve properties unchanged as filters and then replaces DT with the table
        /// Conexion produced. Text is not trimmed here, so a filter of " 1105" reaches the
        /// procedure with its leading space.
        /// </summary>
        public void ConsultarPuc()
        {
            String spName = "ConsultarPuc";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cuenta", Cuenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CuentaExacta", CuentaExacta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Razon", Razon));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuentaPadre", IdCuentaPadre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Inserts from the current properties and sends eleven parameters, with Id included
        /// whatever it holds. The key that Conexion reports after the insert is stored in
        /// IdGenerado.
        /// </summary>
        public void IngresarPuc()
        {
            String spName = "IngresarPuc";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            // The null-conditional chain leaves null as null and only normalises real text. For
            // example, " 1105 " becomes "1105" and " caja general " becomes "CAJA GENERAL", using
            // current-culture casing. A blank value such as "   " is sent as "", not null, which
            // differs from the blank-to-null rule in PuntosVenta and Reportes.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cuenta", Cuenta?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Razon", Razon?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuentaPadre", IdCuentaPadre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.InsertarComandoSP();
            // This writes to the field rather than the property, which has the same effect because
            // the setter only stores the value.
            _idGenerado = objConexion.IdGenerado;

        }

        /// <summary>
        /// Sends the same eleven parameters with the same trimming and upper-casing as IngresarPuc,
        /// this time to the update procedure. The caller then reads FilasAfectadas for the row
        /// count Conexion reported.
        /// </summary>
        public void ModificarPuc()
        {
            String spName = "ModificarPuc";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cuenta", Cuenta?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Razon", Razon?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuentaPadre", IdCuentaPadre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends the same eleven parameters as the update, but with no trimming or upper-casing, so
        /// text reaches the delete procedure exactly as set. The count from Conexion is copied into
        /// FilasAfectadas.
        /// </summary>
        public void EliminarPuc()
        {
            String spName = "EliminarPuc";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cuenta", Cuenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Razon", Razon));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuentaPadre", IdCuentaPadre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
    }
}
