-- sut.db, GARDENOR's central configuration: the schema of the entity classes in
-- 001_GARDENOR/src/Shared/DB/Model ([Table] and property names, keys, store types as Entity
-- Framework maps them for SQLite), with the rows the program reads by id.
-- How an environment's configuration/database/sut.db is made from it: see the README.

CREATE TABLE "SyncServerUsage" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "GroupId" integer NOT NULL,
    "GroupType" int NOT NULL,
    "Position" int NOT NULL,
    "SyncServerId" integer NOT NULL
);

CREATE TABLE "TblAccessGroup" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "BlnLocked" smallint,
    "OldId" integer NOT NULL,
    "TxtComment" nvarchar,
    "TxtGroupName" nvarchar
);

CREATE TABLE "TblAccessGroupMember" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "AccessType" int NOT NULL,
    "IntGroupId" integer,
    "IntMemberId" integer
);

CREATE TABLE "TblAccessGroupUsage" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "GroupId" integer,
    "UsageType" int NOT NULL,
    "UserId" integer
);

CREATE TABLE "TblCOMPUTER" (
    "IntComputerId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "BlnLocked" smallint,
    "IntComputerGroupId" integer,
    "TxtComment" nvarchar,
    "TxtComputerName" nvarchar
);

CREATE TABLE "TblCOMPUTERGROUP" (
    "IntComputerGroupId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "BlnLocked" smallint,
    "IntSystemDetailId" integer,
    "IntSystemEnvId" integer,
    "TxtComment" nvarchar,
    "TxtComputerGroupName" nvarchar
);

CREATE TABLE "TblCreoLicFiles" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Comment" nvarchar,
    "DisplayName" nvarchar,
    "Locked" int NOT NULL,
    "PsfKeyName" nvarchar,
    "SortPos" int NOT NULL
);

CREATE TABLE "TblCreoLicServer" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "BackupBehavior" int NOT NULL,
    "Behavior" int NOT NULL,
    "Comment" nvarchar,
    "CreoLicServer" nvarchar,
    "DisplayName" nvarchar,
    "IsBackup" int NOT NULL,
    "Locked" int NOT NULL,
    "SortPos" int NOT NULL
);

CREATE TABLE "TblCustomProjectGroup" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Color" nvarchar,
    "Description" nvarchar,
    "GroupType" int NOT NULL,
    "Image" nvarchar,
    "Locked" int NOT NULL,
    "Name" nvarchar,
    "Pos" integer NOT NULL
);

CREATE TABLE "TblCustomProjectGroupAggregation" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "CpgId" integer NOT NULL,
    "Pos" int NOT NULL,
    "PrjId" integer NOT NULL,
    "PrjType" int NOT NULL
);

CREATE TABLE "TblFreeStyleProject" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "CommandArgs" nvarchar,
    "Comment" nvarchar,
    "CustomImage" nvarchar,
    "DataDir" nvarchar,
    "DisplayName" nvarchar,
    "Executable" nvarchar,
    "Hidden" int,
    "Locked" int,
    "ProjectDir" nvarchar,
    "ProjectName" nvarchar,
    "SortPos" int NOT NULL,
    "UseProjectGroup" int,
    "WorkingDir" nvarchar
);

CREATE TABLE "TblGARDENORLicServer" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Active" smallint NOT NULL,
    "Comment" nvarchar,
    "MainServers" nvarchar(4000),
    "SystemEnvId" integer NOT NULL
);

CREATE TABLE "TblGardenorStatus" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "GardenorStatusType" int NOT NULL,
    "IntValue" int NOT NULL,
    "TxtValue" nvarchar
);

CREATE TABLE "TblLdapQuery" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Comment" nvarchar,
    "Query" nvarchar
);

CREATE TABLE "TblMultiUnitAggregation" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "UnitId" integer NOT NULL,
    "Locked" bit NOT NULL,
    "AncestorId" integer NOT NULL
);

