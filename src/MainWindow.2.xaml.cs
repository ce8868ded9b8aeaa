using Microsoft.Win32;
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;
using System.Windows.Threading;
using GarvoVio.Models;
using GarvoVio.Dialogs;
using System.Globalization;
using System.Collections;

namespace GarvoVio
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        private bool isModified = false;
        /// <summary>
        /// Cell text when editing began, compared with the committed text.
        /// </summary>
        private string? CurrentData = null;

        /// <summary>
        /// The key is always column 0; culture columns start at 1.
        /// </summary>
        private const int KeyColunm = 0;
        private bool IsModified
        {
            get => isModified;
            set
            {
                // The assignment inside the condition stores the new state and tests it in one
                // step, so the "*" marker is added or removed only when the title does not already
                // match.
                if (isModified = value)
                {
                    if (!Title.EndsWith("*"))
                        Title += "*";
                }
                else
                {
                    if (Title.EndsWith("*"))
                        Title = Title[.. ^1];
                }
            }
        }

        public string? BaseFolder { get; set; }
        public string BaseFile { get; set; } = "Language";
        /// <summary>
        /// File search pattern: with BaseFile "Language" it is "Language.*.xaml", matching one file
        /// per culture.
        /// </summary>
        public string BaseFileName => BaseFile + ".*" + ".xaml";

        /// <summary>
        /// For culture "fr" this gives "Language.fr.xaml" under BaseFolder, or under the current
        /// directory when no folder is set.
        /// </summary>
        private string CaltureFileName(string culture) => Path.Combine(
                BaseFolder ?? ".", BaseFile + "." + culture + ".xaml");

        /// <summary>
        /// The grid binds to its DataContext, so assigning a table here rebinds the whole grid.
        /// </summary>
        private CultureResourceDataTable? DataTable
        {
            get => dataGrid.DataContext as CultureResourceDataTable;
            set => dataGrid.DataContext = value;
        }

        CultureResources cultureResources = new CultureResources();

        // ==================================================================================================
        public MainWindow()
        {
            System.LanguageResource.Setup("", "Languages", "Language");
            InitializeComponent();

            // ライセンス
            Valredex.License.AppLicense.Setup();

            // DataGridを空で初期化
            DataTable = new CultureResourceDataTable();

            // ドロップキーを初期化
            if (Properties.Settings.Default.FolderHistory == null)
                Properties.Settings.Default.FolderHistory = new StringCollection();
            if (Properties.Settings.Default.Untrans == null)
                Properties.Settings.Default.Untrans = new StringCollection();

            // ボタンを初期化
            btnTrans.IsEnabled = false;
            // Delete and copy stay disabled until a cell becomes current.
            btnDelKey.IsEnabled = false;
            CopyFormats.IsEnabled = false;

            // 検索対象を設定
            SerchFrom.SelectedValue = Properties.Settings.Default.SearchFromKey ? SearchFromKey : SearchFromAll;

            AboutTitle.Text = LanguageResource.Format("AboutFormat", LanguageResource.Value("AppName"));
            if (Properties.Settings.Default.Untrans == null)
                Properties.Settings.Default.Untrans = new StringCollection();
        }

        /// <summary>
        /// Rebuilds the whole title, which drops any "*" added by IsModified.
        /// </summary>
        private void SetTitle()
        {
            Title = (string)LanguageResource.Value("AppName");
            if (!string.IsNullOrEmpty(BaseFolder))
                Title += " - " + BaseFolder;
        }

        // ==================================================================================================
        // フォルダからXAMLファイルを読み込む
        private void LoadFolder(string folder, string file = "Language")
        {
            using (new WaitCursor())
            {
                // Cleared so the columns are regenerated from the newly loaded table.
                dataGrid.Columns.Clear();

                // データセットにXAMLファイルを追加
                BaseFolder = folder;
                BaseFile = file;
                try
                {
                    cultureResources = new CultureResources();
                    cultureResources.LoadFolder(BaseFolder, BaseFileName);
                    DataTable = cultureResources.CreateDataTable();

                    // Editing and saving stay disabled until a folder loads successfully; on an
                    // exception only the message is shown.
                    btnSave.IsEnabled = btnSaveAs.IsEnabled = btnAddKey.IsEnabled = true;
                    IsModified = false;
                    SetTitle();
                }
                catch (Exception ex)
                {
                    _ = MessageBoxEx.Show(this, ex.Message, (string)LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        // ==================================================================================================
        // 読み込みボタン
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            ResSelectDialog dialog = new ResSelectDialog
            {
                Owner = this
            };
            if (dialog.ShowDialog() == true)
                LoadFolder(dialog.BaseFolder, dialog.BaseFile);
        }

        private void SaveDataTable(CultureResourceDataTable dataTable, string baseFolderName, string baseFileName)
        {
            try
            {
                bool allYes = true;

                // ロケールの数だけループ
                for (int i = 1; i < dataGrid.Columns.Count; i++)
                {
                    string cultureName = dataTable.Columns[i].ColumnName;
                    string fileName = Path.Combine(baseFolderName, baseFileName + "." + cultureName + ".xaml");

                    if (!allYes && File.Exists(fileName))
                    {
                        if (MessageBoxEx.Show(this, fileName + "\n" + LanguageResource.Value("OverWriteMessage"),
                                            (string)LanguageResource.Value("Confirm"), MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.Cancel)
                            continue;
                    }

                    XmlDocument xmlDocument = new XmlDocument();

                    // ファイル存在確認
                    if (File.Exists(fileName))
                    {
                        xmlDocument.Load(fileName);
                        // Reuses the existing file's root but empties it. RemoveAll also strips
                        // its attributes, which is why the namespace attributes are set again
                        // below.
                        xmlDocument.FirstChild?.RemoveAll();
                    }
                    else
                    {
                        XmlElement xmlElement = xmlDocument.CreateElement("ResourceDictionary");
                        _ = xmlDocument.AppendChild(xmlElement);
                    }

                    // These namespace URIs must match the ones used for the "sys:String" elements
                    // and "x:Key" attributes below, or the prefixes in the saved file resolve to
                    // different namespaces.
                    xmlDocument.DocumentElement?.SetAttribute("xmlns", Properties.Settings.Default.xmlns);
                    xmlDocument.DocumentElement?.SetAttribute("xmlns:x", Properties.Settings.Default.xmlns_Key);
                    xmlDocument.DocumentElement?.SetAttribute("xmlns:sys", Properties.Settings.Default.xmlns_String);

                    // データテーブルの行数だけループ
                    foreach (DataRowView dataRowView in dataGrid.Items)
                    {
                        DataRow row = dataRowView.Row;
                        if (row.RowState != System.Data.DataRowState.Deleted &&
                            row.RowState != System.Data.DataRowState.Detached)
                        {
                            string? key = row[0].ToString();
                            if (!string.IsNullOrEmpty(key))
                            {
                                XmlElement xmlNodeValue = xmlDocument.CreateElement("sys:String",
                                                Properties.Settings.Default.xmlns_String);

                                XmlAttribute xmlKeyAttribute = xmlDocument.CreateAttribute("x:Key",
                                    Properties.Settings.Default.xmlns_Key
                                );
                                xmlKeyAttribute.Value = key;

                                _ = xmlNodeValue.Attributes.Append(xmlKeyAttribute);
                                string? value = row[cultureName].ToString();
                                // A culture with no value for a key is written as an empty element
                                // rather than omitted.
                                xmlNodeValue.InnerText = value ?? "";
                                _ = xmlDocument.FirstChild?.AppendChild(xmlNodeValue);
                            }
                        }
                    }

                    // XAMLファイル保存
                    xmlDocument.Save(fileName);

                    // リソースを変更してチェックを解除
                    dataTable.AcceptChanges();
                }

                // Reached only if every culture file was written. Any exception skips this and
                // keeps the "*" marker.
                IsModified = false;
            }
            catch
            {
                _ = MessageBoxEx.Show(this, (string)LanguageResource.Value("FailedToSave"),
                                            (string)LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void SaveAs()
        {
            ResSelectDialog dialog = new ResSelectDialog
            {
                Owner = this,
                isSaveMode = true,
                BaseFolder = BaseFolder ?? ""
            };
            if (dialog.ShowDialog() == true)
                SaveDataTable(DataTable!, dialog.BaseFolder, dialog.BaseFile);
        }

        private void Save()
        {
            // A new document has no folder, so saving always goes through the folder dialog.
            if (string.IsNullOrEmpty(BaseFolder))
            {
                SaveAs();
                return;
            }
            SaveDataTable(DataTable!, BaseFolder, BaseFile);
        }

        /// <summary>
        /// Returns the Yes/No/Cancel answer, or OK when nothing changed. Callers abort only on
        /// Cancel. Yes saves first, and the result is returned even if the save fails.
        /// </summary>
        private MessageBoxResult ModifiCheckSave()
        {
            // Checks both the flag set by cell edits and the table's own change state.
            if (IsModified || (DataTable is not null && DataTable.IsModified))
            {
                MessageBoxResult result = MessageBoxEx.Show(this, (string)LanguageResource.Value("SaveCheck"),
                        (string)LanguageResource.Value("SaveConfirmation"), MessageBoxButton.YesNoCancel, MessageBoxImage.Information);

                if (result == MessageBoxResult.Yes)
                    Save();
                return result;
            }
            return MessageBoxResult.OK;
        }

        // 保存ボタン
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Pushes the cell still being edited into the table. Without this, the last typed
            // value is not saved.
            dataGrid.CommitEdit();
            Save();
        }

        // 英語キーを追加
        private void btnAddKey_Click(object sender, RoutedEventArgs e)
        {
            // キー数チェック
            if (!Valredex.License.AppLicense.ContentCheck(dataGrid.Items.Count))
            {
                _ = MessageBoxEx.Show(this, LanguageResource.Format("NoMoreContent", Valredex.License.AppLicense.MaxContent),
                        (string)LanguageResource.Value("Unregistered"),
                        MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // ロケールが無いので追加確認
            if (dataGrid.Columns.Count <= 1)
            {
                if (MessageBoxEx.Show(this, (string)LanguageResource.Value("DoAddCulture"),
                            (string)LanguageResource.Value("NoCulture"),
                            MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.Cancel)
                    return;

                if (!AddCulture())  // キャンセル
                    return;
            }

            KeyDialog dialog;
            // Keeps offering the key dialog until it is cancelled or closed with AddClose.
            // SetKeyValue seeds every culture with the key text.
            do
            {
                dialog = new KeyDialog(DataTable!)
                {
                    Owner = this
                };
                if (dialog.ShowDialog() == false)
                    break;

                DataRow row = DataTable!.AddKey(dialog.Key);
                if (dialog.SetKeyValue == true)
                {
                    for (int cultureIndex = 1; cultureIndex <  row.ItemArray.Length; cultureIndex++)
                    {
                        row[cultureIndex] = dialog.Key;
                    }
                }
                // Selects the new row through the normal search, starting after the current
                // selection.
                SearchKey(dialog.Key!);
                btnSave.IsEnabled = btnSaveAs.IsEnabled = true;
            } while (dialog.AddClose == false);
        }

        private void WPFDoEvents()
        {
            // Runs a nested dispatcher loop that ends once Background-priority work is reached, so
            // queued higher-priority work such as rendering and input runs first.
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback((obj) =>
            {
                ((DispatcherFrame)obj).Continue = false;
                return null!;
            });
            _ = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, exitFrameCallback, frame);
            Dispatcher.PushFrame(frame);
        }

        // 削除ボタン（複数選択可能）
        private void btnDelKey_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid.SelectedItems.Count == 0)
            {
                return;
            }

            int lastRowIndex = dataGrid.SelectedItems.Count - 1;
            // Goes from last to first because removing a row also drops it from SelectedItems, and
            // a forward pass would skip entries. Each row gets its own Yes/No prompt.
            for (int rowIndex = lastRowIndex; rowIndex >= 0; rowIndex--)
            {
                if (dataGrid.SelectedItems[rowIndex] is not DataRowView dataRowView)
                    continue;

                string msg = string.Format((string)LanguageResource.Value("DeleteKeyOK"), dataRowView.Row.ItemArray[0]);
                if (MessageBoxEx.Show(this, msg, (string)LanguageResource.Value("Delete"),
                        MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                    DataTable?.RemoveKey(dataRowView.Row);
            }
        }

        // 新規作成ボタン
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxEx.Show(this, (string)LanguageResource.Value("ClearDataOK"),
                (string)LanguageResource.Value("ClearData"),
                MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                if (DataTable is not null && DataTable.IsModified)
                {
                    MessageBoxResult result = MessageBoxEx.Show(this, (string)LanguageResource.Value("IsModified"),
                        (string)LanguageResource.Value("Modified"),
                        MessageBoxButton.YesNoCancel, MessageBoxImage.Information);

                    if (result == MessageBoxResult.Cancel)
                        return;
                    if (result == MessageBoxResult.Yes)
                        SaveAs();
                }

                DataTable = new CultureResourceDataTable();
                btnSave.IsEnabled = btnSaveAs.IsEnabled = btnAddKey.IsEnabled = false;
                // An empty folder makes the next Save go through the folder dialog.
                BaseFolder = "";
                SetTitle();
            }
        }

        private void PopupBox_Opened(object sender, RoutedEventArgs e)
        {
            btnTrans.IsEnabled = false;
            // Deleting a culture is offered only when at least one culture column exists besides
            // the key.
            btnDelCulture.IsEnabled = 1 < DataTable!.Columns.Count;
        }

        // ロケール追加
        private bool AddCulture()
        {
            CultureSelectDialog culture = new CultureSelectDialog()
            {
                Owner = this,
            };
            if (culture.ShowDialog() == true)
            {
                // Columns go onto a copy that is then reassigned. This makes the grid regenerate
                // its columns from the new table. Cultures already present are skipped, so picking
                // one twice adds nothing.
                CultureResourceDataTable copy = DataTable!.Copy();
                foreach (string cultureName in culture.SelectedCultureNames!)
                {
                    if (!DataTable.Columns.Contains(cultureName))
                    {
                        copy.Columns.Add(cultureName);
                        btnSave.IsEnabled = btnSaveAs.IsEnabled = btnAddKey.IsEnabled = true;
                    }
                }
                DataTable = copy;
                // Returns true even when every selected culture already existed; false only when
                // the dialog is cancelled.
                return true;
            }
            return false;
        }

        // □ロケール追加
        private void btnAddCulture_Click(object sender, RoutedEventArgs e)
        {
            _ = AddCulture();
        }

        private void btnDelCulture_Click(object sender, RoutedEventArgs e)
        {
            List<CultureInfo> list = [];
            for (int i = 1; i < DataTable!.Columns.Count; i++)
            {
                list.Add(new CultureInfo(DataTable!.Columns[i].ColumnName));
            }

            var dialog = new CultureSelectDialog(list)
            {
                Owner = this
            };
            if (dialog.ShowDialog() == true)
            {
                List<string> cultureNames = new List<string>();
                foreach (var culturename in dialog.SelectedCultureNames!)
                {
                    cultureNames.Add(culturename);
                }
                string msg = LanguageResource.Format("DeleteCultureOK", string.Join(", ", cultureNames.ToArray()));
                msg += "\n";
                msg += Properties.Settings.Default.CultureFileDelete
                            ? LanguageResource.Value("msgFileDelete") : LanguageResource.Value("msgFileRename");

                if (MessageBoxEx.Show(this, msg, (string)LanguageResource.Value("Confirm"), MessageBoxButton.YesNo, MessageBoxImage.Information)
                        != MessageBoxResult.Yes)
                    return;

                CultureResourceDataTable copy = DataTable.Copy();
                foreach (var cultureName in dialog.SelectedCultureNames!)
                {
                    copy.Columns.Remove(cultureName);

                    // The file name comes from the current folder and base name, not from any Save
                    // As target.
                    string fileName = CaltureFileName(cultureName);
                    if (File.Exists(fileName))
                    {
                        if (Properties.Settings.Default.CultureFileDelete)
                        {
                            File.Delete(fileName);
                        }
                        else
                        {
                            int i = 0;
                            // A renamed file keeps its full name plus a counter, e.g.
                            // "Language.fr.xaml" becomes "Language.fr.xaml0", or
                            // "Language.fr.xaml1" if that exists. The suffix stops it matching the
                            // "*.xaml" load pattern.
                            while (true)
                            {
                                string newName = string.Format("{0}{1}", fileName, i);
                                if (!File.Exists(newName))
                                {
                                    File.Move(fileName, newName);
                                    break;
                                }
                                i++;
                            }
                                
                        }
                    }
                }
                DataTable = copy;
            }
        }

        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            SettingDialog settingDialog = new();
            settingDialog.Owner = this;
            settingDialog.ShowDialog();
        }

        private void dataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
            {
                int colunmIndex = e.Column.DisplayIndex;  // カラム
                int rowIndex = e.Row.GetIndex();    // 行
                var element = e.EditingElement;

                var editText = ((TextBox)e.EditingElement).Text;
                if (colunmIndex == KeyColunm && DataTable!.KeyCheck(editText, e.Row))
                {
                    _ = MessageBoxEx.Show(this, (string)LanguageResource.Value("KeyExists") + "\n" + editText,
                            (string)LanguageResource.Value("KeyError"), MessageBoxButton.OK, MessageBoxImage.Information);
                    // Cancelling keeps the cell in edit mode with the duplicate text, so the user
                    // must change it or press Escape.
                    e.Cancel = true;

                    // Deferred until the edit-ending processing is done, so the row selection and
                    // focus on the rejected editor are not overridden by it.
                    _ = dataGrid.Dispatcher?.BeginInvoke(() =>
                    {
                        dataGrid.SelectedIndex = rowIndex;
                        element.Focus();
                    });
                }
                else
                {
                    // Only a real change from the text captured when editing began marks the data
                    // modified.
                    if (CurrentData != editText)
                    {
                        IsModified = true;
                    }
                }
            }
        }

        private void dataGrid_PreviewDragOver(object sender, DragEventArgs e)
        {
            // ドラッグされているデータがファイル形式か調べる
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // コピーの形式をとる
                e.Effects = DragDropEffects.Copy;
                // イベントハンドル済みとする
                e.Handled = true;
            }
            else
            {
                // その他の場合は受け付けない
                e.Effects = DragDropEffects.None;
            }
        }

        private void dataGrid_Drop(object sender, DragEventArgs e)
        {
            // ドロップされたデータを文字列の配列で取得する
            // 複数ファイルを同時に受け付ける場合は2つ目以降の要素は無視する
            // なお、この配列の中身はフルパスとなっている
            string[]? folderPath = e.Data.GetData(DataFormats.FileDrop, false) as string[];
            // Only the first dropped path is used; a file stands for its containing folder.
            if (folderPath is null || folderPath.Length == 0)
                return;

            string? folderName;
            // ドロップされた内容に応じた処理
            if (Directory.Exists(folderPath[0]))
            {
                folderName = folderPath[0];
            }
            else if (File.Exists(folderPath[0]))
            {
                folderName = Path.GetDirectoryName(folderPath[0]);
            }
            else
            {
                _ = MessageBoxEx.Show(this, (string)LanguageResource.Value("DropFolderError")
                    , (string)LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (folderName is not null)
            {
                dataGrid.CommitEdit();
                // Unsaved changes are offered for saving before the folder is replaced. Cancel
                // keeps the current data.
                if (ModifiCheckSave() == MessageBoxResult.Cancel)
                {
                    // 変更確認のキャンセル
                    return;
                }

                Properties.Settings.Default.lastBaseFolder = folderName;

                // XAMLファイルが一個もない場合、確認メッセージ表示
                if (Directory.GetFiles(folderName, BaseFileName).Length == 0)
                {
                    _ = MessageBoxEx.Show(this, (string)LanguageResource.Value("NoXamlFile")
                        , (string)LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                }

                FolderHistory.AddFolder(folderName);

                // ファイル読み込み処理
                LoadFolder(folderName);
            }
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            MessageBoxResult result = ModifiCheckSave();
            if (result == MessageBoxResult.Cancel)
            {
                // Cancel keeps the window open; No closes and discards the changes.
                e.Cancel = true;
            }
        }

        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            SaveAs();
        }

        // 翻訳ボタン
        private async void btnTrans_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Properties.Settings.Default.GasUrl))
            {
                _ = MessageBoxEx.Show(this, (string)LanguageResource.Value("NoGASUrl"),
                        (string)LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            IList<DataGridCellInfo> selectedCellList = dataGrid.SelectedCells;
            if (dataGrid.CurrentColumn is null || selectedCellList.Count == 0)
            {
                _ = MessageBoxEx.Show(this, (string)LanguageResource.Value("SelectTrans"),
                        (string)LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            string? Text = "";
            // Text is read only while the current cell holds a TextBox, i.e. while it is being
            // edited. In display mode Text stays empty and the empty-text message is shown.
            if (dataGrid.CurrentColumn.GetCellContent(dataGrid.CurrentItem) is TextBox textBoxCell)
            {
                Text = textBoxCell.Text;
            }

            if (Text.Length == 0)
            {
                _ = MessageBoxEx.Show(this, (string)LanguageResource.Value("SpaceNotTrans"),
                        (string)LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // The cell is picked from the selected cells by the current column's display position.
            DataGridCellInfo cellInfo = selectedCellList[dataGrid.CurrentColumn.DisplayIndex];

            string source = cellInfo.Column.Header.ToString() ?? "";
            // The key column is identified by its header name, not its index.
            if (source.CompareTo((string)CultureResourceDataTable.RowHeaderName) == 0)
            {
                _ = MessageBoxEx.Show(this, (string)LanguageResource.Value("KeyNotTrans"),
                            (string)LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // A source culture marked untranslatable is refused before any request is made.
            if (Properties.Settings.Default.UseUntrans && Properties.Settings.Default.Untrans!.Contains(source))
            {
                _ = MessageBoxEx.Show(this, (string)LanguageResource.Value("UnsupportCulture"),
                            (string)LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            using WaitCursor wc = new WaitCursor();

            GASTranslate gas = new GASTranslate(Properties.Settings.Default.GasUrl!)
            {
                source = source
            };

            DataRowView dataRowView = (DataRowView)cellInfo.Item;
            DataRow dataRow = dataRowView.Row;
            // Translates into every culture column in turn, one awaited request at a time. The
            // wait cursor stays until the loop ends.
            for (int columnIndex = 1; columnIndex < DataTable!.Columns.Count; columnIndex++)
            {
                string target = DataTable.Columns[columnIndex].ColumnName;

                // ロケール同士の翻訳、翻訳不要なロケールはスキップ
                if (source.CompareTo(target) == 0)
                {
                    continue;
                }

                // 翻訳不能リストにあるロケールはスキップ
                if (Properties.Settings.Default.UseUntrans && Properties.Settings.Default.Untrans is not null && Properties.Settings.Default.Untrans.Contains(target))
                {
                    continue;
                }

                gas.target = target;
                try
                {
                    string result;
                    if (Properties.Settings.Default.GasTypeGet)
                        result = await gas.Get(Text);
                    else
                        result = await gas.Post(Text);

                    string? outputText = result;

                    //Ignore output if cannot translate
                    if (outputText is not null)
                        dataRow[columnIndex] = outputText;
                }
                catch (Exception ex)
                {
                    _ = MessageBoxEx.Show(this, (string)LanguageResource.Value("GoogleTranslateError") + " : "
                                    + source + " → " + target + "\n" + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Information);

                    // A failing target is optionally added to the untranslatable list so later
                    // runs skip it. The list is not saved to disk here, and the remaining targets
                    // are still tried.
                    if (Properties.Settings.Default.AddUnsupportCultureList && Properties.Settings.Default.Untrans is not null
                            && !Properties.Settings.Default.Untrans.Contains(target))
                        Properties.Settings.Default.Untrans.Add(target);
                }
            }
        }

        private void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {

            // キー削除ボタン可能
            btnDelKey.IsEnabled = true;
            CopyFormats.IsEnabled = true;
        }

        private void dataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (dataGrid.CurrentColumn is not null && 
                    dataGrid.CurrentColumn.GetCellContent(dataGrid.CurrentItem) is TextBlock textBlock)
            {
                // Translation is allowed only from a culture column, never the key column.
                btnTrans.IsEnabled = dataGrid.CurrentColumn.DisplayIndex != KeyColunm;
                CurrentData = textBlock.Text;
            }
            else
            {
                btnTrans.IsEnabled = false;
                btnDelKey.IsEnabled = false;
                CopyFormats.IsEnabled = false;
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            SearchKey(SearchText.Text);
        }

        private void SearchKey(string keySearch)
        {
            if (dataGrid.Items.Count <= 0)
                return;
            // Search starts at the row after the current selection and wraps. With 10 rows and row
            // 9 selected it starts at 10, then wraps to 0. With no selection (-1) it starts at 0.
            // Each row is visited once.
            int rowIndex = dataGrid.SelectedIndex + 1;
            // 0 limits matching to the key column; otherwise every column, key included, is
            // checked.
            int lastColunm = Properties.Settings.Default.SearchFromKey ? 0 : dataGrid.Columns.Count - 1;

            // The search text is lowered once here for the Contains branch. The exact-match branch
            // instead compares case-insensitively through string.Compare.
            if (!Properties.Settings.Default.FormatLetterCase)
                keySearch = keySearch.ToLower();

            for (int n = 0; n < dataGrid.Items.Count; n++)
            {
                if (dataGrid.Items.Count <= rowIndex)
                    rowIndex = 0;
                if (rowIndex < 0)
                    rowIndex = 0;

                if (dataGrid.Items[rowIndex] is DataRowView dataRowView)
                {
                    DataRow row = dataRowView.Row;
                    for (int columnIndex = 0; columnIndex <= lastColunm; columnIndex++)
                    {
                        // Empty cells hold DBNull, whose text is "", so they match only an empty
                        // search.
                        string value = row[columnIndex].ToString() ?? "";
                        bool find = false;
                        if(Properties.Settings.Default.ExactMatch)
                        {
                            find = string.Compare(keySearch, value, !Properties.Settings.Default.FormatLetterCase) == 0;
                        }
                        else
                        {
                            if (!Properties.Settings.Default.FormatLetterCase)
                                value = value.ToLower();

                            find = value.Contains(keySearch);
                        }
        
                        if (find)
                        {
                            dataGrid.Focus();
                            DataGridCellInfo cellInfo = new DataGridCellInfo(dataGrid.Items[rowIndex], dataGrid.Columns[columnIndex]);
                            dataGrid.CurrentCell = cellInfo;
                            dataGrid.SelectedIndex = rowIndex;
                            dataGrid.ScrollIntoView(dataGrid.Items.GetItemAt(rowIndex));

                            return;
                        }
                    }
                }
                rowIndex++;
            }
            _ = MessageBoxEx.Show(this, (string)LanguageResource.Value("NotFind"),
                    (string)LanguageResource.Value("Search"), MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Also runs when the constructor sets the selection, which gives the search button its
            // first tooltip.
            Properties.Settings.Default.SearchFromKey = SerchFrom.SelectedItem == SearchFromKey;
            Properties.Settings.Default.Save();
            btnSearch.ToolTip = Properties.Settings.Default.SearchFromKey ? LanguageResource.Value("SearchFromKey") 
                                                                          : LanguageResource.Value("SearchFromAll");
        }

        private void btnSearchCase_Click(object sender, RoutedEventArgs e)
        {
            // The binding has already updated the setting when Click fires; this persists it.
            Properties.Settings.Default.Save();
        }

        private void btnSearchMatch_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Save();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F3)
            {
                SearchKey(SearchText.Text);
            }
        }

        private void SearchText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SearchKey(SearchText.Text);
                e.Handled = true;
            }
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            AboutDialog aboutDialog = new()
            {
                Owner = this
            };
            aboutDialog.ShowDialog();
        }

        private void CopyFormats_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Copies the clicked menu item's header text.
            Clipboard.SetText(((MenuItem)e.Source).Header.ToString());
        }

        private void CopyFormats_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
        }

        private void CopyFormats_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// クリップボードへコピーするメニューを作る
        /// </summary>
        private StringCollection CopyFormats_MenuInitialize()
        {
            StringCollection strings = new StringCollection();

            int lastRowIndex = dataGrid.SelectedItems.Count - 1;
            // One entry per selected key and format. With the format "{{{0}}}" and key "Save" the
            // entry is "{Save}". Empty keys (DBNull) are skipped.
            for (int rowIndex = lastRowIndex; rowIndex >= 0; rowIndex--)
            {
                if (dataGrid.SelectedItems[rowIndex] is not DataRowView dataRowView)
                    continue;

                if (dataRowView.Row.ItemArray[0] is not string key)
                    continue;

                foreach (string format in Properties.Settings.Default.CopyFormats)
                {
                    if (format is not null)
                    {
                        try
                        {
                            strings.Add(string.Format(format, key));
                        }
                        catch (Exception ex)
                        {
                            _ = MessageBoxEx.Show(this, (string)LanguageResource.Value("KeyFormatError") + "\n" + ex.Message
                                ,(string)LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
            }
            return strings;
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // The import dialog's result is not used.
            _ = new ImportDialog().ShowDialog();
        }
    }
}
