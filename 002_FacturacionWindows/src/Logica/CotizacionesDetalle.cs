using System.Data;
using static System.String;
using System;

namespace Logica
{
/// <summary>
/// Data access object for quotation line items. Every property starts as null, and each method
/// sends all of them to a stored procedure under the property's name.
/// </summary>
public class CotizacionesDetalle
{
 /// <summary>
 /// One connection object per instance. Each method adds its parameters to this object's command,
 /// then runs the procedure named in SpName.
 /// </summary>
 Datos.Conexion objConexion = new Datos.Conexion();
 /// <summary>
 /// Starts as an empty table, so DT is never null before the first query. A query replaces it with
 /// the table returned by the connection.
 /// </summary>
 DataTable _dt = new DataTable();
 public DataTable DT { get { return _dt; } set { _dt = value; } }

  /// <summary>
  /// -1 means no insert has run on this instance. After an insert it holds the value the connection
  /// reports as the new key.
  /// </summary>
  int _idGenerado = -1;
 /// <summary>
 /// Propiedad para el Llave primaria de la tabla
 /// </summary>
 public int IdGenerado { get { return _idGenerado; } set { _idGenerado = value;  } }

  /// <summary>
  /// -1 means no update or delete has run on this instance. Afterwards it holds the row count the
  /// connection reports.
  /// </summary>
  int _filasAfectadas = -1;
 /// <summary>
 /// Propiedad que almacena la cantidad de filas que se afectaron con la ejecución de una consulta SQL
 /// </summary>
 public int FilasAfectadas { get { return _filasAfectadas; } set { _filasAfectadas = value; } }

  // Propiedades para la tabla CotizacionesDetalle
  // -----------------------------------------
  int? _id = null;
  /// <summary>
  /// Propiedad para el campo Id de la tabla CotizacionesDetalle
  /// </summary>
  public int? Id { get { return _id; } set { _id = value; } }

  /// <summary>
  /// Like the other nullable fields, this is left as null unless the caller sets it. A null value
  /// is sent in a parameter whose Value is null, which SqlClient does not send as a value, so the
  /// procedure uses its declared default for it.
  /// </summary>
  int? _idCotizacion = null;
  /// <summary>
  /// Propiedad para el campo IdCotizacion de la tabla CotizacionesDetalle
  /// </summary>
  public int? IdCotizacion { get { return _idCotizacion; } set { _idCotizacion = value; } }

  /// <summary>
  /// This is passed together with IdProducto and IdServicio. Nothing here checks that only one of
  /// the two is set or that it agrees with the item type; the procedure receives whatever
  /// combination the caller assigns.
  /// </summary>
  int? _idTipoItem = null;
  /// <summary>
  /// Propiedad para el campo IdTipoItem de la tabla CotizacionesDetalle
  /// </summary>
  public int? IdTipoItem { get { return _idTipoItem; } set { _idTipoItem = value; } }

  int? _idProducto = null;
  /// <summary>
  /// Propiedad para el campo IdProducto de la tabla CotizacionesDetalle
  /// </summary>
  public int? IdProducto { get { return _idProducto; } set { _idProducto = value; } }

  int? _idServicio = null;
  /// <summary>
  /// Propiedad para el campo IdServicio de la tabla CotizacionesDetalle
  /// </summary>
  public int? IdServicio { get { return _idServicio; } set { _idServicio = value; } }

  /// <summary>
  /// The amount fields are passed exactly as assigned. They are not computed or checked here, so
  /// the caller must make Cantidad, ValorUnitario, ValorBruto, the discount, the tax and ValorNeto
  /// agree with each other.
  /// </summary>
  decimal? _cantidad = null;
  /// <summary>
  /// Propiedad para el campo Cantidad de la tabla CotizacionesDetalle
  /// </summary>
  public decimal? Cantidad { get { return _cantidad; } set { _cantidad = value; } }

  decimal? _valorUnitario = null;
  /// <summary>
  /// Propiedad para el campo ValorUnitario de la tabla CotizacionesDetalle
  /// </summary>
  public decimal? ValorUnitario { get { return _valorUnitario; } set { _valorUnitario = value; } }

  decimal? _valorBruto = null;
  /// <summary>
  /// Propiedad para el campo ValorBruto de la tabla CotizacionesDetalle
  /// </summary>
  public decimal? ValorBruto { get { return _valorBruto; } set { _valorBruto = value; } }

