/*
 * Holds one project's fields as nullable properties and turns them into named parameters for
 * stored procedures that query, insert, update, delete and partially update project rows. Each
 * public method adds its parameters to the command exposed by the shared objConexion instance,
 * sets the procedure name, calls one of four Conexion command methods, and then copies back a
 * single result. That result is a DataTable for the query, a generated id for the insert, or an
 * affected-row count for updates and the delete. A caller therefore sets the relevant properties
 * first, invokes one method, and reads DT, IdGenerado or FilasAfectadas afterwards. Insert and
 * update paths trim and upper-case text fields before sending them, while query and delete send
 * text exactly as set.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Datos;

namespace Logica
{
    public class Proyectos
    {
        /// <summary>
        /// Single Conexion created with the object and used by every method below; all of them add
        /// parameters to its ObjComando and set its SpName, so the methods on one instance work
        /// through the same command object.
        /// </summary>
        Conexion objConexion = new Conexion();

        /// <summary>
        /// Result of ConsultarProyectos; it starts as an empty table, so reading DT before any
        /// query gives zero rows rather than null.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// Stays at -1 until IngresarProyectos copies the value reported by the connection, so -1
        /// marks that no insert has reported an id on this instance yet.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// Starts at -1 and is overwritten only by the update and delete methods, so -1 means none
        /// of them has run yet on this instance; no method resets it between calls.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        /// <summary>
        /// Every data field defaults to null; because the value types are nullable, an unset int?,
        /// decimal? or DateTime? reaches the parameter list as a null reference when it is boxed to
        /// object for the SqlParameter constructor.
        /// </summary>
        private int? _id = null;
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private int? _idEmpresa = null;
        public int? IdEmpresa
        {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }

        private int? _idCliente = null;
        public int? IdCliente
        {
            get { return _idCliente; }
            set { _idCliente = value; }
        }

        private string _codigo = null;
        public string Codigo
        {
            get { return _codigo; }
            set { _codigo = value; }
        }

        private string _nombre = null;
        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        private DateTime? _fechaInicioContrato = null;
        public DateTime? FechaInicioContrato
        {
            get { return _fechaInicioContrato; }
            set { _fechaInicioContrato = value; }
        }

        private DateTime? _fechaFinContrato = null;
        public DateTime? FechaFinContrato
        {
            get { return _fechaFinContrato; }
            set { _fechaFinContrato = value; }
        }

        private string _contrato = null;
        public string Contrato
        {
            get { return _contrato; }
            set { _contrato = value; }
        }

        private DateTime? _fechaActaInicio = null;
        public DateTime? FechaActaInicio
        {
            get { return _fechaActaInicio; }
            set { _fechaActaInicio = value; }
        }

        private string _actaInicio = null;
        public string ActaInicio
        {
            get { return _actaInicio; }
            set { _actaInicio = value; }
        }

        /// <summary>
        /// The eight decimal? fields from TotalNeto to Comision are passed through as set by the
        /// four full-record methods; no code here computes, rounds or checks them.
        /// </summary>
        private decimal? _TotalNeto = null;
        public decimal? TotalNeto
        {
            get { return _TotalNeto; }
            set { _TotalNeto = value; }
        }

        private decimal? _reteIca = null;
        public decimal? ReteIca
        {
            get { return _reteIca; }
            set { _reteIca = value; }
        }

        private decimal? _reteSena = null;
        public decimal? ReteSena
        {
            get { return _reteSena; }
            set { _reteSena = value; }
        }

        private decimal? _iva = null;
        public decimal? Iva
        {
            get { return _iva; }
            set { _iva = value; }
        }

        private decimal? _admon = null;
        public decimal? Admon
        {
            get { return _admon; }
            set { _admon = value; }
        }

        private decimal? _imprevisto = null;
        public decimal? Imprevisto
        {
            get { return _imprevisto; }
            set { _imprevisto = value; }
        }

        private decimal? _utilidad = null;
        public decimal? Utilidad
        {
            get { return _utilidad; }
            set { _utilidad = value; }
        }

        private decimal? _comision = null;
        public decimal? Comision
        {
            get { return _comision; }
            set { _comision = value; }
        }

        private string _numPoliza = null;
        public string NumPoliza
        {
            get { return _numPoliza; }
            set { _numPoliza = value; }
        }

        private string _poliza = null;
        public string Poliza
        {
            get { return _poliza; }
            set { _poliza = value; }
        }

        private int? _idCuentaBancoDefecto = null;
        public int? IdCuentaBancoDefecto
        {
            get { return _idCuentaBancoDefecto; }
            set { _idCuentaBancoDefecto = value; }
        }

        /// <summary>
        /// The audit fields are plain inputs: nothing in this class fills the user ids or dates, so
        /// they are sent as whatever the caller set, null by default.
        /// </summary>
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
        /// Used only by ConsultarProyectos; the insert, update and delete methods never add a
        /// CodigoExacto parameter.
        /// </summary>
        private string _codigoExacto = null;
        public string CodigoExacto
        {
            get { return _codigoExacto; }
            set { _codigoExacto = value; }
        }

        /// <summary>
        /// Builds the full filter list of 26 parameters from the current property values and runs
        /// the query procedure; text values go out exactly as set, without the trimming and
        /// upper-casing the insert and update methods apply.
        /// </summary>
        public void ConsultarProyectos()
        {
            string nameSP = "ConsultarProyectos";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicioContrato", FechaInicioContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinContrato", FechaFinContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrato", Contrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaActaInicio", FechaActaInicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ActaInicio", ActaInicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", TotalNeto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteSena", ReteSena));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Iva", Iva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Admon", Admon));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Imprevisto", Imprevisto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Utilidad", Utilidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Comision", Comision));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumPoliza", NumPoliza));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Poliza", Poliza));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuentaBancoDefecto", IdCuentaBancoDefecto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            // Only this method sends CodigoExacto, alongside the ordinary Codigo parameter.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodigoExacto", CodigoExacto));

            // The order inside every method is the same: parameters first, then the procedure
            // name, then the run call, then reading the result back into this object.
            objConexion.SpName = nameSP;
            objConexion.ConsultarComandoSP();
            // DT is replaced with the table the connection exposes after the query, so an earlier
            // result held in DT by this instance is no longer referenced by it.
            DT = objConexion.DT;
        }
            
        /// <summary>
        /// Sends 25 parameters, every field except CodigoExacto, to the insert procedure, then
        /// stores the id the connection reports in IdGenerado. Id is sent as well, as whatever
        /// value is set, null by default.
        /// </summary>
        public void IngresarProyectos()
        {
            string nameSP = "IngresarProyectos";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
            // The null check guards Trim, which would throw on a null string; the (object) cast
            // types the conditional as object, the value type of the SqlParameter constructor used
            // here. Example: "  p-01 " is sent as "P-01", and null is sent as null. ToUpper uses
            // the current culture, so the upper-cased text can depend on the machine's culture
            // settings.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo==null?(object)null:Codigo.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre==null?(object)null:Nombre.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicioContrato", FechaInicioContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinContrato", FechaFinContrato));
            // Contrato, ActaInicio, NumPoliza and Poliza follow the same pattern as Codigo and
            // Nombre, while every number and date is sent untouched.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrato", Contrato==null?(object)null:Contrato.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaActaInicio", FechaActaInicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ActaInicio", ActaInicio==null?(object)null:ActaInicio.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", TotalNeto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteSena", ReteSena));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Iva", Iva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Admon", Admon));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Imprevisto", Imprevisto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Utilidad", Utilidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Comision", Comision));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumPoliza", NumPoliza==null?(object)null:NumPoliza.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Poliza", Poliza==null?(object)null:Poliza.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuentaBancoDefecto", IdCuentaBancoDefecto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = nameSP;
            objConexion.InsertarComandoSP();
            // IdGenerado is only updated on this line; reading it before the call still gives -1
            // or the id of an earlier insert on this instance.
            IdGenerado = objConexion.IdGenerado;
        }
            
        /// <summary>
        /// Sends the same 25 parameters, with the same trim and upper-case rules as
        /// IngresarProyectos, to the update procedure, and keeps the affected-row count instead of
        /// a new id. Id is passed like any other field; this method does not check that it is set.
        /// </summary>
        public void ModificarProyectos()
        {
            string nameSP = "ModificarProyectos";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
            // Normalizing here exactly as in the insert keeps text in one form whether a row was
            // created or edited, so " obra " and "OBRA" both arrive as "OBRA".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo==null?(object)null:Codigo.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre==null?(object)null:Nombre.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicioContrato", FechaInicioContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinContrato", FechaFinContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrato", Contrato==null?(object)null:Contrato.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaActaInicio", FechaActaInicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ActaInicio", ActaInicio==null?(object)null:ActaInicio.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", TotalNeto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteSena", ReteSena));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Iva", Iva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Admon", Admon));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Imprevisto", Imprevisto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Utilidad", Utilidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Comision", Comision));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumPoliza", NumPoliza==null?(object)null:NumPoliza.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Poliza", Poliza==null?(object)null:Poliza.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuentaBancoDefecto", IdCuentaBancoDefecto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            // ModificarComandoSP is also the run call for the three partial update methods below;
            // only the procedure name and parameter list differ between them.
            objConexion.SpName = nameSP;
            objConexion.ModificarComandoSP();
            // The count is stored without being checked, so the caller decides what a zero or
            // unexpected count means.
            FilasAfectadas = objConexion.FilasAfectadas;
        }
            
        /// <summary>
        /// Sends the same 25 fields as the insert, but with text fields raw, then stores the
        /// affected-row count; which of these fields the delete procedure actually uses is decided
        /// by the procedure, not here.
        /// </summary>
        public void EliminarProyectos()
        {
            string nameSP = "EliminarProyectos";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", IdCliente));
            // Unlike ModificarProyectos, Codigo, Nombre and the other text fields are passed as
            // set, so a value with extra spaces or lower case reaches the procedure unchanged.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicioContrato", FechaInicioContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinContrato", FechaFinContrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrato", Contrato));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaActaInicio", FechaActaInicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ActaInicio", ActaInicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", TotalNeto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteSena", ReteSena));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Iva", Iva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Admon", Admon));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Imprevisto", Imprevisto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Utilidad", Utilidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Comision", Comision));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumPoliza", NumPoliza));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Poliza", Poliza));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuentaBancoDefecto", IdCuentaBancoDefecto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = nameSP;
            // EliminarComandoSP is the run call for deletes; its count goes into the same
            // FilasAfectadas field the update methods use, replacing any earlier count.
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
            
        /// <summary>
        /// Partial update that sends only Id, Contrato and IdUsuarioModifico, leaving every other
        /// property unused; Contrato is normalized the same way as in the full update.
        /// </summary>
        public void ModificarProyectosContrato()
        {
            string nameSP = "ModificarProyectosContrato";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // Example: a Contrato of " c-15 " is sent as "C-15", and a null Contrato is sent as
            // null without calling Trim.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Contrato", Contrato==null?(object)null:Contrato.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = nameSP;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
            
        /// <summary>
        /// Same three-parameter shape as ModificarProyectosContrato with ActaInicio in place of
        /// Contrato, run through the same update call and counted into FilasAfectadas.
        /// </summary>
        public void ModificarProyectosActaInicio()
        {
            string nameSP = "ModificarProyectosActaInicio";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ActaInicio", ActaInicio==null?(object)null:ActaInicio.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = nameSP;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
            
        /// <summary>
        /// Last of the partial updates: sends Id, Poliza after trimming and upper-casing, and
        /// IdUsuarioModifico; among these methods only ModificarProyectos and the insert send
        /// NumPoliza.
        /// </summary>
        public void ModificarProyectosPoliza()
        {
            string nameSP = "ModificarProyectosPoliza";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Poliza", Poliza==null?(object)null:Poliza.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = nameSP;
            objConexion.ModificarComandoSP();
            // As in the other update methods, this count replaces any previous FilasAfectadas
            // value on this instance.
            FilasAfectadas = objConexion.FilasAfectadas;
        }
            
    }
}
