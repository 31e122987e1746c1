-- Stand-in for SQL Server's own LEN, STUFF and string +, which WyglClass's SQL uses, on PostgreSQL.
CREATE FUNCTION len(value anyelement) RETURNS integer
    LANGUAGE sql IMMUTABLE AS $$ SELECT length(rtrim(value::text)) $$;

CREATE FUNCTION stuff(value text, start integer, count integer, replacement text) RETURNS text
    LANGUAGE sql IMMUTABLE AS $$ SELECT overlay(value PLACING replacement FROM start FOR count) $$;

CREATE FUNCTION tsql_concat(a text, b text) RETURNS text
    LANGUAGE sql IMMUTABLE AS $$ SELECT a || b $$;

CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = tsql_concat);