  /// <summary>
  /// These are stored as given, and nothing here fixes their scale. If the value is a percentage,
  /// 10 and 0.10 are different inputs, and the procedure decides how each is read.
  /// </summary>
  decimal? _porDescuento = null;
  /// <summary>
  /// Propiedad para el campo PorDescuento de la tabla CotizacionesDetalle
  /// </summary>
  public decimal? PorDescuento { get { return _porDescuento; } set { _porDescuento = value; } }

  decimal? _valorDescuento = null;
  /// <summary>
  /// Propiedad para el campo ValorDescuento de la tabla CotizacionesDetalle
  /// </summary>
  public decimal? ValorDescuento { get { return _valorDescuento; } set { _valorDescuento = value; } }

  decimal? _porIva = null;
  /// <summary>
  /// Propiedad para el campo PorIva de la tabla CotizacionesDetalle
  /// </summary>
  public decimal? PorIva { get { return _porIva; } set { _porIva = value; } }

  decimal? _valorIva = null;
  /// <summary>
  /// Propiedad para el campo ValorIva de la tabla CotizacionesDetalle
  /// </summary>
  public decimal? ValorIva { get { return _valorIva; } set { _valorIva = value; } }

  decimal? _valorNeto = null;
  /// <summary>
  /// Propiedad para el campo ValorNeto de la tabla CotizacionesDetalle
  /// </summary>
  public decimal? ValorNeto { get { return _valorNeto; } set { _valorNeto = value; } }

  int? _idUsuarioInserto = null;
  /// <summary>
  /// Propiedad para el campo IdUsuarioInserto de la tabla CotizacionesDetalle
  /// </summary>
  public int? IdUsuarioInserto { get { return _idUsuarioInserto; } set { _idUsuarioInserto = value; } }

  /// <summary>
  /// Audit dates are sent only when the caller sets them; a null date uses the procedure's default,
  /// as for the other fields.
  /// </summary>
  DateTime? _fechaInserto = null;
  /// <summary>
  /// Propiedad para el campo FechaInserto de la tabla CotizacionesDetalle
  /// </summary>
  public DateTime? FechaInserto { get { return _fechaInserto; } set { _fechaInserto = value; } }

  int? _idUsuarioModifico = null;
  /// <summary>
  /// Propiedad para el campo IdUsuarioModifico de la tabla CotizacionesDetalle
  /// </summary>
  public int? IdUsuarioModifico { get { return _idUsuarioModifico; } set { _idUsuarioModifico = value; } }

  DateTime? _fechaModifico = null;
  /// <summary>
  /// Propiedad para el campo FechaModifico de la tabla CotizacionesDetalle
  /// </summary>
  public DateTime? FechaModifico { get { return _fechaModifico; } set { _fechaModifico = value; } }

  #region Metodos Asociados a la tabla CotizacionesDetalle

  #region Metodo para consultar en la tabla CotizacionesDetalle

  /// <summary>
  /// Metodo para consultar la tabla CotizacionesDetalle
  /// </summary>
  public void ConsultarCotizacionesDetalle()
  {
    // Nombre del procedimiento almacenado
    string SpName = "ConsultarCotizacionesDetalle";

    // Se agregan los parámetros necesarios para ejecutar el procedimiento almacenado.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id)); // Se agrega el siguiente parámetro al comando: Id.      
    // The query sends every field, not just keys. The procedure decides which non-null values act
    // as filters, so leaving a property null keeps it out of the criteria the procedure sees.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCotizacion", IdCotizacion)); // Se agrega el siguiente parámetro al comando: IdCotizacion.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoItem", IdTipoItem)); // Se agrega el siguiente parámetro al comando: IdTipoItem.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProducto", IdProducto)); // Se agrega el siguiente parámetro al comando: IdProducto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdServicio", IdServicio)); // Se agrega el siguiente parámetro al comando: IdServicio.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cantidad", Cantidad)); // Se agrega el siguiente parámetro al comando: Cantidad.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUnitario", ValorUnitario)); // Se agrega el siguiente parámetro al comando: ValorUnitario.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorBruto", ValorBruto)); // Se agrega el siguiente parámetro al comando: ValorBruto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorDescuento", PorDescuento)); // Se agrega el siguiente parámetro al comando: PorDescuento.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorDescuento", ValorDescuento)); // Se agrega el siguiente parámetro al comando: ValorDescuento.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorIva", PorIva)); // Se agrega el siguiente parámetro al comando: PorIva.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorIva", ValorIva)); // Se agrega el siguiente parámetro al comando: ValorIva.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorNeto", ValorNeto)); // Se agrega el siguiente parámetro al comando: ValorNeto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto)); // Se agrega el siguiente parámetro al comando: IdUsuarioInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto)); // Se agrega el siguiente parámetro al comando: FechaInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico)); // Se agrega el siguiente parámetro al comando: IdUsuarioModifico.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico)); // Se agrega el siguiente parámetro al comando: FechaModifico.      

    // Se ejecuta el procedimiento almacenado y se guarda el resultado en nuestra propiedad DT
    objConexion.SpName = SpName;
    // SpName must be set before this call, because the connection runs whatever name it holds at
    // that moment.
    objConexion.ConsultarComandoSP();
    // DT is replaced by reference with the connection's table, and the previous table on this
    // instance is no longer referenced from here.
    DT = objConexion.DT;
  }
  #endregion

