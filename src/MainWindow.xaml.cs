/*
 * Edits a folder of per-culture XAML resource dictionaries as one table whose column 0 holds keys
 * and each later column holds one culture. LoadFolder reads the files through CultureResources
 * into a CultureResourceDataTable and binds it as the grid's DataContext. SaveDataTable writes
 * each culture column back out as a ResourceDictionary of sys:String entries. Adding or removing a
 * culture copies the table, changes its columns and rebinds it, so the grid rebuilds its columns
 * from the new table. The window's IsModified flag, set by cell edits and cleared by saves and
 * loads, drives the title asterisk and the save prompt before closing, dropping a folder or
 * starting new.
 */
using GarvoVio.Dialogs;
using GarvoVio.Models;
using GarvoVio.Properties;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Channels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;

namespace GarvoVio
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 行ヘッダーを含めてキー列
        /// </summary>
        const int KeyColunmIndex = 0;

        /// <summary>
        /// Backing field; change it only through IsModified so the title asterisk stays in step
        /// with it.
        /// </summary>
        private bool isModified = false;

        /// <summary>
        /// The setter assigns and tests in one expression: true appends one "*" to the title and
        /// false strips one trailing "*". For example "App - C:\res" becomes "App - C:\res*" and
        /// back. The table's own IsModified is a separate flag, and ModifiCheckSave checks both.
        /// </summary>
        private bool IsModified
        {
            get { return isModified; }
            set
            {
                if ((isModified = value) == true)
                {
                    if (!this.Title.EndsWith("*"))
                        this.Title += "*";
                }
                else
                {
                    if (this.Title.EndsWith("*"))
                        this.Title = this.Title.Substring(0, this.Title.Length - 1);
                }
            }
        }

        /// <summary>
        /// 元ファイルのディレクトリ
        /// </summary>
        public string? BaseFolder { get; set; }

        /// <summary>
        /// 元ファイルのファイル名
        /// </summary>
        public string BaseFile { get; set; } = "Language";

        /// <summary>
        /// * がついたファイル名
        /// </summary>
        public string BaseFileName { get { return BaseFile + ".*.xaml"; } }

        /// <summary>
        /// カルチャー付きのファイル名
        /// </summary>
        /// <param name="culture">カルチャー名</param>
        /// <returns>ファイル名</returns>
        private string CaltureFileName(string culture)
        {
            // For culture "ja-JP", base file "Language" and folder "C:\res", this gives
            // C:\res\Language.ja-JP.xaml. A null BaseFolder falls back to the current directory
            // ".".
            return System.IO.Path.Combine(BaseFolder ?? ".", BaseFile + "." + culture + ".xaml");
        }


        /// <summary>
        /// 表示用のデータテーブル
        /// </summary>
        private CultureResourceDataTable? MyDataTable { get { return this.dataGrid.DataContext as CultureResourceDataTable; } set { this.dataGrid.DataContext = value; } }

        /// <summary>
        /// Replaced with a fresh instance on every folder load and import, so no state from an
        /// earlier load carries over.
        /// </summary>
        private CultureResources cultureResources = new CultureResources();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainWindow()
        {
            // Runs before InitializeComponent so that localized strings asked for during window
            // setup and in the rest of this constructor can be resolved.
            LanguageResource.Setup("", "Languages", "Language", "en", 0);

            InitializeComponent();

            // Runs after InitializeComponent; btnAddKey_Click later calls ContentCheck on the same
            // class before each key is added.
            Valredex.License.AppLicense.Setup();

            // Starts with an empty table so MyDataTable is never null; the handlers below
            // dereference it with "!".
            MyDataTable = new CultureResourceDataTable(); 

            GarvoVio.Properties.Settings settings = Properties.Settings.Default;

            // Makes sure the stored collections exist, because the translate handler reads Untrans
            // and may add cultures to it.
            settings.FolderHistory ??= new StringCollection();

            settings.Untrans ??= new StringCollection();

            // Translate, Delete Key and Copy stay disabled until the grid has a current cell;
            // dataGrid_CurrentCellChanged and dataGrid_BeginningEdit turn them back on.
            this.btnTrans.IsEnabled = false;
            this.btnDelKey.IsEnabled = false;
            this.CopyFormats.IsEnabled = false;
            // Selects the Key or All search scope from the stored SearchFromKey setting.
            this.SerchFrom.SelectedValue = GarvoVio.Properties.Settings.Default.SearchFromKey ? SearchFromKey : SearchFromAll;
            this.AboutTitle.Text = LanguageResource.Format("AboutFormat", LanguageResource.Value("AppName"));

            if (GarvoVio.Properties.Settings.Default.Untrans == null)
                GarvoVio.Properties.Settings.Default.Untrans = new StringCollection();
        }

        /// <summary>
        /// Rebuilds the title from scratch, so any "*" from IsModified is dropped. With a folder
        /// the result is "AppName - C:\res"; without one it is just the application name.
        /// </summary>
        private void SetTitle()
        {
            this.Title = LanguageResource.Value("AppName");

            if (!string.IsNullOrEmpty(this.BaseFolder))
            {
                this.Title = this.Title + " - " + BaseFolder;
            }
        }

        /// <summary>
        /// 指定したフォルダを表示する
        /// </summary>
        /// <param name="folder">基準となるフォルダ</param>
        /// <param name="file"></param>
        private void LoadFolder(string folder, string file = "Language")
        {
            // Disposing the WaitCursor at the end of the using block puts the cursor back, even
            // when loading throws.
            using(new WaitCursor())
            {
                // Clears the old culture columns before the new table is bound, so the grid's
                // columns are rebuilt from the table that follows.
                dataGrid.Columns.Clear();                         // グリットをクリア

                // Both values are set before the load is tried, so they point at the new folder
                // even when loading fails.
                this.BaseFolder = folder;                                       // ベースになる修飾子なしのファイル
                this.BaseFile = file;

                try
                {
                    cultureResources = new CultureResources();

                   // BaseFileName turns "Language" into the pattern "Language.*.xaml", which
                   // matches one file per culture.
                   cultureResources.LoadFolder(this.BaseFolder, this.BaseFileName);            // ディレクトリを読み取る
                   MyDataTable = cultureResources.CreateDataTable();                    // データテーブルを構成する

                    // Save, Save As and Add Key become usable once a folder has loaded; a fresh
                    // load also counts as unmodified.
                    btnSave.IsEnabled = btnSaveAs.IsEnabled = btnAddKey.IsEnabled = true;
                    IsModified = false;

                    SetTitle();
                }
                catch (Exception ex)
                {
                    // Any failure to read or parse is shown as a message. The table bound before
                    // the call stays in place, but its columns have already been cleared.
                    MessageBoxEx.Show(this, ex.Message, LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// 読み込みボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new ResSelectDialog();

            dlg.Owner = this;

            if (dlg.ShowDialog() == true)
            {
                // The dialog supplies both the folder and the base file name, so a load is not
                // tied to the default "Language".
                LoadFolder(dlg.BaseFolder, dlg.BaseFile);
            }
        }

        /// <summary>
        /// テーブルを使って保存する
        /// </summary>
        /// <param name="dataTable">保存元データテーブル</param>
        /// <param name="baseFolderName">保存先フォルダ</param>
        /// <param name="baseFileName">保存先ファイル名</param>
        private void SaveDataTable(CultureResourceDataTable dataTable, string baseFolderName, string baseFileName)
        {
            // 確認して保存する
            try
            {
                bool overwite = true;
                // Starts after the key column. Culture names come from the table's columns while
                // the bound comes from the grid's columns, so this loop relies on grid column i
                // naming the same culture as table column i.
                for (int i = KeyColunmIndex + 1; i < dataGrid.Columns.Count; ++i)
                {
                    // ファイルを作成する
                    String cultureName = dataTable.Columns[i].ColumnName;

                    // For culture "fr", folder "C:\out" and base "Language", this writes
                    // C:\out\Language.fr.xaml.
                    String xamlFilePath = System.IO.Path.Combine(baseFolderName, baseFileName + "." + cultureName + ".xaml");

                    if (overwite || !System.IO.File.Exists(xamlFilePath) || (MessageBoxEx.Show(this, xamlFilePath + "\n" + LanguageResource.Value("OverWriteMessage"),
                        LanguageResource.Value("Confirm"), MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.Cancel))
                    {
                        var doc = new XmlDocument();

                        if (System.IO.File.Exists(xamlFilePath))
                        {
                            // An existing file is reloaded and its root element emptied of all
                            // children and attributes, so old entries are dropped and the
                            // namespace attributes below are written fresh.
                            doc.Load(xamlFilePath);
                            doc.DocumentElement?.RemoveAll();
                        }
                        else
                        {
                            // A new file gets a bare ResourceDictionary root to hold the entries.
                            var rootElement = doc.CreateElement("ResourceDictionary");
                            doc.AppendChild(rootElement);
                        }

                        // The namespace URIs come from settings; the same xmlns_Key and
                        // xmlns_String values are used below for x:Key and sys:String, so the
                        // prefixes in the output match these declarations.
                        doc.DocumentElement?.SetAttribute("xmlns", Properties.Settings.Default.xmlns);
                        doc.DocumentElement?.SetAttribute("xmlns:x", Properties.Settings.Default.xmlns_Key);
                        doc.DocumentElement?.SetAttribute("xmlns:sys", Properties.Settings.Default.xmlns_String);


                        // データを元に書き換える。
                        foreach (DataRowView rowView in dataGrid.Items)
                        {
                            var row = rowView.Row;

                            // Rows that were removed from the table are skipped so deleted keys
                            // are not written back.
                            if (row.RowState != DataRowState.Detached && row.RowState != DataRowState.Deleted)
                            {
                                String key = row[KeyColunmIndex].ToString() ?? "";
                                // Rows with an empty key are never written, so a blank key row
                                // simply disappears from the saved file.
                                if (key != "")
                                {
                                    // The element is created in the xmlns_String namespace, and
                                    // the x:Key attribute in the xmlns_Key namespace, so they
                                    // match the root's sys and x prefixes.
                                    var stringElement = doc.CreateElement("sys:String", Properties.Settings.Default.xmlns_String);

                                    XmlAttribute keyAttribute = doc.CreateAttribute("x:Key", Properties.Settings.Default.xmlns_Key);
                                    keyAttribute.Value = key;

                                    stringElement.Attributes.Append(keyAttribute);

                                    // 行数情報があったら入れる
                                    var (getStr, isMultiLine) = CultureResource.ToMultiLineString(row[cultureName].ToString()!);
                                    // ToMultiLineString returns the text to store and whether it
                                    // spans lines. For multi-line text, xml:space="preserve" keeps
                                    // the line breaks and spacing when the dictionary is read
                                    // back.
                                    if (isMultiLine)
                                    {
                                        XmlAttribute lineAttribute = doc.CreateAttribute("xml:space");
                                        lineAttribute.Value = "preserve";
                                        stringElement.Attributes.Append(lineAttribute);
                                    }

                                    // InnerText escapes markup characters such as < and &, so cell
                                    // text is stored literally.
                                    stringElement.InnerText = getStr;
                                    
                                    // ついか
                                    doc.DocumentElement?.AppendChild(stringElement);
                                }
                            }
                        }

                        // ファイルを出力する
                        doc.Save(xamlFilePath);                             // 指定されたフォルダに出力してしまう

                        // Commits the table's row changes after each culture file; rows marked
                        // deleted are removed from the table at this point.
                        dataTable.AcceptChanges();
                    }
                }

                // Reached only if every file was written without an exception; after a failure the
                // flag is set, so the close prompt still appears.
                IsModified = false;
            }
            catch
            {
                // Every exception lands here with one generic message. Files written before the
                // failure stay on disk.
                IsModified = true;
                MessageBoxEx.Show(this, LanguageResource.Value("FailedToSave"), LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// 名前を付けて保存する。
        /// </summary>
        private void SaveAs()
        {
            // isSaveMode switches the shared folder dialog to choosing a target, and the current
            // folder is given as the starting point.
            var dlg = new ResSelectDialog();

            dlg.Owner = this;
            dlg.isSaveMode = true;
            dlg.BaseFolder = BaseFolder ?? "";

            if(dlg.ShowDialog() == true)
            {
                // Writes to the chosen folder and name without changing BaseFolder or BaseFile, so
                // a later Save still targets the loaded folder.
                SaveDataTable(MyDataTable!, dlg.BaseFolder, dlg.BaseFile);
            }
        }

        /// <summary>
        /// 現在のフォルダに保存する。
        /// </summary>
        private void Save()
        {
            // With no folder (at start-up or after New) there is nowhere to save, so the user is
            // asked for a location instead.
            if (string.IsNullOrEmpty(BaseFolder))
            {
                SaveAs();
                return;
            }

            SaveDataTable(MyDataTable!, BaseFolder, BaseFile);
        }

        /// <summary>
        /// 変更されていたら保存する
        /// </summary>
        /// <returns></returns>
        private MessageBoxResult ModifiCheckSave()
        {
            // Either flag counts. Yes saves and returns Yes, or Cancel when the save failed or was
            // cancelled, No returns No so callers go on without saving, and Cancel tells callers to
            // abort. Returns OK when nothing changed.
            if (this.IsModified || MyDataTable!.IsModified)
            {
                MessageBoxResult result = MessageBoxEx.Show(this, LanguageResource.Value("SaveCheck"),
                    LanguageResource.Value("SaveConfirmation"), MessageBoxButton.YesNoCancel, MessageBoxImage.Information);

                if (result == MessageBoxResult.Yes)
                {
                    Save();
                    if (this.IsModified || MyDataTable!.IsModified)
                        return MessageBoxResult.Cancel;
                }

                return result;
            }
            return MessageBoxResult.OK;
        }

        /// <summary>
        /// 編集しているセルを現在の値にする
        /// </summary>
        /// <returns></returns>
        private string UpdateCurrentColumn()
        {
            // Pushes the text of a cell that is still being edited into its row, so Save and
            // Translate see the value the user typed before the grid commits it. A cell not in
            // edit mode shows a TextBlock rather than a TextBox, so the method returns "" when no
            // cell is being edited.
            var rowView = dataGrid.CurrentItem as DataRowView;

            if (rowView != null)
            {
                TextBox? textBox = dataGrid.CurrentColumn.GetCellContent(rowView) as TextBox;

                if (textBox != null)
                {
                    rowView.Row[dataGrid.CurrentColumn.SortMemberPath] = textBox.Text;
                    return textBox.Text;
                }

            }
            return "";
        }

        /// <summary>
        /// 保存ボタンを押したときの処理
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Commits the cell being edited first, so the last typed value is included in the
            // files.
            UpdateCurrentColumn();

            Save();
        }

        /// <summary>
        /// キー追加ボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddKey_Click(object sender, RoutedEventArgs e)
        {
            // The current row count is passed to ContentCheck. When it returns false no key is
            // added and the message shows MaxContent.
            if(Valredex.License.AppLicense.ContentCheck(this.dataGrid.Items.Count) == false)
            {
                MessageBoxEx.Show(this, LanguageResource.Format("NoMoreContent", Valredex.License.AppLicense.MaxContent), LanguageResource.Value("Unregistered"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // A table with only the key column has no culture to hold values, so the user is first
            // offered AddCulture; cancelling either step adds no key.
            if(this.dataGrid.Columns.Count <= 1)
            {
                if (MessageBoxEx.Show(this, LanguageResource.Value("DoAddCulture"), LanguageResource.Value("NoCulture"), MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.Cancel)
                    return;

                if (!AddCulture()) return;
            }

            KeyDialog dlg;

            // The key dialog repeats, one key per pass, until it is cancelled or closed with
            // AddClose set. This lets several keys be entered in a row.
            do
            {
                dlg = new KeyDialog(this.MyDataTable!);

                dlg.Owner = this;

                if (dlg.ShowDialog() == false)
                    break;

                var newRow = MyDataTable!.AddKey(dlg.Key);

                // When SetKeyValue is set, every culture cell gets the key text. For example key
                // "Ok" in a table with en and ja fills both cells with "Ok".
                if (dlg.SetKeyValue == true)
                {
                    for (int cultureIndex = 1; cultureIndex < newRow.ItemArray.Length; ++cultureIndex)
                    {
                        newRow[cultureIndex] = dlg.Key;
                    }
                }

                // Moves the selection to the newly added row, using the current search settings
                // and starting after the selected row.
                SearchKey(dlg.Key);

                this.btnSave.IsEnabled = this.btnSaveAs.IsEnabled = true;

            } while (!dlg.AddClose);
        }

        /// <summary>
        /// Pushes a nested dispatcher frame that ends when a Background-priority callback runs.
        /// Queued work of higher priority, such as layout, rendering and input, is processed before
        /// the method returns.
        /// </summary>
        private void WPFDoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperationCallback exitFrameCallback = delegate (object f)
            {
                ((DispatcherFrame)f).Continue = false;
                return null;
            };
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, exitFrameCallback, frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// キー削除ボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelKey_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is selected, so there is nothing to delete.
            if (dataGrid.SelectedItems.Count == 0)
                return ;

            // Runs from the last selected item to the first, because removing a row changes
            // SelectedItems. Each key is confirmed on its own, and No skips only that key.
            for (int i = dataGrid.SelectedItems.Count - 1; i >= 0; i--)
            {
                var selectedRowView = dataGrid.SelectedItems[i] as DataRowView;

                if (selectedRowView != null)
                {
                    // Column 0 of the row is the key, which fills the placeholder of the localized
                    // confirmation text.
                    var str = string.Format(LanguageResource.Value("DeleteKeyOK"), selectedRowView.Row.ItemArray[KeyColunmIndex]);

                    if (MessageBoxEx.Show(this, str, LanguageResource.Value("Delete"), MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                    {
                        MyDataTable!.RemoveKey(selectedRowView.Row);                    // キーを削除する
                    }
                }
            }
        }

        /// <summary>
        /// 新規ボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxEx.Show(this, LanguageResource.Value("ClearDataOK"),
                LanguageResource.Value("ClearData"), MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                // After the clear is confirmed, both modified flags are checked. Yes goes through
                // SaveAs, so the user always picks a location, and a failed or cancelled save keeps
                // the data.
                if (this.IsModified || this.MyDataTable!.IsModified)
                {
                    MessageBoxResult mbr = MessageBoxEx.Show(this, LanguageResource.Value("IsModified"),
                        LanguageResource.Value("Modified"), MessageBoxButton.YesNoCancel, MessageBoxImage.Information);

                    if (mbr == MessageBoxResult.Cancel)
                        return;
                    else if (mbr == MessageBoxResult.Yes)
                    {
                        SaveAs();
                        if (this.IsModified || this.MyDataTable!.IsModified)
                            return;
                    }
                }
                // An empty table replaces the data. Save, Save As and Add Key stay off until
                // AddCulture adds a column, and the cleared BaseFolder routes the next Save to
                // SaveAs.
                MyDataTable = new CultureResourceDataTable();
                btnSave.IsEnabled = btnSaveAs.IsEnabled = btnAddKey.IsEnabled = false;
                BaseFolder = "";
                SetTitle();
                IsModified = false;
            }
        }

        /// <summary>
        /// ポップを開くとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PopupBox_Opened(object sender, RoutedEventArgs e)
        {
            // Delete Culture is offered only when the table has at least one column beyond the key
            // column. Translate is switched off until the next cell edit begins.
            this.btnTrans.IsEnabled = false;
            this.btnDelCulture.IsEnabled = 1 < this.MyDataTable!.Columns.Count;
        }

        /// <summary>
        /// カルチャーを追加する
        /// </summary>
        private bool AddCulture()
        {

            CultureSelectDialog dlg = new CultureSelectDialog()
            {
                Owner = this,  
            };

            

            if (dlg.ShowDialog() == true)
            {
                // Columns are added to a copy that is then rebound, so the grid rebuilds its
                // columns with the new cultures. Cultures already present are skipped: with en
                // already there, picking en and ja adds only ja. Returns true whenever the dialog
                // is confirmed, even if nothing was added.
                var newDataTable = this.MyDataTable!.Copy();

                foreach (string cultureName in dlg.SelectedCultureNames)
                {
                    if (!MyDataTable!.Columns.Contains(cultureName))
                    {
                        newDataTable.Columns.Add(cultureName);
                        // The save and add buttons turn on only when at least one new culture
                        // column was added.
                        this.btnSave.IsEnabled = this.btnSaveAs.IsEnabled = this.btnAddKey.IsEnabled = true;
                    }
                }
                MyDataTable = newDataTable;

                return true;
            }

            return false;
        }
        private void btnAddCulture_Click(object sender, RoutedEventArgs e)
        {
            AddCulture();
        }

        private void btnDelCulture_Click(object sender, RoutedEventArgs e)
        {
            // Every culture column, skipping the key column, is passed so the dialog offers the
            // cultures now in the table. The CultureInfo constructor throws for a column name that
            // is not a known culture.
            List<CultureInfo> selectedCultures = new List<CultureInfo>();
            
            for(int i = 1; i < this.MyDataTable!.Columns.Count; i++ )
            {
                selectedCultures.Add(new CultureInfo(MyDataTable!.Columns[i].ColumnName));
            }
            CultureSelectDialog dlg = new CultureSelectDialog(selectedCultures)
            {
                Owner = this,
            };

            if (dlg.ShowDialog() == true)
            {
                List <String> cultureNames = new List<string>();

                // The full culture names, as the columns are named: the dialog's
                // SelectedCultureNames gives "pt" for a "pt-BR" column.
                foreach(CultureInfo cultureInfo in dlg.SelectedCultureInfos)
                    cultureNames.Add(cultureInfo.Name);
     
                // The confirmation lists the chosen cultures and says whether their files will be
                // deleted or renamed, depending on CultureFileDelete.
                var mes = LanguageResource.Format("DeleteCultureOK", string.Join(", ", cultureNames.ToArray()));
                mes += "\n";
                mes += Properties.Settings.Default.CultureFileDelete ? LanguageResource.Value("msgFileDelete") : LanguageResource.Value("msgFileRename");

                if (MessageBoxEx.Show(this, mes, LanguageResource.Value("Confirm"),
                    MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    // Columns are removed from a copy that is then rebound, just as AddCulture
                    // adds them.
                    var newDataTable = this.MyDataTable!.Copy();

                    foreach (var cultureName in cultureNames)
                    {
                        newDataTable.Columns.Remove(cultureName);

                        // The file path comes from the current BaseFolder and BaseFile, not from
                        // any Save As target.
                        string cultureFileName = CaltureFileName(cultureName);

                        if (File.Exists(cultureFileName))
                        {
                           if(Properties.Settings.Default.CultureFileDelete)
                            {
                                File.Delete(cultureFileName);
                            }
                            else
                            {
                                // Renaming appends a counter to the full file name and uses the
                                // first free one. Language.fr.xaml becomes Language.fr.xaml0, or
                                // Language.fr.xaml1 if that name is taken.
                                for(int c = 0; c >= 0 ; c++)
                                {
                                    var newCultureFileName = cultureFileName + c;

                                    if (!File.Exists(newCultureFileName))
                                    {
                                        File.Move(cultureFileName, newCultureFileName);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    MyDataTable = newDataTable;
                }
            }
        }

        /// <summary>
        /// 設定ボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SettingDialog()
            {
                Owner = this
            };

            dlg.ShowDialog();
        }

        #region イベントハンドラ

        /// <summary>
        /// グループを編集したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Only committed edits are checked; a cancelled edit changes nothing.
            if (e.EditAction == DataGridEditAction.Commit)
            {
                // 編集終了するときコミットした（編集キャンセルじゃない場合）

                var columnIndex = e.Column.DisplayIndex;
                // The row index and editor are captured now because the deferred refocus below
                // runs after this handler returns.
                var rowIndex = e.Row.GetIndex();
                var element = e.EditingElement;
                var content = (e.EditingElement as TextBox)!.Text;

                // Key-column edits are checked with KeyCheck. A true result, reported to the user
                // as an existing key, cancels the commit and keeps the cell in edit mode.
                if (columnIndex == KeyColunmIndex)
                {
                    // キー列

                    if (MyDataTable!.KeyCheck(content, e.Row))
                    {
                        MessageBoxEx.Show(this, LanguageResource.Value("KeyExists") + "\n" + content, LanguageResource.Value("KeyError"), MessageBoxButton.OK, MessageBoxImage.Information);
                        e.Cancel = true;                                    // 編集をキャンセル

                        // Reselecting the row and refocusing the editor are queued on the
                        // dispatcher so they run after the grid has finished handling the
                        // cancelled commit.
                        dataGrid.Dispatcher.BeginInvoke(() =>
                        {
                            dataGrid.SelectedIndex = rowIndex;
                            element.Focus();
                        });
                        return;
                    }
                }

                // 正常に編集した。
                if (this.CurrentData != content)
                {
                    // Marks the document modified only when the committed text differs from the
                    // text captured in dataGrid_BeginningEdit, so re-entering the same value
                    // leaves the flag alone.
                    this.IsModified = true;
                }
            }
        }

        /// <summary>
        /// ドラッグされました
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGrid_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Only file drops are accepted. Marking the event handled keeps the grid's own drag
            // handling from replacing the Copy effect.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

        }

        /// <summary>
        /// いろいろドロップ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGrid_Drop(object sender, DragEventArgs e)
        {
            // Only the first dropped path is used. A folder is taken as is, and for a file its
            // containing folder is used.
            var dropPathNames = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop, false)!;

            if (dropPathNames != null && dropPathNames.Length > 0)
            {
                // フォルダじゃなかったらエラー

                String? setDropPath;

                if (Directory.Exists(dropPathNames[0]))
                {
                    setDropPath = dropPathNames[0];
                }
                else if (File.Exists(dropPathNames[0]))
                {
                    setDropPath = Path.GetDirectoryName(dropPathNames[0]);
                }
                else
                {
                    // ディレクトリとしてもファイルとしても見つからなかった
                    MessageBoxEx.Show(this, LanguageResource.Value("DropFolderError"), LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (setDropPath != null)
                {
                    // Commits the cell being edited so ModifiCheckSave sees the latest value
                    // before the current data is replaced.
                    dataGrid.CommitEdit();                  // 編集中のセルを今の値にして反映させる

                    // Cancel at the save prompt leaves the current data loaded and ignores the
                    // drop.
                    if (ModifiCheckSave() == MessageBoxResult.Cancel)
                        return;


                    // Stores the dropped folder as the last base folder in settings; the settings
                    // are not saved here.
                    GarvoVio.Properties.Settings.Default.lastBaseFolder = setDropPath;

                    // The check uses the current BaseFile pattern. A folder without matching files
                    // still loads after the warning and gives an empty table.
                    if (Directory.GetFiles(setDropPath, this.BaseFileName).Length == 0)
                    {
                        MessageBoxEx.Show(this, LanguageResource.Value("NoXamlFile"), LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                    }

                    // Adds the folder to the stored folder history before loading it.
                    FolderHistory.AddFolder(setDropPath);

                    // Loads with the current base name, the one the check above used.
                    LoadFolder(setDropPath, this.BaseFile);
                }
            }

        }

        #endregion

        /// <summary>
        /// 画面を閉じるとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancel at the save prompt keeps the window open; Yes saves and No discards before
            // closing.
            if (ModifiCheckSave() == MessageBoxResult.Cancel)
            {
                e.Cancel = true;            // コンポーネントは閉じない
                return;
            }
        }

        /// <summary>
        /// 名前を付けて保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            SaveAs();
        }

        /// <summary>
        /// 翻訳ボタンを押したとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnTrans_Click(object sender, RoutedEventArgs e)
        {
            // Translation needs the web service URL from settings; without it nothing is sent.
            if (string.IsNullOrEmpty(Settings.Default.GasUrl))
            {
                MessageBoxEx.Show(this, LanguageResource.Value("NoGASUrl"), LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            System.Collections.Generic.IList<DataGridCellInfo> selectedCells = this.dataGrid.SelectedCells;

            // A current column and a cell selection are needed to know which culture is the
            // source.
            if (this.dataGrid.CurrentColumn == null || selectedCells.Count == 0)
            {
                MessageBoxEx.Show(this, LanguageResource.Value("SelectTrans"), LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // The source text is the cell's text in edit mode, which is also written into the row.
            // A cell not being edited yields "" and is rejected just below.
            var Text = UpdateCurrentColumn();

            if (Text.Length == 0)
            {
                MessageBoxEx.Show(this, LanguageResource.Value("SpaceNotTrans"), LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // The source culture is taken from the header of the current cell's column, and the
            // row is the current cell's row, the one whose text was read above.
            var dataGridCellInfo = this.dataGrid.CurrentCell;

            String source = dataGridCellInfo.Column.Header.ToString() ?? "";

            // The key column's header equals RowHeaderName, and key text is never translated.
            if (source.CompareTo(CultureResourceDataTable.RowHeaderName) == 0)
            {
                MessageBoxEx.Show(this, LanguageResource.Value("KeyNotTrans"), LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // When UseUntrans is on, cultures listed in Untrans can be neither a source nor, in
            // the loop below, a target.
            if (Properties.Settings.Default.UseUntrans && Properties.Settings.Default.Untrans.Contains(source))
            {
                MessageBoxEx.Show(this, LanguageResource.Value("UnsupportCulture"), LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            using (new WaitCursor())
            {
                // Source is set once and target is changed for each column, so one client serves
                // every target culture.
                var translation = new GASTranslate(GarvoVio.Properties.Settings.Default.GasUrl);
                translation.source = source;

                var dataRowView = dataGridCellInfo.Item as DataRowView;
                var dataRow = dataRowView?.Row;

                // Every culture column other than the source and any listed in Untrans is a
                // target. Requests are awaited one at a time, one per target.
                for (var columnIndex = KeyColunmIndex + 1; columnIndex < MyDataTable!.Columns.Count; ++columnIndex)
                {
                    // キー列は対象外
                    String target = MyDataTable.Columns[columnIndex].ColumnName;

                    if (source.CompareTo(target) == 0 ||
                        Properties.Settings.Default.UseUntrans && Properties.Settings.Default.Untrans != null && Properties.Settings.Default.Untrans.Contains(target))
                        continue;

                    translation.target = target;

                    try
                    {
                        // GasTypeGet chooses between a GET and a POST request to the same service.
                        string? getStr = Properties.Settings.Default.GasTypeGet ? 
                            await translation.Get(Text):await translation.Post(Text);

                        // A null result leaves the target cell unchanged.
                        if (getStr != null)
                        {
                            // The result goes into the source cell's row at the target culture's
                            // column index.
                            dataRow![columnIndex] = getStr;
                        }

                    }
                    catch (Exception x)
                    {
                        // A failure for one target is reported, and the loop goes on with the next
                        // culture.
                        MessageBoxEx.Show(this, LanguageResource.Value("GoogleTranslateError") + " : " + source + " → " + target + "\n" + x.Message, "", MessageBoxButton.OK, MessageBoxImage.Information);

                        // With AddUnsupportCultureList on, the failing target is added to Untrans
                        // once, so later runs skip it when UseUntrans is on. The settings are not
                        // saved here.
                        if (Properties.Settings.Default.AddUnsupportCultureList && Properties.Settings.Default.Untrans != null && !Properties.Settings.Default.Untrans.Contains(target))
                            Properties.Settings.Default.Untrans.Add(target);
                    }
                }
                // Ends the current edit so the grid shows the translated values.
                dataGrid.CommitEdit(); // 編集を反映する
            }
        }


        /// <summary>
        /// 編集直前のデータ
        /// </summary>
        String? CurrentData;

        /// <summary>
        /// セルのカレントが変わったとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // Any current cell makes Delete Key and Copy usable.
            this.btnDelKey.IsEnabled = true;
            this.CopyFormats.IsEnabled = true;
        }

        /// <summary>
        /// セルの編集を開始する直前のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Before a cell enters edit mode it still shows a TextBlock. Its text is saved as
            // CurrentData so dataGrid_CellEditEnding can tell whether the value really changed.
            if (dataGrid.CurrentColumn != null)
            {
                TextBlock? textBlock = dataGrid.CurrentColumn.GetCellContent(dataGrid.CurrentItem) as TextBlock;

                if (textBlock != null)
                {
                    // Translate is enabled only for culture cells, never for the key column.
                    this.btnTrans.IsEnabled = !(dataGrid.CurrentColumn.DisplayIndex == KeyColunmIndex);
                    CurrentData = textBlock.Text;
                    return;
                }
            }

            // Without a readable cell the buttons that act on the current cell are disabled.
            this.btnTrans.IsEnabled = false;
            this.btnDelKey.IsEnabled = false;
            this.CopyFormats.IsEnabled = false;
        }


        



        /// <summary>
        /// 検索ボタンを押す
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            SearchKey(SearchText.Text);
        }

        /// <summary>
        /// 検索をして見つかったところまでスクロールする
        /// </summary>
        /// <param name="keySearch"></param>

        private void SearchKey(string keySearch)
        {
            // An empty grid has nothing to search and no "not found" message is shown.
            if (this.dataGrid.Items.Count <= 0)  // データがない
                return;

            // 検索の開始位置は今の選択部から

            int row = dataGrid.SelectedIndex + 1;
            
            // With SearchFromKey only column 0 is searched; otherwise columns 0 through the last
            // grid column are.
            int columnIndex = Properties.Settings.Default.SearchFromKey ? KeyColunmIndex : dataGrid.Columns.Count - 1;

            // For a case-insensitive search the search text is lowercased once here. In contains
            // mode each cell is lowercased below, and exact mode compares with ignoreCase.
            if (!Properties.Settings.Default.FormatLetterCase)
                keySearch = keySearch.ToLower();

            // Searching starts just after the selected row, wraps to 0 and checks at most
            // Items.Count rows, so repeated searches step through matches. For example, with 5
            // rows and row 3 selected the order is 4, 0, 1, 2, 3.
            for (var loop = 0; loop < this.dataGrid.Items.Count; ++loop)          // カウントして有限回にする
            {
                if (this.dataGrid.Items.Count <= row)        // 折り返し
                    row = 0;

                // With no selection SelectedIndex is -1, which already gives 0; this guard keeps
                // the index from going below 0.
                if (row < 0)
                    row = 0;

                var rowView = this.dataGrid.Items[row] as DataRowView;
                if (rowView != null)
                {
                    var dataRow = rowView.Row;

                    // Columns are checked left to right, so within a row a key match wins over a
                    // value match.
                    for (int c = 0; c <= columnIndex; c++)
                    {
                        var data = dataRow[c].ToString() ?? "";

                        var compare = false;

                        if (Properties.Settings.Default.ExactMatch)
                        {
                            compare = String.Compare(keySearch, data, !Properties.Settings.Default.FormatLetterCase) == 0;
                        }
                        else
                        {
                            if (!Properties.Settings.Default.FormatLetterCase)
                                data = data.ToLower();

                            compare = data.Contains(keySearch);
                        }

                        // On a match the cell becomes current, its row is selected and scrolled
                        // into view, and the search stops.
                        if (compare)
                        {
                            this.dataGrid.Focus();

                            var dataCellInfo = new DataGridCellInfo(dataGrid.Items[row], dataGrid.Columns[c]);

                            dataGrid.CurrentCell = dataCellInfo;
                            dataGrid.SelectedIndex = row;
                            dataGrid.ScrollIntoView(this.dataGrid.Items.GetItemAt(row));
                            return;
                        }




                    }
                }
                row++;
            }

            // Shown only after every row has been checked once without a match.
            MessageBoxEx.Show(this, LanguageResource.Value("NotFind"), LanguageResource.Value("Search"), MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// 検索オブジェクトが更新されたら
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The scope is saved right away so it persists, and the search button's tooltip tells
            // which scope is active.
            Properties.Settings.Default.SearchFromKey = SerchFrom.SelectedItem == SearchFromKey;
            Properties.Settings.Default.Save();

            this.btnSearch.ToolTip = Properties.Settings.Default.SearchFromKey ? LanguageResource.Value("SearchFromKey") : LanguageResource.Value("SearchFromAll");
        }

        private void btnSearchCase_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is bound two-way to the setting, so the click only has to persist the new
            // value.
            Properties.Settings.Default.Save();
        }

        private void btnSearchMatch_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// 軽いショートカットキーイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // F3 anywhere in the window repeats the search from the row after the selection,
            // finding the next match.
            if (e.Key == Key.F3)
            {
                SearchKey(this.SearchText.Text);
            }
        }

        /// <summary>
        /// 検索ページのキーイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box runs the search; marking it handled stops the key from
            // bubbling on to the window.
            if (e.Key == Key.Return)
            {
                SearchKey(this.SearchText.Text);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 情報画面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new AboutDialog()
            {
                Owner = this
            };

            dlg.ShowDialog();
        }


        /// <summary>
        /// フォーマットの項目が変更されたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyFormats_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Copies the header text of the clicked menu item to the clipboard.
            Clipboard.SetText(((e.Source as MenuItem)?.Header ?? "").ToString());
        }

        private void CopyFormats_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

        }

        private void CopyFormats_Click(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Builds one entry per selected row and stored format by passing the key to string.Format;
        /// format "Res[\"{0}\"]" with key "Ok" gives Res["Ok"]. Rows are taken from the last
        /// selected to the first, and a format that throws is reported and skipped.
        /// </summary>
        private StringCollection CopyFormats_MenuInitialize()
        {
            var texts = new StringCollection();

            for (int i = dataGrid.SelectedItems.Count - 1; i >= 0; i--)
            {
                var selectedRowView = dataGrid.SelectedItems[i] as DataRowView;

                if (selectedRowView != null)
                {
                    var key = selectedRowView.Row.ItemArray[KeyColunmIndex] as String;

                    if (key != null)
                    {
                        foreach (var format in GarvoVio.Properties.Settings.Default.CopyFormats)
                        {
                            if (format != null)
                            {
                                try
                                {
                                    texts.Add(string.Format(format, key));
                                }
                                catch (Exception x)
                                {
                                    MessageBoxEx.Show(this, LanguageResource.Value("KeyFormatError") + "\n" + x.Message, LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                            }
                        }
                    }
                }
            }
            return texts;
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            ImportDialog dlg = new()
            {
                Owner = this
            };
            // The dialog offers its merge options only when the current table already holds
            // culture data.
            dlg.LoadTypeEnable = this.MyDataTable!.HasCultureData;

            if(dlg.ShowDialog() == true)
            {
                cultureResources = new CultureResources();

                try
                {
                    // Parses the chosen CSV file into a fresh CultureResources, replacing what the
                    // last folder load left there.
                    cultureResources.LoadCSVFile(dlg.FileName);

                    // 選択されたテーブルの設定

                    if (!this.MyDataTable.HasCultureData)
                    {
                        // テーブルにカルチャーデータはないので、最初から設定する

                        this.MyDataTable = cultureResources.CreateDataTable();                    // データテーブルを構成する
                    }
                    else
                    {
                        // 読み込んで取り込むモード
                        var newDataTable = cultureResources.CreateDataTable();

                        // In merge mode, rows are matched by key. Unknown keys are added, and
                        // known keys are changed only in overwrite mode.
                        foreach (DataRow newRow in newDataTable.Rows)
                        {
                            var key = newRow[KeyColunmIndex].ToString();
                            if (key != null)
                            {
                                var oldRow = MyDataTable!.SearchKey(key);
                                if (oldRow == null)
                                {
                                    // 新規追加なので、とりあえず全項目にコピーする

                                    var addRow = MyDataTable.AddKey(key);
                                    // Values are copied by culture name into the table's columns
                                    // of that culture; column 0, the key, is never copied, and
                                    // cultures the table lacks are skipped.
                                    for (var c = 1; c < newRow.ItemArray.Length; c++)
                                    {
                                        if (MyDataTable.Columns.Contains(newDataTable.Columns[c].ColumnName))
                                            addRow[newDataTable.Columns[c].ColumnName] = newRow[c];
                                    }
                                }
                                else
                                {
                                    // Without overwrite mode an existing key keeps all of its
                                    // current values.
                                    if (dlg.IsOverWriteMode)
                                    {
                                        for (var c = 1; c < newRow.ItemArray.Length; c++)
                                        {
                                            if (MyDataTable.Columns.Contains(newDataTable.Columns[c].ColumnName))
                                                oldRow[newDataTable.Columns[c].ColumnName] = newRow[c];
                                        }
                                    }
                                }
                            }


                        }
                    }
                    btnSave.IsEnabled = btnSaveAs.IsEnabled = btnAddKey.IsEnabled = true;
                }
                catch(Exception x)
                {
                    // Any parse or merge failure is shown, and rows merged before the failure stay
                    // in the table.
                    MessageBox.Show(x.Message, LanguageResource.Value("Error"));
                }

            }
        }
    }
}
