using System.Windows;
using System.Windows.Input;

namespace Varuna.Modules.Utils.Windows
{
    /// <summary>
    /// Logique d'interaction pour AskText.xaml
    /// </summary>
    public partial class AskText : Window
    {
        public string AskQuestion { get; set; }
        public string Result { get; set; }

        public AskText(string title, string askquestion, string result)
        {
            Title = title;
            AskQuestion = askquestion;
            Result = result;
            InitializeComponent();
            // The whole prefilled text is selected so typing replaces it. Result must not be null,
            // or Length throws.
            TextboxResult.SelectionLength = Result.Length;
            TextboxResult.Focus();
            // The constructor blocks until the dialog closes, so callers read DialogResult and Result
            // as soon as construction returns.
            ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter confirms; Escape closes with no DialogResult, so the caller keeps its old text.
            if (e.Key == Key.Return) DialogResult = true;
            else if (e.Key == Key.Escape) Close();
        }
    }
}
