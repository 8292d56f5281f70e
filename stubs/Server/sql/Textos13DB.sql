-- Textos13DB.db: sample data for the server stand-in
CREATE TABLE TextosEpi13 (IdTexto INTEGER PRIMARY KEY, Texto TEXT);
INSERT INTO TextosEpi13 VALUES
(13001,'Hipersensibilidad al ibuprofeno, a otros AINE o a alguno de los excipientes.
Úlcera péptica activa o antecedentes de úlcera péptica o hemorragia gastrointestinal recurrente.
Insuficiencia cardiaca grave. Tercer trimestre del embarazo.'),
(13011,'Úlcera péptica activa o recidivante. Hemorragia gastrointestinal. Insuficiencia hepática, renal o cardiaca graves.');
CREATE TABLE SubtitulosTextos (IdTexto INTEGER PRIMARY KEY, Subtitulo TEXT);
INSERT INTO SubtitulosTextos VALUES (13011,'Absolutas'),(13001,'Absolutas');
