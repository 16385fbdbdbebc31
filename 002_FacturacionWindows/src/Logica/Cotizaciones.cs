/*
 * Business object for quotations: it maps one quotation's fields onto stored procedure parameters
 * and hands the results back through its own properties. A caller sets the properties it needs and
 * calls the query, insert, update or delete method. It then reads DT, IdGenerado or
 * FilasAfectadas, each copied from the one Conexion held in objConexion after the procedure runs.
 * Every operation adds its parameters to that object's command, sets the procedure name and leaves
 * execution to Conexion. Insert and update trim and upper-case the two text fields first, while
 * query and delete send them exactly as assigned. The next-number lookup falls back to the
 * company's system parameters when the quotation procedure returns no rows.
 */
using System;
using System.Data;
using Datos;
using System.Data.SqlClient;

namespace Logica {
	public class Cotizaciones {

        /// <summary>
        /// Created with each Cotizaciones instance and shared by every method below. Each method
        /// adds its parameters to this object's ObjComando, sets SpName, runs one of its execute
        /// methods and then reads DT, IdGenerado or FilasAfectadas back from this same object.
        /// </summary>
        private Conexion objConexion = new Conexion();
        /// <summary>
        /// Starts as an empty table with no columns, so a caller reading DT before any query gets
        /// zero rows rather than null. Among the methods here, only ConsultarCotizaciones replaces
        /// it; ConsultarCotizacionesProximoNum reads the connection's table directly and leaves
        /// this one alone.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT {
            get { return _dt; }
            set { _dt = value; }
        }
		/// <summary>
		/// Stays -1 until IngresarCotizaciones copies in the value Conexion reports for the insert.
		/// Because the copy only happens after InsertarComandoSP returns, a call that throws leaves
		/// the earlier value in place.
		/// </summary>
		private Int32 _idGenerado = -1;
		public Int32 IdGenerado {
			get { return _idGenerado; }
			set { _idGenerado = value; }
		}
		/// <summary>
		/// Stays -1 until ModificarCotizaciones or EliminarCotizaciones copies in the count
		/// Conexion reports. Reusing the object keeps the last count until the next of those two
		/// calls.
		/// </summary>
		private Int32 _filasAfectadas = -1;
		public Int32 FilasAfectadas {
			get { return _filasAfectadas; }
			set { _filasAfectadas = value; }
		}
		/// <summary>
		/// The nullable fields start null. A null Int32?, Decimal? or DateTime? boxes to a null
		/// object in new SqlParameter(name, value), and SqlClient treats a null Value as a
		/// parameter that was not supplied. The stored procedure's declared default for that
		/// parameter then applies.
		/// </summary>
		private Int32? _id = null;
		public Int32? Id {
			get { return _id; }
			set { _id = value; }
		}
		private Int32? _idEmpresa;
		public Int32? IdEmpresa {
			get { return _idEmpresa; }
			set { _idEmpresa = value; }
		}
		/// <summary>
		/// Insert and update send this trimmed and upper-cased, but query and delete send it as
		/// assigned. A lookup or delete with padding or lowercase therefore passes a different
		/// string than insert or update would have sent.
		/// </summary>
		private string _numero = null;
		public string Numero {
			get { return _numero; }
			set { _numero = value; }
		}
		private Int32? _idTipo;
		public Int32? IdTipo {
			get { return _idTipo; }
			set { _idTipo = value; }
		}
		private DateTime? _fecha = null;
		public DateTime? Fecha {
			get { return _fecha; }
			set { _fecha = value; }
		}
		private DateTime? _fechaVigencia = null;
		public DateTime? FechaVigencia {
			get { return _fechaVigencia; }
			set { _fechaVigencia = value; }
		}
		private Int32? _idCliente;
		public Int32? IdCliente {
			get { return _idCliente; }
			set { _idCliente = value; }
		}
		/// <summary>
		/// This and the other amount fields, with their Por* percentage partners, are sent as
		/// assigned. Nothing in this class computes or checks them against each other, so TotalNeto
		/// is whatever the caller put there.
		/// </summary>
		private Decimal? _totalBruto = null;
		public Decimal? TotalBruto {
			get { return _totalBruto; }
			set { _totalBruto = value; }
		}
		private Decimal? _totalDescuento = null;
		public Decimal? TotalDescuento {
			get { return _totalDescuento; }
			set { _totalDescuento = value; }
		}
		private Decimal? _totalIva = null;
		public Decimal? TotalIva {
			get { return _totalIva; }
			set { _totalIva = value; }
		}
		private Decimal? _reteIva = null;
		public Decimal? ReteIva {
			get { return _reteIva; }
			set { _reteIva = value; }
		}
		private Decimal? _reteIca = null;
		public Decimal? ReteIca {
			get { return _reteIca; }
			set { _reteIca = value; }
		}
		private Decimal? _reteRenta = null;
		public Decimal? ReteRenta {
			get { return _reteRenta; }
			set { _reteRenta = value; }
		}
		private Decimal? _ajuste = null;
		public Decimal? Ajuste {
			get { return _ajuste; }
			set { _ajuste = value; }
		}
		private Decimal? _porAdministracion = null;
		public Decimal? PorAdministracion {
			get { return _porAdministracion; }
			set { _porAdministracion = value; }
		}
		private Decimal? _administracion = null;
		public Decimal? Administracion {
			get { return _administracion; }
			set { _administracion = value; }
		}
		private Decimal? _porImprevistos = null;
		public Decimal? PorImprevistos {
			get { return _porImprevistos; }
			set { _porImprevistos = value; }
		}
		private Decimal? _imprevistos = null;
		public Decimal? Imprevistos {
			get { return _imprevistos; }
			set { _imprevistos = value; }
		}
		private Decimal? _porUtilidad = null;
		public Decimal? PorUtilidad {
			get { return _porUtilidad; }
			set { _porUtilidad = value; }
		}
		private Decimal? _utilidad = null;
		public Decimal? Utilidad {
			get { return _utilidad; }
			set { _utilidad = value; }
		}
		private Decimal? _porIvaAiu = null;
		public Decimal? PorIvaAiu {
			get { return _porIvaAiu; }
			set { _porIvaAiu = value; }
		}
		private Decimal? _ivaAiu = null;
		public Decimal? IvaAiu {
			get { return _ivaAiu; }
			set { _ivaAiu = value; }
		}
		private Decimal? _totalNeto = null;
		public Decimal? TotalNeto {
			get { return _totalNeto; }
			set { _totalNeto = value; }
		}
		/// <summary>
		/// Follows the same rule as Numero: normalized on insert and update, raw on query and
		/// delete.
		/// </summary>
		private string _observaciones = null;
		public string Observaciones {
			get { return _observaciones; }
			set { _observaciones = value; }
		}
		private Int32? _idEmpleadoElaboro;
		public Int32? IdEmpleadoElaboro {
			get { return _idEmpleadoElaboro; }
			set { _idEmpleadoElaboro = value; }
		}
		private Int32? _idUsuarioInserto;
		public Int32? IdUsuarioInserto {
			get { return _idUsuarioInserto; }
			set { _idUsuarioInserto = value; }
		}
		private DateTime? _fechaInserto = null;
		public DateTime? FechaInserto {
			get { return _fechaInserto; }
			set { _fechaInserto = value; }
		}
		private Int32? _idUsuarioModifico;
		public Int32? IdUsuarioModifico {
			get { return _idUsuarioModifico; }
			set { _idUsuarioModifico = value; }
		}
		private DateTime? _fechaModifico = null;
		public DateTime? FechaModifico {
			get { return _fechaModifico; }
			set { _fechaModifico = value; }
		}
		/// <summary>
		/// This and FechaFinal are sent only by ConsultarCotizaciones; the insert, update and
		/// delete parameter lists leave both out.
		/// </summary>
		private DateTime? _fechaInicial = null;
		public DateTime? FechaInicial {
			get { return _fechaInicial; }
			set { _fechaInicial = value; }
		}
		private DateTime? _fechaFinal = null;
		public DateTime? FechaFinal {
			get { return _fechaFinal; }
			set { _fechaFinal = value; }
		}
		
