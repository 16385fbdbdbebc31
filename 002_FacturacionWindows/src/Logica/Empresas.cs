/*
 * Wraps the Empresas stored procedures for one company record. A caller sets the nullable
 * properties, then calls ConsultarEmpresas to fill DT, or ModificarEmpresas and reads
 * FilasAfectadas. Each method adds one SqlParameter per property to the command held by this
 * instance's Conexion, sets SpName, runs the matching Conexion call and copies the result back.
 * The query sends values unchanged, while the update trims and uppercases text first. A property
 * left null is sent with no value, which SQL Server treats as a request for that parameter's
 * default.
 */
using Datos;
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
	/// <summary>
	/// Each instance carries one set of filter or update values, and its results land on the same
	/// instance.
	/// </summary>
	public class Empresas
	{
		/// <summary>
		/// Each instance owns its own Conexion, so parameters, procedure name and results are not
		/// shared between instances.
		/// </summary>
		private Conexion objConexion = new Conexion();

		/// <summary>
		/// Starts as an empty table, so DT can be read before any query without a null check.
		/// </summary>
		private DataTable _dt = new DataTable();
		private int _idGenerado = -1;
		/// <summary>
		/// Holds -1 until ModificarEmpresas copies the count that Conexion reports.
		/// </summary>
		private int _filasAfectadas = -1;
		private int? _id = null;
		private int? _idClienteNube = null;
		private int? _idTipoIdentidad = null;
		private string _numIdentidad = null;
		private string _nombreComercial = null;
		private string _razonSocial = null;
		private string _telefono = null;
		private string _direccion = null;
		private int? _idCiudad = null;
		private int? _idRegimenTributario = null;
		private int? _idUsuarioInserto = null;
		private DateTime? _fechaInserto = null;
		private int? _idUsuarioModifico = null;
		private DateTime? _fechaModifico = null;
		/// <summary>
		/// Only ConsultarEmpresas sends this value, because ModificarEmpresas has no matching
		/// parameter.
		/// </summary>
		private string _numIdentidadExacto = null;

		public DataTable DT { get => _dt; set => _dt = value; }
		public int IdGenerado { get => _idGenerado; set => _idGenerado = value; }
		public int FilasAfectadas { get => _filasAfectadas; set => _filasAfectadas = value; }
		public int? Id { get => _id; set => _id = value; }
		public int? IdClienteNube { get => _idClienteNube; set => _idClienteNube = value; }
		public int? IdTipoIdentidad { get => _idTipoIdentidad; set => _idTipoIdentidad = value; }
		public string NumIdentidad { get => _numIdentidad; set => _numIdentidad = value; }
		public string NombreComercial { get => _nombreComercial; set => _nombreComercial = value; }
		public string RazonSocial { get => _razonSocial; set => _razonSocial = value; }
		public string Telefono { get => _telefono; set => _telefono = value; }
		public string Direccion { get => _direccion; set => _direccion = value; }
		public int? IdCiudad { get => _idCiudad; set => _idCiudad = value; }
		public int? IdRegimenTributario { get => _idRegimenTributario; set => _idRegimenTributario = value; }
		public int? IdUsuarioInserto { get => _idUsuarioInserto; set => _idUsuarioInserto = value; }
		public DateTime? FechaInserto { get => _fechaInserto; set => _fechaInserto = value; }
		public int? IdUsuarioModifico { get => _idUsuarioModifico; set => _idUsuarioModifico = value; }
		public DateTime? FechaModifico { get => _fechaModifico; set => _fechaModifico = value; }
		/// <summary>
		/// Filtra num identidad con exactitud, toda la cadena completa
		/// </summary>
		public string NumIdentidadExacto { get => _numIdentidadExacto; set => _numIdentidadExacto = value; }

		public void ConsultarEmpresas()
		{
			string nombreSP = "ConsultarEmpresas";

			// Parameter names equal the property names and are matched against the procedure's
			// parameters by name. Values go exactly as set, so " abc " keeps its spaces and case,
			// unlike the values ModificarEmpresas sends.
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdClienteNube", this.IdClienteNube));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoIdentidad", this.IdTipoIdentidad));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NumIdentidad", this.NumIdentidad));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreComercial", this.NombreComercial));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("RazonSocial", this.RazonSocial));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Telefono", this.Telefono));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Direccion", this.Direccion));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", this.IdCiudad));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdRegimenTributario", this.IdRegimenTributario));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NumIdentidadExacto", this.NumIdentidadExacto));

			// SpName is set after the parameters are added and before the run call, the same order
			// every method here follows.
			objConexion.SpName = nombreSP;
			objConexion.ConsultarComandoSP();

			// If ConsultarComandoSP throws, this line is not reached and DT keeps its previous
			// content.
			DT = objConexion.DT;
		}

		public void ModificarEmpresas()
		{
			string nombreSP = "ModificarEmpresas";

			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdClienteNube", this.IdClienteNube));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoIdentidad", this.IdTipoIdentidad));
			// The ?. operator leaves null as null, so an unset value is still sent with no value.
			// Otherwise the text is trimmed and then uppercased with the current culture, so "
			// Calle 5 sur " becomes "CALLE 5 SUR". An empty or all-blank string becomes "" and is
			// sent as an empty string, not as null.
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NumIdentidad", this.NumIdentidad?.Trim().ToUpper()));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreComercial", this.NombreComercial?.Trim().ToUpper()));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("RazonSocial", this.RazonSocial?.Trim().ToUpper()));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Telefono", this.Telefono?.Trim().ToUpper()));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Direccion", this.Direccion?.Trim().ToUpper()));
			// Ids and dates pass through without any normalization.
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", this.IdCiudad));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdRegimenTributario", this.IdRegimenTributario));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));

			objConexion.SpName = nombreSP;
			objConexion.ModificarComandoSP();

			// Copies the count for this call from Conexion.
			FilasAfectadas = objConexion.FilasAfectadas;
		}
	}
}
