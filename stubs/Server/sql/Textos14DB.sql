-- Textos14DB.db: sample data for the server stand-in
CREATE TABLE TextosEpi14 (IdTexto INTEGER PRIMARY KEY, Texto TEXT);
INSERT INTO TextosEpi14 VALUES
(14001,'Pacientes con asma bronquial o antecedentes de broncoespasmo: puede desencadenar una crisis.
Utilizar la dosis eficaz más baja durante el menor tiempo posible para reducir el riesgo gastrointestinal y cardiovascular.'),
(14011,'Asma: riesgo de broncoespasmo. Ancianos: mayor riesgo de hemorragia digestiva.'),
(14012,'Insuficiencia hepática o alcoholismo crónico: no superar 2 g al día.');
CREATE TABLE SubtitulosTextos (IdTexto INTEGER PRIMARY KEY, Subtitulo TEXT);
INSERT INTO SubtitulosTextos VALUES (14001,'Advertencias generales'),(14012,'Hepatopatía');
