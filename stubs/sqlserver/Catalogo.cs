// Stand-in for SQL Server: PostgreSQL objects that give each database the T-SQL built-ins and sys.* views the project reads.
namespace SqlServerStub;

/// <summary>
/// In this stub, has_perms_by_name, sessionproperty and applock_test return 1 whatever their
/// arguments, where SQL Server checks the permission, reads the session setting or tests the lock.
/// schema_name gives 'dbo' for every id except 4, where SQL Server gives NULL for an unknown id.
/// sys.dm_exec_sql_text returns no row for any handle, where SQL Server returns the text of the
/// batch. In sys.dm_exec_requests, cpu_time, reads, writes, logical_reads and percent_complete are
/// always 0 and sql_handle is always NULL.
/// </summary>
public static class Catalogo
{
    /// <summary>
    /// In this stub, sys.triggers, sys.trigger_events and sys.crypt_properties never return a row.
    /// The create_date and modify_date of tables, views and constraints are the current time, not
    /// the time the object was made, unlike SQL Server. sys.databases leaves out the server's own
    /// databases and numbers the rest from 1, where SQL Server gives master, tempdb, model and msdb
    /// ids 1 to 4. sys.columns reports a max_length of 9 for every numeric column, where SQL
    /// Server's size depends on the precision. sys.dm_exec_sessions gives database_id 1 for every
    /// session.
    /// </summary>
    public static readonly string Inicial = @"
CREATE EXTENSION IF NOT EXISTS citext;
CREATE EXTENSION IF NOT EXISTS pgcrypto;
CREATE TABLE IF NOT EXISTS _tsql_nombres (nombre_pg text PRIMARY KEY, nombre text NOT NULL);
CREATE TABLE IF NOT EXISTS _tsql_modulos (id serial PRIMARY KEY, nombre citext NOT NULL UNIQUE, tipo text NOT NULL,
  definicion text NOT NULL, creado timestamp NOT NULL DEFAULT localtimestamp, modificado timestamp NOT NULL DEFAULT localtimestamp);
CREATE TABLE IF NOT EXISTS _tsql_defaults (nombre citext PRIMARY KEY, tabla text NOT NULL, columna text NOT NULL);
UPDATE pg_cast SET castcontext = 'i' WHERE castsource = 'int4'::regtype AND casttarget = 'bool'::regtype;
CREATE OR REPLACE FUNCTION textcat_ci(citext, citext) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1::text || $2::text';
DO $$ BEGIN
  CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
  CREATE OPERATOR + (LEFTARG = citext, RIGHTARG = citext, FUNCTION = textcat_ci);
EXCEPTION WHEN duplicate_function THEN NULL; END $$;
CREATE OR REPLACE FUNCTION nombre_t(n text) RETURNS text LANGUAGE sql STABLE AS
  'SELECT coalesce((SELECT nombre FROM _tsql_nombres WHERE nombre_pg = n), n)';
CREATE OR REPLACE FUNCTION getdate() RETURNS timestamp LANGUAGE sql VOLATILE AS $f$
  SELECT date_trunc('second', t) + make_interval(secs => round((extract(microseconds FROM t)::numeric % 1000000) * 300 / 1000000) / 300.0)
  FROM (SELECT clock_timestamp()::timestamp AS t) x $f$;
CREATE OR REPLACE FUNCTION sysdatetime() RETURNS timestamp LANGUAGE sql VOLATILE AS 'SELECT clock_timestamp()::timestamp';
CREATE OR REPLACE FUNCTION getutcdate() RETURNS timestamp LANGUAGE sql VOLATILE AS
  'SELECT getdate() + (now() AT TIME ZONE ''UTC'' - now()::timestamp)';
CREATE OR REPLACE FUNCTION newid() RETURNS uuid LANGUAGE sql VOLATILE AS 'SELECT gen_random_uuid()';
CREATE OR REPLACE FUNCTION charindex(b text, s text, inicio int DEFAULT 1) RETURNS int LANGUAGE sql IMMUTABLE AS
  'SELECT CASE WHEN s IS NULL OR b IS NULL THEN NULL WHEN strpos(lower(substr(s, greatest(inicio,1))), lower(b)) = 0 THEN 0 ELSE strpos(lower(substr(s, greatest(inicio,1))), lower(b)) + greatest(inicio,1) - 1 END';
CREATE OR REPLACE FUNCTION stuff(s text, i int, n int, r text) RETURNS text LANGUAGE sql IMMUTABLE AS
  'SELECT CASE WHEN s IS NULL OR i < 1 OR i > length(s) THEN NULL ELSE substr(s, 1, i - 1) || coalesce(r, '''') || substr(s, i + n) END';
CREATE OR REPLACE FUNCTION quotename(s text, q text DEFAULT '[') RETURNS text LANGUAGE sql IMMUTABLE AS $f$
  SELECT CASE q WHEN chr(34) THEN chr(34) || replace(s, chr(34), chr(34) || chr(34)) || chr(34)
    WHEN chr(39) THEN chr(39) || replace(s, chr(39), chr(39) || chr(39)) || chr(39)
    ELSE '[' || replace(s, ']', ']]') || ']' END $f$;
CREATE OR REPLACE FUNCTION patindex(p text, s text) RETURNS int LANGUAGE plpgsql IMMUTABLE AS $f$
DECLARE r text := p; a text := '^'; z text := '$';
BEGIN
  IF s IS NULL OR p IS NULL THEN RETURN NULL; END IF;
  IF left(r, 1) = '%' THEN a := ''; r := substr(r, 2); END IF;
  IF right(r, 1) = '%' THEN z := ''; r := left(r, -1); END IF;
  r := regexp_replace(r, '([.^$+?(){}|*\\])', '\\\1', 'g');
  r := replace(replace(r, '%', '.*'), '_', '.');
  RETURN coalesce(regexp_instr(s, a || r || z, 1, 1, 0, 'i'), 0);
END $f$;
CREATE OR REPLACE FUNCTION len(s text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT length(rtrim(s))';
CREATE OR REPLACE FUNCTION space(n int) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT repeat('' '', n)';
CREATE OR REPLACE FUNCTION replicate(s text, n int) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT repeat(s, n)';
CREATE OR REPLACE FUNCTION isnumeric(s text) RETURNS int LANGUAGE sql IMMUTABLE AS
  'SELECT CASE WHEN s ~ ''^\s*[-+]?(\d+\.?\d*|\.\d+)\s*$'' THEN 1 ELSE 0 END';
CREATE OR REPLACE FUNCTION round(x float8, n int) RETURNS float8 LANGUAGE sql IMMUTABLE AS 'SELECT round(x::numeric, n)::float8';
CREATE OR REPLACE FUNCTION round(x numeric, n int, t int) RETURNS numeric LANGUAGE sql IMMUTABLE AS
  'SELECT CASE WHEN t = 0 THEN round(x, n) ELSE trunc(x, n) END';
CREATE OR REPLACE FUNCTION unidad_t(u text) RETURNS text LANGUAGE sql IMMUTABLE AS $f$
  SELECT CASE lower(u) WHEN 'yy' THEN 'year' WHEN 'yyyy' THEN 'year' WHEN 'qq' THEN 'quarter' WHEN 'q' THEN 'quarter'
    WHEN 'mm' THEN 'month' WHEN 'm' THEN 'month' WHEN 'dd' THEN 'day' WHEN 'd' THEN 'day' WHEN 'dy' THEN 'dayofyear' WHEN 'y' THEN 'dayofyear'
    WHEN 'wk' THEN 'week' WHEN 'ww' THEN 'week' WHEN 'dw' THEN 'weekday' WHEN 'hh' THEN 'hour' WHEN 'mi' THEN 'minute' WHEN 'n' THEN 'minute'
    WHEN 'ss' THEN 'second' WHEN 's' THEN 'second' WHEN 'ms' THEN 'millisecond' ELSE lower(u) END $f$;
CREATE OR REPLACE FUNCTION dateadd(u text, n numeric, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $f$
  SELECT CASE unidad_t(u) WHEN 'year' THEN d + make_interval(years => n::int) WHEN 'quarter' THEN d + make_interval(months => 3 * n::int)
    WHEN 'month' THEN d + make_interval(months => n::int) WHEN 'week' THEN d + make_interval(days => 7 * n::int)
    WHEN 'hour' THEN d + make_interval(hours => n::int) WHEN 'minute' THEN d + make_interval(mins => n::int)
    WHEN 'second' THEN d + make_interval(secs => n::int) WHEN 'millisecond' THEN d + make_interval(secs => n / 1000.0)
    ELSE d + make_interval(days => n::int) END $f$;
DROP FUNCTION IF EXISTS dateadd(text, numeric, date);
DO $$ DECLARE t text; BEGIN
  DROP FUNCTION IF EXISTS isnull(anycompatible, anycompatible); DROP FUNCTION IF EXISTS isnull(integer, boolean);
  FOREACH t IN ARRAY ARRAY['smallint','integer','bigint','numeric','double precision','real','text','citext','timestamp','date','time','boolean','uuid','bytea'] LOOP
    EXECUTE format('CREATE OR REPLACE FUNCTION isnull(a %s, b %s) RETURNS %s LANGUAGE sql IMMUTABLE AS ''SELECT coalesce(a, b)''', t, t, t);
  END LOOP;
