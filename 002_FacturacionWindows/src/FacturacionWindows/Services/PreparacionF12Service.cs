/*
 * Prepares a draft sale for electronic invoicing in two stages. RegistrarLista runs inside the
 * commercial transaction, either directly or through Cobro.Confirmar. It checks that the draft and
 * its payments are complete, builds the fiscal JSON with number 1, and stores it in
 * RespuestaSoenac as packed evidence along with a SHA-256 fingerprint of the numbering row and the
 * issuer identity. Later, ReanudarConReloj reads that evidence back through Leer and rechecks,
 * under a serializable transaction, that the fingerprint, issuer and rebuilt JSON still match. It
 * then reserves a number if none is held and saves the numbered document as pending, with
 * CrearJson, HuellaResolucion and Emisor shared by both stages so stored and recomputed values are
 * produced the same way.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Threading;
using Newtonsoft.Json;
using Dapper;
using Newtonsoft.Json.Linq;
using FacturacionWindows.Models;
namespace FacturacionWindows.Services
{
 internal static class PreparacionF12Service
 {
  /// <summary>
  /// Marker written into the evidence's origen field; Leer rejects evidence with any other value,
  /// and Filtro searches for it as literal JSON text.
  /// </summary>
  internal const string Origen="preparacion_f12_v80";
  internal const string Filtro="F.Anulado=0 AND F.IdResolucion=@Borrador AND ISNULL(DATALENGTH(F.JsonSoenac),0)=0 AND ISNULL(F.uuid,'')='' AND ISNULL(F.status_code,'')='' AND ISNULL(F.is_valid,0)=0 AND F.IdFacturaVentaOrigen IS NULL AND ((F.NumeroReservado IS NULL AND ISNULL(F.EstadoNumeroReservado,'')='') OR (F.NumeroReservado IS NOT NULL AND F.EstadoNumeroReservado='D')) AND CHARINDEX('\"origen\":\"preparacion_f12_v80\"',F.RespuestaSoenac)>0 AND CHARINDEX('\"fase\":\"preparacion\"',F.RespuestaSoenac)>0";
  /// <summary>
  /// Prefixes the evidence with a fixed header and serializes it on one line; EscapeHtml writes
  /// &lt; and &gt; as unicode escapes, so the JSON body cannot contain the
  /// &lt;&lt;RESPUESTA&gt;&gt; delimiter text.
  /// </summary>
  private static string Empacar(JObject j){return "RECUPERACION_MISMO_NUMERO\n<<RESPUESTA>>\n"+JsonConvert.SerializeObject(j,Formatting.None,new JsonSerializerSettings{StringEscapeHandling=StringEscapeHandling.EscapeHtml});}                                              
  /// <summary>
  /// Parses stored evidence and returns it only if every check passes, otherwise throws.
  /// json_enviado must be present as an explicit JSON null, since a missing key yields a null Type
  /// and fails. fecha_envio must be absent entirely, and intento must be a non-empty GUID in the
  /// 32-digit N format. The empresa, factura and resolucion values must equal the arguments, so
  /// evidence copied onto another sale is refused.
  /// </summary>
  internal static JObject Leer(string texto,int empresa,int factura,int resolucion)
  {var j=RecuperacionBorradorService.LeerEvidencia(texto);Guid g;
   if(j==null||(string)j["origen"]!=Origen||(string)j["fase"]!="preparacion"||(int?)j["version"]!=1||(int?)j["empresa"]!=empresa||(int?)j["factura"]!=factura||(int?)j["resolucion"]!=resolucion||!Guid.TryParseExact((string)j["intento"],"N",out g)||g==Guid.Empty||j["json_base"]==null||j["json_enviado"]?.Type!=JTokenType.Null||j["fecha_envio"]!=null||string.IsNullOrWhiteSpace((string)j["emisor"]))throw new InvalidOperationException("La preparación automática no está acreditada.");return j;}
  private static DataTable LeerTabla(SqlConnection c,SqlTransaction t,string sql,int id,int empresa)
  {using(var cmd=new SqlCommand(sql,c,t)){cmd.CommandTimeout=12;cmd.Parameters.Add("@Id",SqlDbType.Int).Value=id;cmd.Parameters.Add("@Empresa",SqlDbType.Int).Value=empresa;var tabla=new DataTable();using(var r=cmd.ExecuteReader())tabla.Load(r);if(tabla.Rows.Count>1000)throw new InvalidOperationException("La venta excede el límite de revisión.");return tabla;}}
  /// <summary>
  /// Loads the sale through CargadorDocumentoVenta, treating any empty table as an error, and picks
  /// the generator from the numbering's Tipo. Tipo 7 builds an electronic invoice with
  /// resolution_id, Tipo 4 builds a POS document and needs a non-blank PinSoftwarePOSE, and any
  /// other Tipo throws. Both stages call it with numero 1, so the stored and rebuilt payloads are
  /// comparable.
  /// </summary>
  internal static string CrearJson(SqlConnection c,SqlTransaction t,int factura,int resolucion,int empresa,int numero)
  {var d=CargadorDocumentoVenta.Cargar((comando,id)=>{var tabla=LeerTabla(c,t,comando,id,empresa);if(tabla.Rows.Count==0)throw new InvalidOperationException("Faltan datos para preparar la factura.");return tabla;},factura,resolucion);var r=d.Resolucion.Rows[0];int tipo=Convert.ToInt32(r["Tipo"]);object modelo;if(tipo==7)modelo=GeneradorDocumentoVenta.CrearFe(d,numero,Convert.ToInt32(r["resolution_id"]));else if(tipo==4){var pin=Convert.ToString(d.Parametros.Rows[0]["PinSoftwarePOSE"]);if(string.IsNullOrWhiteSpace(pin))throw new InvalidOperationException("Falta la configuración POS.");modelo=GeneradorDocumentoVenta.CrearPos(d,Convert.ToString(r["Prefijo"]),numero,pin);}else throw new InvalidOperationException("La numeración no es electrónica.");return JsonConvert.SerializeObject(modelo);}              
  /// <summary>
  /// Fingerprints the whole numbering row. Exactly one row must exist; it is written as XML with
  /// schema through an invariant-culture writer, and the UTF-8 bytes are hashed with SHA-256 and
  /// returned as 64 uppercase hex characters without dashes. Any change to prefix, range, dates,
  /// resolution_id or Activo changes the result, and HOLDLOCK keeps the row from changing until the
  /// caller's transaction ends.
  /// </summary>
  internal static string HuellaResolucion(SqlConnection c,SqlTransaction t,int resolucion,int empresa)
  {using(var tabla=LeerTabla(c,t,"SELECT Id,IdEmpresa,Tipo,Prefijo,NumeroInicial,NumeroFinal,FechaExpedicion,DuracionMeses,resolution_id,Activo FROM ResolucionesFacturaVenta WITH(HOLDLOCK,ROWLOCK) WHERE Id=@Id AND IdEmpresa=@Empresa",resolucion,empresa))using(var w=new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture))
  using(var sha=SHA256.Create()){if(tabla.Rows.Count!=1)throw new InvalidOperationException("No se identificó la numeración original.");tabla.TableName="Numeracion";tabla.WriteXml(w,XmlWriteMode.WriteSchema);
   return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(w.ToString()))).Replace("-","");}}                                 
  /// <summary>
  /// Returns the company's trimmed NumIdentidad, read with a 5-second timeout; a blank value
  /// throws, so evidence always carries an issuer that Leer can require.
  /// </summary>
  internal static string Emisor(SqlConnection c,SqlTransaction t,int empresa)
  {var v=c.ExecuteScalar<string>("SELECT NumIdentidad FROM Empresas WITH(HOLDLOCK,ROWLOCK) WHERE Id=@E",new{E=empresa},t,5);if(string.IsNullOrWhiteSpace(v))throw new InvalidOperationException("No se identificó el titular original de la empresa.");return v.Trim();}                                                                                                  
  /// <summary>
  /// Owns a serializable transaction started on an already open connection. Confirmar commits only
  /// after RegistrarLista succeeds. Disposing without a successful Confirmar rolls back and ignores
  /// rollback errors, and repeated Dispose calls do nothing because Transaccion is cleared.
  /// </summary>
  internal sealed class Cobro:IDisposable
  {
   readonly int empresa,usuario,factura,resolucion,cobros;bool confirmado;
   internal SqlConnection Conexion{get;private set;}
   internal SqlTransaction Transaccion{get;private set;}
   /// <summary>
   /// Every id must be positive and the connection open, or the constructor throws before any
   /// transaction starts.
   /// </summary>
   internal Cobro(SqlConnection c,int e,int u,int f,int r,int cantidadCobros)
   {if(c==null||c.State!=ConnectionState.Open||e<=0||u<=0||f<=0||r<=0)throw new InvalidOperationException("Falta el contexto de la captura.");
    Conexion=c;empresa=e;usuario=u;factura=f;resolucion=r;cobros=cantidadCobros;Transaccion=c.BeginTransaction(IsolationLevel.Serializable);}
   internal void Confirmar()
   {RegistrarLista(Conexion,Transaccion,empresa,usuario,factura,resolucion,cobros);Transaccion.Commit();confirmado=true;}
   public void Dispose(){if(Transaccion!=null){if(!confirmado){try{if(Transaccion.Connection!=null)Transaccion.Rollback();}catch{}}Transaccion.Dispose();Transaccion=null;}}
  }

  /// <summary>
  /// The transaction must belong to the given connection, compared by reference. The sale row is
  /// locked with XLOCK first, so the state check and the final update see the same row.
  /// </summary>
  internal static void RegistrarLista(SqlConnection c,SqlTransaction t,int empresa,int usuario,int factura,int resolucion,int cantidadCobros)
  {if(t==null||(object)t.Connection!=(object)c)throw new InvalidOperationException("La preparación requiere la transacción comercial.");
   c.Execute("SELECT Id FROM FacturasVenta WITH(XLOCK,ROWLOCK) WHERE Id=@Id AND IdEmpresa=@E",new{Id=factura,E=empresa},t,12);
   // Exactly one row must match: the sale still on draft numbering 1, never reserved or sent, with
   // CorrelativoUnicoCarga holding the target numbering id as text, and the user active and either
   // an employee of the company or the @Admin id. ReanudarConReloj later parses that
   // CorrelativoUnicoCarga back as the numbering to use.
   if(c.ExecuteScalar<int>(@"SELECT COUNT(*) FROM FacturasVenta WHERE Id=@Id AND IdEmpresa=@E AND IdResolucion=@B AND Anulado=0 AND IdFacturaVentaOrigen IS NULL
                AND NumeroReservado IS NULL AND ISNULL(EstadoNumeroReservado,'')='' AND ISNULL(JsonSoenac,'')='' AND ISNULL(RespuestaSoenac,'')=''
                AND ISNULL(uuid,'')='' AND ISNULL(status_code,'')='' AND ISNULL(is_valid,0)=0 AND CorrelativoUnicoCarga=CONVERT(nvarchar(50),@R)
                AND EXISTS(SELECT 1 FROM Usuarios U LEFT JOIN Empleados EM ON EM.Id=U.IdEmpleado WHERE U.Id=@U AND U.Activo=1 AND (EM.IdEmpresa=@E OR U.Id=@Admin))",
                new{Id=factura,E=empresa,R=resolucion,U=usuario,Admin=10104,B=1},t,12)!=1)throw new InvalidOperationException("La venta cambió antes de preparar su continuación.");
   var cobros=c.Query("SELECT C.Id,C.Total,(SELECT COUNT(*) FROM CIDetalle D WHERE D.IdCI=C.Id AND D.IdFactura=@Id) Detalles,\r\n                (SELECT SUM(D.Valor) FROM CIDetalle D WHERE D.IdCI=C.Id AND D.IdFactura=@Id) Valor FROM CI C WITH(HOLDLOCK,ROWLOCK) WHERE C.IdFactura=@Id AND C.Anulado=0",new{Id=factura},t,true,12).ToList();
   // The count of open receipts must equal cantidadCobros, and each receipt must have exactly one
   // detail line for this sale whose value equals the receipt total. For example, a receipt
   // totalling 50000 with one 50000 line passes, while two lines or a single 40000 line throws. A
   // receipt with no lines fails on the count before its null sum is compared.
   if(cobros.Count!=cantidadCobros||cobros.Any(x=>(int)x.Detalles!=1||(decimal?)x.Valor!=(decimal)x.Total))throw new InvalidOperationException("El cobro no quedó completo; no se preparará otro ingreso.");
   // The JSON is built with numero 1 and checked against the saved sale before anything is
   // written.
   string json=CrearJson(c,t,factura,resolucion,empresa,1);RecuperacionBorradorService.ValidarVentaGuardada(c,factura,json,t); 
   // json_enviado is assigned null, which Newtonsoft stores as an explicit JSON null, the exact
   // form Leer requires.
   var evidencia=new JObject{ ["bradavel_recuperacion"]=1,["origen"]=Origen,["version"]=1,["fase"]="preparacion",["intento"]=Guid.NewGuid().ToString("N"),["empresa"]=empresa,["usuario"]=usuario,["factura"]=factura,["resolucion"]=resolucion,["json_base"]=FacturacionWindows.Utilidades.ReglasRecuperacionBorrador.LeerEstricto(json),["json_enviado"]=null };
   evidencia["huella_resolucion"]=HuellaResolucion(c,t,resolucion,empresa);evidencia["emisor"]=Emisor(c,t,empresa);
   // The update only succeeds while RespuestaSoenac is still empty, so existing evidence is never
   // overwritten; zero rows updated throws and leaves the caller's transaction to roll back.
   if(c.Execute("UPDATE FacturasVenta SET RespuestaSoenac=@M WHERE Id=@Id AND IdEmpresa=@E AND ISNULL(RespuestaSoenac,'')=''",new{M=Empacar(evidencia),Id=factura,E=empresa},t,12)!=1)throw new InvalidOperationException("No se confirmó la intención de continuar la factura.");}
  
  /// <summary>
  /// Delegates with the current UTC time as the clock.
  /// </summary>
  internal static bool Reanudar(string cadena,int empresa,int usuario,int factura,IConsultaPendientesAutomatica proveedor,Func<bool> vigente,CancellationToken ct)
  {return ReanudarConReloj(cadena,empresa,usuario,factura,proveedor,vigente,ct,()=>DateTime.UtcNow);}
  /// <summary>
  /// Returns true once the numbered document is saved locally as pending. It returns false when the
  /// sale or its numbering id is not found, when the family lock cannot be taken, or when
  /// validation allows neither continuing nor deferring. Mismatched evidence or cancellation throws
  /// instead.
  /// </summary>
  internal static bool ReanudarConReloj(string cadena,int empresa,int usuario,int factura,IConsultaPendientesAutomatica proveedor,Func<bool> vigente,CancellationToken ct,Func<DateTime> ahora)
  {ct.ThrowIfCancellationRequested();if(!vigente())throw new OperationCanceledException();
   // CorrelativoUnicoCarga holds the numbering id stored by RegistrarLista; a non-numeric value
   // ends the attempt with false.
   using(var c=new SqlConnection(cadena)){c.Open();var vision=c.QuerySingleOrDefault<ReservaFacturaVenta>("SELECT Id,IdCliente,CorrelativoUnicoCarga FROM FacturasVenta WHERE Id=@Id AND IdEmpresa=@E",new{Id=factura,E=empresa},null,5);int borrador;if(vision==null||!int.TryParse(vision.CorrelativoUnicoCarga,out borrador))return false;
    using(var candado=CandadoRecuperacionVenta.AbrirRecuperacionConContexto(vision.IdCliente,factura,cadena,empresa))
    {if(!candado.Tomar("BradavelFamiliaVenta_"+factura))return false;
     // The evidence is read only after the lock is taken, and Leer checks it against this company,
     // sale and numbering.
     string raw=c.ExecuteScalar<string>("SELECT RespuestaSoenac FROM FacturasVenta WHERE Id=@Id AND IdEmpresa=@E",new{Id=factura,E=empresa});JObject evidencia=Leer(raw,empresa,factura,borrador);
     // This transaction only holds the sale and numbering locks while the fingerprint, issuer and
     // rebuilt JSON are compared with the evidence; it commits without writing anything.
     using(var txSnap=c.BeginTransaction(IsolationLevel.Serializable)){c.Execute("SELECT Id FROM FacturasVenta WITH(XLOCK,ROWLOCK) WHERE Id=@Id AND IdEmpresa=@E",new{Id=factura,E=empresa},txSnap);if((string)evidencia["huella_resolucion"]!=HuellaResolucion(c,txSnap,borrador,empresa)||(string)evidencia["emisor"]!=Emisor(c,txSnap,empresa))throw new InvalidOperationException("El emisor o la numeración cambiaron después de guardarse.");
      // Rebuilding with numero 1 mirrors RegistrarLista, so any payload difference means the
      // fiscal data changed after preparation.
      if(!FacturacionWindows.Utilidades.ReglasRecuperacionBorrador.IgualPayload(evidencia["json_base"],FacturacionWindows.Utilidades.ReglasRecuperacionBorrador.LeerEstricto(CrearJson(c,txSnap,factura,borrador,empresa,1)),false))throw new InvalidOperationException("Los datos fiscales originales cambiaron antes de continuar.");txSnap.Commit();}
     int? no=c.ExecuteScalar<int?>("SELECT NumeroReservado FROM FacturasVenta WHERE Id=@Id AND IdEmpresa=@E",new{Id=factura,E=empresa});
     // A number is reserved only when none is held yet, so a rerun after a reservation reuses the
     // held number. ExigirEspera applies the provider's limit before the result is acted on.
     if(!no.HasValue){var validacion=new ValidacionNumeroActualService(cadena,empresa,usuario,null,proveedor,vigente,ahora);var r=validacion.Validar(borrador,factura,ct);PausaSolicitudesProveedor.ExigirEspera(r.LimiteProveedorSegundos);
      if(!r.PuedeContinuar&&!r.PuedeDiferir)return false;var reserva=validacion.ReservarPreparacion(borrador,factura,raw);no=reserva.Numero;}
     ct.ThrowIfCancellationRequested();if(!vigente())throw new OperationCanceledException();
     // The date and time are parsed from json_base with format yyyy-MM-dd HH:mm:ss, so the
     // numbered document keeps the prepared date rather than the current one.
     var resolucion=c.QuerySingle<ResolucionFacturaVenta>("SELECT Id,Tipo,RTRIM(ISNULL(Prefijo,'')) Prefijo FROM ResolucionesFacturaVenta WHERE Id=@R AND IdEmpresa=@E",new{R=borrador,E=empresa});var baseDoc=(JObject)evidencia["json_base"];DateTime fecha=DateTime.ParseExact((string)baseDoc["date"]+" "+(string)baseDoc["time"],"yyyy-MM-dd HH:mm:ss",System.Globalization.CultureInfo.InvariantCulture);
     // The visible number is the trimmed prefix followed by the number; for example, prefix FE and
     // number 120 give FE120.
     string json=FacturacionWindows.Utilidades.ReglasRecuperacionBorrador.ConNumeroYFecha(baseDoc.ToString(Formatting.None),resolucion.Prefijo,no.Value,fecha);var facturaDoc=new Logica.FacturasVenta{Id=factura,IdUsuarioModifico=usuario,number=resolucion.Prefijo+no.Value,status_code="PENDIENTE",status_description="Pendiente de envío a la DIAN",JsonSoenac=json,RespuestaSoenac=PendienteNumeroLibreService.CrearEvidenciaLocal(json,true)};
     // The locally created evidence is relabelled as continuity and carries over the attempt id,
     // fingerprint and issuer from the preparation evidence, then is packed and saved together
     // with the raw preparation text.
     var verificada=RecuperacionBorradorService.LeerEvidencia(facturaDoc.RespuestaSoenac);verificada["origen"]="continuidad_f12_v80";verificada["intento"]=evidencia["intento"];verificada["preparacion_origen"]=Origen;verificada["huella_resolucion"]=evidencia["huella_resolucion"];verificada["preparacion_emisor"]=evidencia["emisor"];facturaDoc.RespuestaSoenac=Empacar(verificada);PendienteNumeroLibreService.GuardarPreparacionLocal(cadena,usuario,empresa,facturaDoc,borrador,facturaDoc.number,raw);
     return true;}}}
 }
}
