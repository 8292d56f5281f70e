-- EnfermedadesDB.db: sample data for the server stand-in
CREATE TABLE Enfermedades (IdEnfermedad INTEGER PRIMARY KEY, Enfermedad TEXT, Descripcion TEXT, Especialidad TEXT, CIE TEXT);
INSERT INTO Enfermedades VALUES
(301,'Dolor','Experiencia sensorial y emocional desagradable asociada a una lesión tisular real o potencial.
Según su duración se clasifica en agudo o crónico, y según su intensidad en leve, moderado o intenso.','NRL','R52'),
(302,'Fiebre','Elevación de la temperatura corporal por encima de 38 °C como respuesta del organismo a una infección u otro proceso "inflamatorio".','MI','R50.9'),
(303,'Úlcera péptica','Lesión de la mucosa del estómago o del duodeno producida por el ácido y la pepsina.

Los factores de riesgo principales son la infección por Helicobacter pylori y el uso de AINE.','DIG','K27.9'),
(304,'Asma','Enfermedad inflamatoria crónica de las vías respiratorias con obstrucción variable y reversible del flujo aéreo.','NML','J45.9'),
(305,'Náuseas','Sensación desagradable de malestar en el epigastrio con necesidad inminente de vomitar.','DIG','R11.0'),
(306,'Disfunción eréctil','Incapacidad persistente para conseguir o mantener una erección suficiente para una relación sexual satisfactoria.','URO','N52.9'),
(307,'Cefalea','Dolor localizado en la cabeza, de origen primario (migraña, cefalea tensional) o secundario a otra enfermedad.','NRL','R51'),
(308,'Úlcera gástrica','Úlcera péptica localizada en la mucosa del estómago.','DIG','K25.9'),
(310,'Enfermedades del aparato digestivo',NULL,'DIG','K92.9');
CREATE TABLE ESPEMED (ESPECIALID TEXT PRIMARY KEY, ENFERMEDAD TEXT);
INSERT INTO ESPEMED VALUES ('DIG','Aparato digestivo  '),('MI','Medicina interna'),('NML','Neumología'),('NRL','Neurología'),('URO','Urología');
CREATE TABLE SINOLO (CODIGOEN INTEGER, DESCRIPCIO TEXT);
INSERT INTO SINOLO VALUES (301,'Algia  '),(301,'Dolor no especificado'),(302,'Pirexia'),(302,'Hipertermia'),(303,'Enfermedad ulcerosa péptica'),(303,'Úlcera gastroduodenal'),(304,'Asma bronquial'),(306,'Impotencia'),(307,'Dolor de cabeza'),(308,'Úlcera de estómago');
CREATE TABLE JerarquiaPato (Ascendiente INTEGER, Descendiente INTEGER, PRIMARY KEY (Ascendiente, Descendiente));
INSERT INTO JerarquiaPato VALUES (301,301),(302,302),(303,303),(304,304),(305,305),(306,306),(307,307),(308,308),(310,310),(301,307),(303,308),(310,303);
