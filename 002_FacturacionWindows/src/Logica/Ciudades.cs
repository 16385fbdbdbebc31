/*
 * Holds one record of country, department and municipality code and name pairs plus audit fields,
 * and exchanges it with the database through four stored procedures run on one Datos.Conexion
 * instance. Each method adds the current property values as parameters on objConexion.ObjComando,
 * sets SpName, calls the matching execute method and copies back objConexion.DT, IdGenerado or
 * FilasAfectadas. The insert and update methods trim and upper-case all six text values before
 * sending them, while the query and delete methods send them unchanged. The connection object is
 * an instance field, so all four methods of one object share the same command.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace Logica
{
    /// <summary>
    /// All properties default to null, so anything the caller leaves unset is passed to the
    /// procedure as a null value rather than an empty string or zero.
    /// </summary>
    public class Ciudades
    {   
        //Instanciacion Conexion para la sql
        Datos.Conexion objConexion = new Datos.Conexion();

        //Variable Datatable para la base de datos
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Holds the empty table from the initializer until ConsultarCiudades assigns
        /// objConexion.DT to it.
        /// </summary>
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// Stays -1 until IngresarCiudades copies objConexion.IdGenerado; no other method changes
        /// it.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// Stays -1 until ModificarCiudades or EliminarCiudades copies objConexion.FilasAfectadas
        /// into it.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        int? _id = null;
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        string _codPais = null;
        public string CodPais
        {
            get { return _codPais; }
            set { _codPais = value; }
        }

        string _pais = null;
        public string Pais
        {
            get { return _pais; }
            set { _pais = value; }
        }

        string _codDepto = null;
        public string CodDepto
        {
            get { return _codDepto; }
            set { _codDepto = value; }
        }

        string _depto = null;
        public string Depto
        {
            get { return _depto; }
            set { _depto = value; }
        }

        string _codMpio = null;
        public string CodMpio
        {
            get { return _codMpio; }
            set { _codMpio = value; }
        }

        string _mpio = null;
        public string Mpio
        {
            get { return _mpio; }
            set { _mpio = value; }
        }

        int? _idUsuarioInserto = null;
        public int? IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }

        /// <summary>
        /// This is sent as the FechaInsercion parameter in all four methods, a different name from
        /// the FechaInserto parameter used by CIDetalle.
        /// </summary>
        DateTime? _fechaInsercion = null;
        public DateTime? FechaInsercion
        {
            get { return _fechaInsercion; }
            set { _fechaInsercion = value; }
        }

        int? _idUsuarioModifico = null;
        public int? IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }

        DateTime? _fechaModifico = null;
        public DateTime? FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }

        /// <summary>
        /// Sends all eleven properties exactly as set, without trimming or upper-casing, to
        /// ConsultarCiudades and replaces DT with objConexion.DT. A search value typed as " bogota
        /// " is therefore passed with its spaces and lower case.
        /// </summary>
        public void ConsultarCiudades()
        {
            string spName = "ConsultarCiudades";
            

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodPais", CodPais));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Pais", Pais));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodDepto", CodDepto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Depto", Depto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodMpio", CodMpio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Mpio", Mpio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInsercion", FechaInsercion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));


            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP();

            DT = objConexion.DT;

        }

        /// <summary>
        /// Inserts through IngresarCiudades with all eleven properties and stores
        /// objConexion.IdGenerado; unlike CIDetalle it has no overload that takes a caller's
        /// connection and transaction.
        /// </summary>
        public void IngresarCiudades()
        {

            string spName = "IngresarCiudades";
            
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // Each of the six text values is trimmed and upper-cased before sending, so " co "
            // becomes "CO"; the null check passes a null value on without calling Trim on it.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodPais", CodPais != null ? CodPais.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Pais", Pais != null ? Pais.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodDepto", CodDepto != null ? CodDepto.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Depto", Depto != null ? Depto.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodMpio", CodMpio != null ? CodMpio.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Mpio", Mpio != null ? Mpio.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInsercion", FechaInsercion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            

            objConexion.SpName = spName;
            objConexion.InsertarComandoSP();
            // Set only after InsertarComandoSP returns, so if that call throws, IdGenerado keeps
            // its previous value.
            _idGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Updates through ModificarCiudades with the same eleven parameters and the same trim and
        /// upper-case step on the six text values as the insert, then copies the affected-row
        /// count.
        /// </summary>
        public void ModificarCiudades()
        {

            string spName = "ModificarCiudades";
            
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodPais", CodPais != null ? CodPais.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Pais", Pais != null ? Pais.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodDepto", CodDepto != null ? CodDepto.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Depto", Depto != null ? Depto.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodMpio", CodMpio != null ? CodMpio.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Mpio", Mpio != null ? Mpio.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInsercion", FechaInsercion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            

            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();

            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends all eleven properties raw to EliminarCiudades; the text values are not normalized
        /// here, so " co " is passed as " co " even though the insert would have sent "CO". The
        /// affected-row count is copied afterwards.
        /// </summary>
        public void EliminarCiudades()
        {
            string spName = "EliminarCiudades";
            
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodPais", CodPais));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Pais", Pais));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodDepto", CodDepto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Depto", Depto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodMpio", CodMpio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Mpio", Mpio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInsercion", FechaInsercion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spName;
            objConexion.EliminarComandoSP();

            FilasAfectadas = objConexion.FilasAfectadas;

        }

    }
}
