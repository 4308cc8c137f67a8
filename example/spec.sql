-- The example's catalogue: one table per part type, and one table of the ports of every part.
-- Part ids are unique across the catalogue, since Port names a part by its id alone.
CREATE TABLE Pipe (PartId INTEGER PRIMARY KEY, PartFamilyLongDesc TEXT, NominalDiameter REAL, Schedule TEXT);
CREATE TABLE Flange (PartId INTEGER PRIMARY KEY, PartFamilyLongDesc TEXT, NominalDiameter REAL, PressureClass INTEGER, Facing TEXT);
CREATE TABLE Gasket (PartId INTEGER PRIMARY KEY, PartFamilyLongDesc TEXT, NominalDiameter REAL, PressureClass INTEGER);
CREATE TABLE BoltSet (PartId INTEGER PRIMARY KEY, PartFamilyLongDesc TEXT, NominalDiameter REAL, PressureClass INTEGER, BoltCount INTEGER);
CREATE TABLE Port (PartId INTEGER, PortName TEXT, EndType TEXT, NominalDiameter REAL, NominalUnit TEXT);

INSERT INTO Pipe VALUES (1, 'Pipe 4" STD', 4, 'STD');
INSERT INTO Flange VALUES (2, 'Flange WN 4" 150', 4, 150, 'RF');
INSERT INTO Flange VALUES (3, 'Flange WN 6" 300', 6, 300, 'RF');
INSERT INTO Gasket VALUES (4, 'Gasket 4" 150', 4, 150);
INSERT INTO Gasket VALUES (5, 'Gasket 4" 300', 4, 300);
INSERT INTO Gasket VALUES (6, 'Gasket 6" 300', 6, 300);
INSERT INTO BoltSet VALUES (7, 'Bolt set 4" 150', 4, 150, 8);
INSERT INTO BoltSet VALUES (8, 'Bolt set 6" 300', 6, 300, 12);

INSERT INTO Port VALUES (1, 'S1', 'BV', 4, 'in');
INSERT INTO Port VALUES (1, 'S2', 'BV', 4, 'in');
INSERT INTO Port VALUES (2, 'S1', 'BV', 4, 'in');
INSERT INTO Port VALUES (2, 'S2', 'FL', 4, 'in');
INSERT INTO Port VALUES (3, 'S1', 'BV', 6, 'in');
INSERT INTO Port VALUES (3, 'S2', 'FL', 6, 'in');
