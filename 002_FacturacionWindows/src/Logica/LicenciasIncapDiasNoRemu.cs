/*
 * Carries one LicenciasIncapDiasNoRemu record (IdEmpleado, a type id, a FechaInicio to FechaFin
 * range and a Comprobante text) plus audit user and date fields. It passes them to the database
 * through this instance's own Datos.Conexion. Five methods query, insert, modify, delete, and
 * modify only Comprobante. Each adds SqlParameters from the current property values to
 * objConexion.ObjComando, sets SpName, calls the matching Conexion method and copies back DT,
 * IdGenerado or FilasAfectadas. Only the insert and the full modify normalize Comprobante; the
 * others send every property as set.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica {
    public class LicenciasIncapDiasNoRemu {
        /// <summary>
        /// Filled only by ConsultarLicenciasIncapDiasNoRemu. It holds an empty table until then, so
        /// callers get zero rows rather than null.
        /// </summary>
        public DataTable DT {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// Set only by IngresarLicenciasIncapDiasNoRemu, from objConexion after the insert, and -1
        /// before that.
        /// </summary>
        public int IdGenerado {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// Written by the modify, delete and comprobante-modify methods, so on an instance that
        /// runs several of them it reflects whichever ran last.
        /// </summary>
        public int FilasAfectadas {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        public int? Id {
            get { return _id; }
            set { _id = value; }
        }

        public int? IdEmpleado {
            get { return _idEmpleado; }
            set { _idEmpleado = value; }
        }

        public int? IdTipoLicenciaIncapDiasNoRemu {
            get { return _idTipoLicenciaIncapDiasNoRemu; }
            set { _idTipoLicenciaIncapDiasNoRemu = value; }
        }

        /// <summary>
        /// FechaInicio and FechaFin are sent as given, and nothing in this class checks that
        /// FechaInicio comes before FechaFin.
        /// </summary>
        public DateTime? FechaInicio {
            get { return _fechaInicio; }
            set { _fechaInicio = value; }
        }

        public DateTime? FechaFin {
            get { return _fechaFin; }
            set { _fechaFin = value; }
        }

        /// <summary>
        /// Normalized only by the insert and the full modify. The query, the delete and
        /// ModificarLicenciasIncapDiasNoRemuComprobante send it with its original spaces and case.
        /// </summary>
        public string Comprobante {
            get { return _comprobante; }
            set { _comprobante = value; }
        }

        /// <summary>
        /// The four audit properties are not filled in automatically. Every method sends whatever
        /// the caller set, and a null one is sent as a parameter with no value.
        /// </summary>
        public int? IdUsuarioInserto {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }

        public DateTime? FechaInserto {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }

        public int? IdUsuarioModifico {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }

        public DateTime? FechaModifico {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }

        /// <summary>
        /// One connection helper per instance, shared by all five methods; each method hands it
        /// parameters and a command name and then reads back its DT, IdGenerado or FilasAfectadas.
        /// </summary>
        private Datos.Conexion objConexion = new Datos.Conexion();
        private DataTable _dt = new DataTable();
        private int _idGenerado = -1;
        private int _filasAfectadas = -1;
        private int? _id = null;
        private int? _idEmpleado = null;
        private int? _idTipoLicenciaIncapDiasNoRemu = null;
        private DateTime? _fechaInicio = null;
        private DateTime? _fechaFin = null;
        private string _comprobante = null;
        private int? _idUsuarioInserto = null;
        private DateTime? _fechaInserto = null;
        private int? _idUsuarioModifico = null;
        private DateTime? _fechaModifico = null;

        /// <summary>
        /// Sends all ten properties as filters, none of them trimmed or upper-cased, and stores the
        /// resulting table in DT.
        /// </summary>
        public void ConsultarLicenciasIncapDiasNoRemu() {
            string comando = "ConsultarLicenciasIncapDiasNoRemu";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleado", IdEmpleado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoLicenciaIncapDiasNoRemu", IdTipoLicenciaIncapDiasNoRemu));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicio", FechaInicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFin", FechaFin));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Comprobante", Comprobante));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = comando;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Uses the same ten parameters as the query, but with Comprobante normalized. It calls
        /// InsertarComandoSP and keeps the IdGenerado that objConexion reports.
        /// </summary>
        public void IngresarLicenciasIncapDiasNoRemu() {
            string comando = "IngresarLicenciasIncapDiasNoRemu";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleado", IdEmpleado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoLicenciaIncapDiasNoRemu", IdTipoLicenciaIncapDiasNoRemu));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicio", FechaInicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFin", FechaFin));
            // Only null is checked here. " ab1 " is sent as "AB1", but "   " becomes an empty
            // string and is still sent, unlike the blank-to-null rule used for Nombre in
            // ListasPrecios.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Comprobante", Comprobante != null ? Comprobante.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = comando;
            objConexion.InsertarComandoSP();
            _idGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Sends Id together with all other values as the same ten parameters, runs
        /// ModificarComandoSP and copies the row count objConexion reports into FilasAfectadas.
        /// </summary>
        public void ModificarLicenciasIncapDiasNoRemu() {
            string comando = "ModificarLicenciasIncapDiasNoRemu";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleado", IdEmpleado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoLicenciaIncapDiasNoRemu", IdTipoLicenciaIncapDiasNoRemu));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicio", FechaInicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFin", FechaFin));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Comprobante", Comprobante != null ? Comprobante.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = comando;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Sends the full parameter set, not only Id, with Comprobante unnormalized. The row count
        /// objConexion reports after EliminarComandoSP goes to FilasAfectadas.
        /// </summary>
        public void EliminarLicenciasIncapDiasNoRemu() {
            string comando = "EliminarLicenciasIncapDiasNoRemu";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleado", IdEmpleado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoLicenciaIncapDiasNoRemu", IdTipoLicenciaIncapDiasNoRemu));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInicio", FechaInicio));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaFin", FechaFin));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Comprobante", Comprobante));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = comando;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// A narrower update that sends only Id, Comprobante and IdUsuarioModifico; FechaModifico
        /// is not sent. Comprobante goes out raw here, so callers who want it trimmed and
        /// upper-cased must do that before setting it.
        /// </summary>
        public void ModificarLicenciasIncapDiasNoRemuComprobante() {
            string comando = "ModificarLicenciasIncapDiasNoRemuComprobante";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Comprobante", Comprobante));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = comando;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
    }
}
