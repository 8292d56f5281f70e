-- Textos3DB.db: sample data for the server stand-in
CREATE TABLE TextosEpi3 (IdTexto INTEGER PRIMARY KEY, Texto TEXT);
INSERT INTO TextosEpi3 VALUES
(3001,'Tratamiento sintomático del dolor leve o moderado, como dolor dental, dolor postoperatorio y dismenorrea primaria.
Tratamiento de la fiebre en procesos que cursan con estado febril.'),
(3006,'Tratamiento de las crisis agudas de migraña con o sin aura y de la cefalea tensional.'),
(3002,'Alivio sintomático del dolor ocasional leve o moderado, como dolor de cabeza, dental o muscular.
Estados febriles.'),
(3003,'Alivio sintomático a corto plazo del dolor moderado y de la fiebre cuando el dolor no responde al ibuprofeno o al paracetamol solos.'),
(3004,'Tratamiento de varones adultos con disfunción eréctil, que es la incapacidad para obtener o mantener una erección suficiente para una actividad sexual satisfactoria.
Para que sea eficaz se requiere estimulación sexual.'),
(3011,'Dolor leve o moderado de diversa etiología.
Fiebre.
Procesos reumáticos inflamatorios: artritis reumatoide, artrosis y espondilitis anquilosante.'),
(3012,'Dolor leve o moderado y estados febriles. Es el analgésico y antipirético de elección en pacientes con contraindicación a los "AINE".'),
(3013,'Disfunción eréctil en varones adultos.
Hipertensión arterial pulmonar (otras presentaciones).');
CREATE TABLE SubtitulosTextos (IdTexto INTEGER PRIMARY KEY, Subtitulo TEXT);
INSERT INTO SubtitulosTextos VALUES (3006,'Cefaleas'),(3011,'');
