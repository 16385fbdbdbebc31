/*
 * Defines migration 11, a single-batch T-SQL script that creates a lookup table pairing a
 * detection text with a user-facing message, a priority and two flags, and seeds it with eight
 * known error texts. Creation and seeding happen together inside one existence check on
 * sys.tables, so rows are inserted only when the table is first created. Rerunning the script
 * leaves existing rows, including edited or added ones, untouched.
 */
using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Follows the same pattern as the other migrations, with constant overrides of MigrationBase
    /// and no state.
    /// </summary>
    public class M011_CrearTablaBradavelErroresSoenac : MigrationBase
    {
        public override int Id => 11;
        public override string Nombre => "Crear tabla __BradavelErroresSoenac";
        /// <summary>
        /// Says new errors can be added without an application update; the script itself only
        /// creates the table and seeds it once.
        /// </summary>
        public override string Descripcion => "Crea la tabla __BradavelErroresSoenac para almacenar errores conocidos de Soenac/DIAN con mensajes amigables para el usuario. Permite agregar nuevos errores sin actualizar Bradavel.";
        public override DateTime FechaCreacion => new DateTime(2026, 3, 8);

        /// <summary>
        /// The sys.tables check matches the name in any schema, while the unqualified CREATE TABLE
        /// uses the caller's default schema. Lower Prioridad numbers mark the more specific
        /// entries, and rows without a value get 10. Activo is omitted by every INSERT, so all seed
        /// rows start active, and each seed row sets RequiereSoporte to 1. The columns are VARCHAR
        /// and the literals are non-Unicode, so accented letters go through the collation's code
        /// page. Values over 300 or 500 characters fail with a truncation error under default
        /// settings.
        /// </summary>
        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M011: Crear tabla __BradavelErroresSoenac
-- ═══════════════════════════════════════════════════════════════════════════════

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = '__BradavelErroresSoenac')
BEGIN
    CREATE TABLE __BradavelErroresSoenac
    (
        Id                INT IDENTITY(1,1) PRIMARY KEY,
        ClaveDeteccion    VARCHAR(300)  NOT NULL,
        MensajeUsuario    VARCHAR(500)  NOT NULL,
        Prioridad         INT           NOT NULL DEFAULT 10,
        RequiereSoporte   BIT           NOT NULL DEFAULT 1,
        Activo            BIT           NOT NULL DEFAULT 1
    )

    -- ─────────────────────────────────────────────────────────────────────────
    -- Datos iniciales: errores conocidos
    -- ─────────────────────────────────────────────────────────────────────────

    -- Prioridad 1: Errores muy específicos
    INSERT INTO __BradavelErroresSoenac (ClaveDeteccion, MensajeUsuario, Prioridad, RequiereSoporte)
    VALUES ('Documento procesado anteriormente', 
            'Este documento ya fue enviado previamente a la DIAN con información diferente.', 
            1, 1)

    -- Prioridad 2: Errores de validación (el usuario puede corregir)
    INSERT INTO __BradavelErroresSoenac (ClaveDeteccion, MensajeUsuario, Prioridad, RequiereSoporte)
    VALUES ('No son correos válidos', 
            'El correo electrónico del cliente no es válido. Corrija el correo en la ficha del cliente e intente nuevamente.', 
            2, 1)

    INSERT INTO __BradavelErroresSoenac (ClaveDeteccion, MensajeUsuario, Prioridad, RequiereSoporte)
    VALUES ('fecha debe ser una fecha igual a today', 
            'La fecha de la factura debe ser la fecha de hoy. Cierre la ventana e intente nuevamente.', 
            2, 1)

    INSERT INTO __BradavelErroresSoenac (ClaveDeteccion, MensajeUsuario, Prioridad, RequiereSoporte)
    VALUES ('Cloudflare bloqueó', 
            'Hubo un problema en el envío del documento electrónico. No se pueden mostrar los errores específicos debido a Cloudflare.', 
            2, 1)

    -- Prioridad 3: Errores de reglas DIAN (requieren soporte)
    INSERT INTO __BradavelErroresSoenac (ClaveDeteccion, MensajeUsuario, Prioridad, RequiereSoporte)
    VALUES ('DEAU06', 
            'Los totales de la factura no coinciden con la suma de las líneas de detalle.', 
            3, 1)

    INSERT INTO __BradavelErroresSoenac (ClaveDeteccion, MensajeUsuario, Prioridad, RequiereSoporte)
    VALUES ('DEAT12', 
            'Error en los tributos de la factura.', 
            3, 1)

    -- Prioridad 5: Errores de conectividad / DIAN fuera de servicio
    INSERT INTO __BradavelErroresSoenac (ClaveDeteccion, MensajeUsuario, Prioridad, RequiereSoporte)
    VALUES ('DIAN SE ENCUENTRA FUERA DE SERVICIO', 
            'La DIAN se encuentra fuera de servicio. Intente nuevamente en unos minutos.', 
            5, 1)

    INSERT INTO __BradavelErroresSoenac (ClaveDeteccion, MensajeUsuario, Prioridad, RequiereSoporte)
    VALUES ('No fue posible verificar y corregir el documento después de', 
            'La información del documento enviado no coincide con la información devuelta por la DIAN. No fue posible verificar y corregir el documento después de 6 intentos. La factura quedará guardada como borrador, Bradavel intentará nuevamente solucionar el problema en el envío de la siguiente Factura Electrónica, si no es posible arreglarlo en ese momento es necesario Reutilizar el Borrador e intentar de nuevo el envío de esta factura. PRIMERO.', 
            5, 1)

    PRINT 'Tabla __BradavelErroresSoenac creada con 8 errores conocidos'
END
ELSE
BEGIN
    PRINT 'Tabla __BradavelErroresSoenac ya existe'
END

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M011
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
