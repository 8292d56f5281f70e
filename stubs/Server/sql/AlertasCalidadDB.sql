-- AlertasCalidadDB.db: sample data for the server stand-in
CREATE TABLE TIPOALERTA (CODTIPO INTEGER PRIMARY KEY, DESTIPO TEXT);
INSERT INTO TIPOALERTA VALUES (1,'Defecto de calidad clase 1'),(2,'Defecto de calidad clase 2'),(3,'Defecto de calidad clase 3');
CREATE TABLE ALERTASFARMA (IDALERTA INTEGER PRIMARY KEY, NALERTA TEXT, AMPLIALERTA TEXT, FECALERTA TEXT, DESALERTA TEXT, OBSERVACIONES TEXT, CODTIPO INTEGER);
INSERT INTO ALERTASFARMA VALUES
(1,'R 05/2025','','20250115','Retirada de lotes de IBUPROFENO CINFA 600 mg por defecto en el recubrimiento de los comprimidos.','Devolver las unidades afectadas al laboratorio a través de los canales habituales.',2),
(2,'R 22/2024','B','20241120','Retirada de un lote por resultado fuera de especificaciones en el ensayo de disolución.','Ampliación de la alerta R 22/2024 a un nuevo lote.',3),
(3,'R 09/2026',NULL,'20260910','Retirada preventiva de todos los lotes de PARACETAMOL KERN PHARMA 1 g COMPRIMIDOS.','Afecta a todas las unidades distribuidas.',1),
(4,'R 02/2023',NULL,'20230301','Retirada de un lote de SILDENAFILO PFIZER 50 mg por error en el etiquetado.',NULL,3);
CREATE TABLE ESPEALERTA (IDALERTA INTEGER, ESPEUNIC INTEGER, TODOS INTEGER);
INSERT INTO ESPEALERTA VALUES (1,101,0),(1,102,0),(2,101,0),(3,103,1),(4,105,0);
CREATE TABLE LOTESALERTA (IDALERTA INTEGER, ESPEUNIC INTEGER, NLOTE TEXT, FECHA TEXT);
INSERT INTO LOTESALERTA VALUES (1,101,'L24A015','20281130'),(1,101,'L24A016','20260630'),(1,102,'N23455','20240101'),(2,101,'A7788','20250531'),(4,105,'P1122','20241231');
CREATE TABLE TIPODOCU (CODTIPO INTEGER PRIMARY KEY, DESCRIPC TEXT, ORDEN INTEGER);
INSERT INTO TIPODOCU VALUES (64,'Alertas de calidad        ',1),(30,'Notas informativas        ',2),(5,'Documentación adicional   ',3);
CREATE TABLE MULTIMEDIAALERT (CODMULT INTEGER PRIMARY KEY, CODTIPO INTEGER, TITULO TEXT, FECCREACION TEXT, UBIC_FISICA TEXT);
INSERT INTO MULTIMEDIAALERT VALUES
(8001,64,'Comunicación de la alerta R 05/2025','20250115','https://app.example/AEMPS/alertas/R_05_2025.pdf'),
(8002,5,'Relación de lotes afectados por la alerta R 05/2025','20250116','https://app.example/AEMPS/alertas/R_05_2025_lotes.pdf'),
(8003,30,'Nota para profesionales sobre la retirada de lotes de ibuprofeno','20250120','\AEMPS\alertas\nota_ibuprofeno_2025.pdf'),
(8004,5,'Instrucciones de devolución de unidades','20250118','\Datacom\alertas\devolucion_unidades.pdf'),
(8005,64,'Comunicación de la alerta R 09/2026','20260910','https://app.example/AEMPS/alertas/R_09_2026.pdf');
CREATE TABLE MULTALERT (CODMULT INTEGER, IDALERTA INTEGER);
INSERT INTO MULTALERT VALUES (8001,1),(8002,1),(8005,3);
CREATE TABLE ESPEMULTALERT (CODMULT INTEGER, ESPEUNIC INTEGER);
INSERT INTO ESPEMULTALERT VALUES (8003,101),(8004,101),(8001,101),(8005,103);
