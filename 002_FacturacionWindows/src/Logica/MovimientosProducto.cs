/*
 * Maps one product movement record onto SQL Server stored procedures, using a single
 * Datos.Conexion instance held per object. Callers fill the nullable properties and call a query,
 * insert, update or delete method. Each method adds named parameters from the property values to
 * the shared command, names the procedure, runs it through Conexion, and copies back DT,
 * IdGenerado or FilasAfectadas. All four methods send IdConMovimientos alongside the Id and
 * IdEmpresa keys. Insert and update map blank or whitespace-only Observaciones to null, and
 * upper-case any other value after trimming. Parameters accumulate on the command held by
 * Conexion, and this class does not clear them.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    /// <summary>
    /// Each unset property is null and is passed to the procedure as a null parameter value.
    /// </summary>
    public class MovimientosProducto
    {
        /// <summary>
        /// Every method adds its parameters to this instance's ObjComando and reads the outcome
        /// from the same instance.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();

        /// <summary>
        /// An empty table until ConsultarMovimientosProducto assigns the table Conexion filled, so
        /// it is never null before a query.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// Holds -1 until IngresarMovimientosProducto copies the id produced by the insert.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// Holds -1 until an update or delete copies the row count reported by Conexion.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        /// <summary>
        /// Key sent by every method. IdEmpresa is the second key and is also sent by every method.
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
        /// Sent by all four methods here, including update and delete.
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

        /// <summary>
        /// Identifies the product this movement refers to. It is sent by every method.
        /// </summary>
        private int? _idProducto = null;
        public int? IdProducto
        {
            get { return _idProducto; }
            set { _idProducto = value; }
        }

        /// <summary>
        /// Insert and update send it trimmed and upper-cased, turning blank text into null. Query
        /// and delete pass it unchanged.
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
        /// Sends all fourteen properties to the query procedure and replaces DT with the resulting
        /// table.
        /// </summary>
        public void ConsultarMovimientosProducto()
        {
            string SpName = "ConsultarMovimientosProducto";
            // Casting to object picks the SqlParameter(string, object) constructor and boxes an
            // int? with no value as a null reference.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", (object)Id));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", (object)IdEmpresa));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdConMovimientos", (object)IdConMovimientos));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", (object)Fecha));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipo", (object)IdTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdSubTipo", (object)IdSubTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaPrimaria", (object)IdBodegaPrimaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaSecundaria", (object)IdBodegaSecundaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", (object)IdProducto));//	int
            // Passed as set, without trimming or upper-casing, unlike in the insert and update
            // methods.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", (object)Observaciones));//	nvarchar
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", (object)IdUsuarioInserto));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", (object)FechaInserto));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", (object)IdUsuarioModifico));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", (object)FechaModifico));//	datetime
            // The procedure name is assigned after every parameter has been added, right before
            // Conexion executes it.
            objConexion.SpName = SpName;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Sends all fourteen properties to the insert procedure, then copies the id reported by
        /// Conexion into IdGenerado.
        /// </summary>
        public void IngresarMovimientosProducto()
        {
            string SpName = "IngresarMovimientosProducto";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", (object)Id));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", (object)IdEmpresa));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdConMovimientos", (object)IdConMovimientos));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", (object)Fecha));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipo", (object)IdTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdSubTipo", (object)IdSubTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaPrimaria", (object)IdBodegaPrimaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaSecundaria", (object)IdBodegaSecundaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", (object)IdProducto));//	int
            // Null, "" and whitespace-only text all become null. Other text is trimmed and
            // upper-cased, so " caja 3 " becomes "CAJA 3".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones == null || Observaciones.Trim() == "" ? (object)null : Observaciones.Trim().ToUpper()));//	nvarchar
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", (object)IdUsuarioInserto));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", (object)FechaInserto));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", (object)IdUsuarioModifico));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", (object)FechaModifico));//	datetime

            objConexion.SpName = SpName;
            // IdGenerado is read from Conexion only after the insert procedure has returned.
            objConexion.InsertarComandoSP();
            IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Sends all fourteen properties, including IdConMovimientos, to the update procedure. It
        /// stores the affected row count.
        /// </summary>
        public void ModificarMovimientosProducto()
        {
            string SpName = "ModificarMovimientosProducto";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", (object)Id));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", (object)IdEmpresa));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdConMovimientos", (object)IdConMovimientos));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", (object)Fecha));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipo", (object)IdTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdSubTipo", (object)IdSubTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaPrimaria", (object)IdBodegaPrimaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaSecundaria", (object)IdBodegaSecundaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", (object)IdProducto));//	int
            // Uses the same blank-to-null rule as the insert, so an update with "   " sends null
            // for Observaciones.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones == null || Observaciones.Trim() == "" ? (object)null : Observaciones.Trim().ToUpper()));//	nvarchar
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", (object)IdUsuarioInserto));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", (object)FechaInserto));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", (object)IdUsuarioModifico));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", (object)FechaModifico));//	datetime

            objConexion.SpName = SpName;
            // The row count is copied after the call. If the call throws, FilasAfectadas keeps its
            // previous value.
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends the full parameter set to the delete procedure, with Observaciones unnormalized.
        /// It then stores the affected row count.
        /// </summary>
        public void EliminarMovimientosProducto()
        {
            string SpName = "EliminarMovimientosProducto";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", (object)Id));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", (object)IdEmpresa));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdConMovimientos", (object)IdConMovimientos));//key	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", (object)Fecha));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipo", (object)IdTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdSubTipo", (object)IdSubTipo));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaPrimaria", (object)IdBodegaPrimaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaSecundaria", (object)IdBodegaSecundaria));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", (object)IdProducto));//	int
            // Passed raw, without the trimming and upper-casing used by insert and update.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", (object)Observaciones));//	nvarchar
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", (object)IdUsuarioInserto));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", (object)FechaInserto));//	datetime
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", (object)IdUsuarioModifico));//	int
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", (object)FechaModifico));//	datetime

            objConexion.SpName = SpName;
            // Runs the delete procedure. FilasAfectadas is read back from Conexion only after this
            // call.
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
    }
}
