/*
 * Wraps four stored procedures over records that carry a name and a basic salary. The caller sets
 * the nullable properties, calls ConsultarCargos, IngresarCargos, ModificarCargos or
 * EliminarCargos, and reads DT, IdGenerado or FilasAfectadas. Each method adds seven parameters to
 * the shared Conexion command, sets SpName and runs it. Only insert and update trim and upper-case
 * Nombre.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Datos;


namespace Logica
{
    public class Cargos
    {
        /// <summary>
        /// Shared by all four methods; each one adds its parameters to ObjComando and sets SpName
        /// before the Conexion call.
        /// </summary>
        Conexion objConexion = new Conexion();

        #region Propiedades de Retorno
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// A value of -1 marks that IngresarCargos has not stored a key on this instance.
        /// FilasAfectadas uses -1 the same way for update and delete.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }
        #endregion

        #region Propiedades
        private int? _id = null;
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _nombre = null;
        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        /// <summary>
        /// Declared decimal? so an unset salary boxes to a null parameter Value instead of 0. All
        /// four methods send it unchanged, with no rounding or range check.
        /// </summary>
        private decimal? _salarioBasico = null;
        public decimal? SalarioBasico
        {
            get { return _salarioBasico; }
            set { _salarioBasico = value; }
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
        /// Sends all seven properties as parameters of ConsultarCargos and keeps the returned table
        /// in DT. Unlike insert and update, Nombre is sent untrimmed.
        /// </summary>
        public void ConsultarCargos()
        {
            string SPName = "ConsultarCargos";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SalarioBasico", SalarioBasico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = SPName;
            objConexion.ConsultarComandoSP();

            DT = objConexion.DT;
        }

        /// <summary>
        /// Inserts from the current properties, Id included, and stores the key Conexion reports in
        /// IdGenerado.
        /// </summary>
        public void IngresarCargos()
        {
            string SPName = "IngresarCargos";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // Trimmed and upper-cased with the current culture, e.g. " auxiliar de bodega "
            // becomes "AUXILIAR DE BODEGA". Null is passed as null, and the (object)null cast lets
            // both branches share a type.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre != null ? Nombre.Trim().ToUpper() : (object)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SalarioBasico", SalarioBasico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = SPName;
            objConexion.InsertarComandoSP();

            // Only reached if InsertarComandoSP returns normally, so an exception leaves
            // IdGenerado at its earlier value.
            IdGenerado = objConexion.IdGenerado;

        }

        /// <summary>
        /// Update with the same parameters and Nombre normalisation as the insert; the affected-row
        /// count lands in FilasAfectadas.
        /// </summary>
        public void ModificarCargos()
        {
            string SPName = "ModificarCargos";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre != null ? Nombre.Trim().ToUpper() : (object)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SalarioBasico", SalarioBasico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = SPName;
            objConexion.ModificarComandoSP();

            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Delete sends every property as set, with no trimming, and stores the count Conexion
        /// reports.
        /// </summary>
        public void EliminarCargos()
        {
            string SPName = "EliminarCargos";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("SalarioBasico", SalarioBasico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = SPName;
            objConexion.EliminarComandoSP();

            // Shares FilasAfectadas with ModificarCargos, so it holds whichever of the two ran
            // last.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #endregion

    }
}
