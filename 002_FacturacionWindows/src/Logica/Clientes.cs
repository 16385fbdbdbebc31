/*
 * Represents a client record as a set of nullable properties and moves it to and from the database
 * through stored procedures run by a single Conexion object. Callers set the properties they need
 * and then call one of the four methods. Each method adds one SqlParameter per property it uses to
 * objConexion.ObjComando, puts the procedure name in SpName and runs the matching Conexion call.
 * It then copies the result back into DT, IdGenerado or FilasAfectadas. Insert and the full update
 * trim and re-case text, while the query and the optics update pass values exactly as held.
 */
using System;
using System.Data; 
using System.Data.SqlClient; 
using Datos;
using System.Security.Cryptography;

namespace Logica
{
    public class Clientes
    {
        /// <summary>
        /// Created once per Clientes instance and shared by all four methods. Each method adds its
        /// parameters to this same ObjComando and reads DT, IdGenerado or FilasAfectadas back from
        /// it once the procedure has run.
        /// </summary>
        private Datos.Conexion objConexion = new Datos.Conexion();



        /// <summary>
        /// Holds the rows of the last ConsultarClientes call. It starts as an empty table with no
        /// columns, so reading DT before any query gives zero rows instead of null.
        /// </summary>
        private DataTable _dt = new DataTable();
        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }


        /// <summary>
        /// Starts at -1 and changes only when IngresarClientes copies objConexion.IdGenerado or a
        /// caller assigns it. A value of -1 therefore marks an instance on which no insert has
        /// reported a key.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

 
        /// <summary>
        /// Starts at -1 and is overwritten by ModificarClientes or
        /// ModificarClientesDatosFormulaOptica with the count reported by Conexion. A caller can
        /// tell that no update has run on this instance while it still reads -1.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }


        /// <summary>
        /// Every column property starts null. A null Nullable&lt;int&gt; boxes to a null reference,
        /// so the SqlParameter built from it carries a null Value, not DBNull.Value. Id is also the
        /// only non-optics value sent by ModificarClientesDatosFormulaOptica.
        /// </summary>
        private Nullable<int> _id = null;
        public Nullable<int> Id
        {
            get { return _id; }
            set { _id = value; }
        }


        private Nullable<int> _idEmpresa = null;
        public Nullable<int> IdEmpresa
        {
            get { return _idEmpresa; }
            set { _idEmpresa = value; }
        }


        private Nullable<int> _idTipoDocumentoIdentidad = null;
        public Nullable<int> IdTipoDocumentoIdentidad
        {
            get { return _idTipoDocumentoIdentidad; }
            set { _idTipoDocumentoIdentidad = value; }
        }


        /// <summary>
        /// Trimmed and upper-cased on insert and full update, so " 900123abc " is stored as
        /// "900123ABC". ConsultarClientes sends it untouched, so a filter typed in lower case or
        /// with spaces reaches the procedure that way.
        /// </summary>
        private string _numeroDocumentoIdentidad = null;
        public string NumeroDocumentoIdentidad
        {
            get { return _numeroDocumentoIdentidad; }
            set { _numeroDocumentoIdentidad = value; }
        }


        /// <summary>
        /// Gets the same trim and upper-case treatment as the document number on insert and update.
        /// A null stays null because of the ?. operator, and a blank value becomes an empty string.
        /// </summary>
        private string _digitoVerificacionDocumentoIdentidad = null;
        public string DigitoVerificacionDocumentoIdentidad
        {
            get { return _digitoVerificacionDocumentoIdentidad; }
            set { _digitoVerificacionDocumentoIdentidad = value; }
        }


        private Nullable<int> _idTipoContribuyente = null;
        public Nullable<int> IdTipoContribuyente
        {
            get { return _idTipoContribuyente; }
            set { _idTipoContribuyente = value; }
        }


        /// <summary>
        /// On insert and update, text fields such as this one go through Trim().ToUpper(), for
        /// example "  ana maría " becomes "ANA MARÍA". ToUpper without arguments follows the
        /// current culture.
        /// </summary>
        private string _nombres = null;
        public string Nombres
        {
            get { return _nombres; }
            set { _nombres = value; }
        }


        private string _apellidos = null;
        public string Apellidos
        {
            get { return _apellidos; }
            set { _apellidos = value; }
        }


        private string _nombreComercial = null;
        public string NombreComercial
        {
            get { return _nombreComercial; }
            set { _nombreComercial = value; }
        }


        private string _razonSocial = null;
        public string RazonSocial
        {
            get { return _razonSocial; }
            set { _razonSocial = value; }
        }


        private Nullable<int> _idRegimenIva = null;
        public Nullable<int> IdRegimenIva
        {
            get { return _idRegimenIva; }
            set { _idRegimenIva = value; }
        }


