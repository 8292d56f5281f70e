-- HistoricoDB.db: sample data for the server stand-in
CREATE TABLE Historico (CODTIPO INTEGER PRIMARY KEY, DESCRIPCION TEXT);
INSERT INTO Historico VALUES (1,'Alta'),(2,'Cambio de precio'),(3,'Cambio de laboratorio'),(4,'Cambio de nombre'),(5,'Cambio de estado'),(6,'Nueva información de seguridad'),(7,'Actualización de textos');
CREATE TABLE HistoricoEspeci (IdHistoricoEspeci INTEGER PRIMARY KEY, IdHistorico INTEGER, IdMed INTEGER, Fecha TEXT, Observaciones TEXT);
INSERT INTO HistoricoEspeci VALUES
(1,2,101,'2024-06-01','Revisión anual de precios de referencia.  '),
(2,4,101,'2024-06-01','Se añade el formato a la denominación.'),
(3,3,101,'2025-01-15','Cambio de titular de la autorización.'),
(4,5,101,'2025-01-15','Vuelve a comercializado tras suspensión temporal.'),
(5,2,102,'2024-06-01','Revisión anual de precios de referencia.'),
(6,1,105,'2023-03-01',NULL);
CREATE TABLE CambiosPrecio (IdHistoricoEspeci INTEGER PRIMARY KEY, PreAnterior REAL);
INSERT INTO CambiosPrecio VALUES (1,2.75),(5,2.10);
CREATE TABLE CambiosNombre (IdHistoricoEspeci INTEGER PRIMARY KEY, NomAnterior TEXT);
INSERT INTO CambiosNombre VALUES (2,'IBUPROFENO CINFA 600 mg COMPRIMIDOS EFG  ');
CREATE TABLE CambiosLaboratorio (IdHistoricoEspeci INTEGER PRIMARY KEY, LabAnterior TEXT);
INSERT INTO CambiosLaboratorio VALUES (3,'LABORATORIOS CINFA, S.A.');
CREATE TABLE HistoricoPA (IdHistoricoPA INTEGER PRIMARY KEY, IdHistorico INTEGER, IdPA INTEGER, Fecha TEXT, Observaciones TEXT);
INSERT INTO HistoricoPA VALUES
(1,6,1,'2024-06-01','Riesgo cardiovascular con dosis iguales o superiores a 2400 mg/día.'),
(2,7,1,'2025-01-15','Actualizado el apartado de interacciones.'),
(3,6,2,'2023-11-20','Recordatorio sobre la dosis máxima diaria y el riesgo de hepatotoxicidad.'),
(4,7,2,'2025-01-15','Actualizada la posología en adultos de menos de 50 kg.'),
(5,7,3,'2024-06-01','Actualizado el apartado de contraindicaciones.');
