/*
 * Carries the values of one Kardex row as nullable properties and passes them to the database
 * through this instance's own Datos.Conexion. A caller sets the properties, then calls
 * IngresarKardex to insert them or ConsultarKardexXProducto to query by product, IdTipo, date
 * range, ComparativoPrecioCompra and provider. Both methods follow the same sequence: add one
 * SqlParameter per relevant property to objConexion.ObjComando, set SpName to the command name,
 * run the matching Conexion method, and copy its result (IdGenerado or DT) back onto this object.
 * Text fields are trimmed and upper-cased before insert, and blank text is sent as null.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class Kardex
    {
        /// <summary>
        /// Result of the last ConsultarKardexXProducto call. It starts as an empty DataTable, so
        /// reading it before any query gives zero rows rather than null. Each query replaces it
        /// with the table objConexion exposes.
        /// </summary>
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// Stays -1 until IngresarKardex runs, then holds the IdGenerado that objConexion reports
        /// after the insert, so callers should read it only after that call.
        /// </summary>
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

        public string Tipo
        {
            get { return _tipo; }
            set { _tipo = value; }
        }

        public DateTime? Fecha
        {
            get { return _fecha; }
            set { _fecha = value; }
        }

        /// <summary>
        /// Factura follows the same trim, upper-case and blank-to-null rule as Tipo when inserted,
        /// and so does Descripcion.
        /// </summary>
        public string Factura
        {
            get { return _factura; }
            set { _factura = value; }
        }

        /// <summary>
        /// The decimal amounts from Cantidad through CostoUnitario are passed to the insert exactly
        /// as set. Nothing here computes or checks them, so any agreement between unit values,
        /// totals and balances has to come from the caller.
        /// </summary>
        public decimal? Cantidad
        {
            get { return _cantidad; }
            set { _cantidad = value; }
        }

        public decimal? ValUniBruto
        {
            get { return _valUniBruto; }
            set { _valUniBruto = value; }
        }

        public decimal? CostoBruto
        {
            get { return _costoBruto; }
            set { _costoBruto = value; }
        }

        public decimal? ValUniDes
        {
            get { return _valUniDes; }
            set { _valUniDes = value; }
        }

        public decimal? ValDes
        {
            get { return _valDes; }
            set { _valDes = value; }
        }

        public decimal? ValUniCDes
        {
            get { return _valUniCDes; }
            set { _valUniCDes = value; }
        }

        public decimal? CostoCDes
        {
            get { return _costoCDes; }
            set { _costoCDes = value; }
        }

        public decimal? ValUniIva
        {
            get { return _valUniIva; }
            set { _valUniIva = value; }
        }

        public decimal? ValIva
        {
            get { return _valIva; }
            set { _valIva = value; }
        }

        public decimal? ValUniCIva
        {
            get { return _valUniCIva; }
            set { _valUniCIva = value; }
        }

        public decimal? CostoCIva
        {
            get { return _costoCIva; }
            set { _costoCIva = value; }
        }

        public decimal? CantidadSaldo
        {
            get { return _cantidadSaldo; }
            set { _cantidadSaldo = value; }
        }

        public decimal? CostoSaldo
        {
            get { return _costoSaldo; }
            set { _costoSaldo = value; }
        }

        public decimal? CostoUnitario
        {
            get { return _costoUnitario; }
            set { _costoUnitario = value; }
        }

        public string Descripcion
        {
            get { return _descripcion; }
            set { _descripcion = value; }
        }

        /// <summary>
        /// Read by both methods: it is written with the row on insert and used as the product
        /// filter on query.
        /// </summary>
        public int? IdProducto
        {
            get { return _idProducto; }
            set { _idProducto = value; }
        }

        /// <summary>
        /// FechaInicial, FechaFinal, IdTipo, ComparativoPrecioCompra and IdProveedor are read only
        /// by ConsultarKardexXProducto, and IngresarKardex never sends them.
        /// </summary>
        public DateTime? FechaInicial
        {
            get { return _fechaInicial; }
            set { _fechaInicial = value; }
        }

        public DateTime? FechaFinal
        {
            get { return _fechaFinal; }
            set { _fechaFinal = value; }
        }
        public int? IdTipo
        {
            get { return _idTipo; }
            set { _idTipo = value; }
        }
        public bool? ComparativoPrecioCompra
        {
            get { return _comparativoPrecioCompra; }
            set { _comparativoPrecioCompra = value; }
        }
        public int? IdProveedor
        {
            get { return _idProveedor; }
            set { _idProveedor = value; }
        }
        /// <summary>
        /// Not read by IngresarKardex, which sends DateTime.Now instead, so setting this property
        /// does not change the inserted row.
        /// </summary>
        public DateTime? FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }
        public int? IdNc
        {
            get { return _idNc; }
            set { _idNc = value; }
        }

        /// <summary>
        /// Created with the instance and shared by both methods. Every parameter, command name and
        /// result passes through its ObjComando, SpName, IdGenerado and DT members.
        /// </summary>
        private Datos.Conexion objConexion = new Datos.Conexion();
        private DataTable _dt = new DataTable();
        /// <summary>
        /// -1 is what callers see for IdGenerado and FilasAfectadas before any method has copied a
        /// result from objConexion.
        /// </summary>
        private int _idGenerado = -1;
        private int _filasAfectadas = -1;
        private int? _id = null;
        private string _tipo = null;
        private DateTime? _fecha = null;
        private string _factura = null;
        private decimal? _cantidad = null;
        private decimal? _valUniBruto = null;
        private decimal? _costoBruto = null;
        private decimal? _valUniDes = null;
        private decimal? _valDes = null;
        private decimal? _valUniCDes = null;
        private decimal? _costoCDes = null;
        private decimal? _valUniIva = null;
        private decimal? _valIva = null;
        private decimal? _valUniCIva = null;
        private decimal? _costoCIva = null;
        private decimal? _cantidadSaldo = null;
        private decimal? _costoSaldo = null;
        private decimal? _costoUnitario = null;
        private string _descripcion = null;
        private int? _idProducto = null;
        private DateTime? _fechaInicial = null;
        private DateTime? _fechaFinal = null;
        private int? _idTipo = null;
        private bool? _comparativoPrecioCompra = null;
        private int? _idProveedor = null;
        private DateTime? _fechaInserto = null;
        private int? _idNc = null;

        /// <summary>
        /// Adds the parameters below, names the command IngresarKardex, calls InsertarComandoSP and
        /// then copies objConexion.IdGenerado into _idGenerado. The parameters must be added before
        /// InsertarComandoSP, because they go onto the command object that call uses.
        /// </summary>
        public void IngresarKardex()
        {
            string comando = "IngresarKardex";
            // Nullable properties are boxed as they are. A property left null gives a SqlParameter
            // whose Value is null, which ADO.NET leaves out when executing, so the procedure sees
            // that parameter as not supplied.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // Whitespace-only or empty Tipo becomes null; otherwise it is trimmed and upper-cased
            // with the current culture. For example, "  ent " is sent as "ENT".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Tipo", (Tipo != null && Tipo.Trim() != "" ? Tipo.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", Fecha));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Factura", (Factura != null && Factura.Trim() != "" ? Factura.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Cantidad", Cantidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValUniBruto", ValUniBruto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CostoBruto", CostoBruto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValUniDes", ValUniDes));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValDes", ValDes));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValUniCDes", ValUniCDes));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CostoCDes", CostoCDes));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValUniIva", ValUniIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValIva", ValIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ValUniCIva", ValUniCIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CostoCIva", CostoCIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CantidadSaldo", CantidadSaldo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CostoSaldo", CostoSaldo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CostoUnitario", CostoUnitario));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Descripcion", (Descripcion != null && Descripcion.Trim() != "" ? Descripcion.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            // Uses the local clock at call time, so each inserted row is stamped with the moment
            // this method ran.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", DateTime.Now));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdNc", IdNc));
            objConexion.SpName = comando;
            objConexion.InsertarComandoSP();
            // Writes the backing field directly, which has the same effect as setting IdGenerado.
            _idGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Sends only the filter properties and ignores value properties such as Cantidad. It then
        /// runs ConsultarComandoSP and exposes the resulting table through DT.
        /// </summary>
        public void ConsultarKardexXProducto()
        {
            string comando = "ConsultarKardexXProducto";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProducto", IdProducto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipo", IdTipo));
            // Either date bound may be left null, in which case that parameter is sent with no
            // value.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", FechaInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", FechaFinal));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ComparativoPrecioCompra", ComparativoPrecioCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProveedor", IdProveedor));
            objConexion.SpName = comando;
            objConexion.ConsultarComandoSP();
            // Points DT at the table objConexion holds after the query, and the previous table is
            // no longer referenced by this object.
            DT = objConexion.DT;
        }
    }
}
