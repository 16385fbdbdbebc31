/*
 * Wraps route records, an Id and a Nombre plus audit fields, for query, insert, update and delete
 * through stored procedures named like each method. Every method adds its parameters to the
 * instance's single Conexion command, sets SpName, runs the matching Conexion call and copies back
 * DT, IdGenerado or FilasAfectadas. Callers set the properties first and read the result
 * properties afterward.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Datos;

namespace Logica
{
	public class Rutas
	{
		#region Instanciando Clase Conexion
		/// <summary>
		/// Shared by all four methods of the instance; each call adds its parameters to this
		/// command.
		/// </summary>
		Conexion objConexion = new Conexion();
		#endregion

		#region Variables
		DataTable _dt = new DataTable();
		/// <summary>
		/// Stays -1 until an insert sets it; FilasAfectadas stays -1 until an update or delete
		/// runs.
		/// </summary>
		int _idGenerado = -1;
		int _filasAfectadas = -1;

		/// <summary>
		/// Null properties become parameters with a null Value, which ADO.NET leaves out of the
		/// call, so the procedure's default applies.
		/// </summary>
		int? _id = null;
		string _nombre = null;
		/// <summary>
		/// Only the query sends NombreExacto; the insert, update and delete methods never pass it.
		/// </summary>
		string _nombreExacto = null;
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
		public string Nombre { get { return _nombre; } set { _nombre = value; } }
		public string NombreExacto { get { return _nombreExacto; } set { _nombreExacto = value; } }
		public int? IdUsuarioInserto { get { return _idUsuarioInserto; } set { _idUsuarioInserto = value; } }
		public DateTime? FechaInserto { get { return _fechaInserto; } set { _fechaInserto = value; } }
		public int? IdUsuarioModifico { get { return _idUsuarioModifico; } set { _idUsuarioModifico = value; } }
		public DateTime? FechaModifico { get { return _fechaModifico; } set { _fechaModifico = value; } }
		#endregion

		#region Metodos
		/// <summary>
		/// Metodo que permite consultar Rutas
		/// </summary>		
		public void ConsultarRutas()
		{
			String NombreMetodo = "ConsultarRutas";
			// Nombre and NombreExacto both go to the query unchanged, with no trimming or
			// upper-casing.
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreExacto", NombreExacto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

			objConexion.SpName = NombreMetodo;
			objConexion.ConsultarComandoSP();

			// DT takes the table exactly as Conexion filled it, with no in-memory filtering.
			DT = objConexion.DT;
		}

		/// <summary>
		/// Metodo que permite Insertar Rutas
		/// </summary>
		public void IngresarRutas()
		{
			String NombreMetodo = "IngresarRutas";
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
			// Nombre is trimmed and upper-cased before saving; null or whitespace-only text
			// becomes null, so the parameter is omitted.
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre != null && Nombre.Trim() != "" ? Nombre.Trim().ToUpper() : null));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

			objConexion.SpName = NombreMetodo;
			objConexion.InsertarComandoSP();

			// Copied from Conexion after the insert and left at -1 until then.
			_idGenerado = objConexion.IdGenerado;
		}

		/// <summary>
		/// Metodo que permite Modificar Rutas
		/// </summary>
		public void ModificarRutas()
		{
			String NombreMetodo = "ModificarRutas";
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
			// Same normalisation as the insert, so a stored name stays upper-case after an edit.
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre != null && Nombre.Trim() != "" ? Nombre.Trim().ToUpper() : null));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

			objConexion.SpName = NombreMetodo;
			objConexion.ModificarComandoSP();

			FilasAfectadas = objConexion.FilasAfectadas;
		}

		/// <summary>
		/// Metodo que permite Eliminar Rutas
		/// </summary>
		public void EliminarRutas()
		{
			String NombreMetodo = "EliminarRutas";
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
			// Unlike the insert and update, this sends Nombre exactly as set, without trimming or
			// upper-casing.
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

			objConexion.SpName = NombreMetodo;
			objConexion.EliminarComandoSP();

			// FilasAfectadas reflects the count Conexion reports for the delete.
			FilasAfectadas = objConexion.FilasAfectadas;
		}
		#endregion Metodos
	}
}
