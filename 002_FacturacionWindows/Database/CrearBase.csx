// Crea una base de datos nueva a partir de Esquema.sql (Mono: csharp -r:System.Data.dll -s CrearBase.csx ...).
// Uso: csharp -r:System.Data.dll -s CrearBase.csx "<cadena de conexión al servidor>" <base> [Esquema.sql]
// Crea la base vacía y le envía el esquema lote por lote (los lotes van separados por líneas GO).
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;

string cadena = Args[0], baseDatos = Args[1];
string archivo = Args.Length > 2 ? Args[2] : "Esquema.sql";
using (var cn = new SqlConnection(cadena))
{
    cn.Open();
    new SqlCommand("CREATE DATABASE [" + baseDatos + "]", cn).ExecuteNonQuery();
    cn.ChangeDatabase(baseDatos);
    int n = 0;
    foreach (string lote in Regex.Split(File.ReadAllText(archivo), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
    {
        if (lote.Trim().Length == 0) continue;
        new SqlCommand(lote, cn) { CommandTimeout = 0 }.ExecuteNonQuery();
        n++;
    }
    Console.WriteLine("Base " + baseDatos + " creada: " + n + " lotes.");
}
