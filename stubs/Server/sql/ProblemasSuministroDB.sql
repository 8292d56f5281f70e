-- ProblemasSuministroDB.db: sample data for the server stand-in
CREATE TABLE ProblemasSuministro (Id INTEGER PRIMARY KEY, ESPEUNIC INTEGER, ACTIVO TEXT, FECHA_INI TEXT, FECHA_FIN TEXT, OBSERVAC TEXT);
INSERT INTO ProblemasSuministro VALUES
(1,101,'S','2026-10-05',NULL,'Suministro irregular por aumento de la demanda.' || char(10) || 'Se prevé la normalización en enero de 2027.'),
(2,101,'N','2025-02-10','2025-04-30','Problema resuelto. "Existen alternativas" con el mismo principio activo y dosis.'),
(3,103,'S','2026-11-20','2027-02-28','Falta de principio activo en el fabricante.' || char(13) || char(10) || char(13) || char(10) || 'Existen otras presentaciones de paracetamol 1 g.'),
(4,105,'N','2024-03-01','2024-05-15','Problema resuelto.'),
(5,104,'S','2026-12-01',NULL,NULL);
CREATE TABLE MULTIMEDIAPS (CODMULT INTEGER PRIMARY KEY, CODTIPO INTEGER, TITULO TEXT, FECCREACION TEXT, UBIC_FISICA TEXT);
INSERT INTO MULTIMEDIAPS VALUES
(8101,70,'Nota sobre el problema de suministro de ibuprofeno 600 mg','20261005','https://app.example/AEMPS/suministro/ps_101_2026.pdf'),
(8102,70,'Alternativas terapéuticas disponibles','20261006','https://app.example/Datacom/suministro/alternativas_101.pdf'),
(8103,70,'Nota sobre el problema de suministro de paracetamol 1 g','20261120','https://app.example/AEMPS/suministro/ps_103_2026.pdf');
CREATE TABLE ESPEMULTPS (CODMULT INTEGER, ESPEUNIC INTEGER);
INSERT INTO ESPEMULTPS VALUES (8101,101),(8102,101),(8103,103);
