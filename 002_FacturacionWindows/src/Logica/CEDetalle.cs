/*
 * Wraps the CE detail stored procedures in one object whose nullable properties act as both filter
 * and record values. Each operation copies those properties into parameters on the command held by
 * objConexion, then sets the procedure name, then runs the matching Conexion call. Where the call
 * has a result, that result is copied back into DT, IdGenerado or FilasAfectadas. All four methods
 * share the same Conexion instance and its command for the lifetime of this object.
 */
using Datos;
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class CEDetalle
    {
        #region Instanciaciones
        /// <summary>
        /// Single connection helper owned by this instance; every method adds its parameters to
        /// this one ObjComando.
        /// </summary>
        Conexion objConexion = new Conexion();
        #endregion

        #region Variables
        /// <summary>
        /// Holds the rows returned by ConsultarCEDetalle; it is an empty table until that method
        /// runs.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Stays -1 until IngresarCEDetalle copies the id back from the connection, so -1 means no
        /// insert has run on this instance.
        /// </summary>
        private Int32 _idGenerado = -1;
        /// <summary>
        /// Stays -1 until EliminarCEDetalle copies the affected row count back from the connection.
        /// </summary>
        private Int32 _filasAfectadas = -1;
        /// <summary>
        /// Nullable so an unset field can be told apart from zero; an unset field is passed to
        /// SqlParameter as null rather than DBNull.Value.
        /// </summary>
        private Int32? _id = null;
        private Int32? _idCE = null;
        private Int32? _idCuenta = null;
        private Int32? _idConceptoContable = null;
        private String _concepto = null;
        private Decimal? _valor = null;
        private Int32? _idFactura = null;
        private Int32? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private Int32? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;
        #endregion

        #region Propiedades
        /// <summary>
        /// Empleado para obtener los esquemas y consultarlos con fines de mapeo en la base de datos
        /// </summary>
        public DataTable DT { get => _dt; set => _dt = value; }
        public Int32 IdGenerado { get => _idGenerado; set => _idGenerado = value; }
        public Int32 FilasAfectadas { get => _filasAfectadas; set => _filasAfectadas = value; }
        public Int32? Id { get => _id; set => _id = value; }
        public Int32? IdCE { get => _idCE; set => _idCE = value; }
        public Int32? IdCuenta { get => _idCuenta; set => _idCuenta = value; }
        public Int32? IdConceptoContable { get => _idConceptoContable; set => _idConceptoContable = value; }
        public String Concepto { get => _concepto; set => _concepto = value; }
        public Decimal? Valor { get => _valor; set => _valor = value; }
        public Int32? IdFactura { get => _idFactura; set => _idFactura = value; }
        public Int32? IdUsuarioInserto { get => _idUsuarioInserto; set => _idUsuarioInserto = value; }
        public DateTime? FechaInserto { get => _fechaInserto; set => _fechaInserto = value; }
        public Int32? IdUsuarioModifico { get => _idUsuarioModifico; set => _idUsuarioModifico = value; }
        public DateTime? FechaModifico { get => _fechaModifico; set => _fechaModifico = value; }
        #endregion

        #region Métodos

        /// <summary>
        /// Método que consulta de la base de datos. los campos dependen de los filtros utilizados en la clase
        /// </summary>
        public void ConsultarCEDetalle()
        {
           
            // The name must match the stored procedure exactly, because it is passed to Conexion
            // as SpName and not built into SQL text.
            String Comando = "ConsultarCEDetalle";

            // All eleven properties go out as named parameters, whether or not they are set, so
            // the procedure receives every filter and decides which to apply.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCE", IdCE));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuenta", IdCuenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdConceptoContable", IdConceptoContable));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            // Parameters are added before the name is set and the call runs, so the command is
            // complete when ConsultarComandoSP executes it.
            objConexion.SpName = Comando;

            objConexion.ConsultarComandoSP();

            // Takes the table produced by the connection; callers read the result from DT after
            // this method returns.
            DT = objConexion.DT;
        }

        public void IngresarCEDetalle()
        {
      
            String Comando = "IngresarCEDetalle";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCE", IdCE));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuenta", IdCuenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdConceptoContable", IdConceptoContable));
            // Concept text is trimmed and upper-cased only on insert, so " pago luz " is stored as
            // "PAGO LUZ"; a null concept is passed as null instead of throwing on Trim.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto == null ? null : Concepto.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = Comando;

            objConexion.InsertarComandoSP();
            // The new id is read from the connection after the insert; if InsertarComandoSP
            // throws, IdGenerado keeps its previous value, -1 on a fresh instance.
            IdGenerado = objConexion.IdGenerado;
        }

        public void EliminarCEDetalle()
        {
            
            String Comando = "EliminarCEDetalle";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCE", IdCE));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCuenta", IdCuenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdConceptoContable", IdConceptoContable));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = Comando;

            objConexion.EliminarComandoSP();
            // The count is read after the delete, so a caller can check for 0 to see that no row
            // matched the parameters sent.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        public void ModificarCEDetalleFacturaCompraContado()
        {
       
            String Comando = "ModificarCEDetalleFacturaCompraContado";

            // Only the value, concept, invoice and modifying user are sent here, so the procedure
            // must work with these four parameters alone; unlike the insert, the concept text is
            // passed as given.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Valor", Valor));
            
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Concepto", Concepto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFactura", IdFactura));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
      
            objConexion.SpName = Comando;

            // Nothing is copied back after this call, so neither FilasAfectadas nor IdGenerado
            // reflects this update.
            objConexion.ModificarComandoSP();
        }
        #endregion
    }
}
