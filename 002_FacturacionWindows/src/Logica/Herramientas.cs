/*
 * Holds the field and filter values for one tool record and hands them to named stored procedures
 * through a single Conexion object owned by the instance. A caller sets the properties it needs
 * and then calls one method. Each method adds one SqlParameter per relevant property to
 * objConexion.ObjComando, sets SpName and calls the matching Conexion execute method. Results come
 * back through the instance: queries replace DT, the insert sets IdGenerado, and the update and
 * delete methods set FilasAfectadas. Insert and update methods trim and upper-case text fields
 * before sending them, while query and delete methods send them exactly as set.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Datos;

namespace Logica
{
    /// <summary>
    /// Properties left null go in as SqlParameter values of null. ADO.NET does not send a parameter
    /// whose Value is null, so the stored procedure's own default for that parameter applies, and a
    /// procedure with no default for it fails.
    /// </summary>
    public class Herramientas
    {
        #region Propiedades
        /// <summary>
        /// Every method adds its parameters to this object's ObjComando, so one instance uses a
        /// single command for all calls made on it.
        /// </summary>
        Conexion objConexion = new Conexion();

        /// <summary>
        /// Starts as an empty table, so DT returns a table rather than null before any query,
        /// unless a caller assigns null. Each Consultar method replaces it with the table Conexion
        /// exposes instead of filling this one.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        /// <summary>
        /// -1 means no insert has run on this instance. Only IngresarHerramientas overwrites it,
        /// with the id Conexion reports after the insert.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        /// <summary>
        /// Stays -1 until an update or delete runs. ModificarHerramientas, EliminarHerramientas,
        /// ModificarHerramientasFoto and ModificarHerramientasFacturaCompra each replace it with
        /// Conexion's affected-row count.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }


        /// <summary>
        /// Id and IdUsuarioModifico are the only two properties sent by all ten methods, including
        /// the two narrow updates for photo and purchase invoice.
        /// </summary>
        private Int32? _id = null;
        public Int32? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Sent by every method except ModificarHerramientasFoto and
        /// ModificarHerramientasFacturaCompra.
        /// </summary>
        private Int32? _idEmpresa = null;
        public Int32? IdEmpresa
        {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }

        private Int32? _idFamiliaHer = null;
        public Int32? IdFamiliaHer
        {
            get { return _idFamiliaHer; }
            set { _idFamiliaHer = value; }
        }

        private String _codigo = null;
        public String Codigo
        {
            get { return _codigo; }
            set { _codigo = value; }
        }

        private String _nombre = null;
        public String Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        private Int32? _idMarca = null;
        public Int32? IdMarca
        {
            get { return _idMarca; }
            set { _idMarca = value; }
        }

        private String _referencia = null;
        public String Referencia
        {
            get { return _referencia; }
            set { _referencia = value; }
        }

        /// <summary>
        /// Foto is upper-cased on insert, full update and photo update, so a path or file name
        /// stored through this class comes back in upper case.
        /// </summary>
        private String _foto = null;
        public String Foto
        {
            get { return _foto; }
            set { _foto = value; }
        }

        private String _observaciones = null;
        public String Observaciones
        {
            get { return _observaciones; }
            set { _observaciones = value; }
        }

        /// <summary>
        /// Sent by the general query, insert, update, delete and
        /// ModificarHerramientasFacturaCompra, but not by the four location-based queries.
        /// </summary>
        private Int32? _idFacturaCompra = null;
        public Int32? IdFacturaCompra
        {
            get { return _idFacturaCompra; }
            set { _idFacturaCompra = value; }
        }

        private Int32? _idUsuarioInserto = null;
        public Int32? IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }

        /// <summary>
        /// Nothing here fills the audit dates or user ids; they are sent exactly as the caller set
        /// them, null included.
        /// </summary>
        private DateTime? _fechaInserto = null;
        public DateTime? FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }

        private Int32? _idUsuarioModifico = null;
        public Int32? IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }

        private DateTime? _fechaModifico = null;
        public DateTime? FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }

        /// <summary>
        /// Only the five query methods send ReferenciaExacta and CodigoExacto, alongside Referencia
        /// and Codigo; the insert, update and delete methods never read them.
        /// </summary>
        private String _referenciaExacta = null;
        public String ReferenciaExacta
        {
            get { return _referenciaExacta; }
            set { _referenciaExacta = value; }
        }

        private String _codigoExacto = null;
        public String CodigoExacto
        {
            get { return _codigoExacto; }
            set { _codigoExacto = value; }
        }

        /// <summary>
        /// Sent only by ConsultarHerramientasEnBodega, ConsultarHerramientasEnTraslado and
        /// ConsultarHerramientasSinMovimientos.
        /// </summary>
        private Int32? _idBodega = null;
        public Int32? IdBodega
        {
            get { return _idBodega; }
            set { _idBodega = value; }
        }

        /// <summary>
        /// Sent only by ConsultarHerramientasEnTraslado, right after IdBodega.
        /// </summary>
        private Int32? _idBodegaSecundaria = null;
        public Int32? IdBodegaSecundaria
        {
            get { return _idBodegaSecundaria; }
            set { _idBodegaSecundaria = value; }
        }

        /// <summary>
        /// Sent only by ConsultarHerramientasEnProyecto.
        /// </summary>
        private Int32? _idProyecto = null;
        public Int32? IdProyecto
        {
            get { return _idProyecto; }
            set { _idProyecto = value; }
        }
        #endregion

        #region Métodos
        /// <summary>
        /// General query that sends sixteen parameters, the fourteen stored fields plus the two
        /// exact-match filters, to ConsultarHerramientas and then points DT at the resulting table.
        /// Text filters are not trimmed or upper-cased here, so a value such as " taladro" reaches
        /// the procedure with its leading space and lower case.
        /// </summary>
        public void ConsultarHerramientas()
        {
            string strSpConsultarHerramientas = "ConsultarHerramientas";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFamiliaHer", IdFamiliaHer));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMarca", IdMarca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Referencia", Referencia));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", Foto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaCompra", IdFacturaCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReferenciaExacta", ReferenciaExacta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodigoExacto", CodigoExacto));
            objConexion.SpName = strSpConsultarHerramientas;
            objConexion.ConsultarComandoSP();
            // DT now refers to Conexion's table; reading DT before any Consultar method runs gives
            // the empty table created at construction.
            DT = objConexion.DT;
        }

        /// <summary>
        /// Uses the same parameters as ConsultarHerramientas but drops IdFacturaCompra and adds
        /// IdBodega at the end, sixteen in all.
        /// </summary>
        public void ConsultarHerramientasEnBodega()
        {
            string strSpConsultarHerramientasEnBodega = "ConsultarHerramientasEnBodega";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFamiliaHer", IdFamiliaHer));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMarca", IdMarca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Referencia", Referencia));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", Foto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReferenciaExacta", ReferenciaExacta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodigoExacto", CodigoExacto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodega", IdBodega));
            objConexion.SpName = strSpConsultarHerramientasEnBodega;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Matches the warehouse query, with IdProyecto in place of IdBodega.
        /// </summary>
        public void ConsultarHerramientasEnProyecto()
        {
            string strSpConsultarHerramientasEnProyecto = "ConsultarHerramientasEnProyecto";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFamiliaHer", IdFamiliaHer));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMarca", IdMarca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Referencia", Referencia));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", Foto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReferenciaExacta", ReferenciaExacta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodigoExacto", CodigoExacto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdProyecto", IdProyecto));
            objConexion.SpName = strSpConsultarHerramientasEnProyecto;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// The only method that sends IdBodegaSecundaria, after IdBodega. Otherwise its parameter
        /// list matches the warehouse query, giving seventeen parameters.
        /// </summary>
        public void ConsultarHerramientasEnTraslado()
        {
            string strSpConsultarHerramientasEnTraslado = "ConsultarHerramientasEnTraslado";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFamiliaHer", IdFamiliaHer));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMarca", IdMarca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Referencia", Referencia));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", Foto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReferenciaExacta", ReferenciaExacta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodigoExacto", CodigoExacto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodega", IdBodega));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodegaSecundaria", IdBodegaSecundaria));
            objConexion.SpName = strSpConsultarHerramientasEnTraslado;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// The parameter list is identical to ConsultarHerramientasEnBodega; only the procedure
        /// name differs.
        /// </summary>
        public void ConsultarHerramientasSinMovimientos()
        {
            string strSpConsultarHerramientasSinMovimientos = "ConsultarHerramientasSinMovimientos";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFamiliaHer", IdFamiliaHer));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMarca", IdMarca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Referencia", Referencia));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", Foto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReferenciaExacta", ReferenciaExacta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("CodigoExacto", CodigoExacto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdBodega", IdBodega));
            objConexion.SpName = strSpConsultarHerramientasSinMovimientos;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Insert that sends the fourteen stored fields to IngresarHerramientas through
        /// InsertarComandoSP, without the exact-match or location fields, then keeps the new id
        /// Conexion reports.
        /// </summary>
        public void IngresarHerramientas()
        {
            string strSpIngresarHerramientas = "IngresarHerramientas";


            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFamiliaHer", IdFamiliaHer));
            // Text fields are trimmed and upper-cased before sending, so "  llave inglesa "
            // becomes "LLAVE INGLESA". A null value stays null, which keeps Trim from being called
            // on it. ToUpper without arguments follows the current culture.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo == null ? null : Codigo.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre == null ? null : Nombre.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMarca", IdMarca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Referencia", Referencia == null ? null : Referencia.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", Foto == null ? null : Foto.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones == null ? null : Observaciones.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaCompra", IdFacturaCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = strSpIngresarHerramientas;
            objConexion.InsertarComandoSP();
            // Writes the backing field directly, which has the same effect as the IdGenerado
            // setter.
            _idGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Update that sends the same fourteen parameters with the same text normalization as the
        /// insert, so text written by either method is stored in the same form. The changed-row
        /// count ends up in FilasAfectadas.
        /// </summary>
        public void ModificarHerramientas()
        {
            string strSpModificarHerramientas = "ModificarHerramientas";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFamiliaHer", IdFamiliaHer));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo == null ? null : Codigo.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre == null ? null : Nombre.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMarca", IdMarca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Referencia", Referencia == null ? null : Referencia.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", Foto == null ? null : Foto.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones == null ? null : Observaciones.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaCompra", IdFacturaCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = strSpModificarHerramientas;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Delete that sends the same fourteen fields but without trimming or upper-casing, then
        /// records the affected-row count from EliminarComandoSP.
        /// </summary>
        public void EliminarHerramientas()
        {
            string strSpEliminarHerramientas = "EliminarHerramientas";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFamiliaHer", IdFamiliaHer));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Codigo", Codigo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdMarca", IdMarca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Referencia", Referencia));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", Foto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Observaciones", Observaciones));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaCompra", IdFacturaCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = strSpEliminarHerramientas;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Narrow update of the photo value that sends only Id, Foto and IdUsuarioModifico, with
        /// Foto normalized as in the full update. No other property is read.
        /// </summary>
        public void ModificarHerramientasFoto()
        {
            string strSpModificarHerramientasFoto = "ModificarHerramientasFoto";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", Foto == null ? null : Foto.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = strSpModificarHerramientasFoto;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Narrow update that links the tool to a purchase invoice by sending only Id,
        /// IdFacturaCompra and IdUsuarioModifico, then storing the affected-row count.
        /// </summary>
        public void ModificarHerramientasFacturaCompra()
        {
            string strSpModificarHerramientasFacturaCompra = "ModificarHerramientasFacturaCompra";

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdFacturaCompra", IdFacturaCompra));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.SpName = strSpModificarHerramientasFacturaCompra;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        #endregion
    }
}
