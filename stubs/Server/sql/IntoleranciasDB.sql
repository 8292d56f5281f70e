-- IntoleranciasDB.db: sample data for the server stand-in
CREATE TABLE Intolerancias (IdIntolerancia INTEGER PRIMARY KEY, Intolerancia TEXT);
INSERT INTO Intolerancias VALUES (1,'Lactosa'),(2,'Gluten');
CREATE TABLE IntoleranciasMed (IdMedicamento INTEGER, IdIntolerancia INTEGER);
INSERT INTO IntoleranciasMed VALUES (101,1),(103,1),(104,2);
CREATE TABLE IntoleranciasPA (IdPA INTEGER, IdIntolerancia INTEGER);
INSERT INTO IntoleranciasPA VALUES (1,1),(2,1),(2,2);
