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
            // The constructor blocks until the dialog closes, so callers read Result as soon as
            // construction returns.
            ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape closes the dialog without restoring the text, so any edits made to Result are
            // kept as if confirmed.
            if (e.Key == Key.Return || e.Key == Key.Escape) Close();
        }
    }
}
