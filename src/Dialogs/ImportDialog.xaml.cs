using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace GarvoVio.Dialogs
{
    /// <summary>
    /// ImportDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ImportDialog : Window
    {
        /// <summary>
        /// The merge options are usable only when the table already holds culture data.
        /// </summary>
        public bool LoadTypeEnable
        {
            get => loadType.IsEnabled;
            set => loadType.IsEnabled = value;
        }

        public string FileName => txtFileName.Text;

        /// <summary>
        /// True: imported values replace those of keys already in the table; false: only new keys
        /// are added.
        /// </summary>
        public bool IsOverWriteMode => OverWrite.IsChecked == true;

        public ImportDialog()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // An empty or missing file keeps the dialog open.
            if (!File.Exists(FileName))
            {
                MessageBoxEx.Show(this, LanguageResource.Value("FileNotExist"), LanguageResource.Value("FileError"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            DialogResult = true;
        }
        private void btnFileSelect_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog()
            {
                Title = LanguageResource.Value("SelectFolder"),
                RestoreDirectory = true,     // 还原文件所在目录路径到原始路径
                Filter = "CSV documents (.csv)|*.csv",
            };
            if (dialog.ShowDialog() == true)
            {
                txtFileName.Text = dialog.FileName ?? "";
            }
        }

        /// <summary>
        /// Marks the drag as handled only for file drops. This lets a file be dropped on the text
        /// box, which otherwise keeps drops for text.
        /// </summary>
        private void txtFileName_PreviewDragOver(object sender, DragEventArgs e)
        {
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

        private void txtFileName_Drop(object sender, DragEventArgs e)
        {
            // The null-forgiving operator relies on Drop firing only after the drag-over check
            // accepted a file drop.
            var data = (e.Data.GetData(DataFormats.FileDrop, false) as string[])!;
            if (data.Length > 0)
            {
                // Only the first dropped item is used. A dropped folder fails this check and shows
                // the error message.
                if (File.Exists(data[0]))
                {
                    // Stores the dropped file's path, as the browse button does.
                    txtFileName.Text = data[0];
                }
                else
                {
                    MessageBoxEx.Show(this, (string)Resources["DropFileError"], LanguageResource.Value("Error"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
    }
}
