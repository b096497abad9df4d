-- What the EF model (DaldeNiaContext) does not create: the person and registration views, and the
-- tractor-operator certificate tables and views that only the golden-record export reads.
-- Batches are separated by GO lines.
CREATE VIEW dbo.vwPersonCommon AS
SELECT p.Id, p.Number, p.PersonGroup_Id, p.Inspectorate_Id, CAST(p.IsActive AS int) AS IsActive,
       CAST(CASE WHEN ph.Id IS NULL THEN 0 ELSE 1 END AS bit) AS IsPhysical,
       ph.Surname, ph.Firstname, ph.Middlename, COALESCE(j.Name, ph.Fullname) AS Name,
       ph.BirthDate, ph.BirthPlace, ph.Sex, ph.CitizenshipCode, ph.Snils, COALESCE(ph.Inn, j.Inn) AS Inn,
       p.PhoneNumber, p.Email, t.Code AS IdentityDocumentTypeCode, ph.IdentityDocumentNumber,
       ph.IdentityDocumentIssued, ph.IdentityDocumentIssueDate, ph.IdentityDocumentIssuedCode,
       ph.Region, COALESCE(ph.Address, j.Address) AS Address
FROM dbo.PersonSet p
LEFT JOIN dbo.PhysicalPersonSet ph ON ph.Id = p.Id
LEFT JOIN dbo.JuridicalPersonSet j ON j.Id = p.Id
LEFT JOIN dbo.IdentityDocumentTypeSet t ON t.Id = ph.IdentityDocumentType_Id
GO
CREATE VIEW dbo.vwCar AS
SELECT o.Id, o.Person_Id, p.Number AS PersonNumber, o.OperationDate, o.EndDate, o.SeriaGRZ, o.NumberGRZ,
       o.RegionNumberGRZ, o.IssuedGrz, CAST(o.IsArchive AS int) AS IsArchive, o.CarName, o.Mark,
       o.WorkNumber, o.EngineNumber, o.IssuedPsm, o.PsmSerie, o.PsmNumber, o.PsmIssueDate,
       o.DiscardPsmSerie, o.DiscardPsmNumber, o.DiscardPsmIssueDate, o.DiscardPsmIssued, o.SvrSerie,
       o.SvrNumber, o.RegistrationDate, i.Name AS InspectorateName
FROM dbo.CarOperationSet o
LEFT JOIN dbo.PersonSet p ON p.Id = o.Person_Id
LEFT JOIN dbo.InspectorateSet i ON i.Id = o.Inspectorate_Id
GO
CREATE TABLE dbo.OperationTypeSet (
    Id bigint NOT NULL PRIMARY KEY,
    Name varchar(200) NULL
)
GO
CREATE TABLE dbo.OperatorCertificateSet (
    Id bigint NOT NULL PRIMARY KEY,
    Categories varchar(100) NULL,
    CertificateSerie varchar(20) NULL,
    CertificateNumber int NULL,
    IsInvalid int NOT NULL DEFAULT 0
)
GO
CREATE TABLE dbo.OperationSet_CommonCertificateOperation (
    Id bigint NOT NULL PRIMARY KEY,
    OperationType_Id_Cache bigint NULL,
    Person_Id_Cache bigint NULL,
    Inspector_Id_Cache bigint NULL,
    OperationDate_Cache date NULL
)
GO
CREATE VIEW dbo.vwCertificate AS
SELECT Id, Categories, CertificateSerie, CertificateNumber FROM dbo.OperatorCertificateSet
GO
CREATE VIEW dbo.vwInvalidCertificate AS
SELECT Id FROM dbo.OperatorCertificateSet WHERE IsInvalid = 1
