-- Base d'un dossier de démonstration pour les substituts (stand-ins) de stubs/ :
-- les tables que SOLRELIO.DFReportsCore lit, en types de colonnes SQL Server,
-- et une table de données pour les états de l'exemple.
-- sqlite3 dossier.db < stubs/dossier.sql
CREATE TABLE Utilisateurs (
    Utilisateur NVARCHAR(50) NOT NULL PRIMARY KEY,
    MotDePasse NVARCHAR(50) NOT NULL
);
INSERT INTO Utilisateurs (Utilisateur, MotDePasse) VALUES ('demo', 'demo');

CREATE TABLE ParametresSociete (
    Ide INT NOT NULL PRIMARY KEY,
    NomAbrege NVARCHAR(20) NOT NULL,
    Denomination NVARCHAR(100) NOT NULL,
    NumSerie INT NOT NULL,
    ModulesActives NVARCHAR(50) NOT NULL
);
INSERT INTO ParametresSociete (Ide, NomAbrege, Denomination, NumSerie, ModulesActives)
VALUES (1, 'DEMO', 'Démo SPRL', 123456, 'FAC;STK');

CREATE TABLE Options (
    Ide INT NOT NULL PRIMARY KEY,
    NombreDecimalesPU SMALLINT NOT NULL,
    NombreDecimalesQu SMALLINT NOT NULL,
    NombreDecimalesDeviseReference SMALLINT NOT NULL
);
INSERT INTO Options (Ide, NombreDecimalesPU, NombreDecimalesQu, NombreDecimalesDeviseReference)
VALUES (1, 4, 2, 2);

CREATE TABLE Factures (
    Numero INT NOT NULL PRIMARY KEY,
    DateFacture DATETIME NOT NULL,
    Client NVARCHAR(50) NOT NULL,
    MontantHT DECIMAL(12, 2) NOT NULL,
    Payee BIT NOT NULL
);
INSERT INTO Factures (Numero, DateFacture, Client, MontantHT, Payee) VALUES
    (1001, '2026-01-12 00:00:00', 'Dupont', 1250.00, 1),
    (1002, '2026-02-03 00:00:00', 'Martin', 480.50, 0),
    (1003, '2026-02-17 00:00:00', 'Dupont', 99.90, 0),
    (1004, '2026-03-08 00:00:00', 'Lambert', 2300.00, 0),
    (1005, '2026-04-21 00:00:00', 'Martin', 150.00, 0),
    (1006, '2026-05-30 00:00:00', 'Dupont', 720.00, 0);
