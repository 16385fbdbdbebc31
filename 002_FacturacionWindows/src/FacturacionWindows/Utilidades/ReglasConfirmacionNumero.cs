/*
 * Holds the timing limits, retry caps and rule codes used to confirm a reserved invoice number,
 * together with helpers that apply them. Two helpers recognise the custom SQL errors raised when a
 * sale family is locked or the numbering range is exhausted, by walking the exception chain.
 * CodigosDeRechazo pulls "Regla: X, Rechazo:" codes out of response text, and EsRechazoDelNumero
 * checks them against the list of numbering rules. EdadMinimaSegundos, LiberaSinConsultarLogs and
 * NuncaLiberaPorTiempo map a failure class to whether and when a number may be freed.
 */
using FacturacionWindows.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace FacturacionWindows.Utilidades
{
    public static class ReglasConfirmacionNumero
    {
        /// <summary>
        /// The three minimum ages are picked by EdadMinimaSegundos: 0 when nothing was sent or the
        /// rejection is definitive, 30 for errors that came with a response, and 180 for every
        /// other class.
        /// </summary>
        public const int SEGUNDOS_EDAD_MINIMA_SIN_ENVIO = 0;

        public const int SEGUNDOS_EDAD_MINIMA_ERROR_CON_RESPUESTA = 30;

        public const int SEGUNDOS_EDAD_MINIMA_TIMEOUT = 180;

        public const int SEGUNDOS_PLAZO_CONFIRMACION = 30;

        /// <summary>
        /// Also the least remaining deadline for which InterpretacionLogs still answers Reintentar.
        /// </summary>
        public const int SEGUNDOS_ENTRE_CONSULTAS = 5;

        public const int MILISEGUNDOS_PRESUPUESTO_REVISION = 4_000;

        public const int MILISEGUNDOS_TIMEOUT_CONSULTA_REVISION = 5_000;

        public const int MINUTOS_PAUSA_SIN_RESPUESTA = 5;

        public const int SEGUNDOS_TIMEOUT_CORREO_CLIENTE = 30;

        public const int SEGUNDOS_TIMEOUT_CORREO_F12_FE = 100;

        public const int SEGUNDOS_TIMEOUT_CORREO_F12_POS = 120;

        /// <summary>
        /// MinutosEnVueloVigente picks between this and the 30-minute value below, depending on
        /// HAY_EXES_VIEJOS_EN_LA_FLOTA.
        /// </summary>
        public const int MINUTOS_EN_VUELO = 10;

        public const int MINUTOS_EN_VUELO_CON_EXES_VIEJOS = 30;

        public const int MINUTOS_RECIEN_GUARDADO_SIN_NUMERO = 2;

        public const int MAXIMO_INTENTOS_REPESCA = 3;

        public const int MAXIMO_RECHAZOS_DE_UN_LIBRE = 3;

        /// <summary>
        /// Must follow the rule code and a comma, after optional whitespace, for CodigosDeRechazo
        /// to keep that code.
        /// </summary>
        private const string TEXTO_RECHAZO = "Rechazo:";

        public const int HORAS_AVISO_PENDIENTE_EN_SOENAC = 24;

        public const int HORAS_SOPORTE_EN_PROCESO = 48;

        /// <summary>
        /// Read by DentroDeLaVentanaDeLogs and MinutosConfianzaLogs; 30 days is 43200 minutes.
        /// </summary>
        public const int DIAS_CONFIANZA_LOGS = 30;

        public const int MILISEGUNDOS_CANDADO_FAMILIA = 5_000;

        public const string PREFIJO_RECURSO_CANDADO_FAMILIA = "BradavelFamiliaVenta_";

        public const string PREFIJO_FAMILIA_OCUPADA = "BRADAVEL_FAMILIA_OCUPADA";

        public const int ESTADO_FAMILIA_OCUPADA = 42;

        /// <summary>
        /// SQL Server reports RAISERROR with an ad hoc message as error number 50000; the state
        /// value then tells the two custom errors apart.
        /// </summary>
        private const int NUMERO_ERROR_RAISERROR = 50_000;

        public const string PREFIJO_NUMERACION_AGOTADA = "BRADAVEL_NUMERACION_AGOTADA";

        public const int ESTADO_NUMERACION_AGOTADA = 43;

        /// <summary>
        /// Walks the InnerException chain and checks every SqlError. A match is either number 50000
        /// with state 42, or a message starting with the prefix plus ':' (ordinal, case-sensitive).
        /// Exceptions that are not SqlException are skipped.
        /// </summary>
        public static bool EsFamiliaOcupada(Exception ex)
        {
            for (Exception n = ex; n != null; n = n.InnerException)
            {
                if (!(n is SqlException sql)) continue;
                foreach (SqlError e in sql.Errors)
                {
                    if ((e.Number == NUMERO_ERROR_RAISERROR && e.State == ESTADO_FAMILIA_OCUPADA)
                        || (e.Message?.StartsWith(
                            PREFIJO_FAMILIA_OCUPADA + ":", StringComparison.Ordinal) == true))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same search as EsFamiliaOcupada, with state 43 and the numbering-exhausted prefix.
        /// </summary>
        public static bool EsNumeracionAgotada(Exception ex)
        {
            for (Exception n = ex; n != null; n = n.InnerException)
            {
                if (!(n is SqlException sql)) continue;
                foreach (SqlError e in sql.Errors)
                {
                    if ((e.Number == NUMERO_ERROR_RAISERROR && e.State == ESTADO_NUMERACION_AGOTADA)
                        || (e.Message?.StartsWith(
                            PREFIJO_NUMERACION_AGOTADA + ":", StringComparison.Ordinal) == true))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Example: "Regla: FAD05b, Rechazo: x; regla:fad05B ,rechazo: y; Regla: 90, Notificación"
        /// gives ["FAD05b"]. The second code is a case-insensitive duplicate, so the first spelling
        /// is kept, and the third has no "Rechazo:". Null or empty text gives an empty list.
        /// </summary>
        public static List<string> CodigosDeRechazo(string textoRespuesta)
        {
            var codigos = new List<string>();
            if (string.IsNullOrEmpty(textoRespuesta)) return codigos;
            string s = textoRespuesta;
            int n = s.Length;
            int i = 0;
            while ((i = s.IndexOf("Regla:", i, StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                int j = i + "Regla:".Length;
                // The search resumes right after each "Regla:" even when this match is skipped, so
                // the loop always moves forward and ends.
                i = j;
                while (j < n && char.IsWhiteSpace(s[j])) j++;
                int inicio = j;
                while (j < n && char.IsLetterOrDigit(s[j])) j++;
                string codigo = s.Substring(inicio, j - inicio);
                while (j < n && char.IsWhiteSpace(s[j])) j++;
                // The code is a run of letters and digits; an empty code or a missing comma skips
                // the match.
                if (codigo.Length == 0 || j >= n || s[j] != ',') continue;
                j++;
                while (j < n && char.IsWhiteSpace(s[j])) j++;
                if (string.Compare(s, j, TEXTO_RECHAZO, 0, TEXTO_RECHAZO.Length,
                    StringComparison.OrdinalIgnoreCase) != 0) continue;
                bool yaEsta = false;
                foreach (string h in codigos)
                {
                    if (string.Equals(h, codigo, StringComparison.OrdinalIgnoreCase)) { yaEsta = true; break; }
                }
                if (!yaEsta) codigos.Add(codigo);
            }
            return codigos;
        }

        /// <summary>
        /// Null or blank gives false; otherwise the trimmed code must equal a listed rule, ignoring
        /// case.
        /// </summary>
        public static bool EsReglaDelNumero(string codigo)
        {
            string normalizado = (codigo ?? "").Trim();
            if (normalizado.Length == 0) return false;
            foreach (string esperado in REGLAS_DIAN_DEL_NUMERO)
            {
                if (string.Equals(esperado, normalizado, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True if any rejection code found in the text is one of the numbering rules.
        /// </summary>
        public static bool EsRechazoDelNumero(string textoRespuesta)
        {
            foreach (string codigo in CodigosDeRechazo(textoRespuesta))
            {
                if (EsReglaDelNumero(codigo)) return true;
            }
            return false;
        }

        /// <summary>
        /// Because the flag is true, this currently gives 30 minutes.
        /// </summary>
        public static int MinutosEnVueloVigente =>
            HAY_EXES_VIEJOS_EN_LA_FLOTA
                ? MINUTOS_EN_VUELO_CON_EXES_VIEJOS
                : MINUTOS_EN_VUELO;

        /// <summary>
        /// Inclusive: a date exactly 30 days before the server time still counts as inside.
        /// </summary>
        public static bool DentroDeLaVentanaDeLogs(DateTime fecha, DateTime ahoraServidor)
        {
            return fecha >= ahoraServidor.AddDays(-DIAS_CONFIANZA_LOGS);
        }

        public static int MinutosConfianzaLogs =>
            DIAS_CONFIANZA_LOGS * 1_440;

        /// <summary>
        /// EnProceso and NumeroYaProcesado also fall to the 180 s default, but DecidirSinAceptado
        /// stops them with NuncaLiberaPorTiempo before this is used.
        /// </summary>
        public static int EdadMinimaSegundos(ClaseFallaEnvio clase)
        {
            switch (clase)
            {
                case ClaseFallaEnvio.RechazoDefinitivo:
                case ClaseFallaEnvio.NoEnviado:
                    return SEGUNDOS_EDAD_MINIMA_SIN_ENVIO;
                case ClaseFallaEnvio.ValidacionSoenac:
                case ClaseFallaEnvio.BloqueoBorde:
                case ClaseFallaEnvio.Origen5xx:
                case ClaseFallaEnvio.Desfase:
                case ClaseFallaEnvio.CufeDuplicado:
                case ClaseFallaEnvio.CufeNoVerificado:
                case ClaseFallaEnvio.RespuestaIlegible:
                    return SEGUNDOS_EDAD_MINIMA_ERROR_CON_RESPUESTA;
                default:
                    return SEGUNDOS_EDAD_MINIMA_TIMEOUT;
            }
        }

        public static bool LiberaSinConsultarLogs(ClaseFallaEnvio clase)
        {
            return clase == ClaseFallaEnvio.RechazoDefinitivo;
        }

        public static bool NuncaLiberaPorTiempo(ClaseFallaEnvio clase)
        {
            return clase == ClaseFallaEnvio.EnProceso
                || clase == ClaseFallaEnvio.NumeroYaProcesado;
        }

        /// <summary>
        /// static readonly rather than const, so MinutosEnVueloVigente reads it at run time.
        /// </summary>
        public static readonly bool HAY_EXES_VIEJOS_EN_LA_FLOTA = true;

        /// <summary>
        /// The rule codes EsReglaDelNumero accepts, compared ignoring case.
        /// </summary>
        public static readonly string[] REGLAS_DIAN_DEL_NUMERO =
            { "FAD05b", "FAD05c", "FAD05d", "DEAD05b", "DEAD05c", "DEAD05d" };
    }
}