  #region Metodo para Insertar en la tabla CotizacionesDetalle

  /// <summary>
  /// Metodo para insertar en la tabla CotizacionesDetalle
  /// </summary>
  public void IngresarCotizacionesDetalle()
  {
    // Nombre del procedimiento almacenado
    string SpName = "IngresarCotizacionesDetalle";

    // Se agregan los parámetros necesarios para ejecutar el procedimiento almacenado.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id)); // Se agrega el siguiente parámetro al comando: Id.      
    // The insert also sends Id. Whether the procedure uses it or generates the key itself is
    // decided there, and the key it reports is read into IdGenerado below.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCotizacion", IdCotizacion)); // Se agrega el siguiente parámetro al comando: IdCotizacion.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoItem", IdTipoItem)); // Se agrega el siguiente parámetro al comando: IdTipoItem.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProducto", IdProducto)); // Se agrega el siguiente parámetro al comando: IdProducto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdServicio", IdServicio)); // Se agrega el siguiente parámetro al comando: IdServicio.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cantidad", Cantidad)); // Se agrega el siguiente parámetro al comando: Cantidad.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUnitario", ValorUnitario)); // Se agrega el siguiente parámetro al comando: ValorUnitario.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorBruto", ValorBruto)); // Se agrega el siguiente parámetro al comando: ValorBruto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorDescuento", PorDescuento)); // Se agrega el siguiente parámetro al comando: PorDescuento.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorDescuento", ValorDescuento)); // Se agrega el siguiente parámetro al comando: ValorDescuento.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorIva", PorIva)); // Se agrega el siguiente parámetro al comando: PorIva.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorIva", ValorIva)); // Se agrega el siguiente parámetro al comando: ValorIva.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorNeto", ValorNeto)); // Se agrega el siguiente parámetro al comando: ValorNeto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto)); // Se agrega el siguiente parámetro al comando: IdUsuarioInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto)); // Se agrega el siguiente parámetro al comando: FechaInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico)); // Se agrega el siguiente parámetro al comando: IdUsuarioModifico.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico)); // Se agrega el siguiente parámetro al comando: FechaModifico.      

    // Se ejecuta el procedimiento almacenado y se guarda el Id generado
    objConexion.SpName = SpName;
    // The procedure name has to be assigned on the line above before the insert runs.
    objConexion.InsertarComandoSP();
    // This writes the field directly; the result is the same as setting IdGenerado. If the call
    // throws, this line is not reached and the earlier value, -1 at first, stays.
    _idGenerado = objConexion.IdGenerado;
  }
  #endregion

  #region Metodo para Modificar en la tabla CotizacionesDetalle

