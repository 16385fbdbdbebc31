using System.Data;
using static System.String;
using System;

namespace Logica
{
/// <summary>
/// Data access object for documents attached to a project. It follows the same pattern as the
/// quotation detail class, with one procedure per action.
/// </summary>
public class DocumentosXProyecto
{
 /// <summary>
 /// One connection object per instance. Each method adds its parameters to this command before it
 /// runs the procedure.
 /// </summary>
 Datos.Conexion objConexion = new Datos.Conexion();
 /// <summary>
 /// Starts as an empty table, so DT can be read before any query without a null check.
 /// </summary>
 DataTable _dt = new DataTable();
 public DataTable DT { get { return _dt; } set { _dt = value; } }

  /// <summary>
  /// -1 means no insert has run on this instance yet.
  /// </summary>
  int _idGenerado = -1;
 /// <summary>
 /// Propiedad para el Llave primaria de la tabla
 /// </summary>
 public int IdGenerado { get { return _idGenerado; } set { _idGenerado = value;  } }

  /// <summary>
  /// -1 means no update or delete has run on this instance yet.
  /// </summary>
  int _filasAfectadas = -1;
 /// <summary>
 /// Propiedad que almacena la cantidad de filas que se afectaron con la ejecución de una consulta SQL
 /// </summary>
 public int FilasAfectadas { get { return _filasAfectadas; } set { _filasAfectadas = value; } }

  // Propiedades para la tabla DocumentosXProyecto
  // -----------------------------------------
  int? _id = null;
  /// <summary>
  /// Propiedad para el campo Id de la tabla DocumentosXProyecto
  /// </summary>
  public int? Id { get { return _id; } set { _id = value; } }

  int? _idProyecto = null;
  /// <summary>
  /// Propiedad para el campo IdProyecto de la tabla DocumentosXProyecto
  /// </summary>
  public int? IdProyecto { get { return _idProyecto; } set { _idProyecto = value; } }

  /// <summary>
  /// Held exactly as the caller assigns it. Only insert and update normalize it before sending, by
  /// trimming and uppercasing.
  /// </summary>
  string _documento = null;
  /// <summary>
  /// Propiedad para el campo Documento de la tabla DocumentosXProyecto
  /// </summary>
  public string Documento { get { return _documento; } set { _documento = value; } }

  string _descripcion = null;
  /// <summary>
  /// Propiedad para el campo Descripcion de la tabla DocumentosXProyecto
  /// </summary>
  public string Descripcion { get { return _descripcion; } set { _descripcion = value; } }

  int? _idUsuarioInserto = null;
  /// <summary>
  /// Propiedad para el campo IdUsuarioInserto de la tabla DocumentosXProyecto
  /// </summary>
  public int? IdUsuarioInserto { get { return _idUsuarioInserto; } set { _idUsuarioInserto = value; } }

  DateTime? _fechaInserto = null;
  /// <summary>
  /// Propiedad para el campo FechaInserto de la tabla DocumentosXProyecto
  /// </summary>
  public DateTime? FechaInserto { get { return _fechaInserto; } set { _fechaInserto = value; } }

  int? _idUsuarioModifico = null;
  /// <summary>
  /// Propiedad para el campo IdUsuarioModifico de la tabla DocumentosXProyecto
  /// </summary>
  public int? IdUsuarioModifico { get { return _idUsuarioModifico; } set { _idUsuarioModifico = value; } }

  DateTime? _fechaModifico = null;
  /// <summary>
  /// Propiedad para el campo FechaModifico de la tabla DocumentosXProyecto
  /// </summary>
  public DateTime? FechaModifico { get { return _fechaModifico; } set { _fechaModifico = value; } }

  #region Metodos Asociados a la tabla DocumentosXProyecto

  #region Metodo para consultar en la tabla DocumentosXProyecto

  /// <summary>
  /// Metodo para consultar la tabla DocumentosXProyecto
  /// </summary>
  public void ConsultarDocumentosXProyecto()
  {
    // Nombre del procedimiento almacenado
    string SpName = "ConsultarDocumentosXProyecto";

    // Se agregan los parámetros necesarios para ejecutar el procedimiento almacenado.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id)); // Se agrega el siguiente parámetro al comando: Id.      
    // Query parameters are sent exactly as assigned, with no trimming or uppercasing. A null value
    // reaches the procedure as not supplied.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProyecto", IdProyecto)); // Se agrega el siguiente parámetro al comando: IdProyecto.      
    // Unlike insert and update, this value goes out as typed, letter case and surrounding spaces
    // included.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Documento", Documento)); // Se agrega el siguiente parámetro al comando: Documento.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Descripcion", Descripcion)); // Se agrega el siguiente parámetro al comando: Descripcion.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto)); // Se agrega el siguiente parámetro al comando: IdUsuarioInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto)); // Se agrega el siguiente parámetro al comando: FechaInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico)); // Se agrega el siguiente parámetro al comando: IdUsuarioModifico.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico)); // Se agrega el siguiente parámetro al comando: FechaModifico.      

    // Se ejecuta el procedimiento almacenado y se guarda el resultado en nuestra propiedad DT
    objConexion.SpName = SpName;
    // SpName has to be assigned on the line above first, because the connection runs the name it
    // holds.
    objConexion.ConsultarComandoSP();
    DT = objConexion.DT;
  }
  #endregion

  #region Metodo para Insertar en la tabla DocumentosXProyecto

