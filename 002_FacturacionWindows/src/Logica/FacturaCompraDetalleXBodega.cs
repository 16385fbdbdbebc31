/*
 * Sends the ten column properties of a FacturaCompraDetalleXBodega record to four stored
 * procedures named after the class, for query, insert, update and delete. Each method builds the
 * same parameter list on this instance's Conexion command, sets SpName and calls the matching
 * Conexion operation. It then copies back one result: the table into DT, the new key into
 * IdGenerado, or the affected row count into FilasAfectadas. No value is trimmed or converted on
 * the way. A property left null is sent with no value, so SQL Server falls back to the parameter's
 * default.
 */
using Datos;
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
	/// <summary>
	/// The four methods differ only in procedure name, Conexion call and the result they copy, and
	/// all four send an identical parameter list.
	/// </summary>
	public class FacturaCompraDetalleXBodega
	{
		/// <summary>
		/// This Conexion is private to each instance, and every parameter, procedure name and
		/// result passes through it.
		/// </summary>
		private Conexion objConexion = new Conexion();

		private DataTable _dt = new DataTable();
		/// <summary>
		/// Holds -1 until IngresarFacturaCompraDetalleXBodega copies the key that Conexion reports.
		/// </summary>
		private int _idGenerado = -1;
		/// <summary>
		/// Holds -1 until an update or delete runs. Both of those methods write here, so the value
		/// reflects whichever of them ran last.
		/// </summary>
		private int _filasAfectadas = -1;
		private int? _id = null;
		private int? _idFacturaCompraDetalle = null;
		private int? _idTipoBodega = null;
		private int? _idBodega = null;
		private int? _idPuntoVenta = null;
		/// <summary>
		/// Because this is a decimal?, a fractional quantity such as 2.5 is sent as a decimal
		/// parameter, and null leaves it unset.
		/// </summary>
		private decimal? _cantidad = null;
		private int? _idUsuarioInserto = null;
		private DateTime? _fechaInserto = null;
		private int? _idUsuarioModifico = null;
		private DateTime? _fechaModifico = null;

		public DataTable DT { get => _dt; set => _dt = value; }
		public int IdGenerado { get => _idGenerado; set => _idGenerado = value; }
		public int FilasAfectadas { get => _filasAfectadas; set => _filasAfectadas = value; }
		public int? Id { get => _id; set => _id = value; }
		public int? IdFacturaCompraDetalle { get => _idFacturaCompraDetalle; set => _idFacturaCompraDetalle = value; }
		public int? IdTipoBodega { get => _idTipoBodega; set => _idTipoBodega = value; }
		public int? IdBodega { get => _idBodega; set => _idBodega = value; }
		public int? IdPuntoVenta { get => _idPuntoVenta; set => _idPuntoVenta = value; }
		public decimal? Cantidad { get => _cantidad; set => _cantidad = value; }
		public int? IdUsuarioInserto { get => _idUsuarioInserto; set => _idUsuarioInserto = value; }
		public DateTime? FechaInserto { get => _fechaInserto; set => _fechaInserto = value; }
		public int? IdUsuarioModifico { get => _idUsuarioModifico; set => _idUsuarioModifico = value; }
		public DateTime? FechaModifico { get => _fechaModifico; set => _fechaModifico = value; }

		public void ConsultarFacturaCompraDetalleXBodega()
		{
			string nombreSP = "ConsultarFacturaCompraDetalleXBodega";

			// Every property is sent, Cantidad and the audit fields included, and the procedure
			// decides how each one is used.
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaCompraDetalle", this.IdFacturaCompraDetalle));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoBodega", this.IdTipoBodega));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodega", this.IdBodega));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPuntoVenta", this.IdPuntoVenta));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Cantidad", this.Cantidad));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));

			objConexion.SpName = nombreSP;
			objConexion.ConsultarComandoSP();

			// After the run, DT is replaced by whatever table Conexion holds.
			DT = objConexion.DT;
		}

		public void IngresarFacturaCompraDetalleXBodega()
		{
			string nombreSP = "IngresarFacturaCompraDetalleXBodega";

			// Id is sent on insert as well, and if left null it goes with no value.
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaCompraDetalle", this.IdFacturaCompraDetalle));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoBodega", this.IdTipoBodega));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodega", this.IdBodega));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPuntoVenta", this.IdPuntoVenta));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Cantidad", this.Cantidad));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));

			objConexion.SpName = nombreSP;
			objConexion.InsertarComandoSP();

			// Assigning the backing field has the same effect as setting IdGenerado.
			// FilasAfectadas is left untouched by an insert.
			_idGenerado = objConexion.IdGenerado;
		}

		public void ModificarFacturaCompraDetalleXBodega()
		{
			string nombreSP = "ModificarFacturaCompraDetalleXBodega";

			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaCompraDetalle", this.IdFacturaCompraDetalle));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoBodega", this.IdTipoBodega));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodega", this.IdBodega));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPuntoVenta", this.IdPuntoVenta));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Cantidad", this.Cantidad));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));

			objConexion.SpName = nombreSP;
			objConexion.ModificarComandoSP();

			// A value of 0 here means Conexion reported that no rows changed.
			FilasAfectadas = objConexion.FilasAfectadas;
		}

		public void EliminarFacturaCompraDetalleXBodega()
		{
			string nombreSP = "EliminarFacturaCompraDetalleXBodega";

			// The delete sends the full parameter list, not only Id, so every property that is set
			// reaches the procedure.
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaCompraDetalle", this.IdFacturaCompraDetalle));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoBodega", this.IdTipoBodega));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodega", this.IdBodega));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdPuntoVenta", this.IdPuntoVenta));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("Cantidad", this.Cantidad));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
			objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));

			objConexion.SpName = nombreSP;
			objConexion.EliminarComandoSP();

			// The result is read the same way as in the update, and it overwrites any count that
			// an earlier update left.
			FilasAfectadas = objConexion.FilasAfectadas;
		}
	}
}
