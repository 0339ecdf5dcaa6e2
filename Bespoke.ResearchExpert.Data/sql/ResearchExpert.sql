-- The ResearchExpert database for Bespoke.ResearchExpert.Data, in MariaDB's dialect: its tables,
-- the stored procedures the data managers call (one per call, named after it, with the parameters
-- it passes and the columns it reads), and the rows Database.Init looks for. A procedure's return
-- value is its OUT parameter ReturnValue: the new key for Add, 1 or 0 for Update, Delete and
-- Retrieve (done, found), the number of documents for GetDocumentCount.
-- Load it with:  mariadb < ResearchExpert.sql   (it creates what is missing and keeps existing rows)

CREATE DATABASE IF NOT EXISTS ResearchExpert CHARACTER SET utf8mb4;
USE ResearchExpert;

-- ==== Tables ====

CREATE TABLE IF NOT EXISTS Role (
    `Key` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(30) NOT NULL UNIQUE,
    Description VARCHAR(255) NULL
);

CREATE TABLE IF NOT EXISTS DocumentType (
    `Key` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(30) NOT NULL UNIQUE,
    FileExtension VARCHAR(10) NULL,
    HttpContentType VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS User (
    `Key` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Username VARCHAR(30) NOT NULL UNIQUE,
    Password VARCHAR(30) NULL,
    IsSiteAdministrator TINYINT UNSIGNED NOT NULL DEFAULT 0,
    FullName VARCHAR(60) NULL,
    EmailAddress VARCHAR(128) NULL,
    Url VARCHAR(255) NULL
);

CREATE TABLE IF NOT EXISTS `Group` (
    `Key` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserKey INT NOT NULL,
    Name VARCHAR(60) NOT NULL,
    UNIQUE (UserKey, Name),
    FOREIGN KEY (UserKey) REFERENCES User (`Key`) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS UserGroupLink (
    UserKey INT NOT NULL,
    GroupKey INT NOT NULL,
    RoleKey INT NOT NULL,
    PRIMARY KEY (UserKey, GroupKey),
    FOREIGN KEY (UserKey) REFERENCES User (`Key`) ON DELETE CASCADE,
    FOREIGN KEY (GroupKey) REFERENCES `Group` (`Key`) ON DELETE CASCADE,
    FOREIGN KEY (RoleKey) REFERENCES Role (`Key`)
);

CREATE TABLE IF NOT EXISTS Repository (
    `Key` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserKey INT NOT NULL,
    CreationDate DATETIME NOT NULL,
    Name VARCHAR(30) NOT NULL,
    Description VARCHAR(255) NULL,
    UNIQUE (UserKey, Name),
    FOREIGN KEY (UserKey) REFERENCES User (`Key`) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS RepositoryUserLink (
    RepositoryKey INT NOT NULL,
    UserKey INT NOT NULL,
    RoleKey INT NOT NULL,
    PRIMARY KEY (RepositoryKey, UserKey),
    FOREIGN KEY (RepositoryKey) REFERENCES Repository (`Key`) ON DELETE CASCADE,
    FOREIGN KEY (UserKey) REFERENCES User (`Key`) ON DELETE CASCADE,
    FOREIGN KEY (RoleKey) REFERENCES Role (`Key`)
);

CREATE TABLE IF NOT EXISTS RepositoryGroupLink (
    RepositoryKey INT NOT NULL,
    GroupKey INT NOT NULL,
    RoleKey INT NOT NULL,
    PRIMARY KEY (RepositoryKey, GroupKey),
    FOREIGN KEY (RepositoryKey) REFERENCES Repository (`Key`) ON DELETE CASCADE,
    FOREIGN KEY (GroupKey) REFERENCES `Group` (`Key`) ON DELETE CASCADE,
    FOREIGN KEY (RoleKey) REFERENCES Role (`Key`)
);

CREATE TABLE IF NOT EXISTS Author (
    `Key` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    FullName VARCHAR(60) NOT NULL UNIQUE,
    Affiliation VARCHAR(60) NULL
);

CREATE TABLE IF NOT EXISTS PublicationSourceType (
    `Key` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(60) NOT NULL UNIQUE
);

CREATE TABLE IF NOT EXISTS PublicationSource (
    `Key` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(60) NOT NULL UNIQUE,
    TypeKey INT NOT NULL,
    FOREIGN KEY (TypeKey) REFERENCES PublicationSourceType (`Key`)
);

CREATE TABLE IF NOT EXISTS Keyword (
    `Key` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Word VARCHAR(50) NOT NULL UNIQUE
);

CREATE TABLE IF NOT EXISTS Document (
    `Key` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    DocumentTypeKey INT NOT NULL,
    RepositoryKey INT NOT NULL,
    Title VARCHAR(255) NOT NULL,
    AuthorKey INT NOT NULL,
    PublicationSourceKey INT NOT NULL,
    PublicationDate DATETIME NULL,
    Abstract LONGTEXT NULL,
    FileName VARCHAR(255) NULL,
    Data LONGBLOB NULL,
    FOREIGN KEY (DocumentTypeKey) REFERENCES DocumentType (`Key`),
    FOREIGN KEY (RepositoryKey) REFERENCES Repository (`Key`) ON DELETE CASCADE,
    FOREIGN KEY (AuthorKey) REFERENCES Author (`Key`),
    FOREIGN KEY (PublicationSourceKey) REFERENCES PublicationSource (`Key`)
);

CREATE TABLE IF NOT EXISTS DocumentKeywordLink (
    DocumentKey INT NOT NULL,
    KeywordKey INT NOT NULL,
    PRIMARY KEY (DocumentKey, KeywordKey),
    FOREIGN KEY (DocumentKey) REFERENCES Document (`Key`) ON DELETE CASCADE,
    FOREIGN KEY (KeywordKey) REFERENCES Keyword (`Key`) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS Review (
    `Key` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    DocumentKey INT NOT NULL,
    CreationDate DATETIME NOT NULL,
    UserKey INT NOT NULL,
    Rating TINYINT UNSIGNED NOT NULL,
    Comments LONGTEXT NULL,
    Data LONGBLOB NULL,
    FOREIGN KEY (DocumentKey) REFERENCES Document (`Key`) ON DELETE CASCADE,
    FOREIGN KEY (UserKey) REFERENCES User (`Key`) ON DELETE CASCADE
);

-- ==== Rows Database.Init looks for ====

INSERT IGNORE INTO Role (Name, Description) VALUES
    ('Observer', 'May read the documents and reviews of a repository.'),
    ('User', 'May add documents and reviews to a repository.'),
    ('Administrator', 'May change a repository and who has access to it.');

INSERT IGNORE INTO DocumentType (Name, FileExtension, HttpContentType) VALUES
    ('AdobeAcrobat', '.pdf', 'application/pdf');

INSERT IGNORE INTO Author (FullName, Affiliation) VALUES ('Unknown', NULL);

INSERT IGNORE INTO PublicationSourceType (Name) VALUES ('Unknown');

INSERT IGNORE INTO PublicationSource (Name, TypeKey)
    SELECT 'Unknown', t.`Key` FROM PublicationSourceType t WHERE t.Name = 'Unknown';

-- ==== Procedures ====
-- Parameters carry the names the callers give them, so columns are always named with their table.

DELIMITER //

-- Role

CREATE OR REPLACE PROCEDURE LoadRole()
BEGIN
    SELECT * FROM Role r ORDER BY r.`Key`;
END //

CREATE OR REPLACE PROCEDURE RetrieveRoleByKey(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM Role r WHERE r.`Key` = `Key`;
    SET ReturnValue = FOUND_ROWS();
END //

-- DocumentType

CREATE OR REPLACE PROCEDURE LoadDocumentType()
BEGIN
    SELECT * FROM DocumentType t ORDER BY t.`Key`;
END //

CREATE OR REPLACE PROCEDURE RetrieveDocumentTypeByKey(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM DocumentType t WHERE t.`Key` = `Key`;
    SET ReturnValue = FOUND_ROWS();
END //

-- User

CREATE OR REPLACE PROCEDURE AddUser(IN Username VARCHAR(30), IN Password VARCHAR(30), IN IsSiteAdministrator TINYINT UNSIGNED,
    IN FullName VARCHAR(60), IN EmailAddress VARCHAR(128), IN Url VARCHAR(255), OUT ReturnValue INT)
BEGIN
    INSERT INTO User (Username, Password, IsSiteAdministrator, FullName, EmailAddress, Url)
        VALUES (Username, Password, IsSiteAdministrator, FullName, EmailAddress, Url);
    SET ReturnValue = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE DeleteUser(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    DELETE FROM User WHERE User.`Key` = `Key`;
    SET ReturnValue = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE LoadUser()
BEGIN
    SELECT * FROM User u ORDER BY u.`Key`;
END //

CREATE OR REPLACE PROCEDURE RetrieveUserByKey(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM User u WHERE u.`Key` = `Key`;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE RetrieveUserByUsername(IN Username VARCHAR(30), OUT ReturnValue INT)
BEGIN
    SELECT * FROM User u WHERE u.Username = Username;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE UpdateUser(IN `Key` INT, IN Username VARCHAR(30), IN Password VARCHAR(30), IN IsSiteAdministrator TINYINT UNSIGNED,
    IN FullName VARCHAR(60), IN EmailAddress VARCHAR(128), IN Url VARCHAR(255), OUT ReturnValue INT)
BEGIN
    SELECT COUNT(*) INTO ReturnValue FROM User u WHERE u.`Key` = `Key`;
    UPDATE User u SET u.Username = Username, u.Password = Password, u.IsSiteAdministrator = IsSiteAdministrator,
        u.FullName = FullName, u.EmailAddress = EmailAddress, u.Url = Url
        WHERE u.`Key` = `Key`;
END //

-- Group

CREATE OR REPLACE PROCEDURE AddGroup(IN UserKey INT, IN Name VARCHAR(60), OUT ReturnValue INT)
BEGIN
    INSERT INTO `Group` (UserKey, Name) VALUES (UserKey, Name);
    SET ReturnValue = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE DeleteGroup(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    DELETE FROM `Group` WHERE `Group`.`Key` = `Key`;
    SET ReturnValue = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE LoadGroup()
BEGIN
    SELECT * FROM `Group` g ORDER BY g.`Key`;
END //

CREATE OR REPLACE PROCEDURE LoadGroupByUserKey(IN UserKey INT)
BEGIN
    SELECT * FROM `Group` g WHERE g.UserKey = UserKey ORDER BY g.`Key`;
END //

CREATE OR REPLACE PROCEDURE RetrieveGroupByKey(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM `Group` g WHERE g.`Key` = `Key`;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE RetrieveGroupByName(IN UserKey INT, IN Name VARCHAR(60), OUT ReturnValue INT)
BEGIN
    SELECT * FROM `Group` g WHERE g.UserKey = UserKey AND g.Name = Name;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE UpdateGroup(IN `Key` INT, IN UserKey INT, IN Name VARCHAR(60), OUT ReturnValue INT)
BEGIN
    SELECT COUNT(*) INTO ReturnValue FROM `Group` g WHERE g.`Key` = `Key`;
    UPDATE `Group` g SET g.UserKey = UserKey, g.Name = Name WHERE g.`Key` = `Key`;
END //

-- UserGroupLink

CREATE OR REPLACE PROCEDURE AddUserGroupLink(IN UserKey INT, IN GroupKey INT, IN RoleKey INT)
BEGIN
    INSERT INTO UserGroupLink (UserKey, GroupKey, RoleKey) VALUES (UserKey, GroupKey, RoleKey);
END //

CREATE OR REPLACE PROCEDURE DeleteUserGroupLink(IN UserKey INT, IN GroupKey INT, OUT ReturnValue INT)
BEGIN
    DELETE FROM UserGroupLink WHERE UserGroupLink.UserKey = UserKey AND UserGroupLink.GroupKey = GroupKey;
    SET ReturnValue = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE LoadUserGroupLinkByUserKey(IN UserKey INT)
BEGIN
    SELECT * FROM UserGroupLink l WHERE l.UserKey = UserKey ORDER BY l.GroupKey;
END //

CREATE OR REPLACE PROCEDURE LoadUserGroupLinkByGroupKey(IN GroupKey INT)
BEGIN
    SELECT * FROM UserGroupLink l WHERE l.GroupKey = GroupKey ORDER BY l.UserKey;
END //

CREATE OR REPLACE PROCEDURE RetrieveUserGroupLinkByKey(IN UserKey INT, IN GroupKey INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM UserGroupLink l WHERE l.UserKey = UserKey AND l.GroupKey = GroupKey;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE UpdateUserGroupLink(IN UserKey INT, IN GroupKey INT, IN RoleKey INT, OUT ReturnValue INT)
BEGIN
    SELECT COUNT(*) INTO ReturnValue FROM UserGroupLink l WHERE l.UserKey = UserKey AND l.GroupKey = GroupKey;
    UPDATE UserGroupLink l SET l.RoleKey = RoleKey WHERE l.UserKey = UserKey AND l.GroupKey = GroupKey;
END //

-- Repository

CREATE OR REPLACE PROCEDURE AddRepository(IN UserKey INT, IN Name VARCHAR(30), IN Description VARCHAR(255),
    OUT CreationDate DATETIME, OUT ReturnValue INT)
BEGIN
    SET CreationDate = NOW();
    INSERT INTO Repository (UserKey, CreationDate, Name, Description) VALUES (UserKey, CreationDate, Name, Description);
    SET ReturnValue = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE DeleteRepository(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    DELETE FROM Repository WHERE Repository.`Key` = `Key`;
    SET ReturnValue = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE LoadRepository()
BEGIN
    SELECT * FROM Repository r ORDER BY r.`Key`;
END //

CREATE OR REPLACE PROCEDURE LoadRepositoryByUserKey(IN UserKey INT)
BEGIN
    SELECT * FROM Repository r WHERE r.UserKey = UserKey ORDER BY r.`Key`;
END //

CREATE OR REPLACE PROCEDURE RetrieveRepositoryByKey(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM Repository r WHERE r.`Key` = `Key`;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE RetrieveRepositoryByName(IN UserKey INT, IN Name VARCHAR(30), OUT ReturnValue INT)
BEGIN
    SELECT * FROM Repository r WHERE r.UserKey = UserKey AND r.Name = Name;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE UpdateRepository(IN `Key` INT, IN UserKey INT, IN Name VARCHAR(30), IN Description VARCHAR(255), OUT ReturnValue INT)
BEGIN
    SELECT COUNT(*) INTO ReturnValue FROM Repository r WHERE r.`Key` = `Key`;
    UPDATE Repository r SET r.UserKey = UserKey, r.Name = Name, r.Description = Description WHERE r.`Key` = `Key`;
END //

-- RepositoryUserLink

CREATE OR REPLACE PROCEDURE AddRepositoryUserLink(IN RepositoryKey INT, IN UserKey INT, IN RoleKey INT)
BEGIN
    INSERT INTO RepositoryUserLink (RepositoryKey, UserKey, RoleKey) VALUES (RepositoryKey, UserKey, RoleKey);
END //

CREATE OR REPLACE PROCEDURE DeleteRepositoryUserLink(IN RepositoryKey INT, IN UserKey INT, OUT ReturnValue INT)
BEGIN
    DELETE FROM RepositoryUserLink
        WHERE RepositoryUserLink.RepositoryKey = RepositoryKey AND RepositoryUserLink.UserKey = UserKey;
    SET ReturnValue = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE LoadRepositoryUserLinkByRepositoryKey(IN RepositoryKey INT)
BEGIN
    SELECT * FROM RepositoryUserLink l WHERE l.RepositoryKey = RepositoryKey ORDER BY l.UserKey;
END //

CREATE OR REPLACE PROCEDURE LoadRepositoryUserLinkByUserKey(IN UserKey INT)
BEGIN
    SELECT * FROM RepositoryUserLink l WHERE l.UserKey = UserKey ORDER BY l.RepositoryKey;
END //

CREATE OR REPLACE PROCEDURE RetrieveRepositoryUserLinkByKey(IN RepositoryKey INT, IN UserKey INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM RepositoryUserLink l WHERE l.RepositoryKey = RepositoryKey AND l.UserKey = UserKey;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE UpdateRepositoryUserLink(IN RepositoryKey INT, IN UserKey INT, IN RoleKey INT, OUT ReturnValue INT)
BEGIN
    SELECT COUNT(*) INTO ReturnValue FROM RepositoryUserLink l WHERE l.RepositoryKey = RepositoryKey AND l.UserKey = UserKey;
    UPDATE RepositoryUserLink l SET l.RoleKey = RoleKey WHERE l.RepositoryKey = RepositoryKey AND l.UserKey = UserKey;
END //

-- RepositoryGroupLink

CREATE OR REPLACE PROCEDURE AddRepositoryGroupLink(IN RepositoryKey INT, IN GroupKey INT, IN RoleKey INT)
BEGIN
    INSERT INTO RepositoryGroupLink (RepositoryKey, GroupKey, RoleKey) VALUES (RepositoryKey, GroupKey, RoleKey);
END //

CREATE OR REPLACE PROCEDURE DeleteRepositoryGroupLink(IN RepositoryKey INT, IN GroupKey INT, OUT ReturnValue INT)
BEGIN
    DELETE FROM RepositoryGroupLink
        WHERE RepositoryGroupLink.RepositoryKey = RepositoryKey AND RepositoryGroupLink.GroupKey = GroupKey;
    SET ReturnValue = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE LoadRepositoryGroupLinkByRepositoryKey(IN RepositoryKey INT)
BEGIN
    SELECT * FROM RepositoryGroupLink l WHERE l.RepositoryKey = RepositoryKey ORDER BY l.GroupKey;
END //

CREATE OR REPLACE PROCEDURE LoadRepositoryGroupLinkByGroupKey(IN GroupKey INT)
BEGIN
    SELECT * FROM RepositoryGroupLink l WHERE l.GroupKey = GroupKey ORDER BY l.RepositoryKey;
END //

CREATE OR REPLACE PROCEDURE RetrieveRepositoryGroupLinkByKey(IN RepositoryKey INT, IN GroupKey INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM RepositoryGroupLink l WHERE l.RepositoryKey = RepositoryKey AND l.GroupKey = GroupKey;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE UpdateRepositoryGroupLink(IN RepositoryKey INT, IN GroupKey INT, IN RoleKey INT, OUT ReturnValue INT)
BEGIN
    SELECT COUNT(*) INTO ReturnValue FROM RepositoryGroupLink l WHERE l.RepositoryKey = RepositoryKey AND l.GroupKey = GroupKey;
    UPDATE RepositoryGroupLink l SET l.RoleKey = RoleKey WHERE l.RepositoryKey = RepositoryKey AND l.GroupKey = GroupKey;
END //

-- Author

CREATE OR REPLACE PROCEDURE AddAuthor(IN FullName VARCHAR(60), IN Affiliation VARCHAR(60), OUT ReturnValue INT)
BEGIN
    INSERT INTO Author (FullName, Affiliation) VALUES (FullName, Affiliation);
    SET ReturnValue = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE DeleteAuthor(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    DELETE FROM Author WHERE Author.`Key` = `Key`;
    SET ReturnValue = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE LoadAuthor()
BEGIN
    SELECT * FROM Author a ORDER BY a.`Key`;
END //

CREATE OR REPLACE PROCEDURE RetrieveAuthorByKey(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM Author a WHERE a.`Key` = `Key`;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE RetrieveAuthorByFullName(IN FullName VARCHAR(60), OUT ReturnValue INT)
BEGIN
    SELECT * FROM Author a WHERE a.FullName = FullName;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE UpdateAuthor(IN `Key` INT, IN FullName VARCHAR(60), IN Affiliation VARCHAR(60), OUT ReturnValue INT)
BEGIN
    SELECT COUNT(*) INTO ReturnValue FROM Author a WHERE a.`Key` = `Key`;
    UPDATE Author a SET a.FullName = FullName, a.Affiliation = Affiliation WHERE a.`Key` = `Key`;
END //

-- PublicationSourceType

CREATE OR REPLACE PROCEDURE AddPublicationSourceType(IN Name VARCHAR(60), OUT ReturnValue INT)
BEGIN
    INSERT INTO PublicationSourceType (Name) VALUES (Name);
    SET ReturnValue = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE DeletePublicationSourceType(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    DELETE FROM PublicationSourceType WHERE PublicationSourceType.`Key` = `Key`;
    SET ReturnValue = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE LoadPublicationSourceType()
BEGIN
    SELECT * FROM PublicationSourceType t ORDER BY t.`Key`;
END //

CREATE OR REPLACE PROCEDURE RetrievePublicationSourceTypeByKey(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM PublicationSourceType t WHERE t.`Key` = `Key`;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE RetrievePublicationSourceTypeByName(IN Name VARCHAR(60), OUT ReturnValue INT)
BEGIN
    SELECT * FROM PublicationSourceType t WHERE t.Name = Name;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE UpdatePublicationSourceType(IN `Key` INT, IN Name VARCHAR(60), OUT ReturnValue INT)
BEGIN
    SELECT COUNT(*) INTO ReturnValue FROM PublicationSourceType t WHERE t.`Key` = `Key`;
    UPDATE PublicationSourceType t SET t.Name = Name WHERE t.`Key` = `Key`;
END //

-- PublicationSource

CREATE OR REPLACE PROCEDURE AddPublicationSource(IN Name VARCHAR(60), IN TypeKey INT, OUT ReturnValue INT)
BEGIN
    INSERT INTO PublicationSource (Name, TypeKey) VALUES (Name, TypeKey);
    SET ReturnValue = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE DeletePublicationSource(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    DELETE FROM PublicationSource WHERE PublicationSource.`Key` = `Key`;
    SET ReturnValue = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE LoadPublicationSource()
BEGIN
    SELECT * FROM PublicationSource s ORDER BY s.`Key`;
END //

CREATE OR REPLACE PROCEDURE LoadPublicationSourceByTypeKey(IN TypeKey INT)
BEGIN
    SELECT * FROM PublicationSource s WHERE s.TypeKey = TypeKey ORDER BY s.`Key`;
END //

CREATE OR REPLACE PROCEDURE RetrievePublicationSourceByKey(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM PublicationSource s WHERE s.`Key` = `Key`;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE RetrievePublicationSourceByName(IN Name VARCHAR(60), OUT ReturnValue INT)
BEGIN
    SELECT * FROM PublicationSource s WHERE s.Name = Name;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE UpdatePublicationSource(IN `Key` INT, IN Name VARCHAR(60), IN TypeKey INT, OUT ReturnValue INT)
BEGIN
    SELECT COUNT(*) INTO ReturnValue FROM PublicationSource s WHERE s.`Key` = `Key`;
    UPDATE PublicationSource s SET s.Name = Name, s.TypeKey = TypeKey WHERE s.`Key` = `Key`;
END //

-- Keyword

CREATE OR REPLACE PROCEDURE AddKeyword(IN Word VARCHAR(50), OUT ReturnValue INT)
BEGIN
    INSERT INTO Keyword (Word) VALUES (Word);
    SET ReturnValue = LAST_INSERT_ID();
END //

-- Returns the key of the keyword with this word, adding it first when there is none.
CREATE OR REPLACE PROCEDURE CreateKeyword(IN Word VARCHAR(50), OUT ReturnValue INT)
BEGIN
    SET ReturnValue = (SELECT k.`Key` FROM Keyword k WHERE k.Word = Word);
    IF ReturnValue IS NULL THEN
        INSERT INTO Keyword (Word) VALUES (Word);
        SET ReturnValue = LAST_INSERT_ID();
    END IF;
END //

CREATE OR REPLACE PROCEDURE DeleteKeyword(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    DELETE FROM Keyword WHERE Keyword.`Key` = `Key`;
    SET ReturnValue = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE LoadKeyword()
BEGIN
    SELECT * FROM Keyword k ORDER BY k.Word;
END //

CREATE OR REPLACE PROCEDURE RetrieveKeywordByKey(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM Keyword k WHERE k.`Key` = `Key`;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE RetrieveKeywordByWord(IN Word VARCHAR(50), OUT ReturnValue INT)
BEGIN
    SELECT * FROM Keyword k WHERE k.Word = Word;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE UpdateKeyword(IN `Key` INT, IN Word VARCHAR(50), OUT ReturnValue INT)
BEGIN
    SELECT COUNT(*) INTO ReturnValue FROM Keyword k WHERE k.`Key` = `Key`;
    UPDATE Keyword k SET k.Word = Word WHERE k.`Key` = `Key`;
END //

-- Document

CREATE OR REPLACE PROCEDURE AddDocument(IN DocumentTypeKey INT, IN RepositoryKey INT, IN Title VARCHAR(255), IN AuthorKey INT,
    IN PublicationSourceKey INT, IN PublicationDate DATETIME, IN Abstract LONGTEXT, IN FileName VARCHAR(255), IN Data LONGBLOB,
    OUT ReturnValue INT)
BEGIN
    INSERT INTO Document (DocumentTypeKey, RepositoryKey, Title, AuthorKey, PublicationSourceKey, PublicationDate, Abstract, FileName, Data)
        VALUES (DocumentTypeKey, RepositoryKey, Title, AuthorKey, PublicationSourceKey, PublicationDate, Abstract, FileName, Data);
    SET ReturnValue = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE DeleteDocument(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    DELETE FROM Document WHERE Document.`Key` = `Key`;
    SET ReturnValue = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE GetDocumentCount(IN RepositoryKey INT, OUT ReturnValue INT)
BEGIN
    SELECT COUNT(*) INTO ReturnValue FROM Document d WHERE d.RepositoryKey = RepositoryKey;
END //

CREATE OR REPLACE PROCEDURE LoadDocument(IN RepositoryKey INT)
BEGIN
    SELECT * FROM Document d WHERE d.RepositoryKey = RepositoryKey ORDER BY d.`Key`;
END //

CREATE OR REPLACE PROCEDURE LoadDocumentByDocumentTypeKey(IN RepositoryKey INT, IN DocumentTypeKey INT)
BEGIN
    SELECT * FROM Document d WHERE d.RepositoryKey = RepositoryKey AND d.DocumentTypeKey = DocumentTypeKey ORDER BY d.`Key`;
END //

CREATE OR REPLACE PROCEDURE LoadDocumentByAuthorKey(IN RepositoryKey INT, IN AuthorKey INT)
BEGIN
    SELECT * FROM Document d WHERE d.RepositoryKey = RepositoryKey AND d.AuthorKey = AuthorKey ORDER BY d.`Key`;
END //

CREATE OR REPLACE PROCEDURE LoadDocumentByPublicationSourceKey(IN RepositoryKey INT, IN PublicationSourceKey INT)
BEGIN
    SELECT * FROM Document d WHERE d.RepositoryKey = RepositoryKey AND d.PublicationSourceKey = PublicationSourceKey ORDER BY d.`Key`;
END //

CREATE OR REPLACE PROCEDURE RetrieveDocumentByKey(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM Document d WHERE d.`Key` = `Key`;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE UpdateDocument(IN `Key` INT, IN DocumentTypeKey INT, IN RepositoryKey INT, IN Title VARCHAR(255), IN AuthorKey INT,
    IN PublicationSourceKey INT, IN PublicationDate DATETIME, IN Abstract LONGTEXT, IN FileName VARCHAR(255), IN Data LONGBLOB,
    OUT ReturnValue INT)
BEGIN
    SELECT COUNT(*) INTO ReturnValue FROM Document d WHERE d.`Key` = `Key`;
    UPDATE Document d SET d.DocumentTypeKey = DocumentTypeKey, d.RepositoryKey = RepositoryKey, d.Title = Title,
        d.AuthorKey = AuthorKey, d.PublicationSourceKey = PublicationSourceKey, d.PublicationDate = PublicationDate,
        d.Abstract = Abstract, d.FileName = FileName, d.Data = Data
        WHERE d.`Key` = `Key`;
END //

-- DocumentKeywordLink

CREATE OR REPLACE PROCEDURE AddDocumentKeywordLink(IN DocumentKey INT, IN KeywordKey INT)
BEGIN
    INSERT INTO DocumentKeywordLink (DocumentKey, KeywordKey) VALUES (DocumentKey, KeywordKey);
END //

-- Links the document to the keyword unless they are linked already.
CREATE OR REPLACE PROCEDURE CreateDocumentKeywordLink(IN DocumentKey INT, IN KeywordKey INT)
BEGIN
    IF NOT EXISTS (SELECT * FROM DocumentKeywordLink l WHERE l.DocumentKey = DocumentKey AND l.KeywordKey = KeywordKey) THEN
        INSERT INTO DocumentKeywordLink (DocumentKey, KeywordKey) VALUES (DocumentKey, KeywordKey);
    END IF;
END //

CREATE OR REPLACE PROCEDURE DeleteDocumentKeywordLink(IN DocumentKey INT, IN KeywordKey INT, OUT ReturnValue INT)
BEGIN
    DELETE FROM DocumentKeywordLink
        WHERE DocumentKeywordLink.DocumentKey = DocumentKey AND DocumentKeywordLink.KeywordKey = KeywordKey;
    SET ReturnValue = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE LoadDocumentKeywordLinkByDocumentKey(IN DocumentKey INT)
BEGIN
    SELECT * FROM DocumentKeywordLink l WHERE l.DocumentKey = DocumentKey ORDER BY l.KeywordKey;
END //

CREATE OR REPLACE PROCEDURE LoadDocumentKeywordLinkByKeywordKey(IN KeywordKey INT)
BEGIN
    SELECT * FROM DocumentKeywordLink l WHERE l.KeywordKey = KeywordKey ORDER BY l.DocumentKey;
END //

CREATE OR REPLACE PROCEDURE RetrieveDocumentKeywordLinkByKey(IN DocumentKey INT, IN KeywordKey INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM DocumentKeywordLink l WHERE l.DocumentKey = DocumentKey AND l.KeywordKey = KeywordKey;
    SET ReturnValue = FOUND_ROWS();
END //

-- Review

CREATE OR REPLACE PROCEDURE AddReview(IN DocumentKey INT, IN UserKey INT, IN Rating TINYINT UNSIGNED, IN Comments LONGTEXT, IN Data LONGBLOB,
    OUT CreationDate DATETIME, OUT ReturnValue INT)
BEGIN
    SET CreationDate = NOW();
    INSERT INTO Review (DocumentKey, CreationDate, UserKey, Rating, Comments, Data)
        VALUES (DocumentKey, CreationDate, UserKey, Rating, Comments, Data);
    SET ReturnValue = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE DeleteReview(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    DELETE FROM Review WHERE Review.`Key` = `Key`;
    SET ReturnValue = ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE LoadReview(IN DocumentKey INT)
BEGIN
    SELECT * FROM Review r WHERE r.DocumentKey = DocumentKey ORDER BY r.`Key`;
END //

CREATE OR REPLACE PROCEDURE RetrieveReviewByKey(IN `Key` INT, OUT ReturnValue INT)
BEGIN
    SELECT * FROM Review r WHERE r.`Key` = `Key`;
    SET ReturnValue = FOUND_ROWS();
END //

CREATE OR REPLACE PROCEDURE UpdateReview(IN `Key` INT, IN Rating TINYINT UNSIGNED, IN Comments LONGTEXT, IN Data LONGBLOB, OUT ReturnValue INT)
BEGIN
    SELECT COUNT(*) INTO ReturnValue FROM Review r WHERE r.`Key` = `Key`;
    UPDATE Review r SET r.Rating = Rating, r.Comments = Comments, r.Data = Data WHERE r.`Key` = `Key`;
END //

DELIMITER ;