CREATE TABLE "TblPROJECT" (
    "IntProjectId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "BlnHidden" smallint,
    "BlnLocked" smallint,
    "BlnToolbox" smallint,
    "BlnUseGroups" smallint,
    "CreoAgentHome" nvarchar,
    "DefaultLicBorrowDuration" int,
    "ExternStartCmd" nvarchar,
    "ExternStartCmdArgs" nvarchar,
    "HighestShipCode" nvarchar,
    "LowestShipCode" nvarchar,
    "MaxLicBorrowDuration" int,
    "PsfAggregationType" int NOT NULL,
    "PtcDefaultLicServer" integer,
    "PtcDefaultLicServerBehavior" integer,
    "PtcWfCache" nvarchar,
    "PtcWfRoot" nvarchar,
    "SortPos" int NOT NULL,
    "SutAutoReg" nvarchar(1),
    "SutAutoRen" nvarchar(1),
    "SutDtoolsUserDir" nvarchar,
    "SutSyncProekeys" smallint,
    "SyncBeforeProjectStart" int NOT NULL,
    "SutWcContext" nvarchar,
    "SutWcContextType" nvarchar,
    "SutWcSetOnline" nvarchar(1),
    "SutWcSrvName" nvarchar,
    "SutWcSrvUrl" nvarchar,
    "SutWcWs" nvarchar,
    "TbxAdmin" nvarchar(1),
    "TbxConfig" nvarchar,
    "TbxSearchMode" nvarchar(1),
    "TxtApplProiName" nvarchar,
    "TxtApplprojectdir" nvarchar,
    "TxtComment" nvarchar,
    "TxtCreoappid" nvarchar(2),
    "TxtLangId" nvarchar(2),
    "TxtProeDir" nvarchar,
    "TxtProeKey" nvarchar,
    "TxtProePathId" nvarchar(2),
    "TxtProeUserDir" nvarchar,
    "TxtProjectImage" nvarchar,
    "TxtProjectName" nvarchar,
    "TxtSutData" nvarchar,
    "TxtToolboxConfigFileName" nvarchar,
    "UseExternStart" int
);

CREATE TABLE "TblPROJECTENVADD" (
    "IntProjectEnvAddId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "IntProjectId" integer,
    "TxtParam" nvarchar,
    "TxtParamValue" nvarchar(3072)
);

CREATE TABLE "TblPROJECTGROUP" (
    "IntProjectGroupId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "BlnLocked" smallint,
    "TxtComment" nvarchar,
    "TxtProjectGroupName" nvarchar
);

CREATE TABLE "TblPROJECTGROUPDETAILS" (
    "IntProjectGroupDetailsId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "IntProjectGroupId" integer,
    "IntUserId" integer
);

CREATE TABLE "TblPROJECTRIGHTS" (
    "IntProjectRightsId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "IntProjectGroupId" integer,
    "IntProjectId" integer,
    "IntStatus" smallint,
    "ProjectType" int NOT NULL
);

CREATE TABLE "TblPsfFileAggregation" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "AccessType" int NOT NULL,
    "PsfKeyId" integer NOT NULL,
    "UserId" integer NOT NULL
);

CREATE TABLE "TblRightGroups" (
    "IntRightGroupId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "BlnLocked" smallint NOT NULL,
    "TxtComment" nvarchar,
    "TxtPathToImg" nvarchar,
    "TxtRightGroupName" nvarchar
);

CREATE TABLE "TblRightRightGroupAssociation" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "IntRightGroupId" integer NOT NULL,
    "IntRightId" integer NOT NULL,
    "TxtValue" nvarchar
);

CREATE TABLE "TblShadowUser" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "BlnLocked" smallint,
    "ObjectSid" nvarchar,
    "TxtComment" nvarchar,
    "TxtSutAlias" nvarchar,
    "TxtSutAliasLong" nvarchar,
    "TxtSutAliasShort" nvarchar
);

CREATE TABLE "TblSYNCSERVER" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Active" smallint,
    "CheckSumValidate" smallint,
    "IsMain" int NOT NULL,
    "RestBase" nvarchar,
    "SyncType" int NOT NULL,
    "TxtComment" nvarchar,
    "TxtPath" nvarchar,
    "TxtServername" nvarchar
);

CREATE TABLE "TblSYNCSERVERENVRELATION" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Active" smallint,
    "Position" int,
    "Env_IntSystemEnvId" integer,
    "SyncServer_IntId" integer
);

