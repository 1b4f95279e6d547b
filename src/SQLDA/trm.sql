-- The report template database, for MariaDB (10.6 or later), which stands in for SQL Server here:
-- its tables, the trm procedures that ReportTemplateManagementDA calls, and the component catalogue
-- and System templates. Loading it drops and makes the database afresh.
DROP DATABASE IF EXISTS trm;
CREATE DATABASE trm CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
USE trm;

-- Every element a template can hold (ids of ReportDBElement) with its ReportDBComponentType:
-- 1 Summary, 2 Daily, 3 Internal.
CREATE TABLE ReportComponent (
  ReportComponentID INT NOT NULL PRIMARY KEY,
  ReportComponentTypeID INT NOT NULL,
  IsDateSupported BOOL NOT NULL
);

-- ReportTemplateTypeID: 1 System, 2 Company, 3 Office, 4 User (ReportDBTemplateType).
CREATE TABLE ReportTemplate (
  ReportTemplateID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  ReportTemplateTypeID INT NOT NULL,
  CompanyID INT NULL,
  OfficeID INT NULL,
  CreatedBy INT NULL,
  Deleted BOOL NOT NULL DEFAULT 0
);

-- ReportSectionTypeID: 1 Header, 2 Detail, 3 Footer (ReportDBSectionType).
CREATE TABLE ReportTemplateComponent (
  ReportTemplateID INT NOT NULL REFERENCES ReportTemplate (ReportTemplateID),
  ReportComponentID INT NOT NULL REFERENCES ReportComponent (ReportComponentID),
  ReportSectionTypeID INT NOT NULL,
  SortOrder TINYINT UNSIGNED NOT NULL,
  KEY (ReportTemplateID, SortOrder)
);

DELIMITER //

-- Templates the user can read: System ones, and Company, Office or User ones of their company,
-- office or own; deleted ones left out.
CREATE PROCEDURE GetAvailableReportTemplatesByUser(IN UserId INT, IN CompanyID INT, IN OfficeID INT)
BEGIN
  SELECT t.ReportTemplateID, t.Name, t.ReportTemplateTypeID, t.CompanyID, t.OfficeID, t.CreatedBy, t.Deleted
  FROM ReportTemplate t
  WHERE t.Deleted = 0
    AND (t.ReportTemplateTypeID = 1
      OR (t.ReportTemplateTypeID = 2 AND t.CompanyID = CompanyID)
      OR (t.ReportTemplateTypeID = 3 AND t.OfficeID = OfficeID)
      OR (t.ReportTemplateTypeID = 4 AND t.CreatedBy = UserId))
  ORDER BY t.ReportTemplateID;
END //

CREATE PROCEDURE GetReportTemplateByReportTemplateId(IN ReportTemplateId INT)
BEGIN
  SELECT t.Name, t.ReportTemplateTypeID, t.CompanyID, t.OfficeID, t.CreatedBy, t.Deleted
  FROM ReportTemplate t
  WHERE t.ReportTemplateID = ReportTemplateId;
END //

-- Replaces the template's component rows with those of ReportComponentIDs, the JSON text of the
-- DA's table: [{"ReportComponentID":..,"ReportSectionTypeID":..,"SortOrder":..}, ...].
CREATE PROCEDURE SaveReportTemplateComponents(IN ReportTemplateID INT, IN ReportComponentIDs LONGTEXT)
BEGIN
  DELETE FROM ReportTemplateComponent WHERE ReportTemplateComponent.ReportTemplateID = ReportTemplateID;
  INSERT INTO ReportTemplateComponent (ReportTemplateID, ReportComponentID, ReportSectionTypeID, SortOrder)
  SELECT ReportTemplateID, c.ReportComponentID, c.ReportSectionTypeID, c.SortOrder
  FROM JSON_TABLE(ReportComponentIDs, '$[*]' COLUMNS (
    ReportComponentID INT PATH '$.ReportComponentID',
    ReportSectionTypeID INT PATH '$.ReportSectionTypeID',
    SortOrder INT PATH '$.SortOrder')) c;
END //

CREATE PROCEDURE InsertReportTemplate(IN UserID INT, IN Name VARCHAR(100), IN ReportTemplateTypeID INT,
  IN CompanyID INT, IN OfficeID INT, IN ReportComponentIDs LONGTEXT, OUT ReportTemplateID INT)
