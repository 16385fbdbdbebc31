/*
 * Runs four stored procedures named after this class (query, insert, update and delete) for one
 * Motos record. The record holds client, brand and reference keys, text fields, mileage values and
 * expiry dates. The caller sets the properties and calls one method. That method adds all eighteen
 * data properties as SqlParameters to the instance's Datos.Conexion command, sets the procedure
 * name and runs it. The method then copies back the query's table into DT, the insert's key into
 * IdGenerado, or the update or delete row count into FilasAfectadas. Only insert and update
 * normalize the five text fields, trimming them, uppercasing them and turning blanks into null.
 * Query and delete pass them raw.
 */
using System;
using System.Data;

namespace Logica
{
    public class Quavovel_Motos
    {
        #region "Atributos de Conexion"
        /// <summary>
        /// The single connection object of this instance. Every method adds parameters to its
        /// command and then reads one result property from it. This class never removes parameters
        /// from that command.
        /// </summary>
        Datos.Conexion objConexion = new Datos.Conexion();
        #endregion

        #region "Atributos"
        /// <summary>
        /// Empty until ConsultarQuavovel_Motos replaces it with the connection's table, so DT can
        /// be read without a null check beforehand.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// -1 until IngresarQuavovel_Motos runs and copies back the key the connection reports.
        /// </summary>
        private int _idGenerado = -1;
        /// <summary>
        /// -1 until ModificarQuavovel_Motos or EliminarQuavovel_Motos copies back the connection's affected
        /// row count.
        /// </summary>
        private int _filasAfectadas = -1;

        /// <summary>
        /// Sent as the Id parameter by all four methods, including the insert, whose new key comes
        /// back separately in IdGenerado.
        /// </summary>
        private Nullable<int> _id;
        /// <summary>
        /// A nullable key. With no value it is sent as a parameter whose Value is null, like every
        /// other Nullable property here.
        /// </summary>
        private Nullable<int> _idCliente;
        /// <summary>
        /// Brand key, paired with IdReferencia, which is a model of that brand in
        /// Quavovel_ReferenciasMoto.
        /// </summary>
        private Nullable<int> _idMarca;
        /// <summary>
        /// Reference key sent alongside IdMarca. This class does not check that the pair matches.
        /// Each is passed independently to the procedure.
        /// </summary>
        private Nullable<int> _idReferencia;
        /// <summary>
        /// On insert and update this text is trimmed and uppercased, and whitespace-only text
        /// becomes null. On query and delete it is sent exactly as set.
        /// </summary>
        private string _placa;
        /// <summary>
        /// A string, not a number. It goes through the same trim, uppercase and blank-to-null rule
        /// as Placa on insert and update.
        /// </summary>
        private string _modelo;
        /// <summary>
        /// Stored as a string and normalized like the other text fields, so "150cc " is sent as
        /// "150CC".
        /// </summary>
        private string _cilindraje;
        private string _color;
        private string _nombresPropietario;
        /// <summary>
        /// A decimal with no normalization in any method. It is passed as set, and an empty value
        /// is sent as a null parameter value.
        /// </summary>
        private Nullable<decimal> _kilometrajeActual;
        private Nullable<decimal> _kilometrajeDiario;
        /// <summary>
        /// The three expiry dates are passed as full DateTime values, time part included. Nothing
        /// here strips the time or validates the order of dates.
        /// </summary>
        private Nullable<System.DateTime> _fechaVencimientoSeguro;
        private Nullable<System.DateTime> _fechaVencimientoGases;
        private Nullable<System.DateTime> _fechaVencimientoTodoRiesgo;
        private Nullable<int> _idUsuarioInserto;
        private Nullable<System.DateTime> _fechaInserto;
        private Nullable<int> _idUsuarioModifico;
        private Nullable<System.DateTime> _fechaModifico;

        public DataTable DT
        {
            get { return _dt; }
            set { _dt = value; }
        }

        public int IdGenerado
        {
            get { return _idGenerado; }
            set { _idGenerado = value; }
        }

        public int FilasAfectadas
        {
            get { return _filasAfectadas; }
            set { _filasAfectadas = value; }
        }

        public Nullable<int> Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public Nullable<int> IdCliente
        {
            get { return _idCliente; }
            set { _idCliente = value; }
        }

