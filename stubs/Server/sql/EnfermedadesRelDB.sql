-- EnfermedadesRelDB.db: sample data for the server stand-in
CREATE TABLE Indicado (IdEnfermedad INTEGER, IdTexto INTEGER, PRIMARY KEY (IdEnfermedad, IdTexto));
INSERT INTO Indicado VALUES (301,3001),(302,3001),(307,3006),(301,3002),(302,3002),(301,3003),(302,3003),(306,3004),(301,3011),(302,3011),(301,3012),(302,3012),(306,3013);
CREATE TABLE Contraindicado (IdEnfermedad INTEGER, IdTexto INTEGER, PRIMARY KEY (IdEnfermedad, IdTexto));
INSERT INTO Contraindicado VALUES (303,13001),(303,13011);
CREATE TABLE Precaucion (IdEnfermedad INTEGER, IdTexto INTEGER, PRIMARY KEY (IdEnfermedad, IdTexto));
INSERT INTO Precaucion VALUES (304,14001),(304,14011);
CREATE TABLE RAdversa (IdEnfermedad INTEGER, IdTexto INTEGER, PRIMARY KEY (IdEnfermedad, IdTexto));
INSERT INTO RAdversa VALUES (305,7001),(305,7002),(307,7005),(305,7011),(305,7012),(307,7013);
