using System;

namespace FacturacionWindows.Migrations.Scripts
{
    /// <summary>
    /// M032 — Contador de rechazos de un número libre en ventas distintas (M-5).
    ///
    /// RechazosVentasDistintas cuenta en cuántas ventas distintas la DIAN rechazó ese número
    /// hoy reutilizado; IdRaizUltimoRechazo es la venta en que se contó por última vez, para
    /// no doblar el conteo cuando la misma venta reintenta. Es puramente aditiva e idempotente.
    /// </summary>
    public class M032_RechazosDeNumeroLibre : MigrationBase
    {
        /// <summary>
        /// Must run after 30, which creates __BradavelNumerosLibres; if that table is missing this
        /// does nothing, and no error is raised.
        /// </summary>
        public override int Id => 32;

        public override string Nombre => "Columnas para contar los rechazos de un número libre en ventas distintas";

        public override string Descripcion => "Agrega RechazosVentasDistintas (INT NULL) e IdRaizUltimoRechazo (INT NULL) a __BradavelNumerosLibres, solo si no existen.";

        public override DateTime FechaCreacion => new DateTime(2026, 10, 3);

        // Dos columnas NULL nuevas: no toca datos existentes.
        public override bool RequiereBackup => false;

        /// <summary>
        /// COL_LENGTH returns NULL when the column is missing, which makes the step idempotent.
        /// Both columns are NULL for rows that already exist, so readers must treat NULL as zero
        /// rejections and as no root sale yet.
        /// </summary>
        public override string Script =>
@"
-- ═══════════════════════════════════════════════════════════════════════════════
-- M032: contador de rechazos de un número libre en ventas distintas (M-5). Puramente aditiva e idempotente.
-- ═══════════════════════════════════════════════════════════════════════════════
IF OBJECT_ID(N'dbo.__BradavelNumerosLibres', N'U') IS NOT NULL
BEGIN
    IF COL_LENGTH('dbo.__BradavelNumerosLibres', 'RechazosVentasDistintas') IS NULL
    BEGIN
        ALTER TABLE dbo.__BradavelNumerosLibres ADD RechazosVentasDistintas INT NULL;
        PRINT 'M032: columna RechazosVentasDistintas agregada.';
    END
    ELSE
        PRINT 'M032: RechazosVentasDistintas ya existe - no se crea.';

    IF COL_LENGTH('dbo.__BradavelNumerosLibres', 'IdRaizUltimoRechazo') IS NULL
    BEGIN
        ALTER TABLE dbo.__BradavelNumerosLibres ADD IdRaizUltimoRechazo INT NULL;
        PRINT 'M032: columna IdRaizUltimoRechazo agregada.';
    END
    ELSE
        PRINT 'M032: IdRaizUltimoRechazo ya existe - no se crea.';
END
ELSE
    PRINT 'M032: no existe __BradavelNumerosLibres (falta la M030); nada que hacer';

-- ═══════════════════════════════════════════════════════════════════════════════
-- Fin de migración M032
-- ═══════════════════════════════════════════════════════════════════════════════
";
    }
}
