-- PictogramasDB.db: sample data for the server stand-in
CREATE TABLE Pictogramas (IdPictograma INTEGER PRIMARY KEY, Archivo TEXT, FMV INTEGER, OrdenTipo INTEGER, CodTipo TEXT);
INSERT INTO Pictogramas VALUES (2001,'ambulatorio.png',0,1,'AMB'),(2003,'hospitalario.png',0,1,'AMB'),(2004,'etiqueta_verde.png',0,2,'ETQ'),(2005,'etiqueta_roja.png',0,2,'ETQ'),(1010,'conduccion.png',1,3,'ADV'),(1020,'embarazo.png',1,4,'ADV'),(2056,'alcohol.png',1,5,'ALI'),(3316,'alimentos.png',1,5,'ALI'),(1190,'nevera.png',2,6,'CON'),(1030,'sol.png',1,4,'ADV');
CREATE TABLE TextosPictogramas (IdTexto INTEGER PRIMARY KEY, IdPictograma INTEGER, Texto TEXT, Orden INTEGER);
INSERT INTO TextosPictogramas VALUES
(1,1010,'Puede afectar a la capacidad de conducir.',1),
(2,1010,'Precaución al manejar maquinaria.',2),
(3,1020,'Consulte a su médico si está embarazada.',1),
(4,2056,'Evite el alcohol.',1),
(5,2056,'El alcohol aumenta el riesgo de hemorragia gástrica.',2),
(6,3316,'Tomar con alimentos o leche.',1),
(7,1190,'Conservar por debajo de 25 ºC.',1),
(8,2001,'Dispensación en oficina de farmacia.',1),
(9,2003,'Uso hospitalario.',1),
(10,2004,'Etiqueta verde.',1),
(11,2005,'Etiqueta roja.',1),
(12,1030,'Evite la exposición al sol de la zona tratada.',1);
CREATE TABLE PictogramasMed (Id INTEGER, IdTexto INTEGER);
INSERT INTO PictogramasMed VALUES (101,2),(101,1),(101,3),(101,4),(101,5),(101,6),(101,7),(102,1),(102,4),(102,5),(103,3),(103,7),(104,1),(104,6),(105,1),(106,1),(106,2),(106,3),(901,12),(902,7);
CREATE TABLE PictogramasPA (Id INTEGER, IdTexto INTEGER);
INSERT INTO PictogramasPA VALUES (1,1),(1,2),(1,3),(1,8),(1,10),(2,9),(2,11),(2,7),(2,3),(3,1),(3,8);
