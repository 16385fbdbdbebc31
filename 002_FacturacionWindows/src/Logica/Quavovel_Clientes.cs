/*
 * Stored-procedure wrapper for one customer table: the caller sets property values, then calls one
 * of four methods. Each method adds all ten column properties as SqlParameters to the command
 * owned by its Datos.Conexion, names the procedure and runs it through the matching Conexion call.
 * It then copies the result back: the query table into DT, the new key into IdGenerado, or the
 * affected row count into FilasAfectadas. Insert and update normalize the two social handles
 * first; query and delete pass every value as set.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class Quavovel_Clientes
    {
        #region Variables

        /// <summary>
        /// Each instance owns one Conexion and its command. Parameters are added to that command
        /// and this class never clears them, so use a fresh instance for each procedure call unless
        /// Conexion clears them itself.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// Starts as an empty table, so DT is not null before a query unless a caller sets it to
        /// null.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Stays -1 until an insert copies back the key reported by Conexion.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// Stays -1 until a modify or delete copies back the row count.
        /// </summary>
        private int _filasAfectadas = -1;
        /// <summary>
        /// All column values are nullable. A null boxes to a null parameter Value, which SqlClient
        /// treats as not supplied rather than as DBNull, so the procedure's parameter default
        /// applies.
        /// </summary>
        private int? _id = null;
        private int? _idBradavelClientes = null;
        private DateTime? _fechaNacimiento = null;
        private int? _sexo = null;
        private String _facebook = null;
        private String _twitter = null;
        private int? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;
        #endregion

        #region Propiedades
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
        public int? IdBradavelClientes
        {
            get { return _idBradavelClientes; }
            set { _idBradavelClientes = value; }
        }
        public DateTime? FechaNacimiento
        {
            get { return _fechaNacimiento; }
            set { _fechaNacimiento = value; }
        }
        public int? Sexo
        {
            get { return _sexo; }
            set { _sexo = value; }
        }
        public String Facebook
        {
            get { return _facebook; }
            set { _facebook = value; }
        }
        public String Twitter
        {
            get { return _twitter; }
            set { _twitter = value; }
        }
        public int? IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }
        public DateTime? FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }
        public int? IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }
        public DateTime? FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }
        #endregion

        #region Metodos
        #region ConsultarQuavovel_Clientes

        /// <summary>
        /// Sends every property as a parameter and replaces DT with the table Conexion holds after
        /// ConsultarComandoSP. Facebook and Twitter go untrimmed and in their original case, unlike
        /// on insert and update.
        /// </summary>
        public void ConsultarQuavovel_Clientes()
        {
            string spNombre = "ConsultarQuavovel_Clientes";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBradavelClientes", IdBradavelClientes));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaNacimiento", FechaNacimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sexo", Sexo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Facebook", Facebook));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Twitter", Twitter));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spNombre;
            // Both the parameters and SpName must be on Conexion before ConsultarComandoSP runs.
            objConexion.ConsultarComandoSP();

            DT = objConexion.DT;
        }

        #endregion
        #region IngresarQuavovel_Clientes

        /// <summary>
        /// Inserts a row and reads back the generated key. Id is sent too, exactly as set, so it is
        /// null unless the caller filled it.
        /// </summary>
        public void IngresarQuavovel_Clientes()
        {
            string spNombre = "IngresarQuavovel_Clientes";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBradavelClientes", IdBradavelClientes));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaNacimiento", FechaNacimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sexo", Sexo));
            // A blank handle becomes null; any other is trimmed and lowercased with the current
            // culture. For example, "  @Alias " is sent as "@alias" and "   " is sent as null.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Facebook", ((Facebook == null || Facebook.Trim() == "") ? null : Facebook.Trim().ToLower())));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Twitter", ((Twitter == null || Twitter.Trim() == "") ? null : Twitter.Trim().ToLower())));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spNombre;
            objConexion.InsertarComandoSP();

            // Writes the backing field directly, which has the same effect as setting IdGenerado.
            _idGenerado = objConexion.IdGenerado;
        }
        #endregion

        #region ModificarQuavovel_Clientes
        /// <summary>
        /// Updates with the same normalization as insert and records the row count Conexion
        /// reports.
        /// </summary>
        public void ModificarQuavovel_Clientes()
        {
            string spNombre = "ModificarQuavovel_Clientes";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBradavelClientes", IdBradavelClientes));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaNacimiento", FechaNacimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sexo", Sexo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Facebook", ((Facebook == null || Facebook.Trim() == "") ? null : Facebook.Trim().ToLower())));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Twitter", ((Twitter == null || Twitter.Trim() == "") ? null : Twitter.Trim().ToLower())));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spNombre;
            objConexion.ModificarComandoSP();

            // This class does not check the count; callers read FilasAfectadas to tell whether a
            // row changed.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #endregion

        #region EliminarQuavovel_Clientes
        /// <summary>
        /// Deletes through the procedure, sending all ten values unnormalized, and records the
        /// reported row count.
        /// </summary>
        public void EliminarQuavovel_Clientes()
        {
            string spNombre = "EliminarQuavovel_Clientes";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBradavelClientes", IdBradavelClientes));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaNacimiento", FechaNacimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sexo", Sexo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Facebook", Facebook));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Twitter", Twitter));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spNombre;
            objConexion.EliminarComandoSP();

            FilasAfectadas = objConexion.FilasAfectadas;
        }
        #endregion
        #endregion
    }
}
