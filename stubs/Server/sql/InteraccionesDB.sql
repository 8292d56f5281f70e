-- InteraccionesDB.db: sample data for the server stand-in
CREATE TABLE INTSEMAFORO (IdValor INTEGER PRIMARY KEY, DesValor TEXT);
INSERT INTO INTSEMAFORO VALUES (1,'Contraindicada'),(2,'Grave'),(3,'Moderada'),(4,'Leve');
CREATE TABLE INTMED (INTMED INTEGER PRIMARY KEY, NOMBRE TEXT);
INSERT INTO INTMED VALUES (1,'Evitar la asociación  '),(2,'Ajustar la dosis'),(3,'Vigilar al paciente'),(4,'No requiere medidas especiales');
CREATE TABLE INTNAT (INTNAT INTEGER PRIMARY KEY, NOMBRE TEXT);
INSERT INTO INTNAT VALUES (1,'Farmacocinética'),(2,'Farmacodinámica');
CREATE TABLE INTSIG (INTSIG INTEGER PRIMARY KEY, NOMBRE TEXT);
INSERT INTO INTSIG VALUES (1,'Alta'),(2,'Media'),(3,'Baja');
CREATE TABLE TextosInter (IdTexto INTEGER PRIMARY KEY, TEXTO TEXT);
INSERT INTO TextosInter VALUES
(1,'Posible aumento del riesgo de toxicidad renal con el uso prolongado de ambos.'),
(2,'Efecto aditivo; la asociación se usa con frecuencia en analgesia de corta duración.'),
(3,'Suma de efectos nefrotóxicos en tratamientos largos.'),
(4,'Estudios observacionales; evidencia limitada.'),
(5,'Guía de analgesia en atención primaria, 2023.'),
(6,'Aumento del riesgo de hemorragia, sobre todo digestiva.'),
(7,'Relevancia clínica alta en pacientes de edad avanzada.'),
(8,'Inhibición de la función plaquetaria y lesión de la mucosa gástrica que suman al efecto anticoagulante.'),
(9,'Ensayos clínicos y series de casos.'),
(10,'Ficha técnica de los anticoagulantes orales.'),
(11,'Aumento del INR con dosis diarias superiores a 2 g durante varios días.'),
(12,'Relevancia moderada; controlar el INR si se usa de forma regular.'),
(13,'Posible interferencia con la síntesis de factores de coagulación.'),
(14,'Estudios farmacocinéticos en voluntarios.'),
(15,'Hipotensión grave y potencialmente mortal.'),
(16,'Asociación contraindicada.'),
(17,'Potenciación del efecto vasodilatador del óxido nítrico.'),
(18,'Ensayos clínicos controlados.'),
(19,'Ficha técnica de los inhibidores de la fosfodiesterasa 5.');
CREATE TABLE Interacciones (Id INTEGER PRIMARY KEY, TITULO TEXT, INTSEN INTEGER, INTMED INTEGER, INTNAT INTEGER, INTSIG INTEGER, INTSEM INTEGER, EFECTO INTEGER, MECANISMO INTEGER, IMPORTANCIA INTEGER, EVIDENCIAS INTEGER, REFERENCIAS INTEGER);
INSERT INTO Interacciones VALUES
(1,'Ibuprofeno - Paracetamol  ',2,4,2,3,4,1,3,2,4,5),
(2,'Warfarina - Antiinflamatorios no esteroideos',1,1,2,1,2,6,8,7,9,10),
(3,'Paracetamol - Warfarina',2,3,1,2,3,11,13,12,14,0),
(4,'Sildenafilo - Nitratos',2,1,2,1,1,15,17,16,18,19);
CREATE TABLE InteraccionesPA (IdInteraccion INTEGER, COD1A INTEGER, COD2A INTEGER, PRIMARY KEY (IdInteraccion, COD1A, COD2A));
INSERT INTO InteraccionesPA VALUES (1,1,2),(2,7,1),(2,7,5),(3,2,7),(4,3,8);
CREATE TABLE Interactores (Codigo INTEGER PRIMARY KEY, Valor TEXT);
INSERT INTO Interactores VALUES
(1,'IBUPROFENO'),(2,'PARACETAMOL'),(3,'SILDENAFILO'),(5,'DEXIBUPROFENO'),(6,'CODEINA'),(7,'WARFARINA'),(8,'NITROGLICERINA'),(9,'GUAIFENESINA'),
(1000501,'IBUPROFENO + PARACETAMOL'),(1000502,'PARACETAMOL + CODEINA'),(1000503,'CODEINA + GUAIFENESINA'),
(3000101,'IBUPROFENO CINFA 600 mg COMPRIMIDOS RECUBIERTOS CON PELICULA EFG, 40 comprimidos'),
(3000102,'IBUPROFENO NORMON 400 mg COMPRIMIDOS RECUBIERTOS CON PELICULA EFG, 30 comprimidos'),
(3000103,'PARACETAMOL KERN PHARMA 1 g COMPRIMIDOS EFG, 40 comprimidos'),
(3000104,'IBUPROFENO/PARACETAMOL NORMON 200 mg/500 mg COMPRIMIDOS, 20 comprimidos'),
(3000105,'SILDENAFILO PFIZER 50 mg COMPRIMIDOS RECUBIERTOS CON PELICULA, 4 comprimidos'),
(3000106,'IBUPROFENO KERN PHARMA 600 mg COMPRIMIDOS RECUBIERTOS CON PELICULA EFG, 40 comprimidos'),
(5000021,'ACETAMINOFENO'),(5000061,'METILMORFINA'),(7000012,'IBUPROFENUM'),(7000022,'PARACETAMOLUM');
