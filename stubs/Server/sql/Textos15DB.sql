-- Textos15DB.db: sample data for the server stand-in
CREATE TABLE TextosEpi15 (IdTexto INTEGER PRIMARY KEY, Texto TEXT);
INSERT INTO TextosEpi15 VALUES
(15001,'Durante el primer y segundo trimestre no debe administrarse salvo que sea claramente necesario.
Contraindicado durante el tercer trimestre.'),
(15002,'Lactancia: el ibuprofeno pasa a la leche materna en cantidades muy pequeñas; no suele ser necesario interrumpirla en tratamientos cortos.');
CREATE TABLE SubtitulosTextos (IdTexto INTEGER PRIMARY KEY, Subtitulo TEXT);
INSERT INTO SubtitulosTextos VALUES (15002,'Lactancia');
