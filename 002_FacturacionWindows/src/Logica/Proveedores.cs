/*
 * Wraps one supplier record and runs four stored procedures on it: query, insert, update and
 * delete. A caller sets the nullable properties and then calls one of the four methods. Each
 * method adds one SqlParameter per relevant property to the command held by the shared Conexion,
 * sets the procedure name and runs the matching Conexion method. It then copies the result back: a
 * DataTable for the query, the generated id for the insert, and the affected-row count for update
 * and delete. Only the insert and update trim and upper-case the text fields before sending them.
 */
namespace Logica
{
    using System;
    using System.Data;
    using System.Data.SqlClient;

    using Datos;

    public class Proveedores
    {
        /// <summary>
        /// A single Conexion is created with this object and every method goes through it, so
        /// parameters, procedure name and results of each operation all pass through the same
        /// instance.
        /// </summary>
        Conexion objConexion = new Conexion();

        /// <summary>
        /// Holds the rows from the last ConsultarProveedores call; it starts as an empty table
        /// rather than null, so callers can read it before any query has run.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// Stays -1 until IngresarProveedores copies in the id reported by Conexion, so -1 means no
        /// insert has completed on this object.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// Stays -1 until ModificarProveedores or EliminarProveedores copies in the row count
        /// reported by Conexion.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        /// <summary>
        /// This and the record fields below are nullable and start null; in ADO.NET a parameter
        /// whose Value is null is not sent, so the stored procedure uses its own default for that
        /// argument.
        /// </summary>
        private Nullable<int> _id = null;
        public Nullable<int> Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private Nullable<int> _idEmpresa = null;
        public Nullable<int> IdEmpresa
        {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }

        private Nullable<int> _idTipoIdentidad = null;
        public Nullable<int> IdTipoIdentidad
        {
            get { return _idTipoIdentidad; }
            set { _idTipoIdentidad = value; }
        }

        private string _numIdentidad = null;
        public string NumIdentidad
        {
            get { return _numIdentidad; }
            set { _numIdentidad = value; }
        }

        private string _nombreComercial = null;
        public string NombreComercial
        {
            get { return _nombreComercial; }
            set { _nombreComercial = value; }
        }

        private string _razonSocial = null;
        public string RazonSocial
        {
            get { return _razonSocial; }
            set { _razonSocial = value; }
        }

        private Nullable<int> _idCiudad = null;
        public Nullable<int> IdCiudad
        {
            get { return _idCiudad; }
            set { _idCiudad = value; }
        }

        private string _vereda = null;
        public string Vereda
        {
            get { return _vereda; }
            set { _vereda = value; }
        }

        /// <summary>
        /// Sent only by ConsultarProveedores; the insert, update and delete methods add no
        /// parameter for it.
        /// </summary>
        private Nullable<bool> _activo = null;
        public Nullable<bool> Activo
        {
            get { return _activo; }
            set { _activo = value; }
        }

        private Nullable<int> _idUsuarioInserto = null;
        public Nullable<int> IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }

        private Nullable<DateTime> _fechaInserto = null;
        public Nullable<DateTime> FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }

        private Nullable<int> _idUsuarioModifico = null;
        public Nullable<int> IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }

        private Nullable<DateTime> _fechaModifico = null;
        public Nullable<DateTime> FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }

        /// <summary>
        /// Like Activo, this is passed only by ConsultarProveedores, next to NumIdentidad, and no
        /// other method reads it.
        /// </summary>
        private string _numIdentidadExacto = null;
        public string NumIdentidadExacto
        {
            get { return _numIdentidadExacto; }
            set { _numIdentidadExacto = value; }
        }


        /// <summary>
        /// Passes all fourteen record and filter properties, including Activo and
        /// NumIdentidadExacto, with text values unchanged, and replaces DT with the table Conexion
        /// returns.
        /// </summary>
        public void ConsultarProveedores()
        {
            string sp = "ConsultarProveedores";
            
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoIdentidad", IdTipoIdentidad));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("NumIdentidad", NumIdentidad));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreComercial", NombreComercial));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("RazonSocial", RazonSocial));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("Vereda", Vereda));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("NumIdentidadExacto", NumIdentidadExacto));
                // The procedure name is assigned after the parameters are in place and before the
                // execute call, the same order every method here follows.
                objConexion.SpName = sp;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Sends twelve parameters, every record property except Activo and NumIdentidadExacto, and
        /// normalizes the four text fields before they reach the procedure.
        /// </summary>
        public void IngresarProveedores()
        {
            string sp = "IngresarProveedores";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoIdentidad", IdTipoIdentidad));
        // Text is trimmed and upper-cased with the current culture, so "  ferreteria sur " is sent
        // as "FERRETERIA SUR"; the object cast lets a null pass through unchanged, since calling
        // Trim on null would throw and both branches need a common type.
        objConexion.ObjComando.Parameters.Add(new SqlParameter("NumIdentidad", NumIdentidad != null ? NumIdentidad.Trim().ToUpper() : (object)null));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreComercial", NombreComercial != null ? NombreComercial.Trim().ToUpper() : (object)null));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("RazonSocial", RazonSocial != null ? RazonSocial.Trim().ToUpper() : (object)null));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("Vereda", Vereda != null ? Vereda.Trim().ToUpper() : (object)null));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
                objConexion.SpName = sp;
            objConexion.InsertarComandoSP();
            // Writes the backing field directly, with the same effect as going through the
            // IdGenerado setter.
            _idGenerado = objConexion.IdGenerado;
        }
        
        /// <summary>
        /// Sends the same twelve parameters with the same trimming and upper-casing as the insert,
        /// then copies the row count from Conexion into FilasAfectadas.
        /// </summary>
        public void ModificarProveedores()
        {
            string sp = "ModificarProveedores";
            
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoIdentidad", IdTipoIdentidad));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("NumIdentidad", NumIdentidad != null ? NumIdentidad.Trim().ToUpper() : (object)null));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreComercial", NombreComercial != null ? NombreComercial.Trim().ToUpper() : (object)null));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("RazonSocial", RazonSocial != null ? RazonSocial.Trim().ToUpper() : (object)null));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("Vereda", Vereda != null ? Vereda.Trim().ToUpper() : (object)null));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
                objConexion.SpName = sp;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        
        /// <summary>
        /// Sends the same twelve parameters as the insert and update, but the text fields go as
        /// given, without trimming or upper-casing.
        /// </summary>
        public void EliminarProveedores()
        {
            string sp = "EliminarProveedores";
            
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoIdentidad", IdTipoIdentidad));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("NumIdentidad", NumIdentidad));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreComercial", NombreComercial));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("RazonSocial", RazonSocial));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("Vereda", Vereda));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
        objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
                objConexion.SpName = sp;
            // After the delete runs, the row count from Conexion replaces FilasAfectadas,
            // overwriting any value left by an earlier update on this object.
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
    }
}
