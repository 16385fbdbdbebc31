using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace FacturacionWindows.Services.Busqueda
{
    // Respuesta del portal sobre el permiso del paquete de búsqueda IA.
    internal sealed class SearchPermission
    {
        internal bool Allowed;
        internal string Code;
        internal DateTimeOffset CheckedAt;
        internal DateTimeOffset? ValidUntil;
    }

    // Archivos privados del buscador IA en este equipo, en una carpeta por negocio (Scope): el
    // acceso vinculado, protegido para el usuario de Windows, y la caché de vectores.
    internal sealed class SearchPrivateFiles
    {
        private const string Model = "text-embedding-3-small";
        private readonly string folder;
        private readonly SearchIdentity identity;

        internal SearchPrivateFiles(string root, SearchIdentity identity)
        {
            this.identity = identity;
            folder = Path.Combine(root, identity.Scope);
        }

        private string AccessFile { get { return Path.Combine(folder, "acceso.bin"); } }
        private string VectorFile { get { return Path.Combine(folder, "vectores.json"); } }

        // El acceso guardado, o null si no hay uno que corresponda a este negocio.
        internal SearchAccess Access()
        {
            if (!File.Exists(AccessFile)) return null;
            try
            {
                byte[] plain = ProtectedData.Unprotect(File.ReadAllBytes(AccessFile), Entropy(), DataProtectionScope.CurrentUser);
                SearchAccess access = JsonConvert.DeserializeObject<SearchAccess>(Encoding.UTF8.GetString(plain));
                if (access == null) return null;
                access.Validate(identity);
                return access;
            }
            catch { return null; }
        }

        internal void SaveAccess(SearchAccess access)
        {
            Directory.CreateDirectory(folder);
            byte[] plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(access));
            Replace(AccessFile, ProtectedData.Protect(plain, Entropy(), DataProtectionScope.CurrentUser));
        }

        // Los vectores guardados por hash de descripción; vacío si no hay caché o es de otro modelo.
        internal Dictionary<string, float[]> Vectors()
        {
            try
            {
                if (File.Exists(VectorFile))
                {
                    SearchVectorFile data = JsonConvert.DeserializeObject<SearchVectorFile>(File.ReadAllText(VectorFile, Encoding.UTF8));
                    if (data != null && data.Model == Model && data.Rows != null)
                        return data.Rows.Where(r => r != null && r.Hash != null && ProductSearchCore.Valid(r.Vector))
                            .GroupBy(r => r.Hash).ToDictionary(g => g.Key, g => g.First().Vector);
                }
            }
            catch { }
            return new Dictionary<string, float[]>();
        }

        internal void SaveVectors(Dictionary<string, float[]> vectors, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var data = new SearchVectorFile { Model = Model, Rows = vectors.Select(p => new SearchVectorRow { Hash = p.Key, Vector = p.Value }).ToList() };
            Directory.CreateDirectory(folder);
            Replace(VectorFile, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data)));
        }

        private byte[] Entropy() { return Encoding.UTF8.GetBytes(identity.Scope ?? ""); }

        // Escribe a un temporal y lo pone en su lugar, para no dejar un archivo a medias.
        private static void Replace(string path, byte[] content)
        {
            string temp = path + ".tmp";
            File.WriteAllBytes(temp, content);
            if (File.Exists(path)) File.Delete(path);
            File.Move(temp, path);
        }
    }
}
