-- AdvertenciasDB.db: sample data for the server stand-in
CREATE TABLE TiposAdvertencias (IdTipo INTEGER PRIMARY KEY, Tipo TEXT, Orden INTEGER, Archivo TEXT);
INSERT INTO TiposAdvertencias VALUES (102,'Conducción de vehículos',10,'conduccion.png'),(103,'Embarazo',20,NULL),(110,'Lactancia',30,'lactancia.png'),(158,'Alimentación y bebidas',40,NULL),(119,'Conservación: temperatura',50,'nevera.png'),(144,'Conservación: luz',51,NULL),(153,'Conservación: humedad',52,'humedad.png'),(120,'Fotosensibilidad',60,'sol.png'),(116,'Dopaje',70,'dopaje.png');
CREATE TABLE Advertencias (IdMensaje INTEGER PRIMARY KEY, IdTipo INTEGER, Mensaje TEXT, Archivo TEXT);
INSERT INTO Advertencias VALUES
(410,102,'Puede producir mareo o visión borrosa. Precaución al conducir.','conduccion.png'),
(415,102,'No conducir si aparece somnolencia tras la toma.','conduccion_grave.png'),
(420,103,'Contraindicado en el tercer trimestre del embarazo.','embarazo_no.png'),
(425,103,'Puede utilizarse durante el embarazo a la dosis eficaz más baja.',NULL),
(430,110,'Pasa a la leche materna en pequeñas cantidades; uso compatible con la lactancia.',NULL),
(431,110,'Evitar tratamientos prolongados durante la lactancia.','lactancia_precaucion.png'),
(440,103,'No indicado en mujeres.',NULL),
(450,120,'Evitar la exposición prolongada al sol durante el tratamiento.',NULL),
(2056,158,'Evitar el consumo de alcohol durante el tratamiento.','alcohol.png'),
(3316,158,'Tomar con alimentos o leche y evitar el alcohol para reducir las molestias gástricas.','alimentos.png'),
(1190,119,'Conservar por debajo de 25 ºC.',NULL),
(1191,119,'No congelar.','congelar_no.png'),
(1440,144,'Conservar en el embalaje original para protegerlo de la luz.','luz.png'),
(1441,144,'Mantener el blíster dentro de la caja.',NULL),
(1530,153,'Mantener el frasco perfectamente cerrado para protegerlo de la humedad.','humedad.png'),
(1160,116,'Contiene una sustancia sujeta a control de dopaje: declárela si compite.',NULL),
(1161,116,'Sustancia prohibida en competición.','dopaje_prohibido.png');
CREATE TABLE AdvertenciasMed (Id INTEGER, IdMensaje INTEGER);
INSERT INTO AdvertenciasMed VALUES (101,410),(101,420),(101,430),(101,431),(101,2056),(101,3316),(101,1190),(101,1440),(101,1441),(101,1530),(102,410),(102,420),(102,2056),(102,1190),(103,425),(103,430),(103,1191),(104,415),(104,425),(104,1440),(105,440),(105,450),(105,1530),(106,410),(106,420),(106,1190);
CREATE TABLE AdvertenciasPA (Id INTEGER, IdMensaje INTEGER);
INSERT INTO AdvertenciasPA VALUES (1,410),(1,420),(1,430),(1,431),(1,450),(1,1190),(2,415),(2,425),(2,430),(2,1191),(3,440),(3,450),(1,1160),(6,1161);
