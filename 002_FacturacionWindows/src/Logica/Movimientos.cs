/*
 * Maps one movement record onto SQL Server stored procedures through a single Datos.Conexion
 * instance kept for the object's lifetime. Callers set the nullable properties and then call a
 * Consultar, Ingresar, Modificar or Eliminar method. That method adds named SqlParameters built
 * from the current property values to the connection's command, sets the procedure name, and runs
 * the matching Conexion call. It then copies the outcome into DT, IdGenerado or FilasAfectadas.
 * The tool code, reference, name and date-range properties are sent only by ConsultarMovimientos,
 * so they act purely as query filters. This class never clears the command's parameters itself.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    /// <summary>
    /// Every property starts as null. An unset value therefore reaches the procedure as a null
    /// parameter value rather than as a zero or empty string.
    /// </summary>
    public class Movimientos
    {
        /// <summary>
        /// Shared by all methods. Each call adds its parameters to ObjComando on this same instance
        /// and reads results back from it.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();

        /// <summary>
        /// Starts as an empty table, so reading DT before ConsultarMovimientos gives zero rows
        /// instead of null. It is replaced wholesale by the table Conexion returns.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// Stays -1 until IngresarMovimientos copies the id reported by Conexion. A value of -1
        /// therefore means no insert has been run on this object.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// Stays -1 until ModificarMovimientos or EliminarMovimientos copies the row count from
        /// Conexion.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        /// <summary>
        /// Marked as a key. It is sent by every procedure call, together with IdEmpresa.
        /// </summary>
        private int? _id = null;
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }//key

        private int? _idEmpresa = null;
        public int? IdEmpresa
        {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }//key

        /// <summary>
        /// Sent by the query and insert procedures, but not by ModificarMovimientos or
        /// EliminarMovimientos.
        /// </summary>
        private int? _idConMovimientos = null;
        public int? IdConMovimientos
        {
            get { return _idConMovimientos; }
            set { _idConMovimientos = value; }
        }

        private DateTime? _fecha = null;
        public DateTime? Fecha
        {
            get { return _fecha; }
            set { _fecha = value; }
        }

        private int? _idTipo = null;
        public int? IdTipo
        {
            get { return _idTipo; }
            set { _idTipo = value; }
        }

        private int? _idSubTipo = null;
        public int? IdSubTipo
        {
            get { return _idSubTipo; }
            set { _idSubTipo = value; }
        }

        private int? _idBodegaPrimaria = null;
        public int? IdBodegaPrimaria
        {
            get { return _idBodegaPrimaria; }
            set { _idBodegaPrimaria = value; }
        }

        private int? _idBodegaSecundaria = null;
        public int? IdBodegaSecundaria
        {
            get { return _idBodegaSecundaria; }
            set { _idBodegaSecundaria = value; }
        }

        private int? _idProyecto = null;
        public int? IdProyecto
        {
            get { return _idProyecto; }
            set { _idProyecto = value; }
        }

        private int? _idEmpleado = null;
        public int? IdEmpleado
        {
            get { return _idEmpleado; }
            set { _idEmpleado = value; }
        }

        private int? _idHerramienta = null;
        public int? IdHerramienta
        {
            get { return _idHerramienta; }
            set { _idHerramienta = value; }
        }

        private int? _idEstado = null;
        public int? IdEstado
        {
            get { return _idEstado; }
            set { _idEstado = value; }
        }

        /// <summary>
        /// Handled differently per method. Insert and update send it trimmed and upper-cased, while
        /// query and delete send it exactly as set.
        /// </summary>
        private string _observaciones = null;
        public string Observaciones
        {
            get { return _observaciones; }
            set { _observaciones = value; }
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

        /// <summary>
        /// This and the next four properties are passed only to ConsultarMovimientos. Setting them
        /// has no effect on insert, update or delete.
        /// </summary>
        private string _codigoHerramienta = null;
        public string CodigoHerramienta
        {
            get { return _codigoHerramienta; }
            set { _codigoHerramienta = value; }
        }

        private string _referenciaHerramienta = null;
        public string ReferenciaHerramienta
        {
            get { return _referenciaHerramienta; }
            set { _referenciaHerramienta = value; }
        }

        private string _nombreHerramienta = null;
        public string NombreHerramienta
        {
            get { return _nombreHerramienta; }
            set { _nombreHerramienta = value; }
        }

        /// <summary>
        /// Sent with a date type noted in the query call. Together with FechaFinal it bounds the
        /// query's date range on the procedure side.
        /// </summary>
        private DateTime? _fechaInicial = null;
        public DateTime? FechaInicial
        {
            get { return _fechaInicial; }
            set { _fechaInicial = value; }
        }

        private DateTime? _fechaFinal = null;
        public DateTime? FechaFinal
        {
            get { return _fechaFinal; }
            set { _fechaFinal = value; }
        }

        /// <summary>
        /// Sends all twenty-two properties, including the filter-only ones, to the query procedure.
        /// The resulting table replaces DT.
        /// </summary>
        public void ConsultarMovimientos()
        {
            string SpName = "ConsultarMovimientos";
            // The object cast selects the SqlParameter(string, object) constructor and boxes an
            // int? without a value to a null reference.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", (object)Id));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", (object)IdEmpresa));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdConMovimientos", (object)IdConMovimientos));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", (object)Fecha));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipo", (object)IdTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdSubTipo", (object)IdSubTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaPrimaria", (object)IdBodegaPrimaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaSecundaria", (object)IdBodegaSecundaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", (object)IdProyecto));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleado", (object)IdEmpleado));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdHerramienta", (object)IdHerramienta));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEstado", (object)IdEstado));//	int
            // Passed untrimmed and in its original case, unlike in IngresarMovimientos and
            // ModificarMovimientos.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", (object)Observaciones));//	nvarchar
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", (object)IdUsuarioInserto));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", (object)FechaInserto));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", (object)IdUsuarioModifico));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", (object)FechaModifico));//	datetime
            // These three text filters have no type notes. Like the other properties, a null here
            // reaches the procedure as a null parameter value.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodigoHerramienta", (object)CodigoHerramienta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReferenciaHerramienta", (object)ReferenciaHerramienta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreHerramienta", (object)NombreHerramienta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", (object)FechaInicial));//	date
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", (object)FechaFinal));//	date
            // The procedure name is set only after all parameters are on the command, immediately
            // before Conexion runs it.
            objConexion.SpName = SpName;
            objConexion.ConsultarComandoSP();
            // Copies the reference to the table that Conexion filled, so DT reflects only the
            // latest query.
            DT = objConexion.DT;
        }

        /// <summary>
        /// Returns the next consecutive number for the company in IdEmpresa. If the procedure
        /// returns no rows, the result is 1, so the first movement of a company gets 1. Otherwise
        /// the first row's ProximoCon is converted, so a row with 57 returns 57. DT is not updated
        /// by this method.
        /// </summary>
        public int ConsultarMovimientosProximoCon()
        {
            string SpName = "ConsultarMovimientosProximoCon";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", (object)IdEmpresa));//key	int

            objConexion.SpName = SpName;
            objConexion.ConsultarComandoSP();
            // An empty result is treated as "no numbers used yet" rather than as an error.
            if (objConexion.DT.Rows.Count == 0)
            {
                return 1;
            }
            // Only row 0 is read; any additional rows are ignored.
            return Convert.ToInt32(objConexion.DT.Rows[0]["ProximoCon"]);
        }

        /// <summary>
        /// Sends the record's own columns, but none of the tool or date-range filters. Afterwards
        /// it stores the id Conexion reports in IdGenerado.
        /// </summary>
        public void IngresarMovimientos()
        {
            string SpName = "IngresarMovimientos";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", (object)Id));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", (object)IdEmpresa));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdConMovimientos", (object)IdConMovimientos));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", (object)Fecha));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipo", (object)IdTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdSubTipo", (object)IdSubTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaPrimaria", (object)IdBodegaPrimaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaSecundaria", (object)IdBodegaSecundaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", (object)IdProyecto));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleado", (object)IdEmpleado));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdHerramienta", (object)IdHerramienta));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEstado", (object)IdEstado));//	int
            // Null stays null. Any other text is trimmed and upper-cased, so " caja rota " becomes
            // "CAJA ROTA", while "  " becomes an empty string and is not turned into null.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones == null ? (object)null : Observaciones.Trim().ToUpper()));//	nvarchar
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", (object)IdUsuarioInserto));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", (object)FechaInserto));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", (object)IdUsuarioModifico));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", (object)FechaModifico));//	datetime

            objConexion.SpName = SpName;
            // Runs the insert procedure. Conexion's IdGenerado is read only after this call
            // returns.
            objConexion.InsertarComandoSP();
            IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Identifies the row by Id and IdEmpresa and does not send IdConMovimientos. The row count
        /// from Conexion is stored in FilasAfectadas.
        /// </summary>
        public void ModificarMovimientos()
        {
            string SpName = "ModificarMovimientos";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", (object)Id));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", (object)IdEmpresa));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", (object)Fecha));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipo", (object)IdTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdSubTipo", (object)IdSubTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaPrimaria", (object)IdBodegaPrimaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaSecundaria", (object)IdBodegaSecundaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", (object)IdProyecto));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleado", (object)IdEmpleado));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdHerramienta", (object)IdHerramienta));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEstado", (object)IdEstado));//	int
            // Applies the same normalization as the insert, so whitespace-only text reaches the
            // procedure as an empty string.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones == null ? (object)null : Observaciones.Trim().ToUpper()));//	nvarchar
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", (object)IdUsuarioInserto));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", (object)FechaInserto));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", (object)IdUsuarioModifico));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", (object)FechaModifico));//	datetime

            objConexion.SpName = SpName;
            // FilasAfectadas is copied only after the update procedure has run. A thrown exception
            // leaves the previous value in place.
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends the same parameter set as ModificarMovimientos, except that Observaciones is
        /// passed as set. It stores the reported row count in FilasAfectadas.
        /// </summary>
        public void EliminarMovimientos()
        {
            string SpName = "EliminarMovimientos";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", (object)Id));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", (object)IdEmpresa));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", (object)Fecha));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipo", (object)IdTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdSubTipo", (object)IdSubTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaPrimaria", (object)IdBodegaPrimaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaSecundaria", (object)IdBodegaSecundaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", (object)IdProyecto));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleado", (object)IdEmpleado));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdHerramienta", (object)IdHerramienta));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEstado", (object)IdEstado));//	int
            // Unlike insert and update, the text is passed raw, with no trimming or upper-casing.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", (object)Observaciones));//	nvarchar
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", (object)IdUsuarioInserto));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", (object)FechaInserto));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", (object)IdUsuarioModifico));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", (object)FechaModifico));//	datetime

            objConexion.SpName = SpName;
            // Runs the delete procedure before the row count is read back from Conexion.
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
    }
}
