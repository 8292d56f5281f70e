-- MultimediaDB.db: sample data for the server stand-in
CREATE TABLE TIPODOCU (CODTIPO INTEGER PRIMARY KEY, DESCRIPC TEXT, ORDEN INTEGER);
INSERT INTO TIPODOCU VALUES (1,'Ficha técnica             ',1),(2,'Prospecto                 ',2),(49,'Imagen forma farmacéutica ',3),(60,'Vídeos                    ',4),(15,'Alertas de seguridad      ',5),(30,'Notas informativas        ',6),(64,'Alertas de calidad        ',7),(5,'Documentación adicional   ',8);
CREATE TABLE MULTIMEDIA (CODMULT INTEGER PRIMARY KEY, CODTIPO INTEGER, TITULO TEXT, FECCREACION TEXT, UBIC_FISICA TEXT);
INSERT INTO MULTIMEDIA VALUES
(7001,1,'Ficha técnica de IBUPROFENO CINFA 600 mg','20240601','\AEMPS\fichas\63451_FT.pdf'),
(7002,1,'Ficha técnica de IBUPROFENO CINFA 600 mg (versión 2020)','20200310','\AEMPS\fichas\63451_FT_2020.pdf'),
(7003,2,'Prospecto de IBUPROFENO CINFA 600 mg','20240601','\AEMPS\prospectos\63451_P.pdf'),
(7004,49,'Imagen de la forma farmacéutica','20230115','\Datacom\imagenes\formas\6543210.jpg'),
(7005,60,'Vídeo: cómo tomar correctamente los antiinflamatorios','20250210','https://app.example/videos/aine_uso.mp4'),
(7006,60,'Vídeo: ibuprofeno, dosis y precauciones','20240920','https://app.example/videos/ibuprofeno.mp4'),
(7007,5,'Guía de uso de AINE en pacientes de riesgo','20231005','\Datacom\guias\aine_riesgo.pdf'),
(7008,5,'Comprimidos recubiertos: cómo tomarlos','20220101','\Datacom\formas\recubiertos.pdf'),
(7009,5,'Medicamentos y conducción de vehículos','20210615','\Datacom\guias\conduccion.pdf'),
(7010,64,'Alerta de calidad R 05/2025','20250115','https://app.example/AEMPS/alertas/R_05_2025.pdf'),
(7011,5,'Antiinflamatorios no esteroideos: información para el paciente','20221110','\Datacom\guias\aine_paciente.pdf'),
(7012,5,'Abordaje del dolor leve y moderado','20230420','\Datacom\guias\dolor.pdf'),
(7013,30,'Nota informativa: riesgo cardiovascular de dosis altas de ibuprofeno','20250314','https://app.example/AEMPS/notas/NI_2025_03.pdf'),
(7014,15,'Alerta de seguridad: reacciones cutáneas graves con AINE','20240710','\AEMPS\seguridad\AS_2024_07.pdf'),
(7015,15,'Alerta de seguridad: paracetamol y hepatotoxicidad','20231122','\AEMPS\seguridad\AS_2023_11.pdf'),
(7016,30,'Nota informativa: uso de analgésicos en la gripe','20241203','https://app.example/AEMPS/notas/NI_2024_12.pdf'),
(7017,64,'Alerta de calidad R 22/2024','20241120','https://app.example/AEMPS/alertas/R_22_2024.pdf'),
(7018,30,'Nota informativa: inhibidores de la fosfodiesterasa 5','20260915','https://app.example/AEMPS/notas/NI_2026_09.pdf'),
(7019,60,'Vídeo: paracetamol, dosis máximas','20250520','https://app.example/videos/paracetamol.mp4'),
(7020,60,'Vídeo: combinaciones de analgésicos','20260105','https://app.example/videos/combinaciones.mp4'),
(7021,1,'Ficha técnica de IBUPROFENO NORMON 400 mg','20230302','\AEMPS\fichas\64322_FT.pdf'),
(7022,2,'Prospecto de IBUPROFENO NORMON 400 mg','20230302','\AEMPS\prospectos\64322_P.pdf'),
(7023,49,'Imagen de la forma farmacéutica','20220909','\Datacom\imagenes\formas\7001112.jpg'),
(7024,5,'Paracetamol: información para el paciente','20221201','\Datacom\guias\paracetamol.pdf'),
(7025,5,'Fiebre en adultos: cuándo consultar','20240111','\Datacom\guias\fiebre.pdf'),
(7026,5,'Analgésicos: uso responsable','20240305','\Datacom\guias\analgesicos.pdf'),
(7027,60,'Vídeo: disfunción eréctil, tratamiento','20230830','https://app.example/videos/disfuncion.mp4');
CREATE TABLE ESPEMULT (CODMULT INTEGER, ESPEUNIC INTEGER);
INSERT INTO ESPEMULT VALUES (7001,101),(7002,101),(7003,101),(7004,101),(7005,101),(7006,101),(7013,101),(7021,102),(7022,102),(7023,103);
CREATE TABLE MULTFFAR (CODMULT INTEGER, FFARCOD INTEGER);
INSERT INTO MULTFFAR VALUES (7008,1),(7008,2);
CREATE TABLE MULTGTATC (CODMULT INTEGER, GTEATCCOD TEXT);
INSERT INTO MULTGTATC VALUES (7007,'M01A'),(7024,'N02BE'),(7020,'M01AE51'),(7027,'G04BE');
CREATE TABLE PRINMULT (CODMULT INTEGER, CODACT INTEGER);
INSERT INTO PRINMULT VALUES (7005,1),(7013,1),(7014,1),(7015,2),(7019,2),(7018,3),(7027,3);
CREATE TABLE MULTMENSADVER (CODMULT INTEGER, CODMENS INTEGER);
INSERT INTO MULTMENSADVER VALUES (7009,410),(7009,415);
CREATE TABLE MULTALERT (CODMULT INTEGER, IDALERTA INTEGER);
INSERT INTO MULTALERT VALUES (7010,1),(7017,2);
CREATE TABLE MULTACTFARM (CODMULT INTEGER, ACTCOD INTEGER);
INSERT INTO MULTACTFARM VALUES (7011,201),(7026,202);
CREATE TABLE MULTPATO (CODMULT INTEGER, CODIGOEN INTEGER);
INSERT INTO MULTPATO VALUES (7012,301),(7025,302),(7027,306);