        public Nullable<int> IdMarca
        {
            get { return _idMarca; }
            set { _idMarca = value; }
        }

        public Nullable<int> IdReferencia
        {
            get { return _idReferencia; }
            set { _idReferencia = value; }
        }

        public string Placa
        {
            get { return _placa; }
            set { _placa = value; }
        }

        public string Modelo
        {
            get { return _modelo; }
            set { _modelo = value; }
        }

        public string Cilindraje
        {
            get { return _cilindraje; }
            set { _cilindraje = value; }
        }

        public string Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public string NombresPropietario
        {
            get { return _nombresPropietario; }
            set { _nombresPropietario = value; }
        }

        public Nullable<decimal> KilometrajeActual
        {
            get { return _kilometrajeActual; }
            set { _kilometrajeActual = value; }
        }

        public Nullable<decimal> KilometrajeDiario
        {
            get { return _kilometrajeDiario; }
            set { _kilometrajeDiario = value; }
        }

        public Nullable<System.DateTime> FechaVencimientoSeguro
        {
            get { return _fechaVencimientoSeguro; }
            set { _fechaVencimientoSeguro = value; }
        }

        public Nullable<System.DateTime> FechaVencimientoGases
        {
            get { return _fechaVencimientoGases; }
            set { _fechaVencimientoGases = value; }
        }

        public Nullable<System.DateTime> FechaVencimientoTodoRiesgo
        {
            get { return _fechaVencimientoTodoRiesgo; }
            set { _fechaVencimientoTodoRiesgo = value; }
        }

        public Nullable<int> IdUsuarioInserto
        {
            get { return _idUsuarioInserto; }
            set { _idUsuarioInserto = value; }
        }

        public Nullable<System.DateTime> FechaInserto
        {
            get { return _fechaInserto; }
            set { _fechaInserto = value; }
        }

        public Nullable<int> IdUsuarioModifico
        {
            get { return _idUsuarioModifico; }
            set { _idUsuarioModifico = value; }
        }

        public Nullable<System.DateTime> FechaModifico
        {
            get { return _fechaModifico; }
            set { _fechaModifico = value; }
        }

        #endregion