		/// <summary>
		/// Sends every input property, the FechaInicial and FechaFinal pair included, to the query
		/// procedure, and then exposes the returned table through DT. Unset properties go out as
		/// null, so the caller only fills in the fields it wants passed.
		/// </summary>
		public void ConsultarCotizaciones()  {
			String _nombreSP = "ConsultarCotizaciones";
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", this.IdEmpresa));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", this.Numero));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipo", this.IdTipo));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", this.Fecha));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaVigencia", this.FechaVigencia));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", this.IdCliente));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBruto", this.TotalBruto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalDescuento", this.TotalDescuento));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", this.TotalIva));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", this.ReteIva));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", this.ReteIca));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", this.ReteRenta));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajuste", this.Ajuste));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorAdministracion", this.PorAdministracion));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Administracion", this.Administracion));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorImprevistos", this.PorImprevistos));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Imprevistos", this.Imprevistos));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorUtilidad", this.PorUtilidad));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Utilidad", this.Utilidad));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorIvaAiu", this.PorIvaAiu));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IvaAiu", this.IvaAiu));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", this.TotalNeto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", this.Observaciones));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", this.IdEmpleadoElaboro));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicial", this.FechaInicial));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFinal", this.FechaFinal));
			// The procedure name is assigned after all parameters are added and just before
			// ConsultarComandoSP runs it.
			this.objConexion.SpName = _nombreSP;
			this.objConexion.ConsultarComandoSP();
			// DT now refers to the table Conexion holds after the query, replacing the empty table
			// set at construction.
			this.DT = objConexion.DT;
		}
		
		/// <summary>
		/// Sends Id and every stored field to the insert procedure, leaving out the FechaInicial
		/// and FechaFinal range, and then copies the key Conexion reports into IdGenerado.
		/// </summary>
		public void IngresarCotizaciones() {
			String _nombreSP = "IngresarCotizaciones";
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipo", this.IdTipo));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", this.IdEmpresa));
			// A blank value becomes null, and anything else is trimmed and upper-cased: "  ct-07 "
			// is sent as "CT-07", while "   " or null is sent as a null value. Testing for null
			// first keeps Trim from throwing on a null Numero.
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", this.Numero != null && this.Numero.Trim() != "" ? this.Numero.Trim().ToUpper() : null));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", this.Fecha));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaVigencia", this.FechaVigencia));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", this.IdCliente));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBruto", this.TotalBruto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalDescuento", this.TotalDescuento));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", this.TotalIva));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", this.ReteIva));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", this.ReteIca));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", this.ReteRenta));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajuste", this.Ajuste));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorAdministracion", this.PorAdministracion));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Administracion", this.Administracion));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorImprevistos", this.PorImprevistos));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Imprevistos", this.Imprevistos));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorUtilidad", this.PorUtilidad));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Utilidad", this.Utilidad));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorIvaAiu", this.PorIvaAiu));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IvaAiu", this.IvaAiu));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", this.TotalNeto));
			// Same rule as Numero, so free text leaves in capitals: "revisar precio " goes out as
			// "REVISAR PRECIO", and an all-space note goes out as null.
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", this.Observaciones != null && this.Observaciones.Trim() != "" ? this.Observaciones.Trim().ToUpper() : null));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", this.IdEmpleadoElaboro));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));
			this.objConexion.SpName = _nombreSP;
			this.objConexion.InsertarComandoSP();
			// Read only once InsertarComandoSP has returned; FilasAfectadas is not touched by an
			// insert.
			this.IdGenerado = objConexion.IdGenerado;
		}
		
		/// <summary>
		/// Uses the same parameter list and the same Numero and Observaciones normalization as
		/// IngresarCotizaciones. It then reports an affected-row count instead of a generated key.
		/// </summary>
		public void ModificarCotizaciones() {
			String _nombreSP = "ModificarCotizaciones";
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipo", this.IdTipo));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", this.IdEmpresa));
			// Normalized exactly as in IngresarCotizaciones, so an update sends the same text an
			// insert would have sent for the same input.
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", this.Numero != null && this.Numero.Trim() != "" ? this.Numero.Trim().ToUpper() : null));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", this.Fecha));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaVigencia", this.FechaVigencia));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", this.IdCliente));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBruto", this.TotalBruto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalDescuento", this.TotalDescuento));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", this.TotalIva));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", this.ReteIva));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", this.ReteIca));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", this.ReteRenta));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajuste", this.Ajuste));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorAdministracion", this.PorAdministracion));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Administracion", this.Administracion));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorImprevistos", this.PorImprevistos));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Imprevistos", this.Imprevistos));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorUtilidad", this.PorUtilidad));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Utilidad", this.Utilidad));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorIvaAiu", this.PorIvaAiu));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IvaAiu", this.IvaAiu));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", this.TotalNeto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", this.Observaciones != null && this.Observaciones.Trim() != "" ? this.Observaciones.Trim().ToUpper() : null));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", this.IdEmpleadoElaboro));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));
			this.objConexion.SpName = _nombreSP;
			this.objConexion.ModificarComandoSP();
			// FilasAfectadas takes the count Conexion reports for the update; IdGenerado keeps
			// whatever an earlier insert left there.
			this.FilasAfectadas = objConexion.FilasAfectadas;
		}
		
		/// <summary>
		/// Sends the same fields as the update, with Numero and Observaciones passed without
		/// trimming or upper-casing, and then copies the affected-row count into FilasAfectadas.
		/// </summary>
		public void EliminarCotizaciones() {
			String _nombreSP = "EliminarCotizaciones";
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipo", this.IdTipo));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", this.IdEmpresa));
			// Unlike insert and update, the raw value goes out here, so surrounding spaces or
			// lowercase letters reach the procedure as typed.
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Numero", this.Numero));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Fecha", this.Fecha));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaVigencia", this.FechaVigencia));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCliente", this.IdCliente));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalBruto", this.TotalBruto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalDescuento", this.TotalDescuento));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalIva", this.TotalIva));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", this.ReteIva));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", this.ReteIca));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", this.ReteRenta));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Ajuste", this.Ajuste));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorAdministracion", this.PorAdministracion));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Administracion", this.Administracion));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorImprevistos", this.PorImprevistos));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Imprevistos", this.Imprevistos));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorUtilidad", this.PorUtilidad));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Utilidad", this.Utilidad));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("PorIvaAiu", this.PorIvaAiu));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IvaAiu", this.IvaAiu));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("TotalNeto", this.TotalNeto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", this.Observaciones));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadoElaboro", this.IdEmpleadoElaboro));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));
			this.objConexion.SpName = _nombreSP;
			// Runs through EliminarComandoSP, and FilasAfectadas is read from the same connection
			// object just as after an update.
			this.objConexion.EliminarComandoSP();
			this.FilasAfectadas = objConexion.FilasAfectadas;
		}

		/// <summary>
		/// Returns the next quotation number for IdEmpresa as an int. It tries the quotation
		/// procedure first and falls back to the company's configured starting number.
		/// </summary>
		public int ConsultarCotizacionesProximoNum() {
			String _nombreSP = "ConsultarCotizacionesProximoNum";
			// Only the company key is sent, so every other property set on this object is ignored
			// by this lookup.
			this.objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", this.IdEmpresa));
			this.objConexion.SpName = _nombreSP;
			this.objConexion.ConsultarComandoSP();
			// A returned row means the procedure produced a number, and the ProximoNumero cell of
			// the first row is used. The value goes through ToString and Convert.ToInt32, so a
			// stored 15 returns 15, but a DBNull cell becomes an empty string that Convert.ToInt32
			// rejects with a FormatException.
			if (objConexion.DT.Rows.Count > 0)	{
				return Convert.ToInt32(this.objConexion.DT.Rows[0]["ProximoNumero"].ToString());
			} else {
				// No row came back, so a separate ParametrosSistema object is queried for the same
				// company and CotizacionesInicial from its first row is returned. This branch
				// needs that query to return at least one row, because Rows[0] on an empty table
				// throws IndexOutOfRangeException.
				ParametrosSistema objParametrosSistema = new ParametrosSistema();
				objParametrosSistema.IdEmpresa = this.IdEmpresa;
				objParametrosSistema.ConsultarParametrosSistema();
				return Convert.ToInt32(objParametrosSistema.DT.Rows[0]["CotizacionesInicial"].ToString());
			}
		}
	}
}
