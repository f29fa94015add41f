-- The database that the SQL Server stand-in serves, in MariaDB: tables, procedures, seed.
-- Loaded at every start: it creates what is missing and keeps the data.
CREATE DATABASE IF NOT EXISTS SelviLix;
CREATE USER IF NOT EXISTS 'selvilix'@'%' IDENTIFIED BY 'selvilix';
GRANT ALL ON SelviLix.* TO 'selvilix'@'%';
USE SelviLix;

CREATE TABLE IF NOT EXISTS SecGroup (
    SecGroupID INT AUTO_INCREMENT PRIMARY KEY,
    SecGroupName VARCHAR(50) NOT NULL,
    SecGroupDesc VARCHAR(255) NOT NULL
);

CREATE TABLE IF NOT EXISTS SecUser (
    SecUserID INT AUTO_INCREMENT PRIMARY KEY,
    SecUserLogin VARCHAR(50) NOT NULL UNIQUE,
    SecUserName VARCHAR(100) NOT NULL,
    SecUserPassword VARCHAR(50) NOT NULL,
    SecGroupID INT NOT NULL REFERENCES SecGroup (SecGroupID)
);

CREATE TABLE IF NOT EXISTS EventTypes (
    EventTypeID INT AUTO_INCREMENT PRIMARY KEY,
    EventTypeDesc VARCHAR(100) NOT NULL,
    CaseTypeID INT NOT NULL,
    EventCode VARCHAR(10) NOT NULL,
    ProgressEvent CHAR(1) NOT NULL,
    LookupEvent CHAR(1) NOT NULL,
    EventReportCode VARCHAR(10) NOT NULL,
    MinuteDuration INT NOT NULL,
    TimeChoices VARCHAR(100) NOT NULL,
    DefaultTime VARCHAR(10) NOT NULL,
    ShowCourt CHAR(1) NOT NULL,
    ShowCourtRoom CHAR(1) NOT NULL,
    ShowEndDate CHAR(1) NOT NULL,
    ShowAmount CHAR(1) NOT NULL,
    MDECCode VARCHAR(10) NOT NULL,
    InsertedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    AllowEndTimeBlank CHAR(1) NOT NULL,
    LookupFlagTab2 CHAR(1) NOT NULL,
    LookupFlagTab3 CHAR(1) NOT NULL
);

-- Seed: the group Administrators and the user admin, password admin (as HashPwd hashes it).
INSERT IGNORE INTO SecGroup (SecGroupID, SecGroupName, SecGroupDesc) VALUES (1, 'Administrators', 'Security administrators');
INSERT IGNORE INTO SecUser (SecUserID, SecUserLogin, SecUserName, SecUserPassword, SecGroupID)
    VALUES (1, 'admin', 'Administrator', 'fIdUH9Pz71AW4S1BGQDIemBGqOg=', 1);

DELIMITER //

CREATE OR REPLACE PROCEDURE _SecUserLogin(paramAction VARCHAR(50), paramSecUserLogin VARCHAR(50), paramSecUserPassword VARCHAR(50))
BEGIN
    IF paramAction = 'login' THEN
        SELECT u.SecUserID, u.SecGroupID, u.SecUserName, g.SecGroupDesc
        FROM SecUser u JOIN SecGroup g ON g.SecGroupID = u.SecGroupID
        WHERE u.SecUserLogin = paramSecUserLogin AND u.SecUserPassword = paramSecUserPassword;
    END IF;
END //

CREATE OR REPLACE PROCEDURE sysRaltaZoUtilities(paramAction VARCHAR(50), paramUserID INT, paramSecGroupID INT,
    paramSecGroupDesc VARCHAR(255), paramSecGroupName VARCHAR(255))
