/*
 * Lets the user pick cultures from a list and returns the choice as CultureInfo objects or
 * two-letter language codes, with OK or a double-click closing the dialog with a true result. The
 * parameterless constructor lists every specific culture and preselects the current one, while the
 * other lists only the cultures passed in and preselects nothing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Globalization;

namespace GarvoVio.Dialogs
{
    /// <summary>
    /// Interaction logic for CultureSelectDialog.xaml
    /// </summary>
    public partial class CultureSelectDialog : Window
    {
        /// <summary>
        /// Yields null when nothing is selected, so SelectedCultureName is then null too.
        /// </summary>
        private CultureInfo? SelectedCultureInfo { get => CultureList.SelectedItem as CultureInfo; set => CultureList.SelectedItem = value; }
        public List<CultureInfo> SelectedCultureInfos
        {
            get
            {
                var ret = new List<CultureInfo>();
                // SelectedItems is untyped, so each item is cast back to CultureInfo.
                foreach (var item in CultureList.SelectedItems)
                {
                    ret.Add((CultureInfo)item);
                }
                return ret;
            }
        }
        public string? SelectedCultureName => SelectedCultureInfo?.TwoLetterISOLanguageName;
        public List<string> SelectedCultureNames
        {
            get
            {
                var ret = new List<string>();
                foreach (var item in SelectedCultureInfos)
                {
                    // Specific cultures sharing a language, such as en-US and en-GB, both give
                    // "en", so the list can hold repeats.
                    ret.Add(item.TwoLetterISOLanguageName);
                }
                return ret;
            }
        }
        public CultureSelectDialog()
        {
            InitializeComponent();
            var cultures = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures);
            CultureList.ItemsSource = cultures;
            SelectedCultureInfo = System.Globalization.CultureInfo.CurrentCulture;
            CultureList.ScrollIntoView(SelectedCultureInfo);
        }
        public CultureSelectDialog(List<CultureInfo> infos)
        {
            InitializeComponent();
            CultureList.ItemsSource = infos;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CultureList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DialogResult = true;
        }
    }
}
