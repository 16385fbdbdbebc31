/*
 * Wraps create, read, update and delete calls for one kind of table value through a connection
 * object that runs stored procedures. Each method follows the same path. It copies the instance's
 * properties into SqlParameters on the connection's command, sets the procedure name and runs the
 * matching execute call. It then copies one result back: the result table into DT, the generated
 * id into IdGenerado, or the affected-row count into FilasAfectadas. The insert and both updates
 * trim and uppercase the text fields before sending them, while the query and the delete send them
 * exactly as set.
 */
using System;
using System.Data;

namespace Logica
{
  public class ValoresXTabla
    {
        #region propiedades
        /// <summary>
        /// Each instance owns one connection object, and every method below adds its parameters to
        /// that object's command. Several calls on the same instance therefore share one command.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();

        #region primitivos
        /// <summary>
        /// Starts as an empty table, so reading DT before ConsultarValoresXTabla runs yields zero
        /// rows rather than null.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// Stays -1 until IngresarValoresXTabla copies the connection's generated id into it; no
        /// other method here writes it.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// Stays -1 until a modify or delete method stores the connection's affected-row count, so
        /// -1 means no such call has run yet and 0 means no rows matched.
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
        /// All attributes are nullable and start null. A null boxes to a null parameter value,
        /// which ADO.NET treats as that argument not being supplied to the procedure.
        /// </summary>
        private int? _id = null;
        private int? _idTabla = null;
        private int? _idEmpresa = null;
        private string _valor = null;
        private bool? _activo = null;
        private string _descripcion = null;
        private int? _orden = null;
        /// <summary>
        /// Only ModificarValoresXTablaCodigoActualFamilia sends this value; the other four
        /// procedures get no parameter for it.
        /// </summary>
        private int? _codigoActualFamilia = null;
        private int? _idEmpleadoInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idEmpleadoModifico = null;
        private DateTime? _fechaModifico = null;
        #endregion
        #endregion

        #region getter y setter
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public int? IdTabla
        {
            get { return _idTabla; }
            set { _idTabla = value; }
        }

        public int? IdEmpresa
        {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }

        public string Valor
        {
            get { return _valor; }
            set { _valor = value; }
        }

        public bool? Activo
        {
            get { return _activo; }
            set { _activo = value; }
        }

        public string Descripcion
        {
            get { return _descripcion; }
            set { _descripcion = value; }
        }

        public int? Orden
        {
            get { return _orden; }
            set { _orden = value; }
        }

        public int? CodigoActualFamilia
        {
            get { return _codigoActualFamilia; }
            set { _codigoActualFamilia = value; }
        }

        public int? IdEmpleadoInserto
        {
            get { return _idEmpleadoInserto; }
            set { _idEmpleadoInserto = value; }
        }

        public DateTime? FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }

        public int? IdEmpleadoModifico
        {
            get { return _idEmpleadoModifico; }
            set { _idEmpleadoModifico = value; }
        }

        public DateTime? FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }

        #endregion

        #region metodos
        /// <summary>
        /// Sends every attribute except CodigoActualFamilia as filter values, untrimmed and in
        /// their original case, then replaces DT with the table the connection produced.
        /// </summary>
        public void ConsultarValoresXTabla()
        {
            string Sp = "ConsultarValoresXTabla";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTabla", IdTabla));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Descripcion", Descripcion));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Orden", Orden));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoInserto", IdEmpleadoInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoModifico", IdEmpleadoModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = Sp;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// The order matters: parameters first, then SpName, then the insert call, and IdGenerado
        /// is read only after the call has run.
        /// </summary>
        public void IngresarValoresXTabla()
        {
            string Sp = "IngresarValoresXTabla";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTabla", IdTabla));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpresa", IdEmpresa));
            // Non-null text is trimmed and uppercased with the current culture, so "  caja chica "
            // is sent as "CAJA CHICA". Whitespace-only text becomes an empty string, not null,
            // unlike the blank-to-null handling in Versiones and ZonasClientes.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Valor", Valor != null ? Valor.Trim().ToUpper() : Valor));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Descripcion", Descripcion != null ? Descripcion.Trim().ToUpper() : Descripcion));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Orden", Orden));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoInserto", IdEmpleadoInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoModifico", IdEmpleadoModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = Sp;
            objConexion.InsertarComandoSP();
            IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Sends the same eleven parameters as the insert, with the same trimming and uppercasing
        /// of Valor and Descripcion. The connection's affected-row count ends up in FilasAfectadas.
        /// </summary>
        public void ModificarValoresXTabla()
        {
            string Sp = "ModificarValoresXTabla";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTabla", IdTabla));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Valor", Valor != null ? Valor.Trim().ToUpper() : Valor));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Descripcion", Descripcion != null ? Descripcion.Trim().ToUpper() : Descripcion));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Orden", Orden));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoInserto", IdEmpleadoInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoModifico", IdEmpleadoModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = Sp;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Text goes unnormalized here, so " caja" is sent as " caja" and not as the "CAJA" the
        /// insert would have produced. The row count is copied into FilasAfectadas.
        /// </summary>
        public void EliminarValoresXTabla()
        {
            string Sp = "EliminarValoresXTabla";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTabla", IdTabla));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Descripcion", Descripcion));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Orden", Orden));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoInserto", IdEmpleadoInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoModifico", IdEmpleadoModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = Sp;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// A narrow update that passes only Id, CodigoActualFamilia and IdEmpleadoModifico; any
        /// other attributes set on the instance are not sent. The resulting row count goes into
        /// FilasAfectadas.
        /// </summary>
        public void ModificarValoresXTablaCodigoActualFamilia()
        {
            string Sp = "ModificarValoresXTablaCodigoActualFamilia";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CodigoActualFamilia", CodigoActualFamilia));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdEmpleadoModifico", IdEmpleadoModifico));
            objConexion.SpName = Sp;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        #endregion
    }
}