        /// <summary>
        /// Sends all eighteen properties raw, so trailing spaces or lowercase letters in Placa,
        /// Modelo, Cilindraje, Color or NombresPropietario reach the procedure unchanged. Unset
        /// nullables go as parameters with a null Value.
        /// </summary>
        public void ConsultarQuavovel_Motos()
        {
            string query = "ConsultarQuavovel_Motos";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCliente", this.IdCliente));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdMarca", this.IdMarca));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdReferencia", this.IdReferencia));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Placa", this.Placa));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Modelo", this.Modelo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cilindraje", this.Cilindraje));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Color", this.Color));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NombresPropietario", this.NombresPropietario));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("KilometrajeActual", this.KilometrajeActual));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("KilometrajeDiario", this.KilometrajeDiario));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimientoSeguro", this.FechaVencimientoSeguro));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimientoGases", this.FechaVencimientoGases));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimientoTodoRiesgo", this.FechaVencimientoTodoRiesgo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));

            // The name is assigned after the parameters and immediately before ConsultarComandoSP,
            // which runs the procedure with both.
            objConexion.SpName = query;
            objConexion.ConsultarComandoSP();
            // Replaces the previous DT with the connection's table, so a second query on the same
            // instance discards the first result.
            this.DT = objConexion.DT;
        }

        /// <summary>
        /// Inserts with the five text fields normalized and every key, decimal and date passed as
        /// set. The generated key is copied into IdGenerado when InsertarComandoSP returns.
        /// </summary>
        public void IngresarQuavovel_Motos()
        {
            string query = "IngresarQuavovel_Motos";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCliente", this.IdCliente));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdMarca", this.IdMarca));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdReferencia", this.IdReferencia));
            // Trimmed and uppercased with the current culture, and null or whitespace-only becomes
            // null. For example, " abc 12d " is sent as "ABC 12D": inner spaces stay, and only the
            // ends are trimmed.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Placa", (this.Placa != null && this.Placa.Trim() != "") ? this.Placa.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Modelo", (this.Modelo != null && this.Modelo.Trim() != "") ? this.Modelo.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cilindraje", (this.Cilindraje != null && this.Cilindraje.Trim() != "") ? this.Cilindraje.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Color", (this.Color != null && this.Color.Trim() != "") ? this.Color.Trim().ToUpper() : null));
            // The same rule applies to the owner's name: "  ana maria " becomes "ANA MARIA" and ""
            // becomes null.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NombresPropietario", (this.NombresPropietario != null && this.NombresPropietario.Trim() != "") ? this.NombresPropietario.Trim().ToUpper() : null));
            // The numeric and date fields that follow skip any normalization and are sent as the
            // caller set them.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("KilometrajeActual", this.KilometrajeActual));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("KilometrajeDiario", this.KilometrajeDiario));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimientoSeguro", this.FechaVencimientoSeguro));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimientoGases", this.FechaVencimientoGases));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimientoTodoRiesgo", this.FechaVencimientoTodoRiesgo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));

            objConexion.SpName = query;
            objConexion.InsertarComandoSP();
            // Read only after InsertarComandoSP returns. If that call throws, IdGenerado keeps its
            // previous value, starting at -1.
            this.IdGenerado = objConexion.IdGenerado;
        }

        /// <summary>
        /// Updates with the same text normalization as the insert, so a value edited here is stored
        /// in the same uppercase, trimmed form a new record gets. Id is sent alongside the rest.
        /// </summary>
        public void ModificarQuavovel_Motos()
        {
            string query = "ModificarQuavovel_Motos";

            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCliente", this.IdCliente));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdMarca", this.IdMarca));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdReferencia", this.IdReferencia));
            // Same blank-to-null rule as the insert: clearing Placa to spaces sends null rather
            // than an empty string.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Placa", (this.Placa != null && this.Placa.Trim() != "") ? this.Placa.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Modelo", (this.Modelo != null && this.Modelo.Trim() != "") ? this.Modelo.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cilindraje", (this.Cilindraje != null && this.Cilindraje.Trim() != "") ? this.Cilindraje.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Color", (this.Color != null && this.Color.Trim() != "") ? this.Color.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NombresPropietario", (this.NombresPropietario != null && this.NombresPropietario.Trim() != "") ? this.NombresPropietario.Trim().ToUpper() : null));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("KilometrajeActual", this.KilometrajeActual));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("KilometrajeDiario", this.KilometrajeDiario));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimientoSeguro", this.FechaVencimientoSeguro));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimientoGases", this.FechaVencimientoGases));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimientoTodoRiesgo", this.FechaVencimientoTodoRiesgo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));

            // Procedure name set last, then ModificarComandoSP runs it with the eighteen
            // parameters just added.
            objConexion.SpName = query;
            objConexion.ModificarComandoSP();
            // Copied after the update returns. Until the first update or delete on this instance
            // it stays -1.
            this.FilasAfectadas = objConexion.FilasAfectadas;
        }

        /// <summary>
        /// Deletes by passing every property raw, exactly as the query does, including untrimmed
        /// text and null parameter values for unset nullables.
        /// </summary>
        public void EliminarQuavovel_Motos()
        {
            string query = "EliminarQuavovel_Motos";

            // Every field is passed, not just Id. The procedure receives whatever the other
            // properties currently hold, even from an earlier operation on this instance.
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", this.Id));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCliente", this.IdCliente));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdMarca", this.IdMarca));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdReferencia", this.IdReferencia));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Placa", this.Placa));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Modelo", this.Modelo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cilindraje", this.Cilindraje));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Color", this.Color));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("NombresPropietario", this.NombresPropietario));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("KilometrajeActual", this.KilometrajeActual));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("KilometrajeDiario", this.KilometrajeDiario));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimientoSeguro", this.FechaVencimientoSeguro));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimientoGases", this.FechaVencimientoGases));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaVencimientoTodoRiesgo", this.FechaVencimientoTodoRiesgo));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", this.IdUsuarioInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", this.FechaInserto));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", this.IdUsuarioModifico));
            objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", this.FechaModifico));

            objConexion.SpName = query;
            // EliminarComandoSP runs the procedure named just above with the collected parameters.
            objConexion.EliminarComandoSP();
            // Read only after EliminarQuavovel_Motos's database call returns. If that call throws, the
            // count keeps its earlier value, initially -1.
            this.FilasAfectadas = objConexion.FilasAfectadas;
        }


    }
}
