/*
 * Maps one employee record onto stored-procedure calls: the caller fills the nullable properties,
 * then calls one method to query, insert, update, delete, or update only the résumé or photo. Each
 * method adds SqlParameters taken from the properties to the command held by objConexion, sets the
 * procedure name and runs it through the matching Conexion method. It then copies the outcome back
 * into DT, IdGenerado or FilasAfectadas. Insert and full update trim most text and upper-case it,
 * with email lower-cased. Query and delete send values as they were set, except the exact
 * identity-number filter.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    /// <summary>
    /// One instance carries both the search filters and the record values. The same properties feed
    /// every procedure, so a value set before one call is still present on the next call unless the
    /// caller resets it.
    /// </summary>
    public class Empleados
    {
        /// <summary>
        /// Data-access object shared by all methods of this instance. Each method appends its
        /// parameters to ObjComando.Parameters, sets SpName, executes, and then reads the result
        /// back from this object. No method in this class clears the parameter collection itself.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        #region variables internas PROPIEDADES

        /// <summary>
        /// Holds the result of ConsultarEmpleados. It starts as an empty table with no columns, so
        /// code reading DT before any query gets zero rows rather than a null reference.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT { get { return _dt; } set { _dt = value; } }

        /// <summary>
        /// Stays -1 until IngresarEmpleados runs, after which it holds whatever
        /// objConexion.IdGenerado reports. A caller can compare it against -1 to tell whether an
        /// insert has completed on this instance.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado { get { return _idGenerado; } set { _idGenerado = value; } }

        /// <summary>
        /// Stays -1 until ModificarEmpleados, EliminarEmpleados, ModificarEmpleadosHojaVida or
        /// ModificarEmpleadosFoto copies in objConexion.FilasAfectadas.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas { get { return _filasAfectadas; } set { _filasAfectadas = value; } }

        /// <summary>
        /// Nullable so a filter can be left out. When it is null the SqlParameter is created with a
        /// null Value, which ADO.NET treats as no value supplied, so the procedure's own default
        /// for that parameter applies.
        /// </summary>
        private int? _id = null;
        public int? Id { get { return _id; } set { _id = value; } }

        private int? _idEmpresa = null;
        public int? IdEmpresa { get { return _idEmpresa; } set { _idEmpresa = value; } }

        private int? _idTipoIdentidad = null;
        public int? IdTipoIdentidad { get { return _idTipoIdentidad; } set { _idTipoIdentidad = value; } }

        /// <summary>
        /// Sent unchanged to the query and delete procedures, but trimmed and upper-cased by
        /// IngresarEmpleados and ModificarEmpleados. For example, " ab123 " is saved as "AB123", so
        /// a query on this raw property must already match the stored form.
        /// </summary>
        private string _numIdentidad = null;
        public string NumIdentidad { get { return _numIdentidad; } set { _numIdentidad = value; } }

        private string _nombres = null;
        public string Nombres { get { return _nombres; } set { _nombres = value; } }

        private string _apellidoPrimero = null;
        public string ApellidoPrimero { get { return _apellidoPrimero; } set { _apellidoPrimero = value; } }

        private string _apellidoSegundo = null;
        public string ApellidoSegundo { get { return _apellidoSegundo; } set { _apellidoSegundo = value; } }

        /// <summary>
        /// Never transformed by any method; the same DateTime? value reaches every procedure that
        /// takes it.
        /// </summary>
        private DateTime? _fechaNacimiento = null;
        public DateTime? FechaNacimiento { get { return _fechaNacimiento; } set { _fechaNacimiento = value; } }

        private string _sexo = null;
        public string Sexo { get { return _sexo; } set { _sexo = value; } }

        private int? _idEstadoCivil = null;
        public int? IdEstadoCivil { get { return _idEstadoCivil; } set { _idEstadoCivil = value; } }

        private string _grupoSanguineo = null;
        public string GrupoSanguineo { get { return _grupoSanguineo; } set { _grupoSanguineo = value; } }

        private string _rh = null;
        public string Rh { get { return _rh; } set { _rh = value; } }

        private string _telCasa = null;
        public string TelCasa { get { return _telCasa; } set { _telCasa = value; } }

        private int? _idCiudadCasa = null;
        public int? IdCiudadCasa { get { return _idCiudadCasa; } set { _idCiudadCasa = value; } }

        private string _dirCasa = null;
        public string DirCasa { get { return _dirCasa; } set { _dirCasa = value; } }

        /// <summary>
        /// The only text field that insert and full update lower-case instead of upper-case.
        /// </summary>
        private string _EmailEmpresarial = null;
        public string EmailEmpresarial { get { return _EmailEmpresarial; } set { _EmailEmpresarial = value; } }

        private string _telCelular1 = null;
        public string TelCelular1 { get { return _telCelular1; } set { _telCelular1 = value; } }

        private string _telCelular2 = null;
        public string TelCelular2 { get { return _telCelular2; } set { _telCelular2 = value; } }

        private string _tallaPantalon = null;
        public string TallaPantalon { get { return _tallaPantalon; } set { _tallaPantalon = value; } }

        private string _tallaCamisa = null;
        public string TallaCamisa { get { return _tallaCamisa; } set { _tallaCamisa = value; } }

        private string _tallaCalzado = null;
        public string TallaCalzado { get { return _tallaCalzado; } set { _tallaCalzado = value; } }

        private string _nombreEmergencia = null;
        public string NombreEmergencia { get { return _nombreEmergencia; } set { _nombreEmergencia = value; } }

        private string _telEmergencia = null;
        public string TelEmergencia { get { return _telEmergencia; } set { _telEmergencia = value; } }

        /// <summary>
        /// Upper-cased by IngresarEmpleados and ModificarEmpleados but sent unchanged by
        /// ModificarEmpleadosHojaVida. The case of the stored value therefore depends on which
        /// method saved it last.
        /// </summary>
        private string _hojaVida = null;
        public string HojaVida { get { return _hojaVida; } set { _hojaVida = value; } }

        /// <summary>
        /// Follows the same pattern as HojaVida: upper-cased by insert and full update, and passed
        /// unchanged by ModificarEmpleadosFoto.
        /// </summary>
        private string _foto = null;
        public string Foto { get { return _foto; } set { _foto = value; } }

        private string _sigla = null;
        public string Sigla { get { return _sigla; } set { _sigla = value; } }

        /// <summary>
        /// Tri-state value: null leaves the parameter without a value, while true or false is sent
        /// as is. No method alters it.
        /// </summary>
        private bool? _activo = null;
        public bool? Activo { get { return _activo; } set { _activo = value; } }

        /// <summary>
        /// The audit fields on this line and the three below are passed exactly as the caller sets
        /// them. No method here fills in the current user or time.
        /// </summary>
        private int? _idUsuarioInserto = null;
        public int? IdUsuarioInserto { get { return _idUsuarioInserto; } set { _idUsuarioInserto = value; } }

        private DateTime? _FechaInserto = null;
        public DateTime? FechaInserto { get { return _FechaInserto; } set { _FechaInserto = value; } }

        private int? _idUsuarioModifico = null;
        public int? IdUsuarioModifico { get { return _idUsuarioModifico; } set { _idUsuarioModifico = value; } }

        private DateTime? _fechaModifico = null;
        public DateTime? FechaModifico { get { return _fechaModifico; } set { _fechaModifico = value; } }

        /// <summary>
        /// Used only as a filter in ConsultarEmpleados; no write method sends it.
        /// </summary>
        private string _nombreCompleto = null;
        public string NombreCompleto { get { return _nombreCompleto; } set { _nombreCompleto = value; } }

        /// <summary>
        /// Filter used only by the query, and the one query value that gets normalized. It is
        /// trimmed and upper-cased so that " ab123 " matches the "AB123" stored by
        /// IngresarEmpleados.
        /// </summary>
        private string _numIdentidadExacto = null;
        public string NumIdentidadExacto { get { return _numIdentidadExacto; } set { _numIdentidadExacto = value; } }

        // Nuevo filtro
        private string idEmpleadosNoMostrar = null;
        /// <summary>
        /// Sent to ConsultarEmpleados as a plain string without parsing; no other method uses it.
        /// </summary>
        public string IdEmpleadosNoMostrar { get { return idEmpleadosNoMostrar; } set { idEmpleadosNoMostrar = value; } }
        #endregion variables internas PROPIEDADES

        /// <summary>
        /// Runs the ConsultarEmpleados procedure with every property as a parameter and replaces DT
        /// with objConexion.DT. Apart from NumIdentidadExacto, text filters are sent exactly as
        /// set, with their spacing and case.
        /// </summary>
        public void ConsultarEmpleados()
        {
            string sql = "ConsultarEmpleados";
            // Parameter names are matched to the procedure's parameters by name, so each one must
            // be spelled as the procedure declares it.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", this.IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoIdentidad", this.IdTipoIdentidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumIdentidad", this.NumIdentidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", this.Nombres));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ApellidoPrimero", this.ApellidoPrimero));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ApellidoSegundo", this.ApellidoSegundo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaNacimiento", this.FechaNacimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sexo", this.Sexo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEstadoCivil", this.IdEstadoCivil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("GrupoSanguineo", this.GrupoSanguineo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Rh", this.Rh));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCasa", this.TelCasa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudadCasa", this.IdCiudadCasa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DirCasa", this.DirCasa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailEmpresarial", this.EmailEmpresarial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular1", this.TelCelular1));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular2", this.TelCelular2));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TallaPantalon", this.TallaPantalon));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TallaCamisa", this.TallaCamisa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TallaCalzado", this.TallaCalzado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreEmergencia", this.NombreEmergencia));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelEmergencia", this.TelEmergencia));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("HojaVida", this.HojaVida));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", this.Foto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sigla", this.Sigla));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", this.Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreCompleto", this.NombreCompleto));
            // The ternary keeps null as null, because calling Trim on null would throw
            // NullReferenceException. The (string)null cast gives both branches the same type.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumIdentidadExacto", this.NumIdentidadExacto != null ? this.NumIdentidadExacto.Trim().ToUpper() : (string)null));

            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpleadosNoMostrar", this.IdEmpleadosNoMostrar));
            objConexion.SpName = sql;
            // DT is copied only after the procedure returns. If ConsultarComandoSP throws, the
            // next line never runs and DT keeps the previous result, or the initial empty table.
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }
        /// <summary>
        /// Inserts through the IngresarEmpleados procedure, sending Id along with the other fields,
        /// then stores the key reported by objConexion in IdGenerado. Text fields pass through the
        /// same null-guarded normalization as in ModificarEmpleados, so both procedures receive
        /// text in the same form.
        /// </summary>
        public void IngresarEmpleados()
        {
            string sql = "IngresarEmpleados";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", this.IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoIdentidad", this.IdTipoIdentidad));

            // Trim removes surrounding whitespace, then ToUpper maps case using the current
            // culture. For example, "  gómez " becomes "GÓMEZ". A value made only of spaces
            // becomes the empty string, not null, so it is sent as text rather than as a missing
            // value.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumIdentidad", this.NumIdentidad != null ? this.NumIdentidad.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", this.Nombres != null ? this.Nombres.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ApellidoPrimero", this.ApellidoPrimero != null ? this.ApellidoPrimero.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ApellidoSegundo", this.ApellidoSegundo != null ? this.ApellidoSegundo.Trim().ToUpper() : (string)null));

            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaNacimiento", this.FechaNacimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sexo", this.Sexo != null ? this.Sexo.Trim().ToUpper() : (string)null));


            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEstadoCivil", this.IdEstadoCivil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("GrupoSanguineo", this.GrupoSanguineo != null ? this.GrupoSanguineo.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Rh", this.Rh != null ? this.Rh.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCasa", this.TelCasa != null ? this.TelCasa.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudadCasa", this.IdCiudadCasa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DirCasa", this.DirCasa != null ? this.DirCasa.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailEmpresarial", this.EmailEmpresarial != null ? this.EmailEmpresarial.Trim().ToLower() : (string)null));


            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular1", this.TelCelular1 != null ? this.TelCelular1.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular2", this.TelCelular2 != null ? this.TelCelular2.Trim().ToUpper() : (string)null));

            objConexion.ObjComando.Parameters.Add(new SqlParameter("TallaPantalon", this.TallaPantalon != null ? this.TallaPantalon.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TallaCamisa", this.TallaCamisa != null ? this.TallaCamisa.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TallaCalzado", this.TallaCalzado != null ? this.TallaCalzado.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreEmergencia", this.NombreEmergencia != null ? this.NombreEmergencia.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelEmergencia", this.TelEmergencia != null ? this.TelEmergencia.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("HojaVida", this.HojaVida != null ? this.HojaVida.Trim().ToUpper() : (string)null));
            // The photo value is upper-cased here along with everything else.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", this.Foto != null ? this.Foto.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sigla", this.Sigla != null ? this.Sigla.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", this.Activo));
            // Audit values go in as the caller set them; this method does not stamp the time or
            // user.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));
            objConexion.SpName = sql;
            // IdGenerado is read only after the insert returns. If InsertarComandoSP throws, it
            // keeps its previous value, which is -1 on a fresh instance.
            objConexion.InsertarComandoSP();
            _idGenerado = objConexion.IdGenerado;
        }
        /// <summary>
        /// Sends the full field set, including both insert and modification audit fields, to
        /// ModificarEmpleados. It applies the same trimming and case mapping as IngresarEmpleados,
        /// then copies the affected-row count into FilasAfectadas.
        /// </summary>
        public void ModificarEmpleados()
        {
            string sql = "ModificarEmpleados";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", this.IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoIdentidad", this.IdTipoIdentidad));

            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumIdentidad", this.NumIdentidad != null ? this.NumIdentidad.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", this.Nombres != null ? this.Nombres.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ApellidoPrimero", this.ApellidoPrimero != null ? this.ApellidoPrimero.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ApellidoSegundo", this.ApellidoSegundo != null ? this.ApellidoSegundo.Trim().ToUpper() : (string)null));

            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaNacimiento", this.FechaNacimiento));

            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sexo", this.Sexo != null ? this.Sexo.Trim().ToUpper() : (string)null));

            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEstadoCivil", this.IdEstadoCivil));

            objConexion.ObjComando.Parameters.Add(new SqlParameter("GrupoSanguineo", this.GrupoSanguineo != null ? this.GrupoSanguineo.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Rh", this.Rh != null ? this.Rh.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCasa", this.TelCasa != null ? this.TelCasa.Trim().ToUpper() : (string)null));

            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudadCasa", this.IdCiudadCasa));


            objConexion.ObjComando.Parameters.Add(new SqlParameter("DirCasa", this.DirCasa != null ? this.DirCasa.Trim().ToUpper() : (string)null));
            // Lower-cased, matching the insert, so an updated email is stored in the same form as
            // a newly inserted one.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailEmpresarial", this.EmailEmpresarial != null ? this.EmailEmpresarial.Trim().ToLower() : (string)null));


            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular1", this.TelCelular1 != null ? this.TelCelular1.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular2", this.TelCelular2 != null ? this.TelCelular2.Trim().ToUpper() : (string)null));


            objConexion.ObjComando.Parameters.Add(new SqlParameter("TallaPantalon", this.TallaPantalon != null ? this.TallaPantalon.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TallaCamisa", this.TallaCamisa != null ? this.TallaCamisa.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TallaCalzado", this.TallaCalzado != null ? this.TallaCalzado.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreEmergencia", this.NombreEmergencia != null ? this.NombreEmergencia.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelEmergencia", this.TelEmergencia != null ? this.TelEmergencia.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("HojaVida", this.HojaVida != null ? this.HojaVida.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", this.Foto != null ? this.Foto.Trim().ToUpper() : (string)null));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sigla", this.Sigla != null ? this.Sigla.Trim().ToUpper() : (string)null));



            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", this.Activo));
            // The insert audit fields are sent on update too, with whatever values the properties
            // currently hold.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));
            objConexion.SpName = sql;
            // FilasAfectadas is assigned only after ModificarComandoSP returns. If the call
            // throws, the previous count stays.
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        /// <summary>
        /// Sends the same full, unnormalized parameter set as the query to EliminarEmpleados, then
        /// copies the affected-row count. Text here is not trimmed or case-mapped, unlike in insert
        /// and update.
        /// </summary>
        public void EliminarEmpleados()
        {
            string sql = "EliminarEmpleados";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", this.IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoIdentidad", this.IdTipoIdentidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumIdentidad", this.NumIdentidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", this.Nombres));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ApellidoPrimero", this.ApellidoPrimero));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ApellidoSegundo", this.ApellidoSegundo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaNacimiento", this.FechaNacimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sexo", this.Sexo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEstadoCivil", this.IdEstadoCivil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("GrupoSanguineo", this.GrupoSanguineo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Rh", this.Rh));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCasa", this.TelCasa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudadCasa", this.IdCiudadCasa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DirCasa", this.DirCasa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("EmailEmpresarial", this.EmailEmpresarial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular1", this.TelCelular1));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelCelular2", this.TelCelular2));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TallaPantalon", this.TallaPantalon));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TallaCamisa", this.TallaCamisa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TallaCalzado", this.TallaCalzado));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreEmergencia", this.NombreEmergencia));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("TelEmergencia", this.TelEmergencia));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("HojaVida", this.HojaVida));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", this.Foto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Sigla", this.Sigla));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", this.Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", this.FechaModifico));
            objConexion.SpName = sql;
            // The count is copied only after EliminarComandoSP returns without throwing.
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        #region Metodos Propios
        /// <summary>
        /// Updates only the résumé value, sending just Id, HojaVida and IdUsuarioModifico. HojaVida
        /// goes in exactly as set, without the Trim and ToUpper that ModificarEmpleados applies to
        /// the same field.
        /// </summary>
        public void ModificarEmpleadosHojaVida()
        {
            string sql = "ModificarEmpleadosHojaVida";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("HojaVida", this.HojaVida));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.SpName = sql;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        /// <summary>
        /// Updates only the photo value, sending just Id, Foto and IdUsuarioModifico. Foto goes in
        /// exactly as set, unlike in the insert and full update, which upper-case it.
        /// </summary>
        public void ModificarEmpleadosFoto()
        {
            string sql = "ModificarEmpleadosFoto";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Foto", this.Foto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.SpName = sql;
            // Uses the same ModificarComandoSP path as the other updates, so FilasAfectadas is
            // read back the same way.
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        #endregion Metodos Propios

    }
}
