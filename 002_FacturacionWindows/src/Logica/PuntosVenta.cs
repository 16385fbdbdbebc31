/*
 * Reads and writes point-of-sale records belonging to a company through stored procedures,
 * following the same shape as Puc and Reportes. Values sit in nullable properties, and each method
 * copies them into the parameter list of the command owned by objConexion, sets SpName and runs
 * one Conexion operation. Query results arrive in DT, a new key arrives in IdGenerado, and update
 * or delete counts arrive in FilasAfectadas. Insert and update normalise the four text fields so
 * that blank input becomes null and other text is trimmed and upper-cased. Query and delete send
 * every value unchanged.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class PuntosVenta
    {
        /// <summary>
        /// Created once per instance and not recreated between calls, so every method adds its
        /// parameters to this object's ObjComando.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// Starts as an empty table and is replaced only by ConsultarPuntosVenta or by a caller.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT { get { return _dt; } set { _dt = value; } }
        /// <summary>
        /// Stays -1 until IngresarPuntosVenta copies the key Conexion reports, so a caller can tell
        /// whether an insert has run on this instance.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado { get { return _idGenerado; } set { _idGenerado = value; } }
        /// <summary>
        /// Stays -1 until the update or delete method copies the count from Conexion.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas { get { return _filasAfectadas; } set { _filasAfectadas = value; } }
        /// <summary>
        /// All data fields start null, and a property the caller never sets is sent as a parameter
        /// with a null value.
        /// </summary>
        private int? _id = null;
        public int? Id { get { return _id; } set { _id = value; } }
        private int? _idEmpresa = null;
        public int? IdEmpresa { get { return _idEmpresa; } set { _idEmpresa = value; } }
        private string _nombre = null;
        public string Nombre { get { return _nombre; } set { _nombre = value; } }
        private string _direccion = null;
        public string Direccion { get { return _direccion; } set { _direccion = value; } }
        private int? _idCiudad = null;
        public int? IdCiudad { get { return _idCiudad; } set { _idCiudad = value; } }
        private string _telFijo = null;
        public string TelFijo { get { return _telFijo; } set { _telFijo = value; } }
        private string _telCelular = null;
        public string TelCelular { get { return _telCelular; } set { _telCelular = value; } }
        private int? _idEmpleadoAdmor = null;
        public int? IdEmpleadoAdmor { get { return _idEmpleadoAdmor; } set { _idEmpleadoAdmor = value; } }
        private int? _idUsuarioInserto = null;
        public int? IdUsuarioInserto { get { return _idUsuarioInserto; } set { _idUsuarioInserto = value; } }
        private DateTime? _fechaInserto = null;
        public DateTime? FechaInserto { get { return _fechaInserto; } set { _fechaInserto = value; } }
        private int? _idUsuarioModifico = null;
        public int? IdUsuarioModifico { get { return _idUsuarioModifico; } set { _idUsuarioModifico = value; } }
        private DateTime? _fechaModifico = null;
        public DateTime? FechaModifico { get { return _fechaModifico; } set { _fechaModifico = value; } }

        /// <summary>
        /// Passes all twelve properties unchanged as filters and replaces DT with the table
        /// Conexion produced. Blank strings go out as blank strings here, not as null.
        /// </summary>
        public void ConsultarPuntosVenta()
        {
            String spName = "ConsultarPuntosVenta";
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
            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Inserts from the current properties and sends all twelve parameters, Id included. The
        /// generated key that Conexion reports is stored in IdGenerado.
        /// </summary>
        public void IngresarPuntosVenta()
        {
            String spName = "IngresarPuntosVenta";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            // Every text value goes through the same test: null or whitespace-only gives null, and
            // anything else is trimmed and upper-cased. For example, " centro " becomes "CENTRO"
            // and "   " becomes null. Unlike Puc, an empty value never goes out as an empty string
            // from this method.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", (Nombre != null && Nombre.Trim() != "" ? Nombre.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Direccion", (Direccion != null && Direccion.Trim() != "" ? Direccion.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
            // Phone numbers get the same treatment. Upper-casing leaves digits unchanged and only
            // affects letters, so " ext 12 " is sent as "EXT 12".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelFijo", (TelFijo != null && TelFijo.Trim() != "" ? TelFijo.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular", (TelCelular != null && TelCelular.Trim() != "" ? TelCelular.Trim().ToUpper() : null)));
            // IdEmpleadoAdmor and IdCiudad are sent as plain nullable ints, and no normalisation
            // applies to them.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAdmor", IdEmpleadoAdmor));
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
        /// Sends the same twelve parameters to the update procedure, with the same blank-to-null
        /// and upper-case rule as the insert. FilasAfectadas then holds the count that Conexion
        /// reports.
        /// </summary>
        public void ModificarPuntosVenta()
        {
            String spName = "ModificarPuntosVenta";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            // The same test as in the insert applies here, so clearing a field in the form (for
            // example setting Direccion to "") sends null rather than an empty string.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", (Nombre != null && Nombre.Trim() != "" ? Nombre.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Direccion", (Direccion != null && Direccion.Trim() != "" ? Direccion.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelFijo", (TelFijo != null && TelFijo.Trim() != "" ? TelFijo.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular", (TelCelular != null && TelCelular.Trim() != "" ? TelCelular.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoAdmor", IdEmpleadoAdmor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        /// <summary>
        /// Sends all twelve properties raw, without the blank-to-null rule, so a Nombre of ""
        /// reaches the delete procedure as an empty string rather than null. FilasAfectadas
        /// receives the count from Conexion.
        /// </summary>
        public void EliminarPuntosVenta()
        {
            String spName = "EliminarPuntosVenta";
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
            objConexion.SpName = spName;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
    }
}
