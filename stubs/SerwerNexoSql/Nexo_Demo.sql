-- Stand-in for a Subiekt nexo company database (Nexo_Demo) on SQL Server: only the tables and columns that the
-- program's queries name, with a little demo data. SerwerNexoSql loads it at start (T-SQL, run on SQLite).
CREATE SCHEMA [ModelDanychContainer];
CREATE SCHEMA [InsLauncher];

CREATE TABLE [InsLauncher].[InstalledProducts] (VersionMajor INT NOT NULL, VersionMinor INT NOT NULL, VersionBuild INT NOT NULL);
INSERT INTO [InsLauncher].[InstalledProducts] VALUES (48, 1, 5);

CREATE TABLE [ModelDanychContainer].[Uzytkownicy] (Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY, Sygnatura NVARCHAR(20) NOT NULL, Nazwa NVARCHAR(100) NOT NULL);
INSERT INTO [ModelDanychContainer].[Uzytkownicy] VALUES
    ('6F1C9D1E-2A3B-4C5D-8E9F-0A1B2C3D4E5F', N'ADM', N'Szef'),
    ('A2B3C4D5-E6F7-4809-9A1B-2C3D4E5F6071', N'KS', N'Kasjer'),
    ('0E9D8C7B-6A59-4837-A261-5F4E3D2C1B0A', N'MG', N'Magazynier');

CREATE TABLE [ModelDanychContainer].[Magazyny] (Id INT NOT NULL PRIMARY KEY, Symbol NVARCHAR(20) NOT NULL, Nazwa NVARCHAR(100) NOT NULL);
INSERT INTO [ModelDanychContainer].[Magazyny] VALUES (1, N'MAG', N'Magazyn główny'), (2, N'HURT', N'Magazyn hurtowy'), (3, N'SKL', N'Sklep');

CREATE TABLE [ModelDanychContainer].[JednostkiOrganizacyjne] (Id INT NOT NULL PRIMARY KEY, Symbol NVARCHAR(20) NOT NULL);
INSERT INTO [ModelDanychContainer].[JednostkiOrganizacyjne] VALUES (1, N'CENTRALA'), (2, N'ODDZ-KRK'), (3, N'ODDZ-WAW');

CREATE TABLE [ModelDanychContainer].[CentraGromadzeniaFinansow] (Id INT NOT NULL PRIMARY KEY, Nazwa NVARCHAR(100) NOT NULL);
INSERT INTO [ModelDanychContainer].[CentraGromadzeniaFinansow] VALUES
    (1, N'Kasa główna'), (2, N'Kasa sklepowa'), (3, N'Rachunek podstawowy'), (4, N'Rachunek walutowy'), (5, N'Rachunek kontrahenta');

CREATE TABLE [ModelDanychContainer].[CentraGromadzeniaFinansow_StanowiskoKasowe] (Id INT NOT NULL PRIMARY KEY, Symbol NVARCHAR(20) NOT NULL, Opis NVARCHAR(100) NOT NULL);
INSERT INTO [ModelDanychContainer].[CentraGromadzeniaFinansow_StanowiskoKasowe] VALUES (1, N'KASA1', N'Kasa główna'), (2, N'KASA2', N'Kasa sklepowa');

-- Podtyp 11 i dyskryminator PodmiotMojaFirma: własna firma; banki i kontrahent to zwykłe podmioty
CREATE TABLE [ModelDanychContainer].[Podmioty] (Id INT NOT NULL PRIMARY KEY, NazwaSkrocona NVARCHAR(100) NOT NULL, NIPSformatowany NVARCHAR(20) NULL,
    Podtyp INT NOT NULL, [__MdmDiscriminator__] NVARCHAR(50) NOT NULL);
INSERT INTO [ModelDanychContainer].[Podmioty] VALUES
    (1, N'Demo Sp. z o.o.', N'123-456-32-18', 11, N'PodmiotMojaFirma'),
    (2, N'Hurtownia Kontrahent', N'725-000-00-08', 1, N'Podmiot'),
    (3, N'PKO BP', NULL, 1, N'Podmiot'),
    (4, N'mBank', NULL, 1, N'Podmiot');

CREATE TABLE [ModelDanychContainer].[Firmy] (Id INT NOT NULL PRIMARY KEY, Firma_Podmiot_Id INT NULL, [__MdmDiscriminator__] NVARCHAR(50) NOT NULL);
INSERT INTO [ModelDanychContainer].[Firmy] VALUES (1, 1, N'MojaFirma'), (2, 2, N'Firma');

CREATE TABLE [ModelDanychContainer].[Waluty] (Id INT NOT NULL PRIMARY KEY, Symbol NVARCHAR(3) NOT NULL);
INSERT INTO [ModelDanychContainer].[Waluty] VALUES (1, N'PLN'), (2, N'EUR');

-- WlascicielPodstawowego_Id: tylko na rachunku podstawowym właściciela
CREATE TABLE [ModelDanychContainer].[CentraGromadzeniaFinansow_RachunekBankowy] (Id INT NOT NULL PRIMARY KEY, Numer NVARCHAR(50) NOT NULL,
    RodzajBankowosci INT NOT NULL, JestRachunkiemVAT BIT NOT NULL, Wlasciciel_Id INT NOT NULL, WlascicielPodstawowego_Id INT NULL,
    PodmiotBankowy_Id INT NULL, Waluta_Id INT NOT NULL);
INSERT INTO [ModelDanychContainer].[CentraGromadzeniaFinansow_RachunekBankowy] VALUES
    (3, N'12 1020 1026 0000 1102 0000 0001', 0, 0, 1, 1, 3, 1),
    (4, N'34 1140 2004 0000 3502 0000 0002', 0, 0, 1, NULL, 4, 2),
    (5, N'56 1020 1026 0000 1102 0000 0003', 0, 0, 2, 2, 3, 1);

CREATE TABLE [ModelDanychContainer].[MagazynProfile] (Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY, Magazyn_Id INT NOT NULL, Uzytkownik_Id UNIQUEIDENTIFIER NOT NULL);
CREATE TABLE [ModelDanychContainer].[JednostkaOrganizacyjnaProfile] (Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY, JednostkaOrganizacyjna_Id INT NOT NULL, Uzytkownik_Id UNIQUEIDENTIFIER NOT NULL);
CREATE TABLE [ModelDanychContainer].[StanowiskoKasoweProfile] (Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY, StanowiskoKasoweId INT NOT NULL, UzytkownikId UNIQUEIDENTIFIER NOT NULL);
CREATE TABLE [ModelDanychContainer].[RachunekBankowyProfile] (Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY, RachunekBankowyId INT NOT NULL, UzytkownikId UNIQUEIDENTIFIER NOT NULL);
