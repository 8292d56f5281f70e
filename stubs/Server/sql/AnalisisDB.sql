-- AnalisisDB.db: sample data for the server stand-in
CREATE TABLE LUGANA (LUGANA INTEGER PRIMARY KEY, NOMBRE TEXT);
INSERT INTO LUGANA VALUES (1,'Sangre'),(2,'Suero'),(3,'Plasma'),(4,'Orina');
CREATE TABLE Analisis (IdAnalisis INTEGER PRIMARY KEY, Analisis TEXT, IdLugar INTEGER);
INSERT INTO Analisis VALUES (401,'Glucosa en sangre',1),(402,'Transaminasas',2),(403,'Potasio ( suero )',2),(404,'Tiempo de protrombina - INR',3),(405,'Proteínas en orina',NULL);
CREATE TABLE RelacionesAnalisis (IdRelacion INTEGER PRIMARY KEY, Relacion TEXT);
INSERT INTO RelacionesAnalisis VALUES (1,'Aumento (efecto biológico)'),(2,'Disminución (interferencia analítica)'),(3,'Falso positivo');
CREATE TABLE AnalisisPact (IdPA INTEGER, IdAnalisis INTEGER, IdRelacion INTEGER, PRIMARY KEY (IdPA, IdAnalisis));
INSERT INTO AnalisisPact VALUES (1,401,1),(1,403,1),(2,402,1),(2,401,2),(2,405,3),(7,404,1);
CREATE TABLE TextosAnalisis (IdTexto INTEGER PRIMARY KEY, Texto TEXT);
INSERT INTO TextosAnalisis VALUES
(1,'Puede elevar ligeramente la glucemia en tratamientos prolongados a dosis altas.'),
(2,'Riesgo de hiperpotasemia, sobre todo en pacientes con insuficiencia renal o tratados con IECA.'),
(3,'A dosis altas o en tratamientos prolongados puede elevar ALT y AST por daño hepático.'),
(4,'Interfiere con los métodos de glucosa oxidasa-peroxidasa y da valores falsamente bajos.');
CREATE TABLE TextosAnalisisPact (IdAnalisis INTEGER, IdPA INTEGER, IdTexto INTEGER, PRIMARY KEY (IdAnalisis, IdPA));
INSERT INTO TextosAnalisisPact VALUES (401,1,1),(403,1,2),(402,2,3),(401,2,4);
