-- TablasAuxDB.db: sample data for the server stand-in
CREATE TABLE EstadosAuto (IdEstado INTEGER PRIMARY KEY, Descripcion TEXT);
INSERT INTO EstadosAuto VALUES (0,'Comercializado'),(1,'Autorizado'),(2,'Suspendido'),(3,'Revocado'),(4,'Anulado');
CREATE TABLE EstadosNom (CodEstado TEXT PRIMARY KEY, Descripcion TEXT);
INSERT INTO EstadosNom VALUES ('A','Alta en el Nomenclátor'),('B','Baja en el Nomenclátor'),('S','Suspendido temporalmente en el Nomenclátor');
CREATE TABLE ConjuntosRef (Codigo TEXT PRIMARY KEY, Nombre TEXT);
INSERT INTO ConjuntosRef VALUES ('C0101','IBUPROFENO 600 MG COMPRIMIDOS ORALES'),('C0102','IBUPROFENO 400 MG COMPRIMIDOS ORALES'),('C0103','PARACETAMOL 1 G COMPRIMIDOS ORALES');
