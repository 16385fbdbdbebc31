/*
 * Holds the values of one detail row in nullable properties and exchanges them with the database
 * by running named stored procedures through one Datos.Conexion instance. Each operation method
 * adds the current property values as parameters on objConexion.ObjComando, sets
 * objConexion.SpName to the procedure name, calls one of the connection's execute methods, and
 * then copies back objConexion.DT, IdGenerado or FilasAfectadas. Callers set the properties they
 * need, call one operation, and then read the matching result property. Because objConexion is an
 * instance field, every method of one object works on the same command object and its parameter
 * collection.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace Logica
{
    /// <summary>
    /// Every property starts as null, so any value the caller never sets is boxed to a null object
    /// and reaches the stored procedure that way, not as DBNull.Value, zero or an empty string.
    /// </summary>
    public class CIDetalle
    {   
        //Instanciacion Conexion para la sql
        Datos.Conexion objConexion = new Datos.Conexion();

        //Variable Datatable para la base de datos
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Starts as an empty table from the field initializer and is replaced, not filled, by
        /// ConsultarCIDetalle, which assigns objConexion.DT to it; no other method here touches it.
        /// </summary>
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// -1 means no insert has run on this instance yet; only IngresarCIDetalleConTransaccion,
        /// and so IngresarCIDetalle, overwrites it with objConexion.IdGenerado.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// -1 until ModificarCIDetalle, ModificarCIDetalleDesdeModificarVales or EliminarCIDetalle
        /// copies objConexion.FilasAfectadas into it; ModificarCIDetalleFacturaVentaContado does
        /// not copy it, so after that call it still shows whatever count an earlier call left.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        int? _id = null;
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        int? _idCI = null;
        public int? IdCI
        {
            get { return _idCI; }
            set { _idCI = value; }
        }

        int? _idCuenta = null;
        public int? IdCuenta
        {
            get { return _idCuenta; }
            set { _idCuenta = value; }
        }

        string _concepto = null;
        public string Concepto
        {
            get { return _concepto; }
            set { _concepto = value; }
        }

        decimal? _valor = null;
        public decimal? Valor
        {
            get { return _valor; }
            set { _valor = value; }
        }

        int? _idFactura = null;
        public int? IdFactura
        {
            get { return _idFactura; }
            set { _idFactura = value; }
        }

        decimal? _base = null;
        public decimal? Base
        {
            get { return _base; }
            set { _base = value; }
        }

        decimal? _iva = null;
        public decimal? Iva
        {
            get { return _iva; }
            set { _iva = value; }
        }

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
        /// Sent only by ConsultarCIDetalle; none of the insert, update or delete methods passes
        /// this value.
        /// </summary>
        bool? _inicialFactura = null;
        public bool? InicialFactura
        {
            get { return _inicialFactura; }
            set { _inicialFactura = value; }
        }

        /// <summary>
        /// Sends all thirteen properties to the ConsultarCIDetalle procedure exactly as they are,
        /// with Concepto neither trimmed nor upper-cased, then replaces DT with objConexion.DT. A
        /// Concepto given as " caja " is therefore passed with its spaces and lower case, unlike
        /// the form the insert and update methods send.
        /// </summary>
        public void ConsultarCIDetalle()
        {
            string spName = "ConsultarCIDetalle";
            

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCI", IdCI));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuenta", IdCuenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Base", Base));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Iva", Iva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("InicialFactura", InicialFactura));


            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP();

            DT = objConexion.DT;

        }

        /// <summary>
        /// Runs the insert outside any caller transaction by passing null for both arguments, which
        /// makes the branch below choose InsertarComandoSP.
        /// </summary>
        public void IngresarCIDetalle()
        {
            IngresarCIDetalleConTransaccion(null, null);
        }
        /// <summary>
        /// Inserts through the IngresarCIDetalle procedure, passing twelve properties (every one
        /// except InicialFactura), and stores objConexion.IdGenerado in _idGenerado once the
        /// execute call returns. Supplying a connection and transaction sends the insert through
        /// InsertarComandoSPEnTransaccion with those objects instead.
        /// </summary>
        public void IngresarCIDetalleConTransaccion(SqlConnection conexion, SqlTransaction transaccion)
        {

            string spName = "IngresarCIDetalle";
            
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCI", IdCI));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuenta", IdCuenta));
            // Concepto is trimmed and upper-cased before sending, so "  caja menor " is passed as
            // "CAJA MENOR"; ToUpper follows the current culture. The null check keeps Trim from
            // being called on a null Concepto, which is passed on as a null string instead.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto",Concepto != null ? Concepto.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Base", Base));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Iva", Iva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            

            objConexion.SpName = spName;
            // The plain path is taken only when both arguments are null; if just one is null, for
            // example a connection given without a transaction, InsertarComandoSPEnTransaccion is
            // still called and receives that null.
            if (conexion == null && transaccion == null)
                objConexion.InsertarComandoSP();
            else
                objConexion.InsertarComandoSPEnTransaccion(conexion, transaccion);
            // Copied after either branch, so IdGenerado reflects whichever execute method ran; if
            // the execute call throws, this line is skipped and IdGenerado keeps its earlier
            // value.
            _idGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Sends the same twelve parameters as the insert, with Concepto trimmed and upper-cased
        /// the same way, to ModificarCIDetalle through ModificarComandoSP, then copies the
        /// affected-row count.
        /// </summary>
        public void ModificarCIDetalle()
        {

            string spName = "ModificarCIDetalle";
            
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCI", IdCI));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuenta", IdCuenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto != null ? Concepto.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Base", Base));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Iva", Iva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            

            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();

            FilasAfectadas = objConexion.FilasAfectadas;
        }


        /// <summary>
        /// Sends only IdCI, Concepto, Valor, IdUsuarioModifico and FechaModifico; Id is not passed,
        /// so IdCI is the only key value the procedure receives. Concepto gets the same trim and
        /// upper-case step as in the insert.
        /// </summary>
        public void ModificarCIDetalleDesdeModificarVales()
        {

            string spName = "ModificarCIDetalleDesdeModificarVales";
            
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCI", IdCI));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto != null ? Concepto.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();

            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends only Valor, Base, Iva, IdFactura and IdUsuarioModifico, so IdFactura is the only
        /// identifier passed and FechaModifico is not sent. It is the one update here that leaves
        /// FilasAfectadas untouched after the execute call.
        /// </summary>
        public void ModificarCIDetalleFacturaVentaContado()
        {

            string spName = "ModificarCIDetalleFacturaVentaContado";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Base", Base));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Iva", Iva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();
        }

        /// <summary>
        /// Passes ten properties as entered, with Concepto not trimmed or upper-cased, and omits
        /// Base, Iva and InicialFactura, then copies objConexion.FilasAfectadas so the caller can
        /// check how many rows the delete reported.
        /// </summary>
        public void EliminarCIDetalle()
        {
            string spName = "EliminarCIDetalle";
            
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCI", IdCI));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuenta", IdCuenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spName;
            objConexion.EliminarComandoSP();

            FilasAfectadas = objConexion.FilasAfectadas;

        }

    }
}
