-- Stand-in for SQL Server: the T-SQL built-ins that the product's given SQL uses and PostgreSQL
-- lacks, created in schema dbo (which the connection's search path includes). Idempotent.
SET client_min_messages = warning;
CREATE SCHEMA IF NOT EXISTS dbo;

-- LEN ignores trailing blanks, as in T-SQL.
CREATE OR REPLACE FUNCTION dbo.len(value text) RETURNS integer
    LANGUAGE sql IMMUTABLE AS $$ SELECT length(rtrim(value)) $$;

CREATE OR REPLACE FUNCTION dbo.isnull(value anyelement, replacement anyelement) RETURNS anyelement
    LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce(value, replacement) $$;

-- String concatenation with +; NULL in either operand gives NULL, as in T-SQL.
CREATE OR REPLACE FUNCTION dbo.tsql_concat(lhs text, rhs text) RETURNS text
    LANGUAGE sql IMMUTABLE AS $$ SELECT lhs || rhs $$;

DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_operator o JOIN pg_namespace n ON n.oid = o.oprnamespace
                   WHERE n.nspname = 'dbo' AND o.oprname = '+') THEN
        CREATE OPERATOR dbo.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = dbo.tsql_concat);
    END IF;
    IF NOT EXISTS (SELECT 1 FROM pg_type t JOIN pg_namespace n ON n.oid = t.typnamespace
                   WHERE n.nspname = 'dbo' AND t.typname = 'nvarchar') THEN
        CREATE DOMAIN dbo.nvarchar AS varchar;
    END IF;
END $$;
