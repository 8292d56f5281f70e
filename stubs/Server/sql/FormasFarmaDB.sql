-- FormasFarmaDB.db: sample data for the server stand-in
CREATE TABLE FormasFarma (Id INTEGER PRIMARY KEY, FormaFarmaceutica TEXT, IdVia INTEGER, Via TEXT, Tipo TEXT, TipoIdentificacion TEXT);
INSERT INTO FormasFarma VALUES (1,'COMPRIMIDO RECUBIERTO CON PELICULA',1,'ORAL','SOLIDA','CO'),(2,'COMPRIMIDO',1,'ORAL','SOLIDA','CO'),(3,'SOLUCION ORAL',1,'ORAL','LIQUIDA','JA'),(4,'GEL',2,'CUTANEA','SEMISOLIDA',NULL);
