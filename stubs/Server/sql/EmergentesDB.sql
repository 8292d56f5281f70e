-- EmergentesDB.db: sample data for the server stand-in
CREATE TABLE TextosEmergentes (IdTexto INTEGER PRIMARY KEY, Titulo TEXT, Texto TEXT, Archivo TEXT);
INSERT INTO TextosEmergentes VALUES
(1,'Medicamento con alerta de calidad','Existen lotes retirados del mercado por una alerta de calidad.' || char(13) || char(10) || 'Compruebe el número de lote antes de dispensar.','alerta.png'),
(2,'Intolerancia a la lactosa','Contiene lactosa como excipiente.' || char(10) || char(10) || 'Los pacientes con intolerancia hereditaria a la galactosa no deben tomar este medicamento.','lactosa.png'),
(3,'Problema de suministro','El medicamento tiene un problema de suministro "activo".' || char(13) || 'Consulte las alternativas disponibles.',NULL),
(4,'Uso pediátrico','Dosificar según el peso del niño.' || char(10) || 'Utilizar la jeringa dosificadora incluida en el envase.','pediatria.png');
CREATE TABLE TextosEmergentesMed (Id INTEGER, IdTexto INTEGER);
INSERT INTO TextosEmergentesMed VALUES (101,1),(101,2),(101,3),(102,3),(103,2),(902,4);