CREATE TABLE "TblSYSTEMENV" (
    "IntSystemEnvId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "AlwaysShowPaa" nvarchar(1),
    "Autostart" smallint,
    "BrowserUrls" nvarchar,
    "BuwSmlLibPath" nvarchar,
    "CalLicExtensions" nvarchar(1),
    "CompressWs" nvarchar(1),
    "ConfigFileLocation" int,
    "ConfigInHome" nvarchar(1),
    "CopyConfigPro" nvarchar(1),
    "CopyConfigSup" nvarchar(1),
    "CopyConfigWin" nvarchar(1),
    "CopyConfVal" smallint,
    "CopyIlinkTemplates" nvarchar(1),
    "CreateDesktopLink" smallint,
    "CreateStLinks" nvarchar(1),
    "CreoAgentHome" nvarchar,
    "DefaultLicBorrowDuration" int,
    "DelAllMenuEntries" nvarchar(1),
    "DelConfigProInHome" nvarchar(1),
    "DelConfigProInStart" nvarchar(1),
    "DelConfigProInText" nvarchar(1),
    "DelConfigSupInText" nvarchar(1),
    "DelConfigWinInHome" nvarchar(1),
    "DelConfigWinInStart" nvarchar(1),
    "DelConfigWinInText" nvarchar(1),
    "DeleteConfVal" smallint,
    "DeleteFromClient" smallint,
    "DelIlinkTemplates" nvarchar(1),
    "DesktopLinkArguments" nvarchar,
    "DesktopLinkDisplayName" nvarchar,
    "DesktopLinkExecutionPath" nvarchar,
    "DisableSatServer" int,
    "DisplayCreoSel" smallint,
    "DisplayInvalidProjects" nvarchar,
    "DisplayLangSel" smallint,
    "EnableProe" nvarchar(1),
    "EnableProi" nvarchar(1),
    "EnableStopBatches" nvarchar(1),
    "EnableWfKeys" nvarchar(1),
    "FilterCreoLang" smallint,
    "GetLicExtensions" nvarchar(1),
    "GetUsedBy" nvarchar(1),
    "HelpUrl" nvarchar,
    "IeZone" nvarchar(1),
    "IlinkDataserver" nvarchar,
    "IlinkOnProestart" nvarchar(1),
    "IlLang" nvarchar(1),
    "ItemsPerPage" int,
    "Lang" nvarchar(1),
    "LogNoProjectPermissions" smallint,
    "MaxHttpUpload" nvarchar(1),
    "MaxLicBorrowDuration" int,
    "NumberDisplayProjects" nvarchar(3),
    "OptimizeActivex" nvarchar(1),
    "PaaDisableSupport" smallint,
    "PaaInsideILink" nvarchar(1),
    "PdmBackupDelayTime" nvarchar(2),
    "PdmBackupDir" nvarchar,
    "PdmLdbPath" nvarchar,
    "PersistentStoolsLws" nvarchar(1),
    "PersistentUserLws" nvarchar(1),
    "PlotConfigDir" nvarchar,
    "PlotFileDir" nvarchar,
    "PpsThreads" smallint,
    "ProeDir" nvarchar,
    "ProeStdKey" nvarchar,
    "ProeUserDir" nvarchar,
    "ProeWithoutProi" nvarchar(1),
    "ProiDir" nvarchar,
    "ProiStartKey" nvarchar,
    "ProiUserDir" nvarchar,
    "ProwtThreads" nvarchar(1),
    "PsfAggregationType" int NOT NULL,
    "SyncBeforeProjectStart" int NOT NULL,
    "PtcCacheLimit" integer,
    "PtcDefaultLicServer" integer,
    "PtcDefaultLicServerBehavior" integer,
    "PtcNotifyInterval" smallint,
    "PtcStatusRefreshInterval" smallint,
    "PtcWfCache" nvarchar,
    "PtcWfRoot" nvarchar,
    "RedirectProe" nvarchar(1),
    "RowsCount" int,
    "SendErrorResult" smallint,
    "SendResult" smallint,
    "SetIeSecurity" nvarchar(1),
    "ShowAutoProjects" smallint,
    "ShowLics" nvarchar(1),
    "StartPortMap" nvarchar(1),
    "StoolsCfgLw" nvarchar,
    "StoolsLwMapping" nvarchar(1),
    "StoolsLwPath" nvarchar,
    "StoolsPwd" nvarchar,
    "StoolsUserName" nvarchar,
    "SutAddBuwSp" smallint,
    "SutAutoReg" nvarchar(1),
    "SutAutoRen" nvarchar(1),
    "SutCheckWssize" smallint,
    "SutClientCacheThreads" nvarchar(2),
    "SutConfigAdmin" nvarchar,
    "SutConfigAdminPwd" nvarchar,
    "SutConfigExchange" nvarchar,
    "SutData" nvarchar,
    "SutDisableClientCache" smallint,
    "SutDtoolsUserDir" nvarchar,
    "SutDupGroup" smallint,
    "SutForceRegister" smallint,
    "SutLocalCacheRoot" nvarchar,
    "SutMc" nvarchar,
    "SutOnlyProjectKey" nvarchar(1),
    "SutRegWeblink" smallint,
    "SutStartSystemMonitorOnDebug" smallint,
    "SutStopWssize" integer,
    "SutSyncProeKeys" nvarchar(1),
    "SutTbxAdmin" nvarchar,
    "SutTbxAdminPwd" nvarchar,
    "SutUseConfigadmin" smallint,
    "SutUseExchangeFolder" smallint,
    "SutUseTbxadmin" smallint,
    "SutWaitForClientCache" smallint,
    "SutWaitforRegister" smallint,
    "SutWarnWssize" integer,
    "SutWcContext" nvarchar,
    "SutWcContextType" nvarchar(1),
    "SutWcSetOnline" nvarchar(1),
    "SutWcSrvName" nvarchar,
    "SutWcSrvUrl" nvarchar,
    "SutWcWs" nvarchar,
    "SutWppAutoreg" smallint,
    "SutWppAutoren" smallint,
    "SutWppSetOnline" nvarchar(1),
    "SutWppWcSrvName" nvarchar,
    "SutWppWcSrvUrl" nvarchar,
    "SyncActive" smallint,
    "SyncCron" nvarchar,
    "SyncCronType" nvarchar(2),
    "SyncDays" nvarchar,
    "SyncDestination" nvarchar,
    "SyncHour" nvarchar(2),
    "SyncInterval" nvarchar,
    "SyncMinute" nvarchar(2),
    "SyncOnDisconnect" smallint,
    "SyncTimeZone" nvarchar,
    "TbxAdmin" nvarchar(1),
    "TbxConfig" nvarchar,
    "TbxSearchMode" nvarchar(1),
    "TimeoutFlexServer" nvarchar(1),
    "TrailDir" nvarchar,
    "UiFileLocation" int,
    "UserConfigDir" nvarchar,
    "UserConfigPro" nvarchar,
    "UserConfigWin" nvarchar,
    "UserLw" nvarchar,
    "UserLwMapping" nvarchar(1),
    "UserName" nvarchar,
    "UserPwd" nvarchar,
    "UserServer" nvarchar,
    "WppClientRestart" smallint,
    "WppClientService" nvarchar,
    "LicenseAutoCheckin" int
);

