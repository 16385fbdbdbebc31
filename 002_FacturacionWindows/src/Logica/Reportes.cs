/*
 * Reads and writes records with a type, two names, a printer and two flags through stored
 * procedures, in the same shape as Puc and PuntosVenta. Values sit in nullable properties, and
 * each method pushes them as parameters onto the command inside objConexion, sets SpName and calls
 * one Conexion operation. DT receives query results, IdGenerado receives the key from an insert,
 * and FilasAfectadas receives the count from an update or delete. Insert and update turn blank
 * text into null and trim and upper-case the rest, while query and delete send text as set.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Logica
{
    public class Reportes
    {
        /// <summary>
        /// One helper per instance is shared by all four methods, so every parameter they add lands
        /// on the same ObjComando.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        private DataTable _dt = new DataTable();
        public DataTable DT { get { return _dt; } set { _dt = value; } }
        /// <summary>
        /// Stays -1 until IngresarReportes copies the generated key from Conexion.
        /// </summary>
        private int _idGenerado = -1;
        public int IdGenerado { get { return _idGenerado; } set { _idGenerado = value; } }
        /// <summary>
        /// Stays -1 until ModificarReportes or EliminarReportes copies the count from Conexion.
        /// </summary>
        private int _filasAfectadas = -1;
        public int FilasAfectadas { get { return _filasAfectadas; } set { _filasAfectadas = value; } }
        /// <summary>
        /// There is no company field in this class, and unlike Puc and PuntosVenta none of these
        /// methods sends an IdEmpresa parameter.
        /// </summary>
        private int? _id = null;
        public int? Id { get { return _id; } set { _id = value; } }
        private string _tipo = null;
        public string Tipo { get { return _tipo; } set { _tipo = value; } }
        private string _nombre = null;
        public string Nombre { get { return _nombre; } set { _nombre = value; } }
        private string _nombreMostrar = null;
        public string NombreMostrar { get { return _nombreMostrar; } set { _nombreMostrar = value; } }
        private string _impresora = null;
        public string Impresora { get { return _impresora; } set { _impresora = value; } }
        private bool? _porDefecto = null;
        public bool? PorDefecto { get { return _porDefecto; } set { _porDefecto = value; } }
        /// <summary>
        /// Only ConsultarReportes adds this value. Insert, update and delete leave it out, so
        /// setting FePorCorreo before those calls changes nothing that is sent.
        /// </summary>
        private bool? _fePorCorreo = null;
        public bool? FePorCorreo { get { return _fePorCorreo; } set { _fePorCorreo = value; } }
        private int? _idUsuarioInserto = null;
        public int? IdUsuarioInserto { get { return _idUsuarioInserto; } set { _idUsuarioInserto = value; } }
        private DateTime? _fechaInserto = null;
        public DateTime? FechaInserto { get { return _fechaInserto; } set { _fechaInserto = value; } }
        private int? _idUsuarioModifico = null;
        public int? IdUsuarioModifico { get { return _idUsuarioModifico; } set { _idUsuarioModifico = value; } }
        private DateTime? _fechaModifico = null;
        public DateTime? FechaModifico { get { return _fechaModifico; } set { _fechaModifico = value; } }

        /// <summary>
        /// Sends all eleven properties unchanged as filters, FePorCorreo included, and replaces DT
        /// with the table from Conexion.
        /// </summary>
        public void ConsultarReportes()
        {
            String spName = "ConsultarReportes";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Tipo", Tipo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreMostrar", NombreMostrar));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Impresora", Impresora));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorDefecto", PorDefecto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FePorCorreo", FePorCorreo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.ConsultarComandoSP();
            DT = objConexion.DT;
        }

        /// <summary>
        /// Sends ten parameters, leaving out FePorCorreo, and stores the key that Conexion reports
        /// in IdGenerado.
        /// </summary>
        public void IngresarReportes()
        {
            String spName = "IngresarReportes";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            // Null or whitespace-only text becomes null, and other text is trimmed and
            // upper-cased. For example, " factura " is sent as "FACTURA" and "  " as null.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Tipo", (Tipo != null && Tipo.Trim() != "" ? Tipo.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", (Nombre != null && Nombre.Trim() != "" ? Nombre.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreMostrar", (NombreMostrar != null && NombreMostrar.Trim() != "" ? NombreMostrar.Trim().ToUpper() : null)));
            // Impresora follows the same rule, so a printer name set as " Caja 1 " is sent as
            // "CAJA 1".
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Impresora", (Impresora != null && Impresora.Trim() != "" ? Impresora.Trim().ToUpper() : null)));
            // PorDefecto is sent as a nullable bool with no conversion, so an unset value goes out
            // as null rather than false.
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorDefecto", PorDefecto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.InsertarComandoSP();
            _idGenerado = objConexion.IdGenerado;

        }

        /// <summary>
        /// Sends the same ten parameters to the update procedure, with the same blank-to-null and
        /// upper-case rule as the insert. The affected count ends up in FilasAfectadas.
        /// </summary>
        public void ModificarReportes()
        {
            String spName = "ModificarReportes";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Tipo", (Tipo != null && Tipo.Trim() != "" ? Tipo.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", (Nombre != null && Nombre.Trim() != "" ? Nombre.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreMostrar", (NombreMostrar != null && NombreMostrar.Trim() != "" ? NombreMostrar.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Impresora", (Impresora != null && Impresora.Trim() != "" ? Impresora.Trim().ToUpper() : null)));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorDefecto", PorDefecto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.ModificarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
        /// <summary>
        /// Sends the same ten parameters without any normalisation, so text arrives exactly as set.
        /// The count from Conexion is then copied into FilasAfectadas.
        /// </summary>
        public void EliminarReportes()
        {
            String spName = "EliminarReportes";
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Id", Id));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Tipo", Tipo));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Nombre", Nombre));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("NombreMostrar", NombreMostrar));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("Impresora", Impresora));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("PorDefecto", PorDefecto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioInserto", IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaInserto", FechaInserto));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("IdUsuarioModifico", IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new SqlParameter("FechaModifico", FechaModifico));
            objConexion.SpName = spName;
            objConexion.EliminarComandoSP();
            FilasAfectadas = objConexion.FilasAfectadas;
        }
    }
}
