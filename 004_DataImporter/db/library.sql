-- Library database, version 1.8: the tables and columns that the DataImporter reads and writes.
-- Create a library: sqlite3 library.db < library.sql
-- tblobjects has one title_xx column per language that rule files fill (title_de, title_en).
CREATE TABLE version (version TEXT NOT NULL);
INSERT INTO version (version) VALUES ('1.8');

CREATE TABLE tblobjects (
  objID INTEGER PRIMARY KEY,
  name TEXT NOT NULL,
  path TEXT,
  objType INTEGER,
  image TEXT,
  status INTEGER,
  info TEXT,
  title_de TEXT,
  title_en TEXT,
  srcParamValues TEXT,
  srcDimValues TEXT,
  srcValues TEXT
);

CREATE TABLE tblparamvalues (objID INTEGER NOT NULL, name TEXT NOT NULL, value TEXT, PRIMARY KEY (objID, name));
CREATE TABLE tbldimvalues (objID INTEGER NOT NULL, name TEXT NOT NULL, value TEXT, PRIMARY KEY (objID, name));
