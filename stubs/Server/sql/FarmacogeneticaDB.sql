-- FarmacogeneticaDB.db: sample data for the server stand-in
CREATE TABLE TIPOBIOMARCADOR (IdTipo INTEGER PRIMARY KEY, DesTipo TEXT);
INSERT INTO TIPOBIOMARCADOR VALUES (1,'Enzima metabolizadora'),(2,'Transportador'),(3,'Deficiencia enzimática');
CREATE TABLE Biomarcadores (IdBiomarcador INTEGER PRIMARY KEY, Biomarcador TEXT, IdTipo INTEGER);
INSERT INTO Biomarcadores VALUES (1,'CYP2C9',1),(2,'CYP2C8',1),(3,'G6PD',3),(4,'UGT1A1',1),(5,'ABCB1',2);
CREATE TABLE BiomarcadoresPA (IdPA INTEGER, IdBiomarcador INTEGER, ObservacionesBio TEXT, PRIMARY KEY (IdPA, IdBiomarcador));
INSERT INTO BiomarcadoresPA VALUES
(1,1,'El ibuprofeno se elimina sobre todo por CYP2C9; las variantes de función reducida aumentan su exposición.  '),
(1,2,'El CYP2C8 contribuye al metabolismo del enantiómero R; su efecto clínico es menor.'),
(2,3,'En pacientes con déficit de G6PD se han descrito casos aislados de hemólisis con dosis altas.'),
(2,4,NULL);
CREATE TABLE EFECTOFARMACOLOGICO (IdEfecto INTEGER PRIMARY KEY, DesEfecto TEXT);
INSERT INTO EFECTOFARMACOLOGICO VALUES (1,'Aumento de la exposición al fármaco'),(2,'Aumento moderado de la exposición'),(3,'Riesgo de hemólisis'),(4,'Disminución de la glucuronidación');
CREATE TABLE FENOTIPO (IdFenotipo INTEGER PRIMARY KEY, DesFenotipo TEXT);
INSERT INTO FENOTIPO VALUES (1,'Metabolizador lento'),(2,'Metabolizador intermedio'),(3,'Actividad deficiente'),(4,'Actividad reducida');
CREATE TABLE GruposPolimorfismos (IdGrupo INTEGER PRIMARY KEY, IdPA INTEGER, IdBiomarcador INTEGER, IdEfecto INTEGER, IdFenotipo INTEGER, Observaciones TEXT);
INSERT INTO GruposPolimorfismos VALUES
(1,1,1,1,1,'Vida media prolongada y mayor riesgo de hemorragia digestiva.'),
(2,1,1,2,2,'Exposición algo mayor sin relevancia clínica demostrada.'),
(3,1,2,2,1,NULL),
(4,2,3,3,3,'Riesgo bajo a dosis terapéuticas.'),
(5,2,4,4,4,'Mayor proporción de metabolismo por vías oxidativas.');
CREATE TABLE Polimorfismos (IdPolimorfismo INTEGER PRIMARY KEY, Polimorfismo TEXT);
INSERT INTO Polimorfismos VALUES (1,'CYP2C9*2/*3'),(2,'CYP2C9*3/*3'),(3,'CYP2C9*1/*3'),(4,'CYP2C9*2/*2'),(5,'CYP2C8*3/*3'),(6,'G6PD A-'),(7,'G6PD Mediterránea'),(8,'UGT1A1*28/*28');
CREATE TABLE PolimorfismosGrupos (IdGrupo INTEGER, IdPolimorfismo INTEGER, PRIMARY KEY (IdGrupo, IdPolimorfismo));
INSERT INTO PolimorfismosGrupos VALUES (1,1),(1,2),(2,3),(2,4),(3,5),(4,6),(4,7),(5,8);
CREATE TABLE RECOMENDACIONTERAPEUTICA (IdRecomendacion INTEGER PRIMARY KEY, DesRecomendacion TEXT);
INSERT INTO RECOMENDACIONTERAPEUTICA VALUES
(1,'Iniciar con la dosis más baja recomendada y ajustar con precaución.  '),
(2,'Valorar un analgésico alternativo que no se metabolice por CYP2C9.'),
(3,'Usar la dosis habitual.'),
(4,'Vigilar la aparición de signos de hemólisis.'),
(5,'No se requiere ajuste de dosis.');
CREATE TABLE RecomendacionesGrupos (IdGrupo INTEGER, IdRecomendacion INTEGER, PRIMARY KEY (IdGrupo, IdRecomendacion));
INSERT INTO RecomendacionesGrupos VALUES (1,1),(1,2),(2,3),(3,3),(4,4),(5,5);