END $$;
DROP FUNCTION IF EXISTS isnull(boolean, integer);
-- ISNULL(x, '') converts '' to the type of x, as SQL Server does: 0 for numbers and bit, 1900-01-01 for dates
DO $d$ DECLARE t text; BEGIN
  FOREACH t IN ARRAY ARRAY['smallint','integer','bigint','double precision','real','boolean','timestamp','date'] LOOP
    EXECUTE format($x$CREATE OR REPLACE FUNCTION isnull(a %1$s, b text) RETURNS %1$s LANGUAGE sql IMMUTABLE AS
      $b$SELECT coalesce(a, CASE WHEN btrim(b) = '' THEN %2$s ELSE b::%1$s END)$b$$x$, t,
      CASE WHEN t IN ('timestamp','date') THEN '''1900-01-01''::' || t ELSE '0::' || t END);
  END LOOP;
END $d$;
CREATE OR REPLACE FUNCTION has_perms_by_name(a text, b text, c text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT 1';
CREATE OR REPLACE FUNCTION datediff(u text, a timestamp, b timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $f$
  SELECT CASE unidad_t(u)
    WHEN 'year' THEN extract(year FROM b)::int - extract(year FROM a)::int
    WHEN 'quarter' THEN (extract(year FROM b)::int * 4 + extract(quarter FROM b)::int) - (extract(year FROM a)::int * 4 + extract(quarter FROM a)::int)
    WHEN 'month' THEN (extract(year FROM b)::int * 12 + extract(month FROM b)::int) - (extract(year FROM a)::int * 12 + extract(month FROM a)::int)
    WHEN 'week' THEN ((b::date - extract(dow FROM b)::int) - (a::date - extract(dow FROM a)::int)) / 7
    WHEN 'hour' THEN floor(extract(epoch FROM date_trunc('hour', b) - date_trunc('hour', a)) / 3600)::int
    WHEN 'minute' THEN floor(extract(epoch FROM date_trunc('minute', b) - date_trunc('minute', a)) / 60)::int
    WHEN 'second' THEN floor(extract(epoch FROM date_trunc('second', b) - date_trunc('second', a)))::int
    WHEN 'millisecond' THEN floor(extract(epoch FROM b - a) * 1000)::int
    ELSE b::date - a::date END $f$;
CREATE OR REPLACE FUNCTION datepart(u text, d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $f$
  SELECT CASE unidad_t(u) WHEN 'weekday' THEN extract(dow FROM d)::int + 1 WHEN 'dayofyear' THEN extract(doy FROM d)::int
    WHEN 'millisecond' THEN (extract(milliseconds FROM d)::int % 1000) ELSE date_part(unidad_t(u), d)::int END $f$;
CREATE OR REPLACE FUNCTION datename(u text, d timestamp) RETURNS text LANGUAGE sql IMMUTABLE AS $f$
  SELECT CASE unidad_t(u) WHEN 'month' THEN to_char(d, 'FMMonth') WHEN 'weekday' THEN to_char(d, 'FMDay') ELSE datepart(u, d)::text END $f$;
CREATE OR REPLACE FUNCTION ts_mas_dias(d timestamp, n numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT d + make_interval(secs => n * 86400)';
CREATE OR REPLACE FUNCTION ts_menos_dias(d timestamp, n numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT d - make_interval(secs => n * 86400)';
DO $$ BEGIN
  CREATE OPERATOR + (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = ts_mas_dias);
  CREATE OPERATOR - (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = ts_menos_dias);
EXCEPTION WHEN duplicate_function THEN NULL; END $$;
CREATE OR REPLACE FUNCTION year(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(year FROM d)::int';
CREATE OR REPLACE FUNCTION month(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(month FROM d)::int';
CREATE OR REPLACE FUNCTION day(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(day FROM d)::int';
CREATE OR REPLACE FUNCTION eomonth(d timestamp) RETURNS date LANGUAGE sql IMMUTABLE AS
  'SELECT (date_trunc(''month'', d) + interval ''1 month'' - interval ''1 day'')::date';
CREATE OR REPLACE FUNCTION datefromparts(y int, m int, d int) RETURNS date LANGUAGE sql IMMUTABLE AS 'SELECT make_date(y, m, d)';
CREATE OR REPLACE FUNCTION object_id(n text, t text DEFAULT NULL) RETURNS int LANGUAGE sql STABLE AS $f$
  SELECT CASE WHEN n ILIKE 'tempdb..%' OR n LIKE '#%' THEN
      (SELECT c.oid::int FROM pg_class c WHERE c.relname = lower(regexp_replace(n, '^tempdb\.\.', '')) AND c.relnamespace = pg_my_temp_schema())
    ELSE coalesce(
      (SELECT c.oid::int FROM pg_class c WHERE c.relname = lower(regexp_replace(regexp_replace(n, '[\[\]]', '', 'g'), '^.*\.', ''))
         AND c.relnamespace = 'public'::regnamespace AND c.relkind IN ('r','v','p','i','S')),
      (SELECT -m.id FROM _tsql_modulos m WHERE m.nombre = regexp_replace(regexp_replace(n, '[\[\]]', '', 'g'), '^.*\.', '')),
      (SELECT k.oid::int FROM pg_constraint k WHERE k.conname = lower(regexp_replace(regexp_replace(n, '[\[\]]', '', 'g'), '^.*\.', '')) AND k.connamespace = 'public'::regnamespace))
    END $f$;
CREATE OR REPLACE FUNCTION object_name(i int, db int DEFAULT NULL) RETURNS text LANGUAGE sql STABLE AS $f$
  SELECT CASE WHEN i < 0 THEN (SELECT nombre::text FROM _tsql_modulos WHERE id = -i)
    ELSE (SELECT nombre_t(relname) FROM pg_class WHERE oid = i::oid) END $f$;
CREATE OR REPLACE FUNCTION col_length(t text, c text) RETURNS int LANGUAGE sql STABLE AS $f$
  SELECT CASE WHEN a.atttypid IN ('varchar'::regtype, 'bpchar'::regtype) AND a.atttypmod > 0 THEN (a.atttypmod - 4) * 2
    WHEN a.attlen > 0 THEN a.attlen::int ELSE -1 END
  FROM pg_attribute a WHERE a.attrelid = object_id(t) AND a.attname = lower(c) AND NOT a.attisdropped AND a.attnum > 0 $f$;
CREATE OR REPLACE FUNCTION columnproperty(i int, c text, p text) RETURNS int LANGUAGE sql STABLE AS $f$
  SELECT CASE lower(p) WHEN 'isidentity' THEN (a.attidentity <> '')::int WHEN 'allowsnull' THEN (NOT a.attnotnull)::int
    WHEN 'iscomputed' THEN (a.attgenerated <> '')::int ELSE NULL END
  FROM pg_attribute a WHERE a.attrelid = i::oid AND a.attname = lower(c) AND a.attnum > 0 AND NOT a.attisdropped $f$;
CREATE OR REPLACE FUNCTION object_definition(i int) RETURNS text LANGUAGE sql STABLE AS 'SELECT definicion FROM _tsql_modulos WHERE id = -i';
CREATE OR REPLACE FUNCTION schema_name(i int DEFAULT 1) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT CASE i WHEN 4 THEN ''sys'' ELSE ''dbo'' END';
CREATE OR REPLACE FUNCTION sessionproperty(p text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT 1';
CREATE OR REPLACE FUNCTION fileproperty(f text, p text) RETURNS int LANGUAGE sql STABLE AS $f$
  SELECT CASE WHEN lower(f) = current_database() THEN CASE lower(p) WHEN 'spaceused' THEN
        (SELECT (coalesce(sum(pg_relation_size(c.oid)), 0) / 8192)::int FROM pg_class c WHERE c.relkind IN ('r','i','t','m','S'))
      WHEN 'isprimaryfile' THEN 1 WHEN 'islogfile' THEN 0 END
    WHEN lower(f) = current_database() || '_log' THEN CASE lower(p) WHEN 'spaceused' THEN
        (SELECT (coalesce(sum(size), 0) / 8192)::int FROM pg_ls_waldir()) WHEN 'isprimaryfile' THEN 0 WHEN 'islogfile' THEN 1 END END $f$;
CREATE OR REPLACE FUNCTION applock_test(a text, b text, c text, d text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT 1';
CREATE OR REPLACE FUNCTION parsename(s text, n int) RETURNS text LANGUAGE sql IMMUTABLE AS
  'SELECT nullif(replace(replace((string_to_array(s, ''.''))[array_length(string_to_array(s, ''.''), 1) - n + 1], ''['', ''''), '']'', ''''), '''')';
CREATE OR REPLACE FUNCTION utf16le(s text) RETURNS bytea LANGUAGE plpgsql IMMUTABLE AS $f$
DECLARE r bytea := ''; c int; h int;
BEGIN
  FOR i IN 1..coalesce(length(s), 0) LOOP
    c := ascii(substr(s, i, 1));
    IF c >= 65536 THEN c := c - 65536; h := 55296 + (c >> 10); c := 56320 + (c & 1023);
      r := r || set_byte(set_byte('\x0000'::bytea, 0, h & 255), 1, h >> 8); END IF;
    r := r || set_byte(set_byte('\x0000'::bytea, 0, c & 255), 1, c >> 8);
  END LOOP;
  RETURN r;
END $f$;
CREATE OR REPLACE FUNCTION hashbytes(a text, b bytea) RETURNS bytea LANGUAGE sql IMMUTABLE AS
  'SELECT digest(b, CASE lower(a) WHEN ''sha2_256'' THEN ''sha256'' WHEN ''sha2_512'' THEN ''sha512'' WHEN ''sha'' THEN ''sha1'' ELSE lower(a) END)';
CREATE OR REPLACE FUNCTION hashbytes(a text, s text) RETURNS bytea LANGUAGE sql IMMUTABLE AS 'SELECT hashbytes(a, utf16le(s))';
DROP SCHEMA IF EXISTS sys CASCADE;
CREATE SCHEMA sys;
CREATE OR REPLACE VIEW sys.schemas AS SELECT 1 AS schema_id, 'dbo'::citext AS name UNION ALL SELECT 4, 'sys';
CREATE OR REPLACE VIEW sys.tables AS
  SELECT c.oid::int AS object_id, nombre_t(c.relname)::citext AS name, 1 AS schema_id, 'U'::text AS type, 'USER_TABLE'::text AS type_desc,
    0 AS is_ms_shipped, localtimestamp AS create_date, localtimestamp AS modify_date
  FROM pg_class c WHERE c.relnamespace = 'public'::regnamespace AND c.relkind IN ('r','p') AND c.relname NOT LIKE '\_tsql\_%';
CREATE OR REPLACE VIEW sys.views AS
  SELECT c.oid::int AS object_id, nombre_t(c.relname)::citext AS name, 1 AS schema_id, 'V'::text AS type, 'VIEW'::text AS type_desc
  FROM pg_class c WHERE c.relnamespace = 'public'::regnamespace AND c.relkind = 'v';
CREATE OR REPLACE VIEW sys.procedures AS
  SELECT -m.id AS object_id, m.nombre AS name, 1 AS schema_id, 'P'::text AS type, 'SQL_STORED_PROCEDURE'::text AS type_desc,
    m.creado AS create_date, m.modificado AS modify_date FROM _tsql_modulos m WHERE m.tipo = 'P';
CREATE OR REPLACE VIEW sys.objects AS
  SELECT object_id, name, schema_id, type, type_desc, 0 AS parent_object_id, localtimestamp AS create_date, localtimestamp AS modify_date, false AS is_ms_shipped FROM sys.tables
  UNION ALL SELECT object_id, name, schema_id, type, type_desc, 0, localtimestamp, localtimestamp, false FROM sys.views
  UNION ALL SELECT -m.id, m.nombre, 1, m.tipo, CASE m.tipo WHEN 'P' THEN 'SQL_STORED_PROCEDURE' WHEN 'V' THEN 'VIEW' ELSE 'SQL_SCALAR_FUNCTION' END, 0, m.creado, m.modificado
    , false FROM _tsql_modulos m WHERE m.tipo <> 'V'
  UNION ALL SELECT k.oid::int, nombre_t(k.conname)::citext, 1, CASE k.contype WHEN 'p' THEN 'PK' WHEN 'u' THEN 'UQ' WHEN 'f' THEN 'F' ELSE 'C' END,
    CASE k.contype WHEN 'p' THEN 'PRIMARY_KEY_CONSTRAINT' WHEN 'u' THEN 'UNIQUE_CONSTRAINT' WHEN 'f' THEN 'FOREIGN_KEY_CONSTRAINT' ELSE 'CHECK_CONSTRAINT' END,
    k.conrelid::int, localtimestamp, localtimestamp, false FROM pg_constraint k WHERE k.connamespace = 'public'::regnamespace;
CREATE OR REPLACE VIEW sys.sql_modules AS SELECT -m.id AS object_id, m.definicion AS definition, true AS uses_ansi_nulls, true AS uses_quoted_identifier, false AS is_schema_bound, NULL::int AS execute_as_principal_id FROM _tsql_modulos m;
CREATE OR REPLACE VIEW sys.types AS
  SELECT * FROM (VALUES (56,56,'int'::citext),(127,127,'bigint'),(52,52,'smallint'),(48,48,'tinyint'),(104,104,'bit'),(106,106,'decimal'),(108,108,'numeric'),
    (60,60,'money'),(62,62,'float'),(59,59,'real'),(61,61,'datetime'),(42,42,'datetime2'),(40,40,'date'),(41,41,'time'),(231,231,'nvarchar'),(167,167,'varchar'),
    (239,239,'nchar'),(175,175,'char'),(99,99,'ntext'),(35,35,'text'),(165,165,'varbinary'),(34,34,'image'),(36,36,'uniqueidentifier'),(241,241,'xml'))
  AS t(system_type_id, user_type_id, name) CROSS JOIN (SELECT 4 AS schema_id, false AS is_user_defined) x;
CREATE OR REPLACE FUNCTION tipo_sql(t oid) RETURNS int LANGUAGE sql IMMUTABLE AS $f$
  SELECT CASE t WHEN 'int4'::regtype THEN 56 WHEN 'int8'::regtype THEN 127 WHEN 'int2'::regtype THEN 52 WHEN 'bool'::regtype THEN 104
    WHEN 'numeric'::regtype THEN 106 WHEN 'float8'::regtype THEN 62 WHEN 'float4'::regtype THEN 59 WHEN 'timestamp'::regtype THEN 61
    WHEN 'date'::regtype THEN 40 WHEN 'time'::regtype THEN 41 WHEN 'bytea'::regtype THEN 165 WHEN 'uuid'::regtype THEN 36 WHEN 'xml'::regtype THEN 241
    ELSE 231 END $f$;
CREATE OR REPLACE VIEW sys.columns AS
  SELECT a.attrelid::int AS object_id, nombre_t(a.attname)::citext AS name, a.attnum::int AS column_id, tipo_sql(a.atttypid) AS system_type_id,
    tipo_sql(a.atttypid) AS user_type_id,
    (CASE WHEN a.atttypid = 'numeric'::regtype THEN 9 WHEN a.atttypid IN ('varchar'::regtype,'bpchar'::regtype) AND a.atttypmod > 0 THEN (a.atttypmod - 4) * 2
      WHEN a.attlen > 0 THEN a.attlen ELSE -1 END)::smallint AS max_length,
    (CASE WHEN a.atttypid = 'numeric'::regtype AND a.atttypmod > 0 THEN ((a.atttypmod - 4) >> 16) & 65535
      WHEN a.atttypid = 'int4'::regtype THEN 10 WHEN a.atttypid = 'int8'::regtype THEN 19 ELSE 0 END)::smallint AS precision,
    (CASE WHEN a.atttypid = 'numeric'::regtype AND a.atttypmod > 0 THEN (a.atttypmod - 4) & 65535 ELSE 0 END)::smallint AS scale,
    NOT a.attnotnull AS is_nullable, a.attidentity <> '' AS is_identity, a.attgenerated <> '' AS is_computed,
    coalesce((SELECT d.oid::int FROM pg_attrdef d WHERE d.adrelid = a.attrelid AND d.adnum = a.attnum), 0) AS default_object_id,
    NULL::text AS collation_name
  FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid
  WHERE a.attnum > 0 AND NOT a.attisdropped AND c.relnamespace IN ('public'::regnamespace) AND c.relkind IN ('r','v','p');
CREATE OR REPLACE VIEW sys.default_constraints AS
  SELECT d.oid::int AS object_id, coalesce((SELECT x.nombre::text FROM _tsql_defaults x WHERE x.tabla = c.relname AND x.columna = a.attname),
      'DF__' || nombre_t(c.relname) || '__' || nombre_t(a.attname))::citext AS name,
    d.adrelid::int AS parent_object_id, d.adnum::int AS parent_column_id, '(' || pg_get_expr(d.adbin, d.adrelid) || ')' AS definition,
    'D'::text AS type, 1 AS schema_id
  FROM pg_attrdef d JOIN pg_class c ON c.oid = d.adrelid JOIN pg_attribute a ON a.attrelid = d.adrelid AND a.attnum = d.adnum
  WHERE c.relnamespace = 'public'::regnamespace;
CREATE OR REPLACE VIEW sys.indexes AS
  SELECT i.indrelid::int AS object_id, nombre_t(x.relname)::citext AS name,
    (CASE WHEN i.indisprimary THEN 1 ELSE row_number() OVER (PARTITION BY i.indrelid ORDER BY i.indexrelid) + 1 END)::int AS index_id,
    CASE WHEN i.indisprimary THEN 1 ELSE 2 END AS type, CASE WHEN i.indisprimary THEN 'CLUSTERED' ELSE 'NONCLUSTERED' END::text AS type_desc,
    i.indisunique AS is_unique, i.indisprimary AS is_primary_key,
    EXISTS (SELECT 1 FROM pg_constraint k WHERE k.conindid = i.indexrelid AND k.contype = 'u') AS is_unique_constraint,
    i.indpred IS NOT NULL AS has_filter, false AS is_hypothetical, 0 AS fill_factor, false AS ignore_dup_key, true AS allow_row_locks, true AS allow_page_locks, false AS is_padded, pg_get_expr(i.indpred, i.indrelid) AS filter_definition, false AS is_disabled
  FROM pg_index i JOIN pg_class x ON x.oid = i.indexrelid JOIN pg_class t ON t.oid = i.indrelid WHERE t.relnamespace = 'public'::regnamespace;
CREATE OR REPLACE VIEW sys.index_columns AS
  SELECT ix.object_id, ix.index_id, k.n::int AS index_column_id, k.attnum::int AS column_id,
    (CASE WHEN k.n <= i.indnkeyatts THEN k.n ELSE 0 END)::int AS key_ordinal,
    (k.n > i.indnkeyatts) AS is_included_column, ((i.indoption[k.n - 1] & 1) = 1) AS is_descending_key
  FROM pg_index i JOIN pg_class x ON x.oid = i.indexrelid
  JOIN sys.indexes ix ON ix.object_id = i.indrelid::int AND ix.name = nombre_t(x.relname)
  CROSS JOIN LATERAL unnest(i.indkey::int2[]) WITH ORDINALITY AS k(attnum, n);
CREATE OR REPLACE VIEW sys.foreign_keys AS
  SELECT k.oid::int AS object_id, nombre_t(k.conname)::citext AS name, k.conrelid::int AS parent_object_id, k.confrelid::int AS referenced_object_id,
    'F'::text AS type, 1 AS schema_id
  FROM pg_constraint k WHERE k.contype = 'f' AND k.connamespace = 'public'::regnamespace;
CREATE OR REPLACE VIEW sys.foreign_key_columns AS
  SELECT k.oid::int AS constraint_object_id, n.i::int AS constraint_column_id, k.conrelid::int AS parent_object_id, k.conkey[n.i]::int AS parent_column_id,
    k.confrelid::int AS referenced_object_id, k.confkey[n.i]::int AS referenced_column_id
  FROM pg_constraint k CROSS JOIN LATERAL generate_subscripts(k.conkey, 1) AS n(i) WHERE k.contype = 'f' AND k.connamespace = 'public'::regnamespace;
CREATE OR REPLACE VIEW sys.check_constraints AS
  SELECT k.oid::int AS object_id, nombre_t(k.conname)::citext AS name, k.conrelid::int AS parent_object_id, pg_get_constraintdef(k.oid) AS definition
  FROM pg_constraint k WHERE k.contype = 'c' AND k.connamespace = 'public'::regnamespace;
CREATE OR REPLACE VIEW sys.key_constraints AS
  SELECT k.oid::int AS object_id, nombre_t(k.conname)::citext AS name, k.conrelid::int AS parent_object_id, CASE k.contype WHEN 'p' THEN 'PK' ELSE 'UQ' END AS type
  FROM pg_constraint k WHERE k.contype IN ('p','u') AND k.connamespace = 'public'::regnamespace;
CREATE OR REPLACE VIEW sys.triggers AS SELECT 0 AS object_id, ''::citext AS name, 0 AS parent_id, false AS is_disabled WHERE false;
CREATE OR REPLACE VIEW sys.trigger_events AS SELECT 0 AS object_id, ''::citext AS type_desc WHERE false;
CREATE OR REPLACE VIEW sys.databases AS
  SELECT (row_number() OVER (ORDER BY oid))::int AS database_id, datname::citext AS name, 'ONLINE'::text AS state_desc, 0 AS state,
    'SIMPLE'::text AS recovery_model_desc, localtimestamp AS create_date
  FROM pg_database WHERE datname NOT IN ('template0','template1','postgres');
CREATE OR REPLACE FUNCTION db_id(n text DEFAULT NULL) RETURNS int LANGUAGE sql STABLE AS
  'SELECT database_id FROM sys.databases WHERE name = coalesce(n, current_database())';
CREATE OR REPLACE VIEW sys.database_files AS
  SELECT 1 AS file_id, current_database()::citext AS name, 0 AS type, 'ROWS'::text AS type_desc,
    current_setting('data_directory') || '/base/' || d.oid AS physical_name, (pg_database_size(d.oid) / 8192)::int AS size, -1 AS max_size, 'ONLINE'::text AS state_desc
  FROM pg_database d WHERE d.datname = current_database()
  UNION ALL SELECT 2, (current_database() || '_log')::citext, 1, 'LOG', current_setting('data_directory') || '/pg_wal',
    (SELECT (coalesce(sum(size), 0) / 8192)::int FROM pg_ls_waldir()), -1, 'ONLINE';
CREATE OR REPLACE VIEW sys.master_files AS
  SELECT x.database_id, 1 AS file_id, x.name, 0 AS type, 'ROWS'::text AS type_desc,
    current_setting('data_directory') || '/base/' || d.oid AS physical_name, (pg_database_size(d.oid) / 8192)::int AS size, 'ONLINE'::text AS state_desc
  FROM sys.databases x JOIN pg_database d ON d.datname = x.name::text
  UNION ALL SELECT x.database_id, 2, (x.name || '_log')::citext, 1, 'LOG', current_setting('data_directory') || '/pg_wal',
    (SELECT (coalesce(sum(size), 0) / 8192)::int FROM pg_ls_waldir()), 'ONLINE' FROM sys.databases x;
-- family: one per database creation (name and PostgreSQL oid), as BACKUP writes it in its header
CREATE OR REPLACE VIEW sys.database_recovery_status AS SELECT x.database_id, md5(d.oid::text || ':' || d.datname)::uuid AS database_guid,
  md5(d.datname || ':' || d.oid::text)::uuid AS family_guid, NULL::numeric AS last_log_backup_lsn FROM sys.databases x JOIN pg_database d ON d.datname = x.name::text;
CREATE OR REPLACE VIEW sys.dm_exec_sessions AS SELECT pid AS session_id, usename::text AS login_name, coalesce(client_hostname, '')::text AS host_name, application_name::text AS program_name, pid AS host_process_id, state::text AS status, 1 AS database_id, backend_start::timestamp AS login_time, state_change::timestamp AS last_request_end_time, true AS is_user_process FROM pg_stat_activity WHERE backend_type = 'client backend';
-- requests: the PostgreSQL backends at work (background processes always, client sessions while running); pg_dump is a BACKUP
CREATE OR REPLACE VIEW sys.dm_exec_requests AS
  SELECT a.pid AS session_id,
    (CASE WHEN a.application_name = 'pg_dump' THEN 'BACKUP DATABASE' WHEN a.backend_type <> 'client backend' THEN upper(a.backend_type)
      ELSE upper(coalesce(substring(ltrim(a.query) FROM '^[A-Za-z]+'), 'AWAITING COMMAND')) END)::text AS command,
    (CASE WHEN a.backend_type <> 'client backend' THEN 'background' WHEN a.wait_event_type = 'Lock' THEN 'suspended' ELSE 'running' END)::text AS status,
    a.wait_event::text AS wait_type, (CASE WHEN a.wait_event IS NULL THEN 0 ELSE extract(epoch FROM clock_timestamp() - a.state_change) * 1000 END)::int AS wait_time,
    coalesce((pg_blocking_pids(a.pid))[1], 0) AS blocking_session_id,
    coalesce(extract(epoch FROM clock_timestamp() - coalesce(a.query_start, a.backend_start)) * 1000, 0)::int AS total_elapsed_time,
    0 AS cpu_time, 0::bigint AS logical_reads, 0::bigint AS reads, 0::bigint AS writes, NULL::bytea AS sql_handle, 0 AS percent_complete,
    coalesce((SELECT x.database_id FROM sys.databases x WHERE x.name = a.datname::text), 0) AS database_id,
    coalesce(a.query_start, a.backend_start)::timestamp AS start_time
  FROM pg_stat_activity a WHERE a.backend_type <> 'client backend' OR a.state = 'active' OR a.application_name = 'pg_dump';
CREATE OR REPLACE FUNCTION sys.dm_exec_sql_text(h bytea) RETURNS TABLE(text text, dbid int, objectid int) LANGUAGE sql AS 'SELECT NULL::text, NULL::int, NULL::int WHERE false';
-- the service is this stand-in: its process, the account it runs under (the one that writes backup files)
CREATE OR REPLACE VIEW sys.dm_server_services AS SELECT 'SQL Server (MSSQLSERVER)'::text AS servicename, 'Automatic'::text AS startup_type_desc,
  'Running'::text AS status_desc, " + Environment.ProcessId + @" AS process_id, " + Traductor.Literal(Environment.UserName) + @"::text AS service_account,
  " + Traductor.Literal(Environment.ProcessPath ?? "") + @"::text AS filename;
CREATE OR REPLACE VIEW sys.crypt_properties AS SELECT 0 AS major_id, 0 AS class WHERE false;
";
}
