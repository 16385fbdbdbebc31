using System;
using FacturacionWindows.Migrations;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// Migración 025: Columna FacturasVenta.NumeroReservado
    ///
    /// Agrega una columna INT NULL donde se anota el número electrónico entregado
    /// a la fila borrador antes de enviar a Soenac.
    /// Idempotente: la columna se crea solo si no existe (sys.columns).
    /// </summary>
    public class M025_NumeroReservadoFacturaVenta : MigrationBase
    {
        /// <summary>
        /// Migration 25, which runs after 24. A rerun finds the column in sys.columns and only
        /// prints the message.
        /// </summary>
        public override int Id => 25;
        public override string Nombre => "Columna NumeroReservado en FacturasVenta (reserva del número electrónico)";
        public override string Descripcion => "Agrega FacturasVenta.NumeroReservado (INT NULL) para anotar el número electrónico entregado a la fila borrador antes de enviar a Soenac (reserva atómica del contador desde el repositorio de resoluciones).";
        public override DateTime FechaCreacion => new DateTime(2026, 9, 2);
        /// <summary>
        /// The only change is one nullable INT column, so existing invoices keep their data and no
        /// backup is requested.
        /// </summary>
        public override bool RequiereBackup => false;

        /// <summary>
        /// NumeroReservado is NULL while a draft has no number reserved. Rows that existed before
        /// this migration also start as NULL, so code that reads it must treat NULL as "no
        /// reservation".
        /// </summary>
        public override string Script => @"
-- ═══════════════════════════════════════════════════════════════════════════
-- M025: columna FacturasVenta.NumeroReservado (número electrónico entregado
-- a la fila borrador antes de enviar; NULL cuando no hay número reservado).
-- ═══════════════════════════════════════════════════════════════════════════
IF NOT EXISTS (
    SELECT 1 FROM sys.columns
    WHERE object_id = OBJECT_ID('FacturasVenta')
    AND name = 'NumeroReservado'
)
BEGIN
    ALTER TABLE FacturasVenta ADD NumeroReservado INT NULL;
    PRINT 'M025: Columna NumeroReservado agregada a FacturasVenta.';
END
ELSE
BEGIN
    PRINT 'M025: La columna NumeroReservado ya existe - no se crea.';
END

-- ═══════════════════════════════════════════════════════════════════════════
-- Fin de migración M025
-- ═══════════════════════════════════════════════════════════════════════════
";
    }
}