  /// <summary>
  /// Metodo para modificar en la tabla CotizacionesDetalle
  /// </summary>
  public void ModificarCotizacionesDetalle()
  {

    // Nombre del procedimiento almacenado
    string SpName = "ModificarCotizacionesDetalle";

    // Se agregan los parámetros necesarios para ejecutar el procedimiento almacenado.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id)); // Se agrega el siguiente parámetro al comando: Id.      
    // The update sends the full set of fields. A property left null reaches the procedure as not
    // supplied, so how a missing value affects the stored row depends on the procedure.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCotizacion", IdCotizacion)); // Se agrega el siguiente parámetro al comando: IdCotizacion.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoItem", IdTipoItem)); // Se agrega el siguiente parámetro al comando: IdTipoItem.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProducto", IdProducto)); // Se agrega el siguiente parámetro al comando: IdProducto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdServicio", IdServicio)); // Se agrega el siguiente parámetro al comando: IdServicio.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cantidad", Cantidad)); // Se agrega el siguiente parámetro al comando: Cantidad.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUnitario", ValorUnitario)); // Se agrega el siguiente parámetro al comando: ValorUnitario.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorBruto", ValorBruto)); // Se agrega el siguiente parámetro al comando: ValorBruto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorDescuento", PorDescuento)); // Se agrega el siguiente parámetro al comando: PorDescuento.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorDescuento", ValorDescuento)); // Se agrega el siguiente parámetro al comando: ValorDescuento.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorIva", PorIva)); // Se agrega el siguiente parámetro al comando: PorIva.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorIva", ValorIva)); // Se agrega el siguiente parámetro al comando: ValorIva.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorNeto", ValorNeto)); // Se agrega el siguiente parámetro al comando: ValorNeto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto)); // Se agrega el siguiente parámetro al comando: IdUsuarioInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto)); // Se agrega el siguiente parámetro al comando: FechaInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico)); // Se agrega el siguiente parámetro al comando: IdUsuarioModifico.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico)); // Se agrega el siguiente parámetro al comando: FechaModifico.      

    // Se ejecuta el procedimiento almacenado y se guarda la cantidad de filas afectadas
    objConexion.SpName = SpName;
    // The procedure name has to be assigned on the line above before the update runs.
    objConexion.ModificarComandoSP();
    // Zero affected rows usually means no row matched the Id and the other criteria. If the call
    // throws, this line is not reached and the earlier count stays.
    FilasAfectadas = objConexion.FilasAfectadas;

  }

  #endregion

  #region Metodo para Eliminar en la tabla CotizacionesDetalle

  /// <summary>
  /// Metodo para eliminar en la tabla CotizacionesDetalle
  /// </summary>
  public void EliminarCotizacionesDetalle()
  {
    // Nombre del procedimiento almacenado
    string SpName = "EliminarCotizacionesDetalle";

    // Se agregan los parámetros necesarios para ejecutar el procedimiento almacenado.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Id", Id)); // Se agrega el siguiente parámetro al comando: Id.      
    // The delete sends every field as well as Id. The procedure decides which of them limit the
    // rows it removes.
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdCotizacion", IdCotizacion)); // Se agrega el siguiente parámetro al comando: IdCotizacion.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdTipoItem", IdTipoItem)); // Se agrega el siguiente parámetro al comando: IdTipoItem.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdProducto", IdProducto)); // Se agrega el siguiente parámetro al comando: IdProducto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdServicio", IdServicio)); // Se agrega el siguiente parámetro al comando: IdServicio.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("Cantidad", Cantidad)); // Se agrega el siguiente parámetro al comando: Cantidad.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorUnitario", ValorUnitario)); // Se agrega el siguiente parámetro al comando: ValorUnitario.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorBruto", ValorBruto)); // Se agrega el siguiente parámetro al comando: ValorBruto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorDescuento", PorDescuento)); // Se agrega el siguiente parámetro al comando: PorDescuento.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorDescuento", ValorDescuento)); // Se agrega el siguiente parámetro al comando: ValorDescuento.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("PorIva", PorIva)); // Se agrega el siguiente parámetro al comando: PorIva.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorIva", ValorIva)); // Se agrega el siguiente parámetro al comando: ValorIva.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("ValorNeto", ValorNeto)); // Se agrega el siguiente parámetro al comando: ValorNeto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioInserto", IdUsuarioInserto)); // Se agrega el siguiente parámetro al comando: IdUsuarioInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaInserto", FechaInserto)); // Se agrega el siguiente parámetro al comando: FechaInserto.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("IdUsuarioModifico", IdUsuarioModifico)); // Se agrega el siguiente parámetro al comando: IdUsuarioModifico.      
    objConexion.ObjComando.Parameters.Add(new System.Data.SqlClient.SqlParameter("FechaModifico", FechaModifico)); // Se agrega el siguiente parámetro al comando: FechaModifico.      

    // Se ejecuta el procedimiento almacenado y se guarda la cantidad de filas afectadas
    objConexion.SpName = SpName;
    // The procedure name has to be assigned on the line above before the delete runs.
    objConexion.EliminarComandoSP();
    // The count lets callers tell a removed row from an unmatched Id.
    FilasAfectadas = objConexion.FilasAfectadas;
  }
  #endregion

  #endregion
}
}
