-- PExtremaDB.db: sample data for the server stand-in
CREATE TABLE PrecaucionExtrema (IdMensaje INTEGER PRIMARY KEY, Mensaje TEXT, Archivo TEXT);
INSERT INTO PrecaucionExtrema VALUES (5101,'Riesgo de hemorragia digestiva en pacientes mayores de 65 años.','peligro.png'),(5102,'No superar la dosis máxima diaria de 2.400 mg.',NULL),(5103,'Riesgo de daño hepático grave con dosis superiores a 4 g al día.','peligro.png');
CREATE TABLE PrecaucionExtremaMed (Id INTEGER, IdMensaje INTEGER);
INSERT INTO PrecaucionExtremaMed VALUES (101,5101),(101,5102),(102,5101),(103,5103);
CREATE TABLE TextosExtrema (IdTexto INTEGER PRIMARY KEY, IdEpigrafe INTEGER, Texto TEXT);
INSERT INTO TextosExtrema VALUES
(9001,51,'Medicamento con riesgo de hemorragia digestiva.'),
(9002,51,'Utilizar la dosis eficaz más baja durante el menor tiempo posible.'),
(9003,52,'Los AINE pueden causar hemorragia, úlcera o perforación gastrointestinal.' || char(10) || 'El riesgo aumenta con la dosis y en pacientes con antecedentes de "úlcera péptica".'),
(9004,52,'Valorar el uso de protectores gástricos en pacientes de riesgo.'),
(9005,51,'Riesgo de hepatotoxicidad por sobredosis.'),
(9006,52,'Vigilar la dosis total cuando se combinan varios medicamentos con paracetamol.');
CREATE TABLE TextosExtremaEspeci (Id INTEGER, IdTexto INTEGER, Orden INTEGER);
INSERT INTO TextosExtremaEspeci VALUES (101,9002,2),(101,9001,1),(101,9004,2),(101,9003,1),(102,9001,1),(102,9003,1),(103,9005,1),(103,9006,1);