CREATE TABLE "TblSYSTEMENVADD" (
    "IntSystemEnvAddId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "IntSystemEnvId" integer,
    "TxtParam" nvarchar,
    "TxtParamValue" nvarchar(3072)
);

CREATE TABLE "TblUnit" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "BlnLocked" smallint,
    "IntSysEnvId" integer,
    "IsMultiUnit" int,
    "TxtComment" nvarchar,
    "TxtConfigPath" nvarchar,
    "TxtUnitName" nvarchar,
    "UnitTyp" nvarchar,
    "ChildTyps" nvarchar
);

CREATE TABLE "TblUSER" (
    "IntUserId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "BlnAdmin" smallint,
    "BlnLocked" smallint,
    "GardenorAdmin" smallint,
    "IntUserGroupId" integer,
    "TxtComment" nvarchar,
    "TxtEmail" nvarchar,
    "TxtSutAlias" nvarchar,
    "TxtSutAliasLong" nvarchar,
    "TxtSutAliasShort" nvarchar,
    "TxtUserName" nvarchar
);

CREATE TABLE "TblUSERGROUP" (
    "IntUserGroupId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "BlnLocked" smallint,
    "IntSystemDetailId" integer,
    "IntSystemEnvId" integer,
    "TxtComment" nvarchar,
    "TxtUserGroupName" nvarchar
);

CREATE TABLE "TblUserRightGroupAssociation" (
    "IntId" INTEGER PRIMARY KEY AUTOINCREMENT,
    "BlnLocked" smallint NOT NULL,
    "IntRightGroupId" integer NOT NULL,
    "IntUserId" integer NOT NULL,
    "TxtComment" nvarchar
);

-- The main environment's settings (global settings, read as system environment 1).
INSERT INTO "TblSYSTEMENV" ("IntSystemEnvId", "PsfAggregationType", "SyncBeforeProjectStart") VALUES (1, 0, 2);
-- Sync server 1, the main server. TxtServername and TxtPath (the share above the environment
-- folder) are filled in for the environment; the Configurator needs them.
INSERT INTO "TblSYNCSERVER" ("IntId", "IsMain", "Active", "CheckSumValidate", "SyncType") VALUES (1, 1, 1, 0, 0);
-- The status row of the Advanced Extension (GTGardenorStatus.AdvancedExt), off.
INSERT INTO "TblGardenorStatus" ("IntId", "GardenorStatusType", "IntValue") VALUES (1, 0, 0);
-- The built-in project groupings, one per GTProjectGrouping type other than Custom, at the type's
-- default position (with no image of their own they show the type's); the Configurator's grouping
-- page and the Starter's groupings look them up by type.
INSERT INTO "TblCustomProjectGroup" ("GroupType", "Name", "Pos", "Locked") VALUES
    (1, 'Creo Parametric', 100, 0),
    (2, 'Creo Direct', 101, 0),
    (3, 'Creo Simulate', 102, 0),
    (4, 'Creo Layout', 103, 0),
    (5, 'Creo Options Modeler', 104, 0),
    (6, 'Apps', 150, 0),
    (100, 'Mathcad', 200, 0),
    (101, 'Creo Illustrate', 300, 0),
    (102, 'Direct Modeling', 350, 0),
    (103, 'Direct Drafting', 360, 0),
    (104, 'Creo Schematics', 400, 0),
    (105, 'KeyShot', 500, 0),
    (106, 'Geomagic Design X', 800, 0);
