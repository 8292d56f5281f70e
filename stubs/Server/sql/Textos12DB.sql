-- Textos12DB.db: sample data for the server stand-in
CREATE TABLE TextosEpi12 (IdTexto INTEGER PRIMARY KEY, Texto TEXT);
INSERT INTO TextosEpi12 VALUES
(12011,'Sustancia sujeta a declaración: el deportista debe indicar su uso en el formulario del control de dopaje.'),
(12061,'Sustancia prohibida en competición. Su uso requiere una autorización de uso terapéutico previa.');
CREATE TABLE SubtitulosTextos (IdTexto INTEGER PRIMARY KEY, Subtitulo TEXT);
INSERT INTO SubtitulosTextos VALUES (12011,'Control de dopaje'),(12061,'Control de dopaje');
