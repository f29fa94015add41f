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

DELIMITER ;
