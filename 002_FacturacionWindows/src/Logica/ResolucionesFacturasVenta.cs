/*
 * Wraps the sales-invoice resolution records in an object whose nullable properties become
 * stored-procedure parameters. Each public method adds its parameters to the shared Conexion
 * command, sets SpName to a procedure named like the method, runs it, and copies back DT,
 * IdGenerado or FilasAfectadas. The query methods chain: the no-expired variant calls the active
 * variant, which forces Activo to true and calls the base query, and each layer then removes rows
 * from the returned table in memory. Callers set the properties before calling a method and read
 * the result properties after it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Datos;

namespace Logica
{
	public class ResolucionesFacturasVenta
	{
		#region Instanciando Clase Conexion
		/// <summary>
		/// One Conexion per instance; every method adds its parameters to this same command object
		/// and reads its results back from it.
		/// </summary>
		Conexion objConexion = new Conexion();
		#endregion

		#region Variables
		/// <summary>
		/// Holds the rows from the last query; the query methods filter this table in place after
		/// taking it from Conexion.
		/// </summary>
		DataTable _dt = new DataTable();
		/// <summary>
		/// Stays -1 until an insert copies the generated id from Conexion; FilasAfectadas likewise
		/// stays -1 until an update runs.
		/// </summary>
		int _idGenerado = -1;
		int _filasAfectadas = -1;

		/// <summary>
		/// Nullable so that unset criteria go out as a parameter with a null Value; ADO.NET does
		/// not send such a parameter, so the stored procedure falls back to its own default for
		/// that argument.
		/// </summary>
		int? _id = null;
		int? _idEmpresa = null;
		int? _numeroInicial = null;
		int? _numeroFinal = null;
		int? _numeroActual = null;
		string _resolucion = null;
		int? _orden = null;
		/// <summary>
		/// The Activas query sets this to true, and it stays true for any later call made on the
		/// same instance.
		/// </summary>
		bool? _activo = null;
		string _prefijo = null;
		int? _tipo = null;
		DateTime? _fechaExpedicion = null;
		int? _duracionMeses = null;
		int? _resolution_id = null;

		int? _idUsuarioInserto = null;
		DateTime? _fechaInserto = null;
		int? _idUsuarioModifico = null;
		DateTime? _fechaModifico = null;
		#endregion

		#region Propiedades
		public DataTable DT { get { return _dt; } set { _dt = value; } }
		public int IdGenerado { get { return _idGenerado; } set { _idGenerado = value; } }
		public int FilasAfectadas { get { return _filasAfectadas; } set { _filasAfectadas = value; } }

		public int? Id { get { return _id; } set { _id = value; } }
		public int? IdEmpresa { get { return _idEmpresa; } set { _idEmpresa = value; } }
		public int? NumeroInicial { get { return _numeroInicial; } set { _numeroInicial = value; } }
		public int? NumeroFinal { get { return _numeroFinal; } set { _numeroFinal = value; } }
		public int? NumeroActual { get { return _numeroActual; } set { _numeroActual = value; } }
		public string Resolucion { get { return _resolucion; } set { _resolucion = value; } }
		public int? Orden { get { return _orden; } set { _orden = value; } }
		public bool? Activo { get { return _activo; } set { _activo = value; } }
		public string Prefijo { get { return _prefijo; } set { _prefijo = value; } }
		public int? Tipo { get { return _tipo; } set { _tipo = value; } }
		public DateTime? FechaExpedicion { get { return _fechaExpedicion; } set { _fechaExpedicion = value; } }
		public int? DuracionMeses { get { return _duracionMeses; } set { _duracionMeses = value; } }
		public int? resolution_id { get { return _resolution_id; } set { _resolution_id = value; } }

		public int? IdUsuarioInserto { get { return _idUsuarioInserto; } set { _idUsuarioInserto = value; } }
		public DateTime? FechaInserto { get { return _fechaInserto; } set { _fechaInserto = value; } }
		public int? IdUsuarioModifico { get { return _idUsuarioModifico; } set { _idUsuarioModifico = value; } }
		public DateTime? FechaModifico { get { return _fechaModifico; } set { _fechaModifico = value; } }
		#endregion

		#region Metodos
		/// <summary>
		/// Metodo que permite consultar ResolucionesFacturasVenta
		/// </summary>		
		public void ConsultarResolucionesFacturaVenta(bool blnPropietario)
		{
			String NombreMetodo = "ConsultarResolucionesFacturaVenta";
			// All seventeen properties are passed as filters; those left null are left out of the
			// call, as described at the fields.
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroInicial", NumeroInicial));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroFinal", NumeroFinal));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroActual", NumeroActual));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Resolucion", Resolucion));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Orden", Orden));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Prefijo", Prefijo));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Tipo", Tipo));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaExpedicion", FechaExpedicion));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("DuracionMeses", DuracionMeses));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("resolution_id", resolution_id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

			// The procedure name is the method name, so this string must match a procedure in the
			// database.
			objConexion.SpName = NombreMetodo;
			objConexion.ConsultarComandoSP();

			// DT now refers to the table Conexion filled, so the removals below act on that same
			// table.
			DT = objConexion.DT;

			// For a propietario caller, the row whose Id equals the Interna enumerator value is
			// dropped. Both ids are compared as strings, and the break stops after the first
			// match, so only one such row is removed.
			if (blnPropietario)
			{
				for (int i = 0; i < DT.Rows.Count; i++)
				{
					if (DT.Rows[i]["Id"].ToString() == Convert.ToInt32(FacturacionWindows.Enumeradores.ResolucionesFacturasVenta.Interna).ToString())
					{
						DT.Rows.RemoveAt(i);
						break;
					}
				}
			}

			// Runs for every caller: the first row whose Id equals the Otros enumerator value is
			// removed the same way, so that entry never reaches the caller's list.
			for (int i = 0; i < DT.Rows.Count; i++)
			{
				if (DT.Rows[i]["Id"].ToString() == Convert.ToInt32(FacturacionWindows.Enumeradores.ResolucionesFacturasVenta.Otros).ToString())
				{
					DT.Rows.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// Metodo que permite consultar los resoluciones facturas venta que estan activos
		/// </summary>		
		public void ConsultarResolucionesFacturasVentaActivas(bool blnPropietario)
		{
			// Sets the field directly, so Activo stays true for any later query made with this
			// instance.
			_activo = true;

			ConsultarResolucionesFacturaVenta(blnPropietario);
		}

		/// <summary>
		/// Metodo que permite consultar los resoluciones facturas venta que estan activos
		/// </summary>		
		public void ConsultarResolucionesFacturasVentaActivasNoVencidas(bool blnPropietario)
		{
			// Gets the active rows, already stripped of the Otros row and, for propietario
			// callers, the Interna row, then drops exhausted and expired ones.
			ConsultarResolucionesFacturasVentaActivas(blnPropietario);

			//filtrar si el valor final es mayor a la resolucion
			for (int i = 0; i < DT.Rows.Count; i++)
			{
				// A row is dropped when its current number has passed the final one: NumeroActual
				// 101 with NumeroFinal 100 goes, while 100 with 100 stays. Setting i to -1 makes
				// the loop's increment restart the scan at row 0 after each removal, so no row is
				// skipped when later rows shift down. A DBNull in either column makes
				// Convert.ToInt32 throw.
				if (Convert.ToInt32(DT.Rows[i]["NumeroActual"]) > Convert.ToInt32(DT.Rows[i]["NumeroFinal"]))
				{
					DT.Rows.RemoveAt(i);
					i = -1;
				}
			}

			//filtrar si el resolucion no esta vencida
			for (int i = 0; i < DT.Rows.Count; i++)
			{
				// DBNull renders as an empty string, so rows with no issue date are kept.
				// Otherwise a row expires when today's date is later than the issue date plus
				// DuracionMeses months: issued on the 10th with 12 months, it survives through the
				// 10th a year later and drops the next day. AddMonths clamps to the end of the
				// month, so the 31st plus one month becomes the last day of a shorter month. The
				// scan restarts after each removal, as above.
				if (DT.Rows[i]["FechaExpedicion"].ToString().Length > 0)
					if (DateTime.Now.Date > Convert.ToDateTime(DT.Rows[i]["FechaExpedicion"]).AddMonths(Convert.ToInt32(DT.Rows[i]["DuracionMeses"])))
					{
						DT.Rows.RemoveAt(i);
						i = -1;
					}
			}
		}

		/// <summary>
		/// Metodo que permite Insertar ResolucionesFacturasVenta
		/// </summary>
		public void IngresarResolucionesFacturaVenta()
		{
			// Only ten parameters are sent; Orden, Activo, Prefijo, Tipo, FechaExpedicion,
			// DuracionMeses and resolution_id are not passed by this method even when they are
			// set.
			String NombreMetodo = "IngresarResolucionesFacturaVenta";
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroInicial", NumeroInicial));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroFinal", NumeroFinal));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroActual", NumeroActual));
			// Resolucion is trimmed and upper-cased; null or whitespace-only text is sent as null,
			// which leaves the parameter out.
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Resolucion", Resolucion != null && Resolucion.Trim() != "" ? Resolucion.Trim().ToUpper() : null));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

			objConexion.SpName = NombreMetodo;
			objConexion.InsertarComandoSP();

			// IdGenerado takes the id that Conexion reports after the insert.
			_idGenerado = objConexion.IdGenerado;
		}

		/// <summary>
		/// Metodo que permite Modificar ResolucionesFacturasVenta
		/// </summary>
		public void ModificarResolucionesFacturaVenta()
		{
			// Sends the same ten parameters as the insert, with the same Resolucion normalisation,
			// and reports the row count from Conexion.
			String NombreMetodo = "ModificarResolucionesFacturaVenta";
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroInicial", NumeroInicial));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroFinal", NumeroFinal));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroActual", NumeroActual));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Resolucion", Resolucion != null && Resolucion.Trim() != "" ? Resolucion.Trim().ToUpper() : null));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

			objConexion.SpName = NombreMetodo;
			objConexion.ModificarComandoSP();

			FilasAfectadas = objConexion.FilasAfectadas;
		}

		/// <summary>
		/// Metodo que permite Modificar ResolucionesFacturasVenta
		/// </summary>
		public void ModificarResolucionesFacturaVentaNumeroActual()
		{
			// Sends only Id. The NumeroActual property is not passed, so the stored procedure
			// alone decides what change the row gets.
			String NombreMetodo = "ModificarResolucionesFacturaVentaNumeroActual";
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));

			objConexion.SpName = NombreMetodo;
			objConexion.ModificarComandoSP();

			FilasAfectadas = objConexion.FilasAfectadas;
		}

		/// <summary>
		/// Metodo que permite Modificar NumeroActual - 1 de la tabla ResolucionesFacturasVenta
		/// </summary>
		// Tanda 3b: el contador de borradores nunca se devuelve (un numero BORR no se repite). Sin llamadores; el SP sigue en la base porque todo exe anterior a 3.58.54 (3.58.47 en la flota y 3.58.50-53) lo llama en cada FE/POS aceptada.
		[Obsolete("Tanda 3b: el contador de borradores nunca se devuelve (un numero BORR no se repite). Sin llamadores; el SP sigue en la base porque todo exe anterior a 3.58.54 (3.58.47 en la flota y 3.58.50-53) lo llama en cada FE/POS aceptada.")]
		public void ModificarResolucionesFacturaVentaNumeroActualDisminuir()
		{
			// Like the method above, it passes only Id and reports FilasAfectadas.
			String NombreMetodo = "ModificarResolucionesFacturaVentaNumeroActualDisminuir";
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));

			objConexion.SpName = NombreMetodo;
			objConexion.ModificarComandoSP();

			FilasAfectadas = objConexion.FilasAfectadas;
		}
		#endregion Metodos
	}
}
