using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Los clientes electrónicos no deben usar la numeración interna
    /// (ResolucionesFacturaVenta Tipo = 0) para emitir, pero TAMPOCO se puede eliminar
    /// esos registros ni desactivarlos: una fila desactivada desaparecería de la
    /// búsqueda de facturas y se perdería el histórico/auditoría.
    ///
    /// Solución: vencer la numeración interna por FECHA en vez de desactivarla. El combo
    /// de EMISIÓN filtra por Activo = 1 y luego descarta las vencidas; una resolución con
    /// FechaExpedicion 2013-01-01 más DuracionMeses = 0 queda vencida de forma permanente
    /// y sale del combo de emisión. El combo de BÚSQUEDA muestra las vencidas, así que
    /// el histórico sigue consultable.
    ///
    /// En un cliente no electrónico no se le aplica NADA: su Tipo = 0 es su única
    /// numeración y vencérsela lo dejaría sin poder facturar.
    /// </summary>
    public class M020_VencerNumeracionInterna : MigrationBase
    {
        /// <summary>
        /// The numbering rows are expired by date and never deleted or deactivated. Deactivating
        /// them would remove them from invoice search along with their history.
        /// </summary>
        public override int      Id          => 20;
        public override string   Nombre      => "Vencer por fecha la numeración interna (Tipo 0) en clientes electrónicos";
        public override string   Descripcion => "En clientes electrónicos (TokenSoenac con valor real; NULL, vacío o espacios NO cuentan), vence por fecha la numeración interna (ResolucionesFacturaVenta Tipo 0) poniendo FechaExpedicion = '2013-01-01' y DuracionMeses = 0, para sacarla del combo de emisión sin desactivarla (así sigue visible en la búsqueda de facturas y su histórico permanece consultable). No toca Activo, nombre, rango ni ningún otro campo. A los clientes no electrónicos no se les toca nada.";
        public override DateTime FechaCreacion => new DateTime(2026, 7, 4);
        /// <summary>
        /// The backup is skipped because only FechaExpedicion and DuracionMeses change. The other
        /// fields of each row stay as they were.
        /// </summary>
        public override bool     RequiereBackup => false;

        /// <summary>
        /// An installation counts as electronic if any ParametrosSistema row has a TokenSoenac that
        /// is still non-empty after tab, LF and CR are removed and spaces are trimmed. For example,
        /// a token made only of CHAR(9) counts as not electronic. A wrong positive would expire the
        /// only numbering a non-electronic client has, leaving it unable to invoice. The date
        /// literal is written as '20130101' because that format does not depend on language or
        /// DATEFORMAT. The script opens no transaction of its own.
        /// </summary>
        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════
-- M020: Vencer por fecha la numeración interna (Tipo = 0) en clientes electrónicos
-- ═══════════════════════════════════════════════════════════════════════════
-- La numeración interna (ResolucionesFacturaVenta con Tipo = 0) es el autonumérico
-- 1 .. 1.000.000.000. Para los electrónicos su documento legal es la factura
-- electrónica, no esta numeración. Para sacarla de su combo de EMISIÓN sin perder
-- el histórico, se deja VENCIDA por fecha (no se desactiva):
--   FechaExpedicion = '2013-01-01', DuracionMeses = 0.
-- El combo de emisión filtra Activo = 1 y luego descarta las vencidas, por lo que
-- la fila sale de emisión; el combo de BÚSQUEDA muestra las vencidas, por lo que
-- el histórico sigue consultable.
--
-- SOLO se toca a clientes ELECTRÓNICOS. A los no electrónicos NO se les toca nada
-- (su Tipo = 0 es su única numeración; vencérsela los dejaría sin facturar).
--
-- No usa DELETE ni selecciona por Id autoincremental (identifica por Tipo = 0).
-- No abre transacción propia: el DatabaseMigrator ya envuelve cada migración.
-- ═══════════════════════════════════════════════════════════════════════════

-- ───────────────────────────────────────────────────────────────────────────
-- PASO 1: Detectar si el cliente factura electrónicamente
-- ───────────────────────────────────────────────────────────────────────────
-- Electrónico SOLO si TokenSoenac trae un valor real. NULL, '', espacios,
-- tab (CHAR 9), LF (CHAR 10) y CR (CHAR 13) cuentan como NO electrónico.
-- LTRIM/RTRIM solo recortan el espacio (CHAR 32), así que tab/LF/CR se eliminan
-- con REPLACE antes del trim para que un token compuesto solo por esos caracteres
-- invisibles no clasifique mal a un no-electrónico (le vencería su única numeración).
-- ───────────────────────────────────────────────────────────────────────────

DECLARE @EsElectronico BIT = 0;

IF EXISTS (
    SELECT 1 FROM [dbo].[ParametrosSistema]
    WHERE NULLIF(
              LTRIM(RTRIM(
                  REPLACE(REPLACE(REPLACE([TokenSoenac], CHAR(9), ''), CHAR(10), ''), CHAR(13), '')
              )),
              ''
          ) IS NOT NULL
)
    SET @EsElectronico = 1;

PRINT 'M020: Cliente electronico (TokenSoenac con valor real) = '
    + CASE WHEN @EsElectronico = 1 THEN 'SI' ELSE 'NO' END + '.';

-- ───────────────────────────────────────────────────────────────────────────
-- PASO 2: Vencer por fecha la numeración interna (SOLO si es electrónico)
-- ───────────────────────────────────────────────────────────────────────────
-- Únicamente FechaExpedicion y DuracionMeses. No se toca ningún otro campo de la
-- numeración. A los no electrónicos no se les aplica el UPDATE.
-- ───────────────────────────────────────────────────────────────────────────

IF @EsElectronico = 1
BEGIN
    DECLARE @filas INT;

    -- NOTA DE FORMATO DE FECHA (importante para una flota con configuraciones
    -- de idioma distintas): FechaExpedicion es columna 'datetime'. El literal
    -- '20130101' (YYYYMMDD, sin separadores) es INDEPENDIENTE del idioma y del
    -- DATEFORMAT de la sesión. El formato con guiones '2013-01-01' SÍ depende del
    -- idioma para columnas datetime/smalldatetime y podría malinterpretarse o
    -- lanzar error en bases con otra configuración regional. Por eso va en YYYYMMDD.
    UPDATE [dbo].[ResolucionesFacturaVenta]
    SET [FechaExpedicion]   = '20130101',
        [DuracionMeses]     = 0,
        [IdUsuarioModifico] = 1,
        [FechaModifico]     = GETDATE()
    WHERE [Tipo] = 0;

    SET @filas = @@ROWCOUNT;
    PRINT 'M020: ResolucionesFacturaVenta Tipo 0 - '
        + CAST(@filas AS VARCHAR(10))
        + ' fila(s) vencida(s) por fecha (FechaExpedicion 2013-01-01, DuracionMeses 0). '
        + 'Sale del combo de emision; permanece consultable en busqueda.';
END
ELSE
BEGIN
    PRINT 'M020: Cliente no electronico. No se toca la numeracion interna (es su unica numeracion).';
END

-- ═══════════════════════════════════════════════════════════════════════════
-- Fin de migración M020
-- ═══════════════════════════════════════════════════════════════════════════
";
    }
}