BEGIN
  INSERT INTO ReportTemplate (Name, ReportTemplateTypeID, CompanyID, OfficeID, CreatedBy)
  VALUES (Name, ReportTemplateTypeID, CompanyID, OfficeID, UserID);
  SET ReportTemplateID = LAST_INSERT_ID();
  CALL SaveReportTemplateComponents(ReportTemplateID, ReportComponentIDs);
END //

-- UserID and CompanyID come as the DA passes them; the caller has checked Write already.
CREATE PROCEDURE UpdateReportTemplate(IN ReportTemplateID INT, IN UserID INT, IN CompanyID INT,
  IN Name VARCHAR(100), IN ReportTemplateTypeID INT, IN ReportComponentIDs LONGTEXT)
BEGIN
  UPDATE ReportTemplate t SET t.Name = Name, t.ReportTemplateTypeID = ReportTemplateTypeID
  WHERE t.ReportTemplateID = ReportTemplateID;
  CALL SaveReportTemplateComponents(ReportTemplateID, ReportComponentIDs);
END //

CREATE PROCEDURE DeleteReportTemplate(IN UserID INT, IN CompanyID INT, IN ReportTemplateID INT)
BEGIN
  UPDATE ReportTemplate t SET t.Deleted = 1 WHERE t.ReportTemplateID = ReportTemplateID;
END //

CREATE PROCEDURE GetReportComponentsByTemplateID(IN ReportTemplateID INT)
BEGIN
  SELECT tc.ReportComponentID, c.ReportComponentTypeID, tc.ReportSectionTypeID, tc.SortOrder, c.IsDateSupported
  FROM ReportTemplateComponent tc
  JOIN ReportComponent c ON c.ReportComponentID = tc.ReportComponentID
  WHERE tc.ReportTemplateID = ReportTemplateID
  ORDER BY tc.SortOrder;
END //

CREATE PROCEDURE GetAllReportComponents()
BEGIN
  SELECT c.ReportComponentID, c.ReportComponentTypeID FROM ReportComponent c ORDER BY c.ReportComponentID;
END //

DELIMITER ;

-- The Detail... elements are the Daily forms; headers, footers and the QR code are Internal.
INSERT INTO ReportComponent (ReportComponentID, ReportComponentTypeID, IsDateSupported) VALUES
  (1, 1, 1), (2, 1, 1), (3, 1, 1), (4, 1, 1), (5, 1, 0), (6, 1, 1), (7, 1, 1), (8, 1, 1), (9, 1, 1),
  (10, 1, 1), (11, 1, 0), (12, 1, 1), (13, 1, 1), (14, 1, 1), (15, 1, 1), (16, 1, 1), (17, 1, 1),
  (18, 1, 1), (19, 1, 1), (20, 1, 1), (21, 1, 1), (22, 1, 1), (23, 1, 1), (24, 1, 1), (25, 1, 1),
  (26, 1, 0), (27, 2, 0), (28, 2, 1), (29, 2, 1), (30, 2, 1), (31, 1, 1), (32, 2, 1), (33, 2, 1),
  (34, 1, 1), (35, 1, 1), (36, 1, 1), (37, 2, 1), (38, 3, 0), (39, 3, 0), (40, 3, 0), (41, 3, 0),
  (42, 3, 0), (43, 1, 1);

-- Template 2 is the details template (DETAILTEMPLATEID).
INSERT INTO ReportTemplate (ReportTemplateID, Name, ReportTemplateTypeID) VALUES
  (1, 'Compliance', 1),
  (2, 'Details', 1),
  (3, 'Thérapie – aperçu', 1);

INSERT INTO ReportTemplateComponent (ReportTemplateID, ReportComponentID, ReportSectionTypeID, SortOrder) VALUES
  (1, 38, 1, 1), (1, 4, 2, 2), (1, 1, 2, 3), (1, 7, 2, 4), (1, 42, 3, 5),
  (2, 38, 1, 1), (2, 28, 2, 2), (2, 29, 2, 3), (2, 30, 2, 4), (2, 27, 2, 5), (2, 33, 2, 6), (2, 42, 3, 7),
  (3, 39, 1, 1), (3, 35, 2, 2), (3, 34, 2, 3), (3, 36, 2, 4), (3, 41, 3, 5);
