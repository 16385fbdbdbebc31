/*
 * Holds one row of system settings, identified by Id and IdEmpresa, with counters, option ids,
 * text settings and audit fields. It exchanges that row with the database through stored
 * procedures on one Datos.Conexion. The caller sets properties, calls one operation and reads DT,
 * IdGenerado or FilasAfectadas afterwards. The operations send different subsets of fields. The
 * query sends none, the insert sends nine, the full update sends all eighteen, and the second
 * update sends only the two modification audit fields.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class ParametrosSistema
    {
        // ****************************************
        // Variables privadas para el control de los datos
        // ****************************************
        #region Variables Privadas
        Datos.Conexion objConexion = new Datos.Conexion();

        /// <summary>
        /// Filled only by ConsultarParametrosSistema. Before that it is an empty table.
        /// </summary>
        DataTable _dt = new DataTable();
        /// <summary>
        /// Stays -1 until IngresarParametrosSistema copies the generated key.
        /// </summary>
        int _idGenerado = -1;
        /// <summary>
        /// Stays -1 until one of the two update operations stores an affected-row count.
        /// </summary>
        int _filasAfectadas = -1;
        int? _id = null;
        int? _idEmpresa = null;
        int? _ceInicial = null;
        int? _ciInicial = null;
        int? _diasAvisoFVCredito = null;
        int? _notasCreditoInicial = null;
        int? _notasDebitoInicial = null;
        int? _idTipoBusquedaProducto = null;
        /// <summary>
        /// This field and the other two text settings are trimmed and upper-cased by
        /// ModificarParametrosSistema before they are sent.
        /// </summary>
        string _inicialesCliente = null;
        int? _cotizacionesInicial = null;
        int? _vigenciaCotizacion = null;
        string _connectionStringWindows = null;
        int? _idTipoBusquedaProductoPor = null;
        string _mensajeFacturaVenta = null;
        int? _idUsuarioInserto = null;
        DateTime? _fechaInserto = null;
        int? _idUsuarioModifico = null;
        DateTime? _fechaModifico = null;

        #endregion

        // ****************************************
        // Getters y Setters públicos para el control de los datos
        // ****************************************
        #region Getters y Setters

        public DataTable DT { get => _dt; set => _dt = value; }
        public int IdGenerado { get => _idGenerado; set => _idGenerado = value; }
        public int FilasAfectadas { get => _filasAfectadas; set => _filasAfectadas = value; }
        public int? Id { get => _id; set => _id = value; }
        public int? IdEmpresa { get => _idEmpresa; set => _idEmpresa = value; }
        public int? CeInicial { get => _ceInicial; set => _ceInicial = value; }
        public int? CiInicial { get => _ciInicial; set => _ciInicial = value; }
        public int? DiasAvisoFVCredito { get => _diasAvisoFVCredito; set => _diasAvisoFVCredito = value; }
        public int? NotasCreditoInicial { get => _notasCreditoInicial; set => _notasCreditoInicial = value; }
        public int? NotasDebitoInicial { get => _notasDebitoInicial; set => _notasDebitoInicial = value; }
        public int? IdTipoBusquedaProducto { get => _idTipoBusquedaProducto; set => _idTipoBusquedaProducto = value; }
        public string InicialesCliente { get => _inicialesCliente; set => _inicialesCliente = value; }
        public int? CotizacionesInicial { get => _cotizacionesInicial; set => _cotizacionesInicial = value; }
        public int? VigenciaCotizacion { get => _vigenciaCotizacion; set => _vigenciaCotizacion = value; }
        public string ConnectionStringWindows { get => _connectionStringWindows; set => _connectionStringWindows = value; }
        public int? IdTipoBusquedaProductoPor { get => _idTipoBusquedaProductoPor; set => _idTipoBusquedaProductoPor = value; }
        public string MensajeFacturaVenta { get => _mensajeFacturaVenta; set => _mensajeFacturaVenta = value; }
        public int? IdUsuarioInserto { get => _idUsuarioInserto; set => _idUsuarioInserto = value; }
        public DateTime? FechaInserto { get => _fechaInserto; set => _fechaInserto = value; }
        public int? IdUsuarioModifico { get => _idUsuarioModifico; set => _idUsuarioModifico = value; }
        public DateTime? FechaModifico { get => _fechaModifico; set => _fechaModifico = value; }

        #endregion

        // ****************************************
        // Operaciones de acceso a los datos públicos para el control
        // ****************************************
        #region Operaciones

        public void ConsultarParametrosSistema()
        {
            // No parameters are added, so the procedure receives nothing from this object's
            // properties. Setting Id or IdEmpresa does not change what it returns.
            string spName = "ConsultarParametrosSistema";

            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP();

            // DT is replaced only after ConsultarComandoSP has run.
            DT = objConexion.DT;
        }

        public void IngresarParametrosSistema()
        {
            string spName = "IngresarParametrosSistema";

            // Only nine fields go to the insert. NotasCreditoInicial through MensajeFacturaVenta
            // are not sent, whatever the caller has assigned to them.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CeInicial", CeInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CiInicial", CiInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DiasAvisoFVCredito", DiasAvisoFVCredito));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spName;
            objConexion.InsertarComandoSP();

            // Writes the backing field, so IdGenerado returns the key that InsertarComandoSP left
            // on the connection.
            _idGenerado = objConexion.IdGenerado;

        }

        public void ModificarParametrosSistema()
        {
            string spName = "ModificarParametrosSistema";

            // Sends all eighteen fields, so a property left null on this object reaches the
            // procedure as null.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CeInicial", CeInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CiInicial", CiInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DiasAvisoFVCredito", DiasAvisoFVCredito));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NotasCreditoInicial", NotasCreditoInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NotasDebitoInicial", NotasDebitoInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoBusquedaProducto", IdTipoBusquedaProducto));
            // Blank or whitespace-only text becomes null, and any other text is trimmed and
            // upper-cased, e.g. " fv " is sent as "FV".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("InicialesCliente", InicialesCliente != null && InicialesCliente.Trim() != "" ? InicialesCliente.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CotizacionesInicial", CotizacionesInicial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("VigenciaCotizacion", VigenciaCotizacion));
            // The same rule applies to the whole connection string, e.g. " Server=a " is sent as
            // "SERVER=A".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ConnectionStringWindows", ConnectionStringWindows != null && ConnectionStringWindows.Trim() != "" ? ConnectionStringWindows.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoBusquedaProductoPor", IdTipoBusquedaProductoPor));
            // The invoice message follows the same rule, e.g. "Gracias por su compra" is sent as
            // "GRACIAS POR SU COMPRA".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("MensajeFacturaVenta", MensajeFacturaVenta != null && MensajeFacturaVenta.Trim() != "" ? MensajeFacturaVenta.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();

            // The row count from this full update overwrites any value from an earlier update on
            // the same instance.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        
        /// <summary>
        /// Sends only FechaModifico and IdUsuarioModifico, with no Id or IdEmpresa. The stored
        /// procedure alone decides which row and which values change. The affected-row count is
        /// stored in FilasAfectadas, just as the full update stores its count.
        /// </summary>
        public void  ModificarParametrosSistemaNumeroFactura()
        {
            string spName = "ModificarParametrosSistemaNumeroFactura";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();

            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #endregion
    }
}