        /// <summary>
        /// Three-valued: null, true and false each reach the procedure as a different parameter
        /// value. Leaving it unset is therefore not the same as sending false.
        /// </summary>
        private Nullable<bool> _reteRenta = null;
        public Nullable<bool> ReteRenta
        {
            get { return _reteRenta; }
            set { _reteRenta = value; }
        }


        private Nullable<bool> _reteIca = null;
        public Nullable<bool> ReteIca
        {
            get { return _reteIca; }
            set { _reteIca = value; }
        }


        private Nullable<bool> _reteIva = null;
        public Nullable<bool> ReteIva
        {
            get { return _reteIva; }
            set { _reteIva = value; }
        }


        private string _direccion = null;
        public string Direccion
        {
            get { return _direccion; }
            set { _direccion = value; }
        }


        private string _telefono = null;
        public string Telefono
        {
            get { return _telefono; }
            set { _telefono = value; }
        }


        private string _paginaWeb = null;
        public string PaginaWeb
        {
            get { return _paginaWeb; }
            set { _paginaWeb = value; }
        }


        private string _email = null;
        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }


        private Nullable<int> _idSector = null;
        public Nullable<int> IdSector
        {
            get { return _idSector; }
            set { _idSector = value; }
        }


        private Nullable<int> _idActividad = null;
        public Nullable<int> IdActividad
        {
            get { return _idActividad; }
            set { _idActividad = value; }
        }


        private Nullable<bool> _porDefecto = null;
        public Nullable<bool> PorDefecto
        {
            get { return _porDefecto; }
            set { _porDefecto = value; }
        }


        private Nullable<bool> _activo = null;
        public Nullable<bool> Activo
        {
            get { return _activo; }
            set { _activo = value; }
        }


        private Nullable<int> _idZona = null;
        public Nullable<int> IdZona
        {
            get { return _idZona; }
            set { _idZona = value; }
        }


        /// <summary>
        /// The audit properties are sent only as the caller sets them. Nothing in this class fills
        /// in the user ids or dates.
        /// </summary>
        private Nullable<int> _idUsuarioInserto = null;
        public Nullable<int> IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }


        private Nullable<System.DateTime> _fechaInserto = null;
        public Nullable<System.DateTime> FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }


        private Nullable<int> _idUsuarioModifico = null;
        public Nullable<int> IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }


        private Nullable<System.DateTime> _fechaModifico = null;
        public Nullable<System.DateTime> FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }


        /// <summary>
        /// Sent only by ConsultarClientes, as are the three properties that follow. Insert and both
        /// updates do not pass any of these four, so setting them affects queries only.
        /// </summary>
        private string _numeroDocumentoIdentidadExacto = null;
        public string NumeroDocumentoIdentidadExacto
        {
            get { return _numeroDocumentoIdentidadExacto; }
            set { _numeroDocumentoIdentidadExacto = value; }
        }


        private string _numeroDocumentoIdentidadCompletoExacto = null;
        public string NumeroDocumentoIdentidadCompletoExacto
        {
            get { return _numeroDocumentoIdentidadCompletoExacto; }
            set { _numeroDocumentoIdentidadCompletoExacto = value; }
        }


        private string _numeroDocumentoIdentidadCompleto = null;
        public string NumeroDocumentoIdentidadCompleto
        {
            get { return _numeroDocumentoIdentidadCompleto; }
            set { _numeroDocumentoIdentidadCompleto = value; }
        }


        private string _nombresApellidosNombreComercialRazonSocial = null;
        public string NombresApellidosNombreComercialRazonSocial
        {
            get { return _nombresApellidosNombreComercialRazonSocial; }
            set { _nombresApellidosNombreComercialRazonSocial = value; }
        }


        private Nullable<int> _idCiudad = null;
        public Nullable<int> IdCiudad
        {
            get { return _idCiudad; }
            set { _idCiudad = value; }
        }


        /// <summary>
        /// Sent only by IngresarClientes. Neither update nor the query passes it, so setting it
        /// before ModificarClientes sends nothing for it.
        /// </summary>
        private Nullable<int> _diasVencimiento = null;
        public Nullable<int> DiasVencimiento
        {
            get { return _diasVencimiento; }
            set { _diasVencimiento = value; }
        }


        /// <summary>
        /// Like DiasVencimiento, sent only on insert and absent from both updates and the query.
        /// </summary>
        private Nullable<int> _idListasPrecios = null;
        public Nullable<int> IdListasPrecios
        {
            get { return _idListasPrecios; }
            set { _idListasPrecios = value; }
        }

        //******************** FORMULARIO OPTICA **********************

        private string _od_Esf = null;
        /// <summary>
        /// The twelve optics values are plain strings. Insert, the full update and the optics
        /// update send them without trimming or case change, and ConsultarClientes does not send
        /// them at all.
        /// </summary>
        public string Od_Esf
        {
            get { return _od_Esf; }
            set { _od_Esf = value; }
        }


        private string _od_Cil = null;
        public string Od_Cil
        {
            get { return _od_Cil; }
            set { _od_Cil = value; }
        }


        private string _od_Eje = null;
        public string Od_Eje
        {
            get { return _od_Eje; }
            set { _od_Eje = value; }
        }


        private string _od_Add = null;
        public string Od_Add
        {
            get { return _od_Add; }
            set { _od_Add = value; }
        }


        private string _od_Dp = null;
        public string Od_Dp
        {
            get { return _od_Dp; }
            set { _od_Dp = value; }
        }


        private string _od_Alt = null;
        public string Od_Alt
        {
            get { return _od_Alt; }
            set { _od_Alt = value; }
        }


        private string _oi_Esf = null;
        public string Oi_Esf
        {
            get { return _oi_Esf; }
            set { _oi_Esf = value; }
        }


        private string _oi_Cil = null;
        public string Oi_Cil
        {
            get { return _oi_Cil; }
            set { _oi_Cil = value; }
        }


        private string _oi_Eje = null;
        public string Oi_Eje
        {
            get { return _oi_Eje; }
            set { _oi_Eje = value; }
        }


        private string _oi_Add = null;
        public string Oi_Add
        {
            get { return _oi_Add; }
            set { _oi_Add = value; }
        }


        private string _oi_Dp = null;
        public string Oi_Dp
        {
            get { return _oi_Dp; }
            set { _oi_Dp = value; }
        }


        private string _oi_Alt = null;
        public string Oi_Alt
        {
            get { return _oi_Alt; }
            set { _oi_Alt = value; }
        }



        /// <summary>
        /// Sends every filter property exactly as held to the ConsultarClientes procedure, then
        /// replaces DT with the table Conexion produced. The optics fields, DiasVencimiento and
        /// IdListasPrecios are not among the parameters.
        /// </summary>
        public void ConsultarClientes()
        {
            string cadenaComando = "ConsultarClientes";
            //No incluimos parametros de paginacion por que no se necesitan en este consultar.

            //Parametros de filtrado
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // Unset filters still produce a parameter here, with a null Value, so every listed
            // name is always added to the command.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoDocumentoIdentidad", IdTipoDocumentoIdentidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroDocumentoIdentidad", NumeroDocumentoIdentidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DigitoVerificacionDocumentoIdentidad", DigitoVerificacionDocumentoIdentidad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoContribuyente", IdTipoContribuyente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", Nombres));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Apellidos", Apellidos));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreComercial", NombreComercial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("RazonSocial", RazonSocial));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdRegimenIva", IdRegimenIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", ReteRenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", ReteIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Direccion", Direccion));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Telefono", Telefono));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PaginaWeb", PaginaWeb));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Email", Email));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdSector", IdSector));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdActividad", IdActividad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorDefecto", PorDefecto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdZona", IdZona));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            // These four appear only in this method, so they act as query-only criteria alongside
            // the column values above.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroDocumentoIdentidadExacto", NumeroDocumentoIdentidadExacto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroDocumentoIdentidadCompletoExacto", NumeroDocumentoIdentidadCompletoExacto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroDocumentoIdentidadCompleto", NumeroDocumentoIdentidadCompleto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombresApellidosNombreComercialRazonSocial", NombresApellidosNombreComercialRazonSocial));

            // The procedure name and all parameters are both in place on objConexion before
            // ConsultarComandoSP executes the command.
            objConexion.SpName = cadenaComando;
            objConexion.ConsultarComandoSP();

            //Pasamos a DT el datatable generado por objConexion
            DT = objConexion.DT;
        }

        /// <summary>
        /// Builds the insert parameters from the current properties and normalizes text first:
        /// names, document fields, address and phone are trimmed and upper-cased, and web page and
        /// e-mail are trimmed and lower-cased. It then runs IngresarClientes and copies the key
        /// reported by Conexion into IdGenerado.
        /// </summary>
        public void IngresarClientes()
        {
            string cadenaComando = "IngresarClientes";

            //Parametros para enviar el insert a la base de datos
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoDocumentoIdentidad", IdTipoDocumentoIdentidad));
            // The ?. operator keeps a null document number null instead of throwing. A value of
            // only spaces trims to "" and is sent as an empty string.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroDocumentoIdentidad", NumeroDocumentoIdentidad?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DigitoVerificacionDocumentoIdentidad", DigitoVerificacionDocumentoIdentidad?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoContribuyente", IdTipoContribuyente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", Nombres?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Apellidos", Apellidos?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreComercial", NombreComercial?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("RazonSocial", RazonSocial?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdRegimenIva", IdRegimenIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", ReteRenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", ReteIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Direccion", Direccion?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Telefono", Telefono?.Trim().ToUpper()));
            // Lower case here while the neighbouring text fields use upper case.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PaginaWeb", PaginaWeb?.Trim().ToLower()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Email", Email?.Trim().ToLower()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdSector", IdSector));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdActividad", IdActividad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorDefecto", PorDefecto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdZona", IdZona));
            // Optics values are passed without Trim or case change, unlike the text fields above.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Esf", Od_Esf));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Cil", Od_Cil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Eje", Od_Eje));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Add", Od_Add));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Dp", Od_Dp));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Alt", Od_Alt));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Esf", Oi_Esf));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Cil", Oi_Cil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Eje", Oi_Eje));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Add", Oi_Add));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Dp", Oi_Dp));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Alt", Oi_Alt));
            // DiasVencimiento and IdListasPrecios appear here and in no other method.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DiasVencimiento", DiasVencimiento));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdListasPrecios", IdListasPrecios));
            // Both audit pairs are sent as currently held, so a caller that leaves FechaInserto
            // null sends a null Value for it.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = cadenaComando;
            objConexion.InsertarComandoSP();
            // Read only after InsertarComandoSP returns. Before that, IdGenerado keeps its
            // previous value, -1 on a fresh instance.
            IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Sends the same normalized column set as IngresarClientes, minus DiasVencimiento and
        /// IdListasPrecios, to the ModificarClientes procedure. It then stores the affected-row
        /// count reported by Conexion in FilasAfectadas.
        /// </summary>
        public void ModificarClientes()
        {
            string cadenaComando = "ModificarClientes";

            //Parametros para enviar el Update a la base de datos
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdCiudad", IdCiudad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdEmpresa", IdEmpresa));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoDocumentoIdentidad", IdTipoDocumentoIdentidad));
            // Uses the same trim and upper-case rules as the insert, so updated values are written
            // in the same form as inserted ones.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NumeroDocumentoIdentidad", NumeroDocumentoIdentidad?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("DigitoVerificacionDocumentoIdentidad", DigitoVerificacionDocumentoIdentidad?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdTipoContribuyente", IdTipoContribuyente));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombres", Nombres?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Apellidos", Apellidos?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreComercial", NombreComercial?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("RazonSocial", RazonSocial?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdRegimenIva", IdRegimenIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteRenta", ReteRenta));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIca", ReteIca));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("ReteIva", ReteIva));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Direccion", Direccion?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Telefono", Telefono?.Trim().ToUpper()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PaginaWeb", PaginaWeb?.Trim().ToLower()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Email", Email?.Trim().ToLower()));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdSector", IdSector));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdActividad", IdActividad));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorDefecto", PorDefecto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Activo", Activo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdZona", IdZona));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Esf", Od_Esf));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Cil", Od_Cil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Eje", Od_Eje));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Add", Od_Add));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Dp", Od_Dp));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Alt", Od_Alt));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Esf", Oi_Esf));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Cil", Oi_Cil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Eje", Oi_Eje));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Add", Oi_Add));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Dp", Oi_Dp));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Alt", Oi_Alt));
            // The insert audit pair is sent on update as well, with whatever values the instance
            // holds, next to the modification pair.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));

            objConexion.SpName = cadenaComando;
            objConexion.ModificarComandoSP();
            // Copied only after ModificarComandoSP returns, so FilasAfectadas reflects this call
            // rather than an earlier one.
            FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Updates only the optics data: it sends Id, the twelve Od_ and Oi_ strings without
        /// normalization, and IdUsuarioModifico. No other client column and no FechaModifico is
        /// passed.
        /// </summary>
        public void ModificarClientesDatosFormulaOptica()
        {
            string cadenaComando = "ModificarClientesDatosFormulaOptica";

            //Parametros para enviar el Update a la base de datos
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Esf", Od_Esf));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Cil", Od_Cil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Eje", Od_Eje));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Add", Od_Add));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Dp", Od_Dp));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Od_Alt", Od_Alt));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Esf", Oi_Esf));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Cil", Oi_Cil));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Eje", Oi_Eje));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Add", Oi_Add));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Dp", Oi_Dp));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Oi_Alt", Oi_Alt));
            // The only audit value sent by this update. The date is not passed from here.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));

            objConexion.SpName = cadenaComando;
            // Reuses ModificarComandoSP, so FilasAfectadas is filled the same way as in
            // ModificarClientes.
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }

    }
}