BEGIN
    CASE paramAction
        WHEN 'SecGroupReadGroupList' THEN
            SELECT SecGroupID, SecGroupDesc, SecGroupName FROM SecGroup ORDER BY SecGroupID;
        WHEN 'SecGroupPerformInsert' THEN
            INSERT INTO SecGroup (SecGroupName, SecGroupDesc) VALUES (paramSecGroupName, paramSecGroupDesc);
            SELECT LAST_INSERT_ID() AS SecGroupID;
        WHEN 'SecGroupPerformUpdate' THEN
            UPDATE SecGroup SET SecGroupName = paramSecGroupName, SecGroupDesc = paramSecGroupDesc
            WHERE SecGroupID = paramSecGroupID;
        WHEN 'SecGroupPerformDelete' THEN
            DELETE FROM SecGroup WHERE SecGroupID = paramSecGroupID;
    END CASE;
END //

-- Text that the grid leaves empty comes as NULL and is kept as ''.
CREATE OR REPLACE PROCEDURE sysRaltaZoRefDataUtilities(paramAction VARCHAR(50), paramEventTypeID INT,
    paramEventTypeDesc VARCHAR(255), paramCaseTypeID INT, paramEventCode VARCHAR(255), paramProgressEvent CHAR(1),
    paramLookupEvent CHAR(1), paramEventReportCode VARCHAR(255), paramMinuteDuration INT, paramTimeChoices VARCHAR(255),
    paramDefaultTime VARCHAR(255), paramShowCourt CHAR(1), paramShowCourtRoom CHAR(1), paramShowEndDate CHAR(1),
    paramShowAmount CHAR(1), paramMDECCode VARCHAR(255), paramAllowEndTimeBlank CHAR(1), paramLookupFlagTab2 CHAR(1),
    paramLookupFlagTab3 CHAR(1))
BEGIN
    CASE paramAction
        WHEN 'SelectEventTypes' THEN
            SELECT * FROM EventTypes ORDER BY EventTypeID;
        WHEN 'EventTypesInsert' THEN
            INSERT INTO EventTypes (EventTypeDesc, CaseTypeID, EventCode, ProgressEvent, LookupEvent, EventReportCode,
                MinuteDuration, TimeChoices, DefaultTime, ShowCourt, ShowCourtRoom, ShowEndDate, ShowAmount, MDECCode,
                AllowEndTimeBlank, LookupFlagTab2, LookupFlagTab3)
            VALUES (paramEventTypeDesc, paramCaseTypeID, IFNULL(paramEventCode, ''), paramProgressEvent, paramLookupEvent,
                IFNULL(paramEventReportCode, ''), paramMinuteDuration, IFNULL(paramTimeChoices, ''), IFNULL(paramDefaultTime, ''),
                paramShowCourt, paramShowCourtRoom, paramShowEndDate, paramShowAmount, IFNULL(paramMDECCode, ''),
                paramAllowEndTimeBlank, paramLookupFlagTab2, paramLookupFlagTab3);
            SELECT * FROM EventTypes WHERE EventTypeID = LAST_INSERT_ID();
        WHEN 'EventTypesUpdate' THEN
            UPDATE EventTypes SET EventTypeDesc = paramEventTypeDesc, CaseTypeID = paramCaseTypeID,
                EventCode = IFNULL(paramEventCode, ''), ProgressEvent = paramProgressEvent, LookupEvent = paramLookupEvent,
                EventReportCode = IFNULL(paramEventReportCode, ''), MinuteDuration = paramMinuteDuration,
                TimeChoices = IFNULL(paramTimeChoices, ''), DefaultTime = IFNULL(paramDefaultTime, ''),
                ShowCourt = paramShowCourt, ShowCourtRoom = paramShowCourtRoom, ShowEndDate = paramShowEndDate,
                ShowAmount = paramShowAmount, MDECCode = IFNULL(paramMDECCode, ''), AllowEndTimeBlank = paramAllowEndTimeBlank,
                LookupFlagTab2 = paramLookupFlagTab2, LookupFlagTab3 = paramLookupFlagTab3
            WHERE EventTypeID = paramEventTypeID;
            SELECT * FROM EventTypes WHERE EventTypeID = paramEventTypeID;
        WHEN 'EventTypesDelete' THEN
            DELETE FROM EventTypes WHERE EventTypeID = paramEventTypeID;
    END CASE;
END //

DELIMITER ;
