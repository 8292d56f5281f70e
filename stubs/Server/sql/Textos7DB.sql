-- Textos7DB.db: sample data for the server stand-in
CREATE TABLE TextosEpi7 (IdTexto INTEGER PRIMARY KEY, Texto TEXT);
INSERT INTO TextosEpi7 VALUES
(7001,'Las reacciones adversas más frecuentes son de naturaleza gastrointestinal.

Frecuentes: náuseas, vómitos, dispepsia, diarrea, dolor abdominal, erupción cutánea.
Poco frecuentes: úlcera péptica, hemorragia gastrointestinal, cefalea, mareo.'),
(7002,'Raras: malestar, náuseas, hipotensión y aumento de transaminasas.
Muy raras: reacciones cutáneas graves, trombocitopenia.'),
(7005,'Muy frecuentes: cefalea.
Frecuentes: rubefacción, mareo, dispepsia, congestión nasal, alteraciones visuales.'),
(7011,'Gastrointestinales: náuseas, vómitos, dispepsia, dolor epigástrico, hemorragia digestiva.
Renales: retención de líquidos, insuficiencia renal en pacientes de riesgo.'),
(7012,'Raramente náuseas y reacciones de hipersensibilidad. Hepatotoxicidad con dosis elevadas.'),
(7013,'Cefalea, rubefacción, dispepsia, congestión nasal y alteraciones transitorias de la visión de los colores.');
CREATE TABLE SubtitulosTextos (IdTexto INTEGER PRIMARY KEY, Subtitulo TEXT);
INSERT INTO SubtitulosTextos VALUES (7001,'Frecuencia de las reacciones'),(7011,'Generales');
