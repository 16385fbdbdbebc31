/*
 * Wraps one employee-contract record for the stored procedures that query, insert, update and
 * delete it. Callers set the nullable properties, call one method, then read the result from DT,
 * IdGenerado or FilasAfectadas. Each method adds one SqlParameter per property to the command held
 * by objConexion, puts the procedure name in SpName, and only then runs the matching Conexion
 * call, so the parameters are in place before the command executes. Insert and update pass the
 * text fields trimmed and upper-cased, while query and delete pass every value as given.
 * ModificarContratosEmpleadoContrato sends only the id, the contract text and the modifying user.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Datos;
namespace Logica
{
    public class ContratosEmpleado
    {
        #region Declaracion de variables
        
        /// <summary>
        /// One Conexion per instance, created with the object. Every method of this instance adds
        /// its parameters to the same ObjComando and reads its results back from this same object.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        /// <summary>
        /// Starts as an empty table, so DT is never null before the first query. After
        /// ConsultarContratosEmpleado it refers to the table exposed by objConexion.DT.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Stays -1 until IngresarContratosEmpleado copies the value from objConexion.IdGenerado. A
        /// caller reading -1 has not run an insert on this instance.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// Stays -1 until one of the update or delete methods copies objConexion.FilasAfectadas.
        /// The query and insert methods never change it.
        /// </summary>
        private int _filasAfectadas = -1;
        /// <summary>
        /// The record fields are nullable, so an unset filter or column stays null instead of
        /// taking a default such as 0 or DateTime.MinValue. That null is what goes into the
        /// matching SqlParameter.
        /// </summary>
        private int? _id = null;
        private int? _idTipoContrato = null;
        private int? _idEmpleado = null;
        private string _nombre = null;
        private int? _idCargo = null;
        private DateTime? _fechaInicio = null;
        private DateTime? _fechaFin = null;
        private decimal? _valorContrato = null;
        private decimal? _valorMensual = null;
        private string _codigo = null;
        private string _contrato = null;
        private decimal? _primaLiquidada = null;
        private decimal? _vacacionesLiquidadas = null;
        private decimal? _cesantias = null;
        private decimal? _intCesantias = null;
        private DateTime? _fechaLiquidacion = null;
        private int? _idUsuarioInserto = null;
        private DateTime? _FechaInserto = null;
        private int? _idUsuarioModifico = null;
        /// <summary>
        /// Held as a string, unlike FechaInserto, which is DateTime?. On insert and update it
        /// passes through Trim().ToUpper() like the other text fields.
        /// </summary>
        private string _fechaModifico = null;
        /// <summary>
        /// Sent only by ConsultarContratosEmpleado. The insert, update and delete methods do not
        /// pass it.
        /// </summary>
        private int? _idEmpresa = null;
        /// <summary>
        /// Like IdEmpresa, this is a parameter of the query procedure only.
        /// </summary>
        private string _codigoExacto = null;
        #endregion

        #region Declaracion de objetos
        /// <summary>
        /// Result of ConsultarContratosEmpleado. Its columns are whatever the stored procedure
        /// returns.
        /// </summary>
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// Read this after IngresarContratosEmpleado returns. Before any insert it holds -1.
        /// </summary>
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// Filled by ModificarContratosEmpleado, EliminarContratosEmpleado and
        /// ModificarContratosEmpleadoContrato from objConexion.FilasAfectadas.
        /// </summary>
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

        public int? IdTipoContrato
        {
            get { return _idTipoContrato; }
            set { _idTipoContrato = value; }
        }

        public int? IdEmpleado
        {
            get { return _idEmpleado; }
            set { _idEmpleado = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        public int? IdCargo
        {
            get { return _idCargo; }
            set { _idCargo = value; }
        }

        public DateTime? FechaInicio
        {
            get { return _fechaInicio; }
            set { _fechaInicio = value; }
        }

        public DateTime? FechaFin
        {
            get { return _fechaFin; }
            set { _fechaFin = value; }
        }

        public decimal? ValorContrato
        {
            get { return _valorContrato; }
            set { _valorContrato = value; }
        }

        public decimal? ValorMensual
        {
            get { return _valorMensual; }
            set { _valorMensual = value; }
        }

        public string Codigo
        {
            get { return _codigo; }
            set { _codigo = value; }
        }

        public string Contrato
        {
            get { return _contrato; }
            set { _contrato = value; }
        }

        public decimal? PrimaLiquidada
        {
            get { return _primaLiquidada; }
            set { _primaLiquidada = value; }
        }

        public decimal? VacacionesLiquidadas
        {
            get { return _vacacionesLiquidadas; }
            set { _vacacionesLiquidadas = value; }
        }

        public decimal? Cesantias
        {
            get { return _cesantias; }
            set { _cesantias = value; }
        }

        public decimal? IntCesantias
        {
            get { return _intCesantias; }
            set { _intCesantias = value; }
        }

        public DateTime? FechaLiquidacion
        {
            get { return _fechaLiquidacion; }
            set { _fechaLiquidacion = value; }
        }

        public int? IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }

        public DateTime? FechaInserto
        {
            get { return _FechaInserto; }
            set { _FechaInserto = value; }
        }

        public int? IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }

        /// <summary>
        /// Text, not a date. On insert and update, "  ok " becomes "OK" before it is sent.
        /// </summary>
        public string FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }

        public int? IdEmpresa
        {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }

        public string CodigoExacto
        {
            get { return _codigoExacto; }
            set { _codigoExacto = value; }
        }

        #endregion

        #region Metodos
        
        #region consultar
        /// <summary>
        /// Sends all 22 properties as filters, including IdEmpresa and CodigoExacto, which no other
        /// method passes. Values go as set, with no trimming or upper-casing, so the procedure
        /// receives filter text exactly as typed.
        /// </summary>
        public void ConsultarContratosEmpleado()
        {
            string nombreSP = "ConsultarContratosEmpleado"; 
            // Parameter names carry no "@" prefix and must match the procedure's parameter names.
            // Each property's current value, null included, becomes the parameter value.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoContrato", this.IdTipoContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleado", this.IdEmpleado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", this.Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCargo", this.IdCargo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicio", this.FechaInicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFin", this.FechaFin));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorContrato", this.ValorContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorMensual", this.ValorMensual));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", this.Codigo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrato", this.Contrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrimaLiquidada", this.PrimaLiquidada));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("VacacionesLiquidadas", this.VacacionesLiquidadas));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cesantias", this.Cesantias));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IntCesantias", this.IntCesantias));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaLiquidacion", this.FechaLiquidacion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", this.IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodigoExacto", this.CodigoExacto));
            // SpName is assigned after the parameters and before the execute call. The Conexion
            // call that follows uses both.
            objConexion.SpName = nombreSP;
            // Runs the procedure as a query. The rows are then read from objConexion.DT on the
            // next line.
            objConexion.ConsultarComandoSP();
            // DT now points to objConexion's table instead of the empty one created with the
            // object.
            DT = objConexion.DT;
        }

        #endregion
        #region ingresar
        /// <summary>
        /// Sends 20 properties, leaving out IdEmpresa and CodigoExacto. The id of the new row comes
        /// back through objConexion.IdGenerado.
        /// </summary>
        public void IngresarContratosEmpleado()
        {
            string nombreSP = "IngresarContratosEmpleado";
            // Id is passed on insert too. Whether the procedure uses it is decided by the
            // procedure, not here.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoContrato", this.IdTipoContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleado", this.IdEmpleado));
            // A null name stays null, so Trim() is never called on null. Any other value is
            // trimmed and upper-cased with the current culture, for example " ana pérez " becomes
            // "ANA PÉREZ".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", this.Nombre == null ? null : this.Nombre.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCargo", this.IdCargo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicio", this.FechaInicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFin", this.FechaFin));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorContrato", this.ValorContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorMensual", this.ValorMensual));
            // Codigo and Contrato get the same null check and normalization as Nombre. The query
            // sends Codigo as typed, so a lower-case filter can differ from the upper-case value
            // stored by this insert.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", this.Codigo == null ? null : this.Codigo.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrato", this.Contrato == null ? null : this.Contrato.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrimaLiquidada", this.PrimaLiquidada));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("VacacionesLiquidadas", this.VacacionesLiquidadas));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cesantias", this.Cesantias));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IntCesantias", this.IntCesantias));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaLiquidacion", this.FechaLiquidacion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            // FechaModifico is normalized as text, since it is a string property.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico == null ? null : this.FechaModifico.Trim().ToUpper()));
            objConexion.SpName = nombreSP;
            // Executes the insert through Conexion. The generated id is read on the next line.
            objConexion.InsertarComandoSP();
            // Copies the id so the caller can read it from this object rather than from
            // objConexion.
            IdGenerado = objConexion.IdGenerado;
        }

        #endregion
        #region Modificar
        /// <summary>
        /// Same 20 parameters and the same text normalization as the insert. Id selects the row for
        /// the procedure. The result is a row count instead of a new id.
        /// </summary>
        public void ModificarContratosEmpleado()
        {
            string nombreSP = "ModificarContratosEmpleado";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoContrato", this.IdTipoContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleado", this.IdEmpleado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", this.Nombre == null ? null : this.Nombre.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCargo", this.IdCargo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicio", this.FechaInicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFin", this.FechaFin));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorContrato", this.ValorContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorMensual", this.ValorMensual));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", this.Codigo == null ? null : this.Codigo.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrato", this.Contrato == null ? null : this.Contrato.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrimaLiquidada", this.PrimaLiquidada));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("VacacionesLiquidadas", this.VacacionesLiquidadas));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cesantias", this.Cesantias));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IntCesantias", this.IntCesantias));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaLiquidacion", this.FechaLiquidacion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico == null ? null : this.FechaModifico.Trim().ToUpper()));
            objConexion.SpName = nombreSP;
            // Executes the update through Conexion. Afterwards FilasAfectadas holds the count that
            // objConexion reports.
            objConexion.ModificarComandoSP();
            // A count of 0 means no row matched the parameters sent. A count of -1 can only remain
            // if objConexion itself reports -1.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #endregion
        #region Eliminar
        /// <summary>
        /// Sends the same 20 parameters as the update, but with every value as given: no text field
        /// is trimmed or upper-cased here.
        /// </summary>
        public void EliminarContratosEmpleado()
        {
            string nombreSP = "EliminarContratosEmpleado";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoContrato", this.IdTipoContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleado", this.IdEmpleado));
            // Nombre is passed as typed. Unlike in the insert and update methods, no null check is
            // needed because nothing is called on it.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", this.Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCargo", this.IdCargo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicio", this.FechaInicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFin", this.FechaFin));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorContrato", this.ValorContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValorMensual", this.ValorMensual));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", this.Codigo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrato", this.Contrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PrimaLiquidada", this.PrimaLiquidada));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("VacacionesLiquidadas", this.VacacionesLiquidadas));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cesantias", this.Cesantias));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IntCesantias", this.IntCesantias));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaLiquidacion", this.FechaLiquidacion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));
            objConexion.SpName = nombreSP;
            // Executes the delete through Conexion. The affected-row count is copied on the next
            // line.
            objConexion.EliminarComandoSP();
            // Copies the deleted-row count reported by objConexion.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #endregion

        /// <summary>
        /// Narrow update that sends only three parameters: Id, Contrato and IdUsuarioModifico.
        /// Every other column is left to the procedure.
        /// </summary>
        public void ModificarContratosEmpleadoContrato()
        {
            string nombreSP = "ModificarContratosEmpleadoContrato";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
            // Contrato gets the same null check, trim and upper-case as in the full update, so
            // both update paths send the contract text in the same form.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrato", this.Contrato == null ? null : this.Contrato.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.SpName = nombreSP;
            // Reuses the update execution path, with a different procedure name in SpName.
            objConexion.ModificarComandoSP();
            // As in the full update, the count comes from objConexion.FilasAfectadas after the
            // command runs.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #endregion
    }
}
