/*
 * Wraps four stored-procedure calls for one purchase-invoice reception record: a caller fills the
 * nullable properties, then calls the query, insert, modify or delete method. Each method adds one
 * SqlParameter per property to the command held by the shared Conexion object, sets SpName to a
 * procedure named like the method, runs the matching Conexion call and copies its outcome back.
 * That outcome is the result table into DT, the new key into IdGenerado, or the affected row count
 * into FilasAfectadas. Insert and modify normalize text fields before sending them, while query
 * and delete pass every value as set.
 */
using System;
using Datos;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.Common;
namespace Logica
{
    /// <summary>
    /// The properties serve as both filter values and record values, and one instance keeps a
    /// single Conexion for all its calls. Each method overwrites only its own outcome property, so
    /// DT, IdGenerado and FilasAfectadas each reflect the last call that set them.
    /// </summary>
    public class FacturasCompraRecepcion
    {
        /// <summary>
        /// Created with the instance and reused by every method; its ObjComando collects the
        /// parameters, and its SpName, DT, IdGenerado and FilasAfectadas carry each call in and
        /// out.
        /// </summary>
        Conexion objConexion = new Conexion();
        /// <summary>
        /// Starts as an empty table, so DT returns an empty table rather than null until a query or
        /// the setter replaces it.
        /// </summary>
        DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }
        /// <summary>
        /// Stays -1 until IngresarFacturasCompraRecepcion copies the key from Conexion, so -1 tells
        /// a caller no insert has completed on this instance.
        /// </summary>
        int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }
        /// <summary>
        /// Stays -1 until a modify or delete call copies the count from Conexion; both methods
        /// write here, so it holds whichever of them ran last.
        /// </summary>
        int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }
        /// <summary>
        /// This field and every one below it is nullable or a reference, so an unset value yields a
        /// parameter whose value is null rather than a zero or empty default.
        /// </summary>
        int? _id = null;
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }
        bool? _is_valid = null;
        public bool? is_valid
        {
            get { return _is_valid; }
            set { _is_valid = value; }
        }
        DateTime? _date = null;
        public DateTime? date
        {
            get { return _date; }
            set { _date = value; }
        }
        string _number;
        public string number
        {
            get { return _number; }
            set { _number = value; }
        }
        string _uuid;
        public string uuid
        {
            get { return _uuid; }
            set { _uuid = value; }
        }
        DateTime? _issue_date = null;
        public DateTime? issue_date
        {
            get { return _issue_date; }
            set { _issue_date = value; }
        }
        DateTime? _expedition_date = null;
        public DateTime? expedition_date
        {
            get { return _expedition_date; }
            set { _expedition_date = value; }
        }
        DateTime? _due_date = null;
        public DateTime? due_date
        {
            get { return _due_date; }
            set { _due_date = value; }
        }
        string _name;
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        string _identification_number;
        public string identification_number
        {
            get { return _identification_number; }
            set { _identification_number = value; }
        }
        decimal? _total = null;
        public decimal? total
        {
            get { return _total; }
            set { _total = value; }
        }
        int? _idUltimoAcuse = null;
        public int? IdUltimoAcuse
        {
            get { return _idUltimoAcuse; }
            set { _idUltimoAcuse = value; }
        }
        /// <summary>
        /// Nothing in this class fills the audit fields; each procedure receives them exactly as
        /// the caller set them.
        /// </summary>
        int? _idUsuarioInserto = null;
        public int? IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }
        DateTime? _fechaInserto = null;
        public DateTime? FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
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
        /// Passes every property unchanged as a filter value, so text goes out untrimmed and in its
        /// original case, unlike the insert and modify paths.
        /// </summary>
        public void ConsultarFacturasCompraRecepcion()
        {
            string _nombreStoreProcedure = "ConsultarFacturasCompraRecepcion";
            // Parameter names mirror the property names one for one, so renaming either side
            // breaks the binding to the procedure's parameters.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("is_valid", is_valid));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("date", date));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("number",number));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("uuid", uuid));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("issue_date", issue_date));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("expedition_date", expedition_date));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("due_date", due_date));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("name", name));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("identification_number", identification_number));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("total", total));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUltimoAcuse", IdUltimoAcuse));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = _nombreStoreProcedure;
            // Runs only after all sixteen parameters and SpName are in place; DT is copied
            // afterwards, so if this call throws, DT keeps the table it held before.
            objConexion.ConsultarComandoSP();
            this.DT = objConexion.DT;
        }
        /// <summary>
        /// Id is sent here as well, but the key produced by the insert comes back through
        /// Conexion.IdGenerado, and this method leaves Id unchanged.
        /// </summary>
        public void IngresarFacturasCompraRecepcion()
        {
            string _nombreStoreProcedure = "IngresarFacturasCompraRecepcion";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("is_valid", is_valid));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("date", date));
            // Blank text becomes null and other text is trimmed and upper-cased: "  fe-101 " is
            // sent as "FE-101", while "" and "   " are sent as null. The same rule applies to name
            // and identification_number.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("number", number != null && number.Trim() != "" ? number.Trim().ToUpper() : (string)null));
            // uuid is trimmed and blanked to null like the other text fields but keeps its case,
            // so " Ab12 " is sent as "Ab12".
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("uuid", uuid != null && uuid.Trim() != "" ? uuid.Trim() : (string)null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("issue_date", issue_date));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("expedition_date", expedition_date));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("due_date", due_date));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("name", name != null && name.Trim() != "" ? name.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("identification_number", identification_number != null && identification_number.Trim() != "" ? identification_number.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("total", total));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUltimoAcuse", IdUltimoAcuse));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = _nombreStoreProcedure;
            objConexion.InsertarComandoSP();
            // Writes the backing field directly; if InsertarComandoSP throws, this line is skipped
            // and IdGenerado keeps its previous value.
            this._idGenerado = objConexion.IdGenerado;
        }
        /// <summary>
        /// Applies the same text normalization as insert, so a value read by a query and sent back
        /// through modify goes out trimmed and upper-cased. The count Conexion reports after
        /// ModificarComandoSP replaces FilasAfectadas.
        /// </summary>
        public void ModificarFacturasCompraRecepcion()
        {
            string _nombreStoreProcedure = "ModificarFacturasCompraRecepcion";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("is_valid", is_valid));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("date", date));
            // Uses the same rule as the insert path; keeping the two identical means insert and
            // modify send an invoice number in the same form.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("number", number != null && number.Trim() != "" ? number.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("uuid", uuid != null && uuid.Trim() != "" ? uuid.Trim() : (string)null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("issue_date", issue_date));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("expedition_date", expedition_date));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("due_date", due_date));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("name", name != null && name.Trim() != "" ? name.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("identification_number", identification_number != null && identification_number.Trim() != "" ? identification_number.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("total", total));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUltimoAcuse", IdUltimoAcuse));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = _nombreStoreProcedure;
            objConexion.ModificarComandoSP();
            this.FilasAfectadas = objConexion.FilasAfectadas;
        }
        /// <summary>
        /// Sends every property raw, like the query, and not only Id. The count Conexion reports
        /// after EliminarComandoSP replaces FilasAfectadas.
        /// </summary>
        public void EliminarFacturasCompraRecepcion()
        {
            string _nombreStoreProcedure = "EliminarFacturasCompraRecepcion";
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("is_valid", is_valid));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("date", date));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("number", number));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("uuid", uuid));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("issue_date", issue_date));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("expedition_date", expedition_date));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("due_date", due_date));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("name", name));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("identification_number", identification_number));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("total", total));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUltimoAcuse", IdUltimoAcuse));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = _nombreStoreProcedure;
            objConexion.EliminarComandoSP();
            this.FilasAfectadas = objConexion.FilasAfectadas;
        }
    }
}