  /// <summary>
  /// Metodo para insertar en la tabla DocumentosXProyecto
  /// </summary>
  public void IngresarDocumentosXProyecto()
  {

    // Nombre del procedimiento almacenado
    string SpName = "IngresarDocumentosXProyecto";

    // Se agregan los parámetros necesarios para ejecutar el procedimiento almacenado.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id)); // Se agrega el siguiente parámetro al comando: Id.      
    // A null IdProyecto reaches the procedure as not supplied, and the procedure's default
    // applies.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProyecto", IdProyecto)); // Se agrega el siguiente parámetro al comando: IdProyecto.      
    // Trimmed and uppercased with the current culture before sending. For example, "  plano a "
    // becomes "PLANO A". A null, empty or whitespace-only value is sent as null, so the procedure
    // never receives blanks.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Documento", Documento != null && Documento.Trim() != "" ? Documento.Trim().ToUpper() : null)); // Se agrega el siguiente parámetro al comando: Documento.      
    // This follows the same rule as Documento. For example, " nota " becomes "NOTA", and "   "
    // becomes null.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Descripcion", Descripcion != null && Descripcion.Trim() != "" ? Descripcion.Trim().ToUpper() : null)); // Se agrega el siguiente parámetro al comando: Descripcion.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto)); // Se agrega el siguiente parámetro al comando: IdUsuarioInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto)); // Se agrega el siguiente parámetro al comando: FechaInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico)); // Se agrega el siguiente parámetro al comando: IdUsuarioModifico.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico)); // Se agrega el siguiente parámetro al comando: FechaModifico.      

    // Se ejecuta el procedimiento almacenado y se guarda el Id generado
    objConexion.SpName = SpName;
    // The procedure name has to be assigned on the line above before the insert runs.
    objConexion.InsertarComandoSP();
    // If the insert throws, this line is not reached and IdGenerado keeps its previous value.
    _idGenerado = objConexion.IdGenerado;

  }
  #endregion

  #region Metodo para Modificar en la tabla DocumentosXProyecto

  /// <summary>
  /// Metodo para modificar en la tabla DocumentosXProyecto
  /// </summary>
  public void ModificarDocumentosXProyecto()
  {

    // Nombre del procedimiento almacenado
    string SpName = "ModificarDocumentosXProyecto";

    // Se agregan los parámetros necesarios para ejecutar el procedimiento almacenado.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id)); // Se agrega el siguiente parámetro al comando: Id.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProyecto", IdProyecto)); // Se agrega el siguiente parámetro al comando: IdProyecto.      
    // This uses the same trim, uppercase and blank-to-null rule as insert. As a result, an update
    // cannot store an empty string here: blanking the field sends null.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Documento", Documento != null && Documento.Trim() != "" ? Documento.Trim().ToUpper() : null)); // Se agrega el siguiente parámetro al comando: Documento.      
    // This uses the same normalization as Documento, so whitespace-only text is sent as null
    // rather than as an empty string.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Descripcion", Descripcion != null && Descripcion.Trim() != "" ? Descripcion.Trim().ToUpper() : null)); // Se agrega el siguiente parámetro al comando: Descripcion.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto)); // Se agrega el siguiente parámetro al comando: IdUsuarioInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto)); // Se agrega el siguiente parámetro al comando: FechaInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico)); // Se agrega el siguiente parámetro al comando: IdUsuarioModifico.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico)); // Se agrega el siguiente parámetro al comando: FechaModifico.      

    // Se ejecuta el procedimiento almacenado y se guarda la cantidad de filas afectadas
    objConexion.SpName = SpName;
    // The procedure name has to be assigned on the line above before the update runs.
    objConexion.ModificarComandoSP();
    // Zero means the procedure matched no row for the values sent.
    FilasAfectadas = objConexion.FilasAfectadas;

  }

  #endregion

  #region Metodo para Eliminar en la tabla DocumentosXProyecto

  /// <summary>
  /// Metodo para eliminar en la tabla DocumentosXProyecto
  /// </summary>
  public void EliminarDocumentosXProyecto()
  {
    // Nombre del procedimiento almacenado
    string SpName = "EliminarDocumentosXProyecto";

    // Se agregan los parámetros necesarios para ejecutar el procedimiento almacenado.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id)); // Se agrega el siguiente parámetro al comando: Id.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProyecto", IdProyecto)); // Se agrega el siguiente parámetro al comando: IdProyecto.      
    // The delete sends text as assigned, without the normalization applied by insert and update.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Documento", Documento)); // Se agrega el siguiente parámetro al comando: Documento.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Descripcion", Descripcion)); // Se agrega el siguiente parámetro al comando: Descripcion.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto)); // Se agrega el siguiente parámetro al comando: IdUsuarioInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto)); // Se agrega el siguiente parámetro al comando: FechaInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico)); // Se agrega el siguiente parámetro al comando: IdUsuarioModifico.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico)); // Se agrega el siguiente parámetro al comando: FechaModifico.      

    // Se ejecuta el procedimiento almacenado y se guarda la cantidad de filas afectadas
    objConexion.SpName = SpName;
    // The procedure name has to be assigned on the line above before the delete runs.
    objConexion.EliminarComandoSP();
    // The count lets callers tell whether a row was removed.
    FilasAfectadas = objConexion.FilasAfectadas;
  }
  #endregion

  #endregion
}
}
