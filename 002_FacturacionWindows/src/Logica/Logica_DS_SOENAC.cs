/*
 * Defines two kinds of code: plain classes whose lowercase property names become the JSON keys
 * when an instance is serialized with Newtonsoft.Json, and DocumentosSoporteDetalle, a detail-row
 * record backed by four stored procedures. The JSON classes nest one level at a time: a root
 * document or credit-note object holds environment, customer, totals, resolution, reference and
 * branch objects, plus untyped lists for notes, payments and lines. DocumentosSoporteDetalle
 * carries nullable properties that each data method copies into SQL parameters on the command of
 * its own Datos.Conexion instance. The method then names the procedure, runs it through the
 * matching Conexion call and copies back one result: a table, a generated id or an affected-row
 * count. Callers set the properties first, call one method, then read DT, IdGenerado or
 * FilasAfectadas.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Logica
{
    /// <summary>
    /// Root object for a support document. No attributes rename its properties, so each property
    /// name is emitted verbatim as a JSON key, and renaming a property changes the payload. The
    /// notes, payment_forms and invoice_lines lists are typed object, so Newtonsoft.Json writes
    /// each element using the members of its runtime class.
    /// </summary>
    public class JSON_DS_SOENAC
    {
        public int number { get; set; } //Obligatorio numero carácteres permitidos: 1 - 10.
        public int resolution_id { get; set; } //Obligatorio carácteres permitidos: 1 - 10.
        public environment_DS_Model environment { get; set; }
        /// <summary>
        /// A plain Boolean, written as JSON true or false. Left unset, it serializes as false.
        /// </summary>
        public Boolean sync { get; set; } // Sincronizar = true, No Sincronizar = false Obligatorio
        public List<object> notes { get; set; }
        public int type_operation_id { get; set; } //Obligatorio numero carácteres permitidos: 1 - 10. "Traer de la DB"
        public int type_document_id { get; set; } // Obligatorio
        /// <summary>
        /// Dates and times are plain strings, so the text the caller assigns is sent unchanged;
        /// nothing here parses or checks their format.
        /// </summary>
        public string due_date { get; set; } // Fecha de vencimiento Obligatorio 
        public string date { get; set; } //Fecha de generación Obligatorio 
        public string time { get; set; } //Hora de generación Obligatorio 
        /// <summary>
        /// Reuses the same customer shape as the credit note root. Unset int members serialize as 0
        /// and unset strings as null, because Newtonsoft.Json includes null values by default.
        /// </summary>
        public customer_DS_Model customer { get; set; } //"Datos del cliente (proveedor) consultar de la DB"
        public List<object> payment_forms { get; set; }
        public legal_monetary_totals_DS_Model legal_monetary_totals { get; set; }
        public List<object> invoice_lines { get; set; } //"Datos de los productos y valores traer de db"

    }

    /// <summary>
    /// Credit-note root. Compared with JSON_DS_SOENAC it drops due_date and swaps resolution_id for
    /// a resolution object. It also adds discrepancy_response, billing_reference and branch_office,
    /// and carries its lines in credit_note_lines instead of invoice_lines.
    /// </summary>
    public class JSON_DS_NC_SOENAC
    {
        /// <summary>
        /// Wrapped in an object, so the JSON reads {"discrepancy_response":
        /// {"correction_concept_id": n}} rather than a bare number.
        /// </summary>
        public discrepancy_response_DS_NC_Model discrepancy_response { get; set; } //Código de concepto de corrección de nota crédito
        public billing_reference_DS_NC_Model billing_reference { get; set; } //Referencia Documento Soporte Adquisición Obligatorio
        public int number { get; set; } //Obligatorio numero carácteres permitidos: 1 - 10.
        public resolution_DS_NC_Model resolution { get; set; } //Resolución Obligatorio
        public environment_DS_Model environment { get; set; }
        public branch_office_DS_Model branch_office { get; set; } //Sucursal Obligatorio
        public Boolean sync { get; set; } // Sincronizar = true, No Sincronizar = false Obligatorio
        public List<object> notes { get; set; }
        public int type_operation_id { get; set; } //Obligatorio numero carácteres permitidos: 1 - 10. "Traer de la DB"
        public int type_document_id { get; set; } // Obligatorio
        public string date { get; set; } //Fecha de generación Obligatorio 
        public string time { get; set; } //Hora de generación Obligatorio 
        public customer_DS_Model customer { get; set; } //"Datos del cliente (proveedor) consultar de la DB"
        public List<object> payment_forms { get; set; }
        public legal_monetary_totals_DS_Model legal_monetary_totals { get; set; }
        public List<object> credit_note_lines { get; set; } //"Datos de los productos y valores traer de db"

    }

    /// <summary>
    /// Wrapping the id in a class makes it serialize as a nested object: for example, 2 becomes
    /// {"type_environment_id": 2}.
    /// </summary>
    public class environment_DS_Model
    {
        public int type_environment_id { get; set; } // Obligatorio
    }

    public class notes_DS_Model_X //Obligatorio
    {
        public string text { get; set; }
    }

    public class customer_DS_Model
    {
        public string identification_number { get; set; } //Obligatorio numero carácteres permitidos: 1 - 20. 
        public int type_document_identification_id { get; set; } //Obligatorio numero carácteres permitidos: 1 - 10.
        public int type_organization_id { get; set; } //Obligatorio numero carácteres permitidos: 1 - 10.
        public int municipality_id { get; set; } //Obligatorio numero carácteres permitidos: 1 - 10.
        public int type_regime_id { get; set; } //Obligatorio numero carácteres permitidos: 1 - 10.
        /// <summary>
        /// Unlike the other identifiers here, this one is a string, so it serializes as JSON text.
        /// An unset value is written as null.
        /// </summary>
        public string type_liability_id { get; set; } //Obligatorio numero carácteres permitidos: 1 - 10. Null
        public int tax_detail_id { get; set; } //Obligatorio numero carácteres permitidos: 1 - 10. Null
        public string name { get; set; } //Obligatorio
        public string trade_name { get; set; } //Null
        public string phone { get; set; } //Null
        public string address { get; set; } //Null
    }

    /// <summary>
    /// All four totals are decimal, so amounts keep base-10 precision, for example 1190.00, instead
    /// of taking on binary floating-point rounding.
    /// </summary>
    public class legal_monetary_totals_DS_Model
    {
        public decimal line_extension_amount { get; set; }
        public decimal tax_exclusive_amount { get; set; }
        public decimal tax_inclusive_amount { get; set; }
        public decimal payable_amount { get; set; }
    }

    /// <summary>
    /// Describes one line's shape. The invoice_lines list is typed object, so instances of this
    /// class can be placed in it and serialize with these keys.
    /// </summary>
    public class invoice_lines_DS_Model_X
    {
        public decimal invoiced_quantity { get; set; }
        public string vendor_code { get; set; }
        /// <summary>
        /// Nested object. When it is left null, the line carries "invoice_period": null.
        /// </summary>
        public invoice_period_DS_Model invoice_period { get; set; }
        public decimal line_extension_amount { get; set; }
        public string description { get; set; } //Obligatorio
        public string code { get; set; } //Obligatorio
        public decimal price_amount { get; set; }
        public decimal base_quantity { get; set; }
    }

    /// <summary>
    /// Same members as an invoice line but without invoice_period. Numeric members that are left
    /// unset still serialize as 0 because they are not nullable.
    /// </summary>
    public class credit_note_lines_DS_NC_Model_X
    {
        public decimal invoiced_quantity { get; set; } //Null
        public string vendor_code { get; set; } //Null
        public decimal line_extension_amount { get; set; } //Null
        public string description { get; set; } //Obligatorio - extraer de DB
        public string code { get; set; } //Obligatorio - extraer de DB
        public decimal price_amount { get; set; } //Null
        public decimal base_quantity { get; set; } //Null
    }

    public class invoice_period_DS_Model
    {
        public string start_date { get; set; }
        public int form_generation_transmission_id { get; set; }
    }

    public class discrepancy_response_DS_NC_Model
    {
        public int correction_concept_id { get; set; }
    }

    /// <summary>
    /// Every member is a string, so the referenced document's number, uuid and issue date are sent
    /// exactly as assigned.
    /// </summary>
    public class billing_reference_DS_NC_Model
    {
        public string number { get; set; }
        public string uuid { get; set; }
        public string issue_date { get; set; }
    }

    public class resolution_DS_NC_Model
    {
        /// <summary>
        /// The prefix is a string and can be null or empty. from and to are ints and become JSON
        /// numbers.
        /// </summary>
        public string prefix { get; set; } //Obligatorio, longitud mínima: 0, longitud máxima: 10.
        public int from { get; set; } //Obligatorio, longitud mínima: 1, longitud máxima: 2.
        public int to { get; set; } //Obligatorio, longitud mínima: 1, longitud máxima: 2.
    }

    /// <summary>
    /// Same optional contact fields as customer_DS_Model, but keyed to the branch municipality.
    /// </summary>
    public class branch_office_DS_Model
    {
        public int municipality_id { get; set; }
        public string trade_name { get; set; }
        public string phone { get; set; }
        public string address { get; set; }
    }

    /// <summary>
    /// Data access for detail rows of a support document. Each instance owns one Datos.Conexion,
    /// and every method adds its parameters to that connection's command before running the
    /// procedure.
    /// </summary>
    public class DocumentosSoporteDetalle
    {
        /// <summary>
        /// Created per instance, so two detail objects never share a command or its parameter
        /// collection.
        /// </summary>
        private Datos.Conexion objConexion = new Datos.Conexion();

        /// <summary>
        /// Starts as an empty table, so reading DT before any query returns zero rows instead of
        /// null.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// Holds -1 until IngresarDocumentosSoporteDetalle copies in the id reported by Conexion.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// Holds -1 until a modify or delete copies in the row count reported by Conexion.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        /// <summary>
        /// Every data property is nullable and starts as null. A boxed null int? becomes a null
        /// parameter value, while a set value boxes to its underlying type.
        /// </summary>
        private int? _id = null;
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private int? _idDocumentoSoporte = null;
        public int? IdDocumentoSoporte
        {
            get { return _idDocumentoSoporte; }
            set { _idDocumentoSoporte = value; }
        }

        private string _codigoProductoServicio = null;
        public string CodigoProductoServicio
        {
            get { return _codigoProductoServicio; }
            set { _codigoProductoServicio = value; }
        }

        private string _nombreProductoServicio = null;
        public string NombreProductoServicio
        {
            get { return _nombreProductoServicio; }
            set { _nombreProductoServicio = value; }
        }

        private Decimal? _cantidad = null;
        public Decimal? Cantidad
        {
            get { return _cantidad; }
            set { _cantidad = value; }
        }

        private Decimal? _valorUnitario = null;
        public Decimal? ValorUnitario
        {
            get { return _valorUnitario; }
            set { _valorUnitario = value; }
        }

        private Decimal? _valorNeto = null;
        public Decimal? ValorNeto
        {
            get { return _valorNeto; }
            set { _valorNeto = value; }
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
        /// Sends all eleven properties exactly as set, with no trimming or upper-casing. Afterwards
        /// DT is replaced by the table Conexion holds once the procedure has run.
        /// </summary>
        public void ConsultarDocumentosSoporteDetalle()
        {
            string sp = "ConsultarDocumentosSoporteDetalle";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdDocumentoSoporte", IdDocumentoSoporte));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CodigoProductoServicio", CodigoProductoServicio));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NombreProductoServicio", NombreProductoServicio));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cantidad", Cantidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUnitario", ValorUnitario));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorNeto", ValorNeto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            // The procedure name and the parameters must both be in place before
            // ConsultarComandoSP runs, because that call reads them from objConexion.
            objConexion.SpName = sp;

            objConexion.ConsultarComandoSP();

            // Replaces the initial empty table, so a caller holding the old DT reference keeps the
            // previous rows.
            DT = objConexion.DT;
        }

        /// <summary>
        /// Inserts one detail row. Id is passed along with the other properties. The generated key
        /// comes back through Conexion rather than as a return value.
        /// </summary>
        public void IngresarDocumentosSoporteDetalle()
        {
            string sp = "IngresarDocumentosSoporteDetalle";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdDocumentoSoporte", IdDocumentoSoporte));
            // Normalizes text before storing it: null or whitespace-only input becomes null, and
            // anything else is trimmed and upper-cased. For example, "  ab-12 " is stored as
            // "AB-12" and "   " is stored as null. The product name gets the same treatment.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CodigoProductoServicio", CodigoProductoServicio == null || CodigoProductoServicio.Trim() == "" ? null : CodigoProductoServicio.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NombreProductoServicio", NombreProductoServicio == null || NombreProductoServicio.Trim() == "" ? null : NombreProductoServicio.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cantidad", Cantidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUnitario", ValorUnitario));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorNeto", ValorNeto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sp;

            objConexion.InsertarComandoSP();

            // Written to the backing field directly, with the same effect as setting IdGenerado.
            _idGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Updates a row using the same parameter set as the insert. It reports the affected-row
        /// count instead of an id.
        /// </summary>
        public void ModificarDocumentosSoporteDetalle()
        {
            string sp = "ModificarDocumentosSoporteDetalle";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdDocumentoSoporte", IdDocumentoSoporte));
            // Applies the same trim, upper-case and blank-to-null rule as the insert, so updated
            // codes and names end up in the same stored form.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CodigoProductoServicio", CodigoProductoServicio == null || CodigoProductoServicio.Trim() == "" ? null : CodigoProductoServicio.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NombreProductoServicio", NombreProductoServicio == null || NombreProductoServicio.Trim() == "" ? null : NombreProductoServicio.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cantidad", Cantidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUnitario", ValorUnitario));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorNeto", ValorNeto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sp;

            objConexion.ModificarComandoSP();

            // Copied from Conexion after the call; it stays -1 only if Conexion still reports -1.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends all eleven properties as the query method does, with code and name passed raw
        /// rather than normalized. The affected-row count is copied back afterwards.
        /// </summary>
        public void EliminarDocumentosSoporteDetalle()
        {
            string sp = "EliminarDocumentosSoporteDetalle";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdDocumentoSoporte", IdDocumentoSoporte));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("CodigoProductoServicio", CodigoProductoServicio));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NombreProductoServicio", NombreProductoServicio));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cantidad", Cantidad));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUnitario", ValorUnitario));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorNeto", ValorNeto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = sp;

            objConexion.EliminarComandoSP();

            FilasAfectadas = objConexion.FilasAfectadas;
        }
    }
}
