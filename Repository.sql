-- The variables repository, for MariaDB (stands in for SQL Server's LocalRepository2).
-- category: 0 = variable (VB expression text), 1 = workflow (XAML), 2 = routing configuration (XML).
CREATE TABLE IF NOT EXISTS Variables (
  id char(36) NOT NULL PRIMARY KEY,
  name varchar(128) NOT NULL,
  variableType varchar(256) NOT NULL,
  applicationScope varchar(160) NULL,
  environmentScope int NULL,
  `readonly` tinyint(1) NULL,
  category int NULL,
  defaultValue longtext NULL,
  runtimeValue longtext NULL,
  createdDT datetime NOT NULL,
  updatedDT datetime NULL,
  description varchar(512) NULL,
  checkOut tinyint(1) NULL,
  errorText longtext NULL
);

-- The environment scope of each application deployed on a machine.
CREATE TABLE IF NOT EXISTS Targets (
  id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  name varchar(128) NOT NULL,
  deployedApplicationFullName varchar(512) NULL,
  scope int NULL
);
