using GalaSoft.MvvmLight.Messaging;
using GT_Material_Browser;
using GT_Material_Browser.Daten;
using GT_Material_Browser.Properties;
using GT_Material_Browser.UI;
using GT_Material_Browser.ViewModel;
using RENNELIO.Messages;
using MahApps.Metro.Controls.Dialogs;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RENNELIO.ViewModel
{
    internal class GTStartPageViewModel : GTBindableBaseNoValidation, IGTHasReset
    {
        #region Klassen Variablen
        private GTDelegateCommand _ordnerClickCommand;
        public GTDelegateCommand OrdnerClickCommand
        {
            get
            {
                return _ordnerClickCommand;
            }
            set
            {
                SetProperty(ref _ordnerClickCommand, value);
            }
        }
        private GTDelegateCommand _saveClickCommand;
        public GTDelegateCommand SaveClickCommand
        {
            get
            {
                return _saveClickCommand;
            }
            set
            {
                SetProperty(ref _saveClickCommand, value);
            }
        }
        private GTDelegateCommand _addClickCommand;
        public GTDelegateCommand AddClickCommand
        {
            get
            {
                return _addClickCommand;
            }
            set
            {
                SetProperty(ref _addClickCommand, value);
            }
        }
        private GTDelegateCommand _deleteClickCommand;

        public GTDelegateCommand DeleteClickCommand
        {
            get
            {
                return _deleteClickCommand;
            }
            set
            {
                SetProperty(ref _deleteClickCommand, value);
            }
        }
        private GTDelegateCommand _toMtlClickCommand;
        public GTDelegateCommand ToMtlClickCommand
        {
            get
            {
                return _toMtlClickCommand;
            }
            set
            {
                SetProperty(ref _toMtlClickCommand, value);
            }
        }
        private GTDelegateCommand _reloadClickCommand;
        public GTDelegateCommand ReloadClickCommand
        {
            get
            {
                return _reloadClickCommand;
            }
            set
            {
                SetProperty(ref _reloadClickCommand, value);
            }
        }
        private GTDelegateCommand _pathUpdateCommand;
        public GTDelegateCommand PathUpdateCommand
        {
            get
            {
                return _pathUpdateCommand;
            }
            set
            {
                SetProperty(ref _pathUpdateCommand, value);
            }
        }
        private GTDelegateCommand _subFolderCommand;
        public GTDelegateCommand SubFolderCommand
        {
            get
            {
                return _subFolderCommand;
            }
            set
            {
                SetProperty(ref _subFolderCommand, value);
            }
        }
        private string _ordnerClickCommandText;
        private bool _commandActivate = false;
        private List<GTListParameter> savedParameter = new List<GTListParameter>();
        private List<GTMtlFile> changedFiles = new List<GTMtlFile>();
        private List<GTListParameter> deleteParameter = new List<GTListParameter>();
        private TrulyObservableCollection<GTMtlFile> _mtl_files = new TrulyObservableCollection<GTMtlFile>();
        private TrulyObservableCollection<GTListParameter> _OBS_parameter = new TrulyObservableCollection<GTListParameter>();

        private readonly GTAddParameterDialog dialog = new GTAddParameterDialog();
        private readonly GTDeleteParameterDialog delDialog = new GTDeleteParameterDialog();
        private readonly GTSplitDialog splitDialog = new GTSplitDialog();
        private readonly GTIfThenDialog ifThenDialog = new GTIfThenDialog();
        private readonly GTSetParameterValue setPValue = new GTSetParameterValue();
        private readonly GTSelectDescriptionDialog descriptionDialog = new GTSelectDescriptionDialog();
        private readonly GTSelectParameterType selectPDialog = new GTSelectParameterType();
        private List<string> splitParameterList = new List<string>();
        private List<string> delParameterList = new List<string>();
        private string headerName;
        private GTListParameter paramD;
        private GTParameter multiTypeP;
        private readonly System.Windows.Application app = System.Windows.Application.Current;
        private System.IO.SearchOption option = System.IO.SearchOption.TopDirectoryOnly;
        private const string invalid = "invalid";
        private const string caution = "MatBro_Caution";
        #endregion
        #region Eigenschaften
        private bool _check;
        public bool Check
        {
            get
            {
                return _check;
            }
            set
            {
                SetProperty(ref _check, value);
            }
        }

        public bool CommandActivate
        {
            get
            {
                return _commandActivate;
            }
            set
            {
                SetProperty(ref _commandActivate, value);
            }
        }
        public string OrdnerClickCommandText
        {
            get
            {
                return _ordnerClickCommandText;
            }
            set
            {
                SetProperty(ref _ordnerClickCommandText, value);
            }
        }

        public TrulyObservableCollection<GTMtlFile> mtl_files
        {
            get { return _mtl_files; }
            set { SetProperty(ref _mtl_files, value); }
        }
        public TrulyObservableCollection<GTListParameter> OBS_parameter
        {
            get { return _OBS_parameter; }
            set { SetProperty(ref _OBS_parameter, value); }
        }
        #endregion
        #region Konstruktor
        public GTStartPageViewModel()
        {
            _ordnerClickCommand = new GTDelegateCommand(ShowFolderBrowserDialog);
            _saveClickCommand = new GTDelegateCommand(Save_Click);
            _addClickCommand = new GTDelegateCommand(Add_Click);
            _deleteClickCommand = new GTDelegateCommand(Delete_Click);
            _toMtlClickCommand = new GTDelegateCommand(ToMtl_Click);
            _reloadClickCommand = new GTDelegateCommand(Reload_Click);
            _pathUpdateCommand = new GTDelegateCommand(Path_Update);
            _subFolderCommand = new GTDelegateCommand(SubFolder_Checked);

            OrdnerClickCommand = _ordnerClickCommand;
            SaveClickCommand = _saveClickCommand;
            AddClickCommand = _addClickCommand;
            DeleteClickCommand = _deleteClickCommand;
            ToMtlClickCommand = _toMtlClickCommand;
            ReloadClickCommand = _reloadClickCommand;
            PathUpdateCommand = _pathUpdateCommand;
            SubFolderCommand = _subFolderCommand;

            //beim laden des Programms wurde die Checkbox überprüft und ist immer noch gesetzt
            Check = Settings.Default.SubfolderSetting;
            if (Check)
            {
                option = System.IO.SearchOption.AllDirectories;
            }

            //wenn es Parameter gibt, die gespeichert wurden
            if (Settings.Default.ParameterSetting != null)
            {
                savedParameter = Settings.Default.ParameterSetting;
            }

            // wenn es einen Pfad gibt, der gespeichert wurde
            if (Settings.Default.PathSetting != "")
            {
                OrdnerClickCommandText = Settings.Default.PathSetting;
                GetAllFiles(OrdnerClickCommandText);
            }
        }
        #endregion
        #region Methoden

        #region Ordner - Button

        /// <summary>
        /// FolderBrowserDialog
        /// </summary>
        private void ShowFolderBrowserDialog()
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (OrdnerClickCommandText != "")
            {
                folderBrowserDialog.SelectedPath = OrdnerClickCommandText;
            }
            if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            string path = folderBrowserDialog.SelectedPath;
            if (path != "")
            {
                OrdnerClickCommandText = path;
                mtl_files.Clear();
                OBS_parameter.Clear();
                GetAllFiles(path);
                //finde alle Dateien im ausgewählten Verzeichnis
            }
        }     

        //die eigentliche Methode - finde alle Dateien im ausgewählten Verzeichnis
        private void GetAllFiles(string path)
        {
            List<FileInfo> allMatFiles = new List<FileInfo>();
            DirectoryInfo directory = new DirectoryInfo(path);
            try
            {
                foreach (FileInfo fi in directory.GetFiles("*.*", option))
                {
                    string allFiles = fi.FullName.Replace(path + "\\", "").Trim();
                    GTMtlFile g = new GTMtlFile(allFiles);
                    try
                    {
                        if (!mtl_files.Any(x => x.FileName == allFiles) && fi.Extension == ".mtl")
                        { 
                            ReadFile(fi.FullName, g);
                        }
                        if (fi.Extension == ".mat" && !allMatFiles.Contains(fi))
                        {
                            allMatFiles.Add(fi);
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        Messenger.Default.Send(new GTAskUserMessage(app.Resources["MatBro_FailureRead"].ToString(), ex.Message, MessageDialogStyle.Affirmative, null, null));
                        g.Status = GTMtlFile.FileStatus.FAILURE_WHILE_READ;

                    }
                }
            }
            catch (Exception ex)
            {
                Messenger.Default.Send(new GTAskUserMessage(app.Resources["MatBro_Failure"].ToString(), ex.Message, MessageDialogStyle.Affirmative, null, null));
            }
            LoadSavedParameter();
            AddParamToAllFiles();
            MoveMatFiles(allMatFiles);
        }

        /// <summary>
        /// speichert die Parameter in eine Datei,
        /// damit die Selektierung beim Erneuten laden des Programms wieder sichtbar ist
        /// </summary>
        public void SaveSavedParameter()
        {
            List<GTListParameter> par = new List<GTListParameter>();
            foreach (GTListParameter param in OBS_parameter.OrderBy(y => y.Index).Where(x => x.Selected))
            {
                par.Add(param);
            }
            Settings.Default.ParameterSetting = par;
        }

        /// <summary>
        /// lädt den zuvor gespeicherten Parameter
        /// </summary>
        private void LoadSavedParameter()
        {
            int count = 2;
            //wenn es keinen zu ladenen Parameter gibt --> abbruch
            if (Settings.Default.ParameterSetting == null)
            {
                return;
            }
            foreach (GTListParameter param in Settings.Default.ParameterSetting)
            {
                try
                {
                    GTListParameter parToSel = OBS_parameter.Where(x => x.Name == param.Name).ElementAt(0);
                    parToSel.Selected = true;
                    parToSel.Index = count++;
                }
                catch
                { }
            }
        }

        /// <summary>
        /// fügt die Parameter aus dem Listenpunkt in die einzelnen Mtl-Files ein
        /// </summary>
        private void AddParamToAllFiles()
        {
            foreach (GTMtlFile mtlfile in mtl_files)
            {
                foreach (GTListParameter listparam in OBS_parameter)
                {
                    if (!mtlfile.Parameter.ContainsKey(listparam.Name))
                    {
                        GTParameter param = new GTParameter(listparam.Name);
                        param.Type = listparam.Type;
                        param.Description = listparam.Description;
                        mtlfile.Parameter.Add(listparam.Name, param);
                        param.Unset = "Red";
                    }
                }
            }
        }

        //verschiebt die alten mat-Files in den Ordner "old"
        private void MoveMatFiles(List<FileInfo> matFiles)
        {
            foreach (FileInfo file in matFiles)
            {
                string name = file.Name.Replace(file.Extension, "").ToLower();
                string path = file.FullName.Replace(file.Name, "");
                if (mtl_files.Any(x => System.IO.Path.GetFileNameWithoutExtension(x.FileName).ToLower() == name))
                {
                    DirectoryInfo folder = Directory.CreateDirectory(System.IO.Path.Combine(path, "old"));
                    string matFilePath = System.IO.Path.Combine(path, "old", file.Name.Replace(".mat", "._mat"));
                    if (!folder.GetFiles().Any(x => x.FullName == matFilePath))
                    {
                        file.MoveTo(matFilePath);
                    }
                }
            }
        }

        /// <summary>
        /// Ließt die ausgewählten Dateinen aus und schreibt die Parameter in die Listen
        /// </summary>
        /// <param name="f"> aktuell gelesenes File </param>
        /// <param name="t"> aktueller Pfad </param>
        private void ReadFile(string t, GTMtlFile f)
        {
            using (StreamReader re = new StreamReader(t, Encoding.Default))
            {
                // nach Textblöcken suchen in denen eine Variable gesetzt wird
                Regex _formatRegex = new Regex(@"(?<={)[^{]*?(?=})", ((RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace)));                
                string t2 = re.ReadToEnd();
                t2 = t2.Replace("Ã¤", "ä").Replace("Ã¼", "ü").Replace("Ã¶", "ö").Replace("ÃŸ", "ß");
                t2 = t2.Replace("Ã„", "Ä").Replace("Ãœ", "Ü").Replace("Ã–", "Ö");
                //m ist hier eine Variable die sich im Block befindet (s. _formatRegx
                for (System.Text.RegularExpressions.Match m = _formatRegex.Match(t2); m.Success; m = m.NextMatch())
                {
                    char[] del = { '\'' };
                    GTParameter par = new GTParameter();
                    SplitParameterInformation(m.Value, par);
                    if (par.Type == "String")
                    {
                        par.SetValueWithoutChange( par.Value.Trim(del));
                    }
                    //Zeilen MAT_MODIFIED_ON und MAT_MODIFIED_BY werden nicht angezeigt
                    if (par.Name != "MAT_MODIFIED_ON" && par.Name != "MAT_MODIFIED_BY")
                    {
                        AddParameterToList(f, par);
                    }
                }
                Regex _formatNameRegex = new Regex(@"(?<=^Name...).*", RegexOptions.Multiline);
                Match matNameMatch = _formatNameRegex.Match(t2);
                f.MaterialName = matNameMatch.Value.Trim();
                mtl_files.Add(f);
            }
        }

        /// <summary>
        /// teilt die vollen Parameterinformationen: Name, Value, Description, Type und Acess ab
        /// </summary>
        /// <param name="m"> aktuell gelesene Parameterinformation </param>
        /// <param name="param"></param>
        private void SplitParameterInformation(string m, GTParameter param)
        {
            Regex _parameterInformation = new Regex(@"(?'x'[^\s]*)[\s]*=[\s]*(?'y'(?<!\s).*)", ((RegexOptions.Multiline)));
            for (Match mNew = _parameterInformation.Match(m); mNew.Success; mNew = mNew.NextMatch())
            {
                switch (mNew.Groups[1].Value.ToLower())
                {
                    case "name":
                        param.Name = mNew.Groups[2].Value.Trim();
                        break;
                    case "default":
                        param.SetValueWithoutChange(mNew.Groups[2].Value.Trim());
                        break;
                    case "description":
                        param.Description = mNew.Groups[2].Value.Trim();
                        break;
                    case "type":
                        param.Type = mNew.Groups[2].Value.Trim();
                        break;
                    case "access":
                        param.Access = mNew.Groups[2].Value.Trim();
                        break;
                    default:
                        Messenger.Default.Send(new GTAskUserMessage(app.Resources["MatBro_Failure"].ToString(), mNew.Groups[1].Value.Trim() + " " + app.Resources["MatBro_FailureParameter"], MessageDialogStyle.Affirmative, null, null));
                        break;
                }
            }
        }

        /// <summary>
        /// schreibt die einzelnen geläsenen Parameterinformationen in die Listen mit allen Files 
        /// und in die Liste der Parameter per definiertem PropertyChangedHandler (::TrulyObservableCollection)
        /// </summary>
        /// <param name="f"> gelesenes File </param>
        /// <param name="p"> Parameter aus gelesenem File </param>
        private void AddParameterToList(GTMtlFile f, GTParameter p)
        {
            //wenn der Parameter nicht in der Mtl-Datei vorhanden ist --> hinzufügen
            if (!f.Parameter.ContainsKey(p.Name))
            {
                f.Parameter.Add(p.Name, p);
            }
            //wenn der Parameter nicht in der Liste vorhanden ist --> hinzufügen
            if (!OBS_parameter.Any(x => x.Name == p.Name))
            {
                GTListParameter listparam = new GTListParameter
                {
                    Name = p.Name,
                    Type = p.Type,
                    Description = p.Description
                };
                if (listparam.Name.Contains("PTC_") || listparam.Name == "TEMPERATURE")
                {
                    listparam.Color = "LightGray";
                }
                OBS_parameter.Add(listparam);
            }
            else
            {
                //Parameter ist vorhanden, aber vom anderen Typ
                GTListParameter listparam = OBS_parameter.Where(x => x.Name == p.Name).ElementAt(0);
                //wenn der Typ dem Param noch nicht eingetragen wurde
                  if (!listparam.Type.Contains(p.Type))
                {
                    //überprüfen, ob der Typ enthalten ist
                    StringBuilder type = new StringBuilder(listparam.Type);
                    type.Append(", " + p.Type);
                    listparam.Type = type.ToString();
                }
                //wenn die Description i.O. ist (nicht null und nicht eintragen, wenn es die 
                //Beschreibung schon gibt bspw bei UNITS)
                if (!string.IsNullOrEmpty(p.Description))
                {
                    if(string.IsNullOrEmpty(listparam.Description) || !listparam.Description.Contains(p.Description))
                    {
                        StringBuilder description = new StringBuilder(listparam.Description == null ? "''" : listparam.Description);
                        description.Append(", " + p.Description);
                        listparam.Description = description.ToString();
                        //eingefügt: wenn Beschreibungen ungleich einfarbig (rot)
                        listparam.Color = "Red";
                    }
                }
            }
        }

        #endregion

        #region Save-Button

        /// <summary>
        /// sammelt alle geänderten Files und ob welche geändert wurden
        /// danach wird der Dialog OK / Abbrechen aufgerufen 
        /// </summary>
        private void Save_Click()
        {
            //für den Dialog
            StringBuilder changedFilesName = new StringBuilder();
            foreach (GTMtlFile mtlfile in mtl_files)
            {
                //wenn ein Parameter veändert wurde, dann wird das MtlFile in die changed-Liste eingetragen
                //außerdem wird ein StringBuilder erstellt, in dem die Namen der Files eingetragen werden und im Dialog angezeigt werden
                if (mtlfile.Parameter.Values.Any(x => x.Changed) || mtlfile.Changed)
                {
                    changedFiles.Add(mtlfile);
                    changedFilesName.AppendLine(mtlfile.FileName);
                }
            }
            // wenn es geänderte Files gibt --> Dialog aufrufen
            if (changedFiles.Any())
            {
                Messenger.Default.Send(new GTAskUserMessage(app.Resources["MatBro_SaveChanges"].ToString(), changedFilesName.ToString(), MessageDialogStyle.AffirmativeAndNegative, SaveChanges, null));
            }
            //sonst wird gemeldet, dass es keine Änderungen gibt
            else
            {
                Messenger.Default.Send(new GTAskUserMessage(app.Resources["MatBro_SaveNoChanges_Title"].ToString(), app.Resources["MatBro_SaveNoChanges"].ToString(), MessageDialogStyle.Affirmative, null, null));
            }

        }

        /// <summary>
        /// Änderungen werden gespeichert
        /// </summary>
        /// <param name="obj"></param>
        private void SaveChanges(MessageDialogResult obj)
        {
            if (obj == MessageDialogResult.Affirmative)
            {
                foreach (GTMtlFile f in changedFiles)
                {
                    f.Serialize(OrdnerClickCommandText);
                    f.Parameter.Clear();
                    //Mtl-File wird bei der Observable-Collection ausgetauscht, damit die Funktion ReadFile()
                    //nicht wegen FileName exits überspringt
                    mtl_files.Remove(f);
                    //Mtl-File wird erneut ausgelesen und neu in eine Observable-Collection geschrieben
                    ReadFile(System.IO.Path.Combine(OrdnerClickCommandText, f.FileName), f);
                }
            }
            //liste löschen, damit Dateien beim nächsten Mal nicht doppelt abgespeichert werden
            changedFiles.Clear();
            ReloadFiles(obj);

        }
        #endregion

        #region Add-Button
        private void Add_Click()
        {
            //Dialog als flyout ausgeben
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, dialog, null, true));
            //Dialog-Abbrechen wird abgefangen
            dialog.OK_Button.Click += OK_Button_Click;
            dialog.Cancel_Button.Click += Cancel_Button_Click;
        }

        /// <summary>
        /// bricht das Hinzfügen des Parameters ab
        /// </summary>
        /// <param name="sender"> Auslöser des Events </param>
        /// <param name="e"> Art des Events </param>
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null, null, true));
            dialog.OK_Button.Click -= OK_Button_Click;
            delDialog.OK_Button.Click -= Delete_OK_Click;
            delDialog.Cancel_Button.Click -= Cancel_Button_Click;
            delParameterList.Clear();
            deleteParameter.Clear();
        }

        /// <summary>
        /// fügt den eingegebenen Parameter in die Liste und in alle Mtl-Files ein
        /// </summary>
        /// <param name="sender"> Auslöser des Events </param>
        /// <param name="e"> Art des Events </param>
        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            //Name und Typ müssen eingetragen sein
            if (dialog.pName.Text != "" && dialog.TypBox.Text != "")
            {
                string type = dialog.TypBox.SelectionBoxItem.ToString();
                string parameterName = dialog.pName.Text.ToUpper();
                string description = "";
                if (!string.IsNullOrWhiteSpace(dialog.pDescription.Text))
                {
                    description = "'" + dialog.pDescription.Text + "'";
                }
                GTListParameter listparam = new GTListParameter();
                listparam.Name = parameterName;
                listparam.Type = type;
                listparam.Description = description;
                //wenn der Parameter noch nicht vorhanden ist --> hinzufügen
                if (!OBS_parameter.Any(x => x.Name == parameterName))
                {
                    OBS_parameter.Add(listparam);
                    listparam.Selected = true;
                    foreach (GTMtlFile mtlfile in mtl_files)
                    {
                        GTParameter param = new GTParameter(parameterName);
                        param.Type = type;
                        if (!string.IsNullOrWhiteSpace(description))
                        {
                            param.Description = description;
                        }
                        mtlfile.Parameter.Add(parameterName, param);
                        param.Unset = "Red";
                    }
                }
                else
                {
                    Messenger.Default.Send(new GTAskUserMessage(app.Resources[caution].ToString(), app.Resources["MatBro_ParameterExist1"] + parameterName + app.Resources["MatBro_ParameterExist2"], MessageDialogStyle.Affirmative, null, null));
                }
                //Eingaben zurücksetzen und Dialog schließen
                dialog.pName.Text = "";
                dialog.TypBox.Text = "";
                dialog.pDescription.Text = "";
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null, null, true));
                dialog.OK_Button.Click -= OK_Button_Click;
            }
            else
            {
                Messenger.Default.Send(new GTAskUserMessage(app.Resources["MatBro_InvalidParameter"].ToString(), app.Resources["MatBro_InvalidParameter_Message"].ToString(), MessageDialogStyle.Affirmative, null, null));
            }
        }

        #endregion

        #region Delete-Button
        private void Delete_Click()
        {
            //Dialog aufrufen
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, this.delDialog, null, true));
            // CancelButton wird im "Add" wieder entfernt -> einfügen
            delDialog.Cancel_Button.Click += Cancel_Button_Click;
            delDialog.OK_Button.Click += Delete_OK_Click;
            //Items löschen, falls vorherige Eingaben nicht gelöscht wurden
            delDialog.lbParameter.Items.Clear();
            foreach (GTListParameter param in OBS_parameter)
            {
                //Wenn der Parameter ausgelesen wurde und löschbar ist (nicht PTC und TEMPERATURE)
                if (!delParameterList.Contains(param.Name) && !param.Name.Contains("PTC_") && param.Name != "TEMPERATURE")
                {
                    ListBoxItem it = new ListBoxItem();
                    it.Content = param.Name;
                    delDialog.lbParameter.Items.Add(it);
                }
            }
            //zum Sortieren der Parameterliste, damit sie alphabetisch geordnet ist
            delDialog.lbParameter.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Content", System.ComponentModel.ListSortDirection.Ascending));
            delDialog.lbParameter.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// ruft einen Dialog auf, wenn OK geklickt wurde
        /// </summary>
        /// <param name="sender"> Auslöser des Events </param>
        /// <param name="e"> Art des Events </param>
        private void Delete_OK_Click(object sender, RoutedEventArgs e)
        {         
            string names = "";
            delParameterList.Clear();
            //ausgewählte Parameter merken
            foreach (ListBoxItem item in delDialog.lbParameter.SelectedItems)
            {
                delParameterList.Add(item.Content.ToString());
            }
            deleteParameter.Clear();
            foreach (string pName in delParameterList)
            {
                names = names + pName + "\n";
                foreach (GTListParameter param in OBS_parameter.Where(x => x.Name == pName))
                {
                    deleteParameter.Add(param);
                }
            }
            names = names.Trim();
            //wenn Parameter ausgewählt wurden --> nachfragen
            if (deleteParameter.Count > 0)
            {
                Messenger.Default.Send(new GTAskUserMessage(app.Resources["MatBro_Delete"].ToString(), names, MessageDialogStyle.AffirmativeAndNegative, DeleteParameter, null));
            }
            else
            {
                delParameterList.Clear();
                delDialog.OK_Button.Click -= Delete_OK_Click;
                deleteParameter.Clear();
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null, null, true));
            }
        }

        /// <summary>
        /// löscht die ausgewählten Parameter
        /// </summary>
        private void DeleteParameter(MessageDialogResult obj)
        {
            if (obj == MessageDialogResult.Affirmative)
            {
                foreach (GTListParameter param in deleteParameter)
                {
                    if (OBS_parameter.Any(x => x.Name == param.Name))
                    {
                        OBS_parameter.Remove(param);
                        foreach (GTMtlFile mtlfile in mtl_files)
                        {
                            if (mtlfile.Parameter.ContainsKey(param.Name))
                            {
                                //nur wenn ein Wert gesetzt war, muss das File gespeichert werden
                                if (mtlfile.Parameter[param.Name].Value != null)
                                {
                                    mtlfile.Changed = true;
                                }
                                mtlfile.Parameter.Remove(param.Name);
                            }
                        }
                    }
                }
            }
            delParameterList.Clear();
            delDialog.OK_Button.Click -= Delete_OK_Click;
            deleteParameter.Clear();
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, null, null, true));
        }
        #endregion


        #region CREO ToMtl Button
        /// <summary>
        /// startet das gt_mat_to_mtl.exe der CREO-Installation : Anwender muss CREO gestartet haben
        /// </summary>
        private void ToMtl_Click()
        {
            //liste mit allen xtop-Prozessen
            List<string> Paths = SearchXtop();
                if (Paths.Count == 1)
                {
                    StartIt(Paths);
                }
                // wenn es nicht genau einen Eintrag gibt
                else
                {
                    //wenn es keinen Pfad gibt
                    if(Paths.Count == 0)
                    {
                        Messenger.Default.Send(new GTAskUserMessage(app.Resources["MatBro_Caution"].ToString(), app.Resources["MatBro_NoCreo"].ToString(), MessageDialogStyle.Affirmative, null, null));
                    }
                }

        }

        /// <summary>
        /// legt gt_mat_to_mtl.exe im Temp-Ordner ab und startet es mit der Umgebung der CREO-Installation,
        /// danach werden die Dateien neu gelesen
        /// </summary>
        /// <param name="Paths"> Installationspfade von CREO </param>
        public void StartIt(List<string> Paths)
        {
            string exePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gt_mat_to_mtl.exe");
            File.WriteAllBytes(exePath, GT_Material_Browser.Properties.Resources.gt_mat_to_mtl);
            string creoPath = Paths[0];
            //Bibliotheken und Kommunikationsprogramm von CREO für den Prozess bekannt machen
            Environment.SetEnvironmentVariable("PATH", creoPath + "\\lib;" + Environment.GetEnvironmentVariable("PATH"), EnvironmentVariableTarget.Process);
            Environment.SetEnvironmentVariable("PRO_COMM_MSG_EXE", creoPath + "\\obj\\pro_comm_msg.exe", EnvironmentVariableTarget.Process);
            Environment.SetEnvironmentVariable("PRO_COMM_MSG", creoPath + "\\obj\\pro_comm_msg.exe", EnvironmentVariableTarget.Process);
            //ein abschließender Backslash würde sonst das Anführungszeichen maskieren
            string folder = OrdnerClickCommandText ?? "";
            if (folder.EndsWith("\\"))
            {
                folder = folder + "\\";
            }
            Process process = Process.Start(new ProcessStartInfo(exePath) { Arguments = "\"" + folder + "\"", CreateNoWindow = true });
            process.WaitForExit();
            if (process.HasExited)
            {
                GetAllFiles(OrdnerClickCommandText);
            }
            File.Delete(exePath);
        }

        /// <summary>
        /// sucht die Installationspfade aller laufenden CREO-Prozesse (xtop)
        /// </summary>
        /// <returns> gefundene Installationspfade </returns>
        public static List<string> SearchXtop()
        {
            List<string> paths = new List<string>();
            foreach (Process process in Process.GetProcessesByName("xtop"))
            {
                try
                {
                    string[] parts = process.MainModule.FileName.Split('\\');
                    //Ordner und Dateiname der exe werden abgeschnitten
                    paths.Add(string.Join("\\", parts, 0, parts.Length - 2));
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.ToString());
                }
            }
            return paths;
        }
        #endregion

        #region Reload-Button
        /// <summary>
        /// lädt die Dateien erneut, es öffnet sich ein Abfragedialog vorher
        /// </summary>
        private void Reload_Click()
        {
            Messenger.Default.Send(new GTAskUserMessage(app.Resources["MatBro_Caution"].ToString(), app.Resources["MatBro_Reload_Message"].ToString(), MessageDialogStyle.AffirmativeAndNegative, ReloadFiles, null));
        }

        /// <summary>
        /// läd die Dateien neu
        /// </summary>
        /// <param name="obj">Ergebnis des Dialogs - je nachdem wird die Funktion aufgerufen</param>
        private void ReloadFiles(MessageDialogResult obj)
        {
            //es wird nur ausgeführt, wenn Affirmative - also wenn ja geklickt wurde
            if (obj == MessageDialogResult.Affirmative)
            {
                SaveSavedParameter();
                mtl_files.Clear();
                OBS_parameter.Clear();
                if (!string.IsNullOrEmpty(OrdnerClickCommandText))
                {
                    GetAllFiles(OrdnerClickCommandText);
                }
            }
        }
        #endregion

        #region Pfad - Update

        /// <summary>
        /// aktualisiert die Dateien bei der Eingabe des Pfades
        /// </summary>
        private void Path_Update()
        {
            //wenn es einen Pfad gibt
            if (OrdnerClickCommandText != "")
            {
                DirectoryInfo dir = new DirectoryInfo(OrdnerClickCommandText);
                //wenn es den Pfad gibt
                if (dir.Exists)
                {
                    ReloadFiles(MessageDialogResult.Affirmative);
                }
                //wenn es den Pfad nicht gibt
                else
                {
                    Messenger.Default.Send(new GTAskUserMessage(app.Resources["MatBro_InvalidPath"].ToString(), app.Resources["MatBro_InvalidPath_Message"].ToString(), MessageDialogStyle.Affirmative, null, null));
                }
            }
            else
            {
                mtl_files.Clear();
                OBS_parameter.Clear();
            }
        }
        #endregion

        #region Checkbox
        /// <summary>
        /// ändert den Wert des Types "Subfolder", um im nächsten Schritt die Files zu durchsuchen
        /// </summary>
        private void SubFolder_Checked()
        {
            // wenn der Type der selben gleich ist wie im Startschritt
            if (option == System.IO.SearchOption.TopDirectoryOnly)
            {
                option = System.IO.SearchOption.AllDirectories;
                if (!string.IsNullOrEmpty(OrdnerClickCommandText))
                {
                    GetAllFiles(OrdnerClickCommandText);
                }
                Check = true;
            }
            //wenn der Wert verändert wurde
            else
            {
                option = System.IO.SearchOption.TopDirectoryOnly;
                //uberprüfen, ob schon Ordner mitgelesen wurde
                if (mtl_files.Any(x => x.FileName.Contains("\\")))
                {
                    // true : es wird erneut gelesen, false: es wird nur die Checkbox entfernt, da keine Subfolder gelesen wurden
                    ReloadFiles(MessageDialogResult.Affirmative);
                }
                Check = false;
            }
        }
        #endregion
        #region Funktionen der Dropdown - Buttons
        #region Split
        /// <summary>
        /// ruft den Dialog zum Splitten der ausgewählten Spalte auf
        /// </summary>
        /// <param name="hName"> der zu splittende Header </param>
        public void SplitParameter(string hName)
        {
            headerName = hName;
            splitDialog.enteredSplit.Text = ";";
            splitDialog.enteredFallback.Text = "'-'";
            splitDialog.parameterList.Items.Clear();
            splitParameterList.Clear();
            splitDialog.pName.Text = headerName;
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, splitDialog, null, true));
            splitDialog.minus.Click += Split_Minus_Click;
            splitDialog.plus.Click += Split_Plus_Click;
            splitDialog.OK_Button.Click += Split_OK_Click;
            splitDialog.Cancel_Button.Click += Split_Cancel_Click;
        }

        // Abbruch des Splittens
        private void Split_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, splitDialog, null, true));
            splitDialog.lbParameter.Visibility = Visibility.Hidden;
            splitDialog.plus.Click -= Split_Plus_Click;
            splitDialog.minus.Click -= Split_Minus_Click;
            splitDialog.Cancel_Button.Click -= Split_Cancel_Click;
            splitDialog.lbParameter.SelectionChanged -= ListBox_SelectionChanged;
        }

        /// <summary>
        /// Splittet die bei Value vorhandenen Werte bei einem Trennzeichen auf
        /// auf der Selektierten Spalte und verteilt die Informationen auf die ausgewählten Spalten
        /// </summary>
        /// <param name="sender"> Auslöser des Events </param>
        /// <param name="e"> Art des Events </param>
        private void Split_OK_Click(object sender, RoutedEventArgs e)
        {
            //prüfen, ob Trennzeichen eingegeben wurden
            if (splitDialog.enteredSplit.Text.ToCharArray().Length == 0)
            {
                Messenger.Default.Send(new GTAskUserMessage(app.Resources["MatBro_Caution"].ToString(), app.Resources["MatBro_EnterSplitValue"].ToString(), MessageDialogStyle.Affirmative, null, null));
            }
            else
            {
                char[] splitOn = splitDialog.enteredSplit.Text.ToCharArray();
                foreach (GTMtlFile file in GetSplitFiles(splitOn))
                {
                    SplitParameterValue(file, splitOn);
                }
                //die befüllten Parameter werden ausgewählt
                foreach (string pName in splitParameterList)
                {
                    OBS_parameter.Where(x => x.Name == pName).ElementAt(0).Selected = true;
                }
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, splitDialog, null, true));
                splitDialog.lbParameter.Visibility = Visibility.Hidden;
                splitDialog.plus.Click -= Split_Plus_Click;
                splitDialog.minus.Click -= Split_Minus_Click;
                splitDialog.OK_Button.Click -= Split_OK_Click;
            }
        }

        //sucht Files, die gesplittet werden können (bspw. DUMMY wird nicht bearbeitet, weil dort kein Eintrag vorhanden ist
        private List<GTMtlFile> GetSplitFiles(char[] splitOn)
        {
            List<GTMtlFile> sFile = new List<GTMtlFile>();
            foreach (GTMtlFile file in mtl_files)
            {
                for (int i = 0; i < splitOn.Length; i++)
                {
                    //enthält muss hinzugefügt werden, weil sonst ein Parameter mehrfach hinzugefügt wird
                    //wenn das Trennzeichen mehrfach im Text enthalten ist --> es ändern sich bereits geänderte Texte erneut
                    if (!sFile.Contains(file) && file.Parameter.Values.Any(x => x.Name == headerName && x.Value != null))
                    {
                        sFile.Add(file);
                    }
                }
            }
            //gefundenen splitbaren Files werden ausgegeben
            return sFile;
        }

        /// <summary>
        /// Splittet die Wertangaben und verteilt sie auf die ausgewählten Spalten
        /// </summary>
        /// <param name="f">gerade bearbeitetes File</param>
        /// <param name="splitOn">Trennzeichen</param>
         //splittet die Parameter im aktuell ausgelesenem hName
        private void SplitParameterValue(GTMtlFile f, char[] splitOn)
        {
            string[] value = f.Parameter.Values.Where(x => x.Name == headerName).ElementAt(0).Value.Split(splitOn);
            //Wenn der Value String gefunden wurde und wenn es noch andere Elemente im String gibt
            if (value.Length > 0)
            {
                for (int i = 0; i < splitParameterList.Count; i++)
                {
                    GTParameter p = f.Parameter.Values.Where(x => x.Name == splitParameterList[i]).ElementAt(0);
                    //wenn noch Elemente in der Liste stehen 
                    if (i < value.Length)
                    {
                        p.Value = value[i];
                    }
                    else
                    {
                        p.Value = splitDialog.enteredFallback.Text;
                    }
                    p.Unset = "White";
                }
            }
        }

        //Plus - Button
        private void Split_Plus_Click(object sender, RoutedEventArgs e)
        {
            splitDialog.lbParameter.Items.Clear();
            //es werden Parameter herausgesucht, deren Types der im Header entspricht
            foreach (GTListParameter paramList in OBS_parameter)
            {
                if (!splitParameterList.Contains(paramList.Name) && paramList.Type == OBS_parameter.Where(x => x.Name == headerName).ElementAt(0).Type)
                {
                    ListBoxItem it = new ListBoxItem();
                    it.Content = paramList.Name;
                    splitDialog.lbParameter.Items.Add(it);
                }
            }
            //zum Sortieren der Parameterliste, damit sie alphabetisch geordnet ist
            splitDialog.lbParameter.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Content", System.ComponentModel.ListSortDirection.Ascending));
            splitDialog.lbParameter.Visibility = Visibility.Visible;
            splitDialog.lbParameter.SelectionChanged += ListBox_SelectionChanged;
        }

        /// <summary>
        /// fügt die ausgewählten Parameter in die Liste (ListView) ein
        /// </summary>
        /// <param name="sender"> Auslöser des Events </param>
        /// <param name="e"> Art des ausgelösten Events </param>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem selectedItem = (ListBoxItem)splitDialog.lbParameter.SelectedItem;
            ListViewItem listItem = new ListViewItem();
            listItem.Content = selectedItem.Content;
            splitDialog.parameterList.Items.Add(listItem);
            splitDialog.lbParameter.Visibility = Visibility.Hidden;
            //Wenn der Parameter noch nicht enthalten ist
            if (!splitParameterList.Contains(selectedItem.Content.ToString()))
            {
                splitParameterList.Add(selectedItem.Content.ToString());
            }
            splitDialog.lbParameter.SelectionChanged -= ListBox_SelectionChanged;

        }

        // Minus - Button
        private void Split_Minus_Click(object sender, RoutedEventArgs e)
        {
            //prüfen, ob Element ausgewählt wurde
            if (splitDialog.parameterList.SelectedItems.Count > 0)
            {
                ListViewItem selectedParam = (ListViewItem)splitDialog.parameterList.SelectedItem;
                splitDialog.parameterList.Items.Remove(selectedParam);
                splitParameterList.Remove(selectedParam.Content.ToString());
            }
            else
            {
                Messenger.Default.Send(new GTAskUserMessage(app.Resources["MatBro_Caution"].ToString(), app.Resources["MatBro_ParamRemove"].ToString(), MessageDialogStyle.Affirmative, null, null));
            }
        }
        #endregion
        #region If...Then
        /// <summary>
        /// ruft den Dialog zum Ersetzen von Werten in der ausgewählten Spalte auf
        /// </summary>
        /// <param name="hName"> der zu verändernde Header </param>
        public void IfThenClick(string hName)
        {
            headerName = hName;
            ifThenDialog.enteredIf.Text = "";
            ifThenDialog.enteredThen.Text = "";
            ifThenDialog.pName.Text = headerName;
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, ifThenDialog, null, true));
            ifThenDialog.OK_Button.Click += IfThen_OK_Click;
            ifThenDialog.Cancel_Button.Click += IfThen_Cancel_Click;
        }

        // Cancel - Button
        private void IfThen_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, ifThenDialog, null, true));
            ifThenDialog.OK_Button.Click -= IfThen_OK_Click;
            ifThenDialog.Cancel_Button.Click -= IfThen_Cancel_Click;
        }

        //OK - Button
        private void IfThen_OK_Click(object sender, RoutedEventArgs e)
        {
            //prüft, ob der eingegebene Wert auch von seinem Type her i.O. ist 
            string g = CheckEnteredValue(ifThenDialog.pName.Text, ifThenDialog.enteredThen.Text);
            //wenn der Wert gültig ist, dann weitermachen...
            if (g != invalid)
            {
                foreach (GTMtlFile mtlfile in mtl_files)
                {
                    //überprüfen ob der Parameter enthalten ist und ob enthaltener Param ungüleltig ist
                    if (!string.IsNullOrEmpty(ifThenDialog.enteredIf.Text) && mtlfile.Parameter.Values.Any(x => x.Name == headerName && x.Value != null && x.Value.Contains(ifThenDialog.enteredIf.Text)))
                    {
                        // ersetzen des eingetragenen ifText gegen den eingegebenen thenText
                        mtlfile.Parameter.Values.Where(x => x.Name == headerName).ElementAt(0).Value = mtlfile.Parameter.Values.Where(x => x.Name == headerName).ElementAt(0).Value.Replace(ifThenDialog.enteredIf.Text, g);
                    }
                }
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, ifThenDialog, null, true));
                ifThenDialog.OK_Button.Click -= IfThen_OK_Click;
            }
        }
        #endregion
        #region Set Value
        /// <summary>
        /// ruft den Dialog zum Setzen eines Wertes in der ausgewählten Spalte auf
        /// </summary>
        /// <param name="hName"> der zu verändernde Header </param>
        public void SetValueClick(string hName)
        {
            headerName = hName;
            setPValue.enteredValue.Text = "";
            setPValue.pName.Text = headerName;
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, setPValue, null, true));
            setPValue.OK_Button.Click += Set_OK_Button_Click;
            setPValue.Cancel_Button.Click += Set_Cancel_Button_Click;
        }

        // Cancel - Button
        private void Set_Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, setPValue, null, true));
            setPValue.OK_Button.Click -= Set_OK_Button_Click;
            setPValue.Cancel_Button.Click -= Set_Cancel_Button_Click;
        }

        //OK - Button
        private void Set_OK_Button_Click(object sender, RoutedEventArgs e)
        {           
            //prüft, ob der eingegebene Wert von seinem Type her i.O. ist
            string value = CheckEnteredValue(setPValue.pName.Text, setPValue.enteredValue.Text);
            if (value != invalid)
            {
                foreach (GTMtlFile mtlfile in mtl_files)
                {
                    //nur Parameter, die bereits einen Wert haben, werden überschrieben
                    if (mtlfile.Parameter.Values.Any(x => x.Name == headerName && x.Value != null))
                    {
                        mtlfile.Parameter.Values.Where(x => x.Name == headerName).ElementAt(0).Value = value;
                    }
                }
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, setPValue, null, true));
                setPValue.OK_Button.Click -= Set_OK_Button_Click;
            }
        }
        #endregion
        #region Create Parameter for all
        /// <summary>
        /// ersetzt die leeren Values bei einem ausgewählten Parameteter gegen leere Values aus
        /// </summary>
        /// <param name="hName"> der zu verändernde Header </param>
        public void CreateParameterForAll(string hName)
        {
            headerName = hName;
            foreach (GTMtlFile mtlfile in mtl_files)
            {
                if (mtlfile.Parameter.Values.Any(x => x.Name == headerName && x.Value == null))
                {
                    GTParameter p = mtlfile.Parameter.Values.Where(x => x.Name == headerName).ElementAt(0);
                    p.Value = "";
                    p.Unset = "White";
                }
            }
        }
        #endregion
        #region Description
        /// <summary>
        /// ruft den Dialog zur Eingabe einer neuen Beschreibung auf
        /// </summary>
        /// <param name="param">ausgewählter Parameter</param>
        public void DescriptionClick(GTListParameter param)
        {
            paramD = param;
            //wenn der Parameter nicht zu den PTC oder TEMPERATURE gehört
            if (!paramD.Name.Contains("PTC_") && paramD.Name != "TEMPERATURE")
            {
                descriptionDialog.TypBox.Items.Clear();
                descriptionDialog.TypBox.Text = "";
                descriptionDialog.pName.Text = "";
                StringBuilder check = new StringBuilder("");
                List<string> description = new List<string>();
                //die ganzen Beschreibungen heraussuchen
                //wenn die Beschreibung in allen Files vorhanden ist
                foreach (GTMtlFile mtlfile in mtl_files)
                {
                    if (mtlfile.Parameter.Values.Any(x => x.Name == paramD.Name))
                    {
                        GTParameter pD = mtlfile.Parameter.Values.Where(x => x.Name == paramD.Name).ElementAt(0);
                        {
                            if (pD.Description != null && !check.ToString().Contains(pD.Description))
                            {
                                check.AppendLine(pD.Description);
                                description.Add(pD.Description);
                            }
                        }
                    }
                }
                foreach (string s in description)
                {
                    descriptionDialog.TypBox.Items.Add(s);
                }
                descriptionDialog.pName.Text = paramD.Name;
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, descriptionDialog, null, true));
                descriptionDialog.OK_Button.Click += Description_OK_Button_Click;
            }

        }

        /// <summary>
        /// übernimmt die ausgewählte Beschreibung in alle Files und in die Parameterliste
        /// </summary>
        /// <param name="sender"> Auslöser des Events </param>
        /// <param name="e"> Art des Events </param>
        private void Description_OK_Button_Click(object sender, RoutedEventArgs e)
        {
            string description = descriptionDialog.TypBox.Text;
            //Beschreibung wird in Hochkommas gesetzt, leere Eingaben bleiben leer
            if (!string.IsNullOrWhiteSpace(description.Trim()))
            {
                description = "'" + description.Replace("'", "") + "'";
            }
            else
            {
                description = "";
            }
            foreach (GTMtlFile mtlfile in mtl_files)
            {
                if (mtlfile.Parameter.Values.Any(x => x.Name == paramD.Name && x.Description != descriptionDialog.TypBox.Text))
                {
                    mtlfile.Parameter.Values.Where(x => x.Name == paramD.Name).ElementAt(0).Description = description;
                    mtlfile.Changed = true;
                }
            }
            GTListParameter listparam = OBS_parameter.Where(x => x.Name == paramD.Name).ElementAt(0);
            listparam.Description = description;
            listparam.Color = "White";
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, descriptionDialog, null, true));
            descriptionDialog.OK_Button.Click -= Description_OK_Button_Click;
        }
        #endregion
        #endregion
        #region Externe Funktionen
        #region Check, if Type is Multi
        /// <summary>
        /// ruft den Dialog auf, bei dem der Anwender einen Parameter definierten Type
        /// auswählen kann
        /// </summary>
        /// <param name="mtlfile">File, in dem der Parameter vorkommt</param>
        /// <param name="columnheader">Name des Parameters</param>
        /// <param name="text">eingegebener Parameter</param>
        public void SelectType(GTMtlFile mtlfile, string columnheader, string text)
        {
            selectPDialog.TypBox.Items.Clear();
            if (mtlfile.Parameter.Values.Any(x => x.Name == columnheader && x.Type.Contains(",")))
            {
                multiTypeP = mtlfile.Parameter.Values.Where(x => x.Name == columnheader && x.Type.Contains(",")).ElementAt(0);
                selectPDialog.pName.Text = columnheader;
                foreach (string s in multiTypeP.Type.Split(new char[] { ',' }))
                {
                    selectPDialog.TypBox.Items.Add(s);
                }
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, selectPDialog, null, true));
                selectPDialog.OK_Button.Click += Select_OK_Button_Click;
            }
        }

        /// <summary>
        /// speichert den gewählten Type im Mtl-File ab
        /// setzt den gewählten Typ für den Parameter
        /// </summary>
        /// <param name="sender"> Auslöser des Events </param>
        /// <param name="e"> Art des Events <</param>
        private void Select_OK_Button_Click(object sender, RoutedEventArgs e)
        {
            if (selectPDialog.TypBox.Text != "")
            {
                multiTypeP.Type = selectPDialog.TypBox.Text;
                multiTypeP.Unset = "White";
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false, selectPDialog, null, true));
                selectPDialog.OK_Button.Click -= Select_OK_Button_Click;
            }
            else
            {
                Messenger.Default.Send(new GTAskUserMessage(app.Resources["MatBro_Caution"].ToString(), app.Resources["MatBro_SelectType"].ToString(), MessageDialogStyle.Affirmative, null, null));
            }
        }
        #endregion

        #region Check Value
        /// <summary>
        /// überprüft, ob der vom Anwender eingegebene Wert in Ordnung ist
        /// </summary>
        /// <param name="mtlfile"> File in dem der Parameter eingetragen wird </param>
        /// <param name="columnheader"> Name des Parameters </param>
        /// <param name="text"> eingegebener Parameter </param>
        public bool CheckValue(GTMtlFile mtlfile, string columnheader, string text)
        {
            //es wird geprüft, ob der Type zuvor gesetzt wurde
            if (mtlfile.Parameter.Values.Any(x => x.Name == columnheader && x.Type == "Real"))
            {
                multiTypeP = mtlfile.Parameter.Values.Where(x => x.Name == columnheader && x.Type == "Real").ElementAt(0);
                GTParameter rP = mtl_files.Where(x => x.FileName == mtlfile.FileName).ElementAt(0).Parameter.Values.Where(x => x.Name == multiTypeP.Name).ElementAt(0);
                //Überprüft den enteredValue
                string c = CheckEnteredValue(columnheader, text);
                //es wird geprüft, ob der Typ i.O. ist und ereignet ggf. Änderungen
                SetCheckedValue(text, c, rP);
                return c == invalid ? false : true;
            }
            else if (mtlfile.Parameter.Values.Any(x => x.Name == columnheader && x.Type == "Integer"))
            {
                multiTypeP = mtlfile.Parameter.Values.Where(x => x.Name == columnheader && x.Type == "Integer").ElementAt(0);
                GTParameter rP = mtl_files.Where(x => x.FileName == mtlfile.FileName).ElementAt(0).Parameter.Values.Where(x => x.Name == multiTypeP.Name).ElementAt(0);
                string c = CheckEnteredValue(columnheader, text);
                SetCheckedValue(text, c, rP);
                return c == invalid ? false : true;
            }
            else return true;
        }

        //der eingegebene Wert wird auf Richtigkeit überprüft
        // als parameter enthält die Funktion den eingegebenen Parameter und welchen Typ der Parameter enthalten soll 
        private string CheckEnteredValue(string pName, string enteredText)
        {
            string checkedValue = enteredText;
            string[] parts = enteredText.Split(' ');
            //bei Real werden Zahl und Einheit geprüft
            if (OBS_parameter.Any(x => x.Name == pName && x.Type == "Real") && enteredText != "" && parts.Length != 0)
            {
                checkedValue = CheckReal(pName, parts);
            }
            else
            {
                int number;
                //bei Integer sind nur ganze Zahlen erlaubt
                if (OBS_parameter.Any(x => x.Name == pName && x.Type == "Integer") && enteredText != "" && !int.TryParse(enteredText, out number))
                {
                    Messenger.Default.Send(new GTAskUserMessage(app.Resources[caution].ToString(), app.Resources["MatBro_InvalidInteger"].ToString(), MessageDialogStyle.Affirmative, null, null));
                    checkedValue = invalid;
                }
            }
            return checkedValue;
        }

        //überprüft den eingegebenen Value, wenn Real ausgewählt wurde
        private string CheckReal(string pName, string[] enteredValue)
        {
            string sci;
            double number;
            StringBuilder unit = new StringBuilder();
            //alles nach der Zahl gehört zur Einheit
            if (enteredValue.Length > 1)
            {
                for (int i = 1; i < enteredValue.Length; i++)
                {
                    unit.Append(" " + enteredValue[i]);
                }
            }
            if (CheckUnit(unit.ToString(), pName))
            {
                if (!double.TryParse(enteredValue[0], NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out number))
                {
                    sci = invalid;
                    Messenger.Default.Send(new GTAskUserMessage(app.Resources[caution].ToString(), app.Resources["MatBro_InvalidReal"] + "\n" + app.Resources["MatBro_RealExample"], MessageDialogStyle.Affirmative, null, null));
                }
                else
                {
                    //die Zahl wird in wissenschaftlicher Schreibweise mit Einheit abgelegt
                    sci = string.Format("{0:0.000000e+00}", number).Replace(',', '.') + " " + unit.ToString().Trim();
                }
            }
            else
            {
                sci = invalid;
                Messenger.Default.Send(new GTAskUserMessage(app.Resources[caution].ToString(), app.Resources["MatBro_InvalidUnit"].ToString(), MessageDialogStyle.Affirmative, null, null));
            }
            return sci;
        }

        //überprüft, welche Einheiten möglich sind
        private bool CheckUnit(string text, string pName)
        {
            //das Dictionary erhält als Key: den möglichen Parameter mit entsprechend Type Real
            //und die möglichen Einheiten als List<string>
            Dictionary<string, List<string>> val = new Dictionary<string, List<string>>();
            // einer der häufigsten auftretenden möglichen Einheiten für Types Real
            List<string> units = new List<string>() { "dyne/cm^2", "GPa", "kPa", "ksi", "lbf/ft^2", "lbm/(in sec^2)", "MPa", "Pa", "psi" };
            // häufigste Parameter, die einheitlich sind (PTC) oder einen Druck besitzen (müssen nicht zwingend PTC sein)
            List<string> p = new List<string>();
            p.Add("PTC_YOUNG_MODULUS");
            p.Add("PTC_TENSILE_YIELD_STRESS");
            p.Add("PTC_TENSILE_ULTIMATE_STRESS");
            p.Add("PTC_STRESS_LIMIT_FOR_FATIGUE");
            p.Add("PTC_COMPR_ULTIMATE_STRESS");
            p.Add("STRESS_LIMIT_FOR_TENSION");
            p.Add("SHEAR_MODULUS");
            p.Add("STRESS_LIMIT_FOR_COMPRESSION");
            p.Add("STRESS_LIMIT_FOR_SHEAR");
            foreach (string s in p)
            {
                val.Add(s, units);
            }
            val.Add("PTC_MTRL_MECHANISMS_DAMPING", new List<string>() { "sec/mm" });
            val.Add("TEMPERATURE", new List<string>() { "C", "F", "K", });
            val.Add("PTC_THERMAL_CONDUCTIVITY", new List<string>() { "erg/(cm sec C)", "in lbm/(sec^3 F)", "lbf /(sec F)", "mm kg /(sec^3 C)", "mW/(mm C)", "W/(m K)" });
            val.Add("PTC_SPECIFIC_HEAT", new List<string>() { "erg/(g C)", "ft^2/(sec^2 F)", "in^2/(sec^2 F)", "joule/(kg K)", "mJ/(tonne C)", "mm^2/(sec^2 C)", });
            val.Add("PTC_THERMAL_EXPANSION_COEF", new List<string>() { "/C", "/F", "/K" });
            val.Add("PTC_MASS_DENSITY", new List<string>() { "g/cm^3", "kg/mm^3", "kg/m^3", "lbf sec^2/in^4", "lbm/in^3", "slug/ft^3", "tonne/mm^3" });

            bool unit = true;
            //zunächst muss die gefundene Einheit ungleich Leerzeichen sein, ansonsten wird ignoriert
            //außerdem kommt es hier dabei nicht darauf an, ob das Leerzeichen auch in der Namensliste enthalten ist
            //(somit werden keine weiteren unnötigen Parameter abgefangen)
            if (text != "" && text != " ")
            {
                //wenn der gefundene Parameter in der Liste vorhanden ist (key)
                //und wenn text ungleich den Einheiten in der Liste vorhanden sind
                if (val.ContainsKey(pName) && !val[pName].Contains(text.Trim()))
                {
                    // einheit muss false sein, wenn der eingegeben text im Param enthalten ist,
                    // aber nicht gleich der Einheit ist
                    unit = false;
                }
            }
            return unit;
        }

        private void SetCheckedValue(string text, string check, GTParameter p)
        {
            //wenn der eingetragen Wert ungültig ist
            if (check == invalid)
            {
                p.Value = multiTypeP.Value;
            }
            else 
            {
                //was passiert wenn der eingegebene Text nicht ungültig ist?
                //wenn der im File vorkommende text ungleich dem gültigen Wert ist
                if (p.Value != text)
                {
                    p.Value = check;
                }
                //wenn Text richtig eingetragen wurde --> Farbe wieder umsetzten
                if (text != "")
                {
                    p.Unset = "White";
                }
            }
        }
        #endregion
        #region Delete Info in File
        /// <summary>
        /// setzt die übergebene Spalte wieder auf Standart Rote Spalte mit Value Null
        /// wird aufgerufen, wenn der Wert gelöscht wird
        /// </summary>
        /// <param name="delFile"> File, in dem der Parameter vorkommt </param>
        /// <param name="columnName"> Name des Parameters </param>
        public void DeleteInFile(GTMtlFile delFile, string columnName)
        {
            delFile.Parameter[columnName].Value = null;
            delFile.Parameter[columnName].Unset = "Red";
            delFile.Parameter[columnName].Changed = true;
        }
        #endregion
        #endregion
        #endregion

        protected override void ChangeSetting(string propertyName)
        {
        }

        public void Reset()
        {
        }
    }
}
