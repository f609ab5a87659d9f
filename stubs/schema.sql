-- Part of the SQL Server stand-in (see TdsStandIn/Program.cs): the MIS database "polyclinic_2010"
-- on PostgreSQL. Each stored procedure the code calls is a function of the same name; a procedure
-- with several result sets returns a cursor for each; OUT parameters named as the call's output
-- parameters fill those. smallint columns reach the client as tinyint.

CREATE SCHEMA sys;
CREATE VIEW sys.tables AS
    SELECT table_name AS name FROM information_schema.tables WHERE table_schema = 'public';

CREATE TABLE database_version (version text NOT NULL);
INSERT INTO database_version VALUES ('1.0.0');

CREATE FUNCTION usp_GetDatabaseVersion() RETURNS TABLE ("Version" text)
    LANGUAGE sql AS $$ SELECT version FROM database_version LIMIT 1 $$;
