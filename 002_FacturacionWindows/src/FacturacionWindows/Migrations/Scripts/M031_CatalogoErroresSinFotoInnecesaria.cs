using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// M031 — Catálogo de errores del envío (O-45).
    ///
    /// Dos errores cuya solución es arreglar los datos del cliente o del documento pasan a
    /// RequiereSoporte = 0, y se reescriben los textos del bloqueo y del desfase.
    ///
    /// Se filtra siempre por ClaveDeteccion, nunca por Id, porque los Id cambian de una cuenta a otra.
    /// </summary>
    public class M031_CatalogoErroresSinFotoInnecesaria : MigrationBase
    {
        /// <summary>
        /// Must stay after 30: it edits rows of __BradavelErroresSoenac that an earlier migration
        /// left in place.
        /// </summary>
        public override int Id => 31;

        public override string Nombre => "Catálogo de errores: sin foto para correo y fecha, y textos del bloqueo y del desfase sin jerga";

        public override string Descripcion => "En __BradavelErroresSoenac pasa a RequiereSoporte = 0 las filas 'No son correos válidos' y 'fecha debe ser una fecha igual a today', y reescribe el MensajeUsuario de la fila 'Cloudflare bloqueó' y el de la fila del desfase ('No fue posible verificar y corregir el documento después de'). Filtra por ClaveDeteccion, nunca por Id.";

        public override DateTime FechaCreacion => new DateTime(2026, 10, 3);

        public override string Script =>
@"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M031: catálogo de errores del envío (decisión 19 de Marcos, O-45; texto del desfase, D2 b). Idempotente.
-- ═══════════════════════════════════════════════════════════════════════════════

IF OBJECT_ID(N'dbo.__BradavelErroresSoenac', N'U') IS NOT NULL
BEGIN
    UPDATE dbo.__BradavelErroresSoenac
    SET RequiereSoporte = 0
    WHERE RequiereSoporte = 1
      AND ClaveDeteccion IN ('No son correos válidos',
                             'fecha debe ser una fecha igual a today');
    PRINT 'M031: filas sin foto a soporte = ' + CAST(@@ROWCOUNT AS VARCHAR(10));

    UPDATE dbo.__BradavelErroresSoenac
    SET MensajeUsuario = 'El servidor de facturación electrónica respondió con un error y no informó el motivo.'
    WHERE ClaveDeteccion = 'Cloudflare bloqueó'
      AND MensajeUsuario LIKE '%Cloudflare%';
    PRINT 'M031: texto del bloqueo reescrito = ' + CAST(@@ROWCOUNT AS VARCHAR(10));

    UPDATE dbo.__BradavelErroresSoenac
    SET MensajeUsuario = 'La respuesta de la DIAN no corresponde al documento enviado y no se pudo confirmar cómo quedó. Es posible que la DIAN sí lo tenga: no lo registre de nuevo hasta que soporte confirme.'
    WHERE ClaveDeteccion = 'No fue posible verificar y corregir el documento después de'
      AND MensajeUsuario LIKE '%PRIMERO.%';
    PRINT 'M031: texto del desfase reescrito = ' + CAST(@@ROWCOUNT AS VARCHAR(10));
END
ELSE
BEGIN
    PRINT 'M031: no existe __BradavelErroresSoenac; nada que hacer';
END

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M031
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
