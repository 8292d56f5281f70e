-- LaboratoriosDB.db: sample data for the server stand-in
CREATE TABLE Laboratorios (Id INTEGER PRIMARY KEY, Nombre TEXT, NombreLargo TEXT, CodigoSanidad INTEGER, Direccion TEXT, Localidad TEXT, Provincia TEXT, CodigoPostal TEXT, IdPais INTEGER, Pais TEXT, Telefono TEXT, Fax TEXT, Email TEXT, Observaciones TEXT, Tipo TEXT);
INSERT INTO Laboratorios VALUES
(1,'CINFA, S.A.','LABORATORIOS CINFA, S.A.',1101,'Polígono Industrial "Los Robles", calle A, 12','Pamplona','Navarra','31001',1,'España','948 000 001','948 000 002','info@cinfa.example','Titular de medicamentos genéricos','Titular'),
(2,'NORMON, S.A.','LABORATORIOS NORMON, S.A.',1102,'Ronda de la Industria, 6','Tres Cantos','Madrid','28760',1,'España','918 000 001','918 000 002','info@normon.example','Titular y fabricante','Titular'),
(3,'KERN PHARMA, S.L.','KERN PHARMA, S.L.',1103,'Calle de la Innovación, 74','Terrassa','Barcelona','08228',1,'España','937 000 001','937 000 002','info@kernpharma.example','Titular de medicamentos genéricos','Titular'),
(4,'PFIZER, S.L.','PFIZER, S.L.',1104,'Avenida de Europa, 20','Alcobendas','Madrid','28108',1,'España','914 000 001','914 000 002','info@pfizer.example','Titular de la autorización','Titular'),
(5,'LABORATORIOS EJEMPLO, S.A.','LABORATORIOS EJEMPLO, S.A.',1105,'Calle Mayor, 1','Sevilla','Sevilla','41001',1,'España','954 000 001','954 000 002','info@ejemplo.example','Sin medicamentos en el catálogo','Fabricante');
