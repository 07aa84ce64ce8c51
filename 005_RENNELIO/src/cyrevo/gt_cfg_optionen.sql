-- Options of the Configuration Utility, read by GT_CU_SQLiteReader from gt_cfg_optionen.sqlite
-- beside cyrevo.exe. The build makes that file: sqlite3 gt_cfg_optionen.sqlite < gt_cfg_optionen.sql
-- Hidden is declared BOOLEAN so that System.Data.SQLite hands it back as bool.
-- Optionen is the pattern a (lower-cased) value must match; an empty one allows any value.
-- The row gt_confpath is read as gt_conf_app.
CREATE TABLE gtdaoptionen (
    GtfCoption TEXT PRIMARY KEY,
    Default_Values TEXT NOT NULL DEFAULT '',
    Hidden BOOLEAN NOT NULL DEFAULT 0,
    Optionen TEXT NOT NULL DEFAULT '',
    Description_DE TEXT NOT NULL DEFAULT '',
    Description_EN TEXT NOT NULL DEFAULT '',
    Value_Range_DE TEXT NOT NULL DEFAULT '',
    Value_Range_EN TEXT NOT NULL DEFAULT ''
);
INSERT INTO gtdaoptionen VALUES
('gt_binpath', '', 0, '', 'Programmordner', 'Program folder', 'Pfad', 'Path'),
('gt_textpath', '', 0, '', 'Ordner der Texte und der version.txt', 'Folder of the texts and of version.txt', 'Pfad', 'Path'),
('gt_confpath', '', 0, '', 'Konfiguration der Ebene App', 'Configuration of the app layer', 'Pfad', 'Path'),
('gt_conf_unit', '', 0, '', 'Konfiguration der Ebene Unit', 'Configuration of the unit layer', 'Pfad', 'Path'),
('gt_conf_project', '', 0, '', 'Konfiguration der Ebene Projekt', 'Configuration of the project layer', 'Pfad', 'Path'),
('gt_conf_user', '', 0, '', 'Konfiguration der Ebene Benutzer', 'Configuration of the user layer', 'Pfad', 'Path'),
('gt_resource_folder', '', 0, '', 'Ressourcenordner', 'Resource folder', 'Pfad', 'Path'),
('gt_version_string', '', 1, '', 'Version', 'Version', 'Text', 'Text'),
('gt_show_license_dialog', 'true', 0, '^(true|false)$', 'Lizenzdialog zeigen', 'Show the licence dialog', 'true, false', 'true, false');
