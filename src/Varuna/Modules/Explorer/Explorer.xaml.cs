/*
 * Shows one folder as a tab. The CurrentPath setter lists the folder into Files and clears Search,
 * and a non-empty Search replaces Files with the entries that match a wildcard pattern. The
 * handlers that open a folder push the old path onto PathHistory before changing CurrentPath, and
 * Previous pops it, so the history works as a back stack. Entries are FileInfo objects even for
 * folders, and the handlers tell folders apart by the Directory attribute. New tabs are opened
 * through the owning MainWindow's ChangePath.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Varuna.Modules.Utils.Windows;

namespace Varuna.Modules.Explorer
{
    /// <summary>
    /// Logique d'interaction pour Explorer.xaml
    /// </summary>
    public partial class Explorer : TabItem, INotifyPropertyChanged
    {
		private string currentPath;
		private string commonName = "";
		private string search;
		private ObservableCollection<FileInfo> files;

		public MainWindow Window { get; set; }
		public ObservableCollection<string> PathHistory { get; set; } = new ObservableCollection<string>();

        public string CurrentPath
        {
            get => currentPath;
            set {
                currentPath = value;
                OnPropertyChanged();
                // PathHistory stays the same collection object, so raising its name here makes
                // bindings re-read it after each navigation.
                OnPropertyChanged("PathHistory");

                // Every entry, folders included, becomes a FileInfo; the listing covers only the
                // top level, and a path that cannot be listed throws from this setter.
                Files = new ObservableCollection<FileInfo>(Directory.GetFileSystemEntries(value).Select(x => new FileInfo(x)));
                // This runs after Files is set; an empty pattern reloads nothing and only clears
                // the search text.
                Search = "";
            }
        }

        public string CommonName
        {
            get => commonName;
            set
            {
                commonName = value;
                OnPropertyChanged();
            }
        }

        public string Search
        {
            get => search;
            set
            {
                search = value;
                OnPropertyChanged();
                // The pattern uses file wildcards on the current folder's top level: "*.txt" lists
                // text files, and text without * or ? matches only that exact name. Setting an
                // empty value does not restore the full list.
                if(!string.IsNullOrEmpty(value))
                    Files = new ObservableCollection<FileInfo>(Directory.GetFileSystemEntries(currentPath, value).Select(x => new FileInfo(x)));
            }
        }

		public ObservableCollection<FileInfo> Files
		{
			get => files;
			set
			{
				files = value;
				OnPropertyChanged();
			}
		}

		public Explorer(MainWindow window, string currentPath)
        {
            Window = window;
            // CurrentPath is set before InitializeComponent so Files already holds the listing
            // when the bindings first read it.
            CurrentPath = currentPath;
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this without
        /// arguments.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void Rename_Click(object sender, RoutedEventArgs e)
        {
            AskText askText = new AskText("Titre pour l'onglet", "Ecrivez le nouveau nom pour l'onglet", CommonName);
            // CommonName changes only when the dialog was confirmed; any other close keeps the
            // current tab name.
            if (askText.DialogResult == true) CommonName = askText.Result;
        }

		private void Previous_Click(object sender, RoutedEventArgs e)
		{
            // Expects at least one entry in PathHistory; the current path is not saved anywhere,
            // so there is no forward history.
            var lastPath = PathHistory.Last();
            PathHistory.RemoveAt(PathHistory.Count - 1);
            CurrentPath = lastPath;
        }

		private void Parent_Click(object sender, RoutedEventArgs e)
		{
            // GetParent returns null at a drive root, so nothing happens there.
            var parentDir = Directory.GetParent(CurrentPath);
            if(parentDir != null && parentDir.Attributes.HasFlag(FileAttributes.Directory))
            {
                if (parentDir.CheckAccessGranted())
                {
                    PathHistory.Add(CurrentPath);
                    CurrentPath = parentDir.FullName;
                }
                else MessageBox.Show("Je n'ai pas l'autorisation d'ouvrir ce dossier. :(", "Autorisation insuffisante", MessageBoxButton.OK, MessageBoxImage.Warning);

            }
		}

        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FileInfo tag = (FileInfo)((StackPanel)sender).Tag;
            // Folders open with a history entry. Files open in the program that FindExecutable
            // reports, and are skipped when it returns an empty or "Error:" string. The file path
            // is quoted so that spaces stay inside one argument.
            if (tag.Attributes.HasFlag(FileAttributes.Directory))
            {
                if (tag.CheckAccessGranted())
                {
                    PathHistory.Add(CurrentPath);
                    CurrentPath = tag.FullName;
                }
                else MessageBox.Show("Je n'ai pas l'autorisation d'ouvrir ce dossier. :(", "Autorisation insuffisante", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if(!string.IsNullOrEmpty(ProcessHelper.FindExecutable(tag.FullName)) && !ProcessHelper.FindExecutable(tag.FullName).StartsWith("Error:")) Process.Start(ProcessHelper.FindExecutable(tag.FullName), "\"" + tag.FullName + "\"");
        }

		private void ListView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			e.Handled = e.OriginalSource.GetType() == typeof(ScrollViewer);
		}

		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
            // Enter pushes the typed text to the box's bound property at once, instead of waiting
            // for the binding's own update.
            if (e.Key == Key.Return)
                ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateSource();
            else if(e.Key == Key.Escape)
                CurrentPath = CurrentPath; // Reload the current folder and clear the search
		}

		private void PathTextBox_KeyDown(object sender, KeyEventArgs e)
		{
            if(e.Key == Key.Return)
            {
                // When set, the box is re-read from its binding, so a rejected path is replaced by
                // the current folder.
                var resetText = false;
                var newPath = ((TextBox)sender).Text;

                // Directory.Exists is false for files as well as for missing paths, so both get
                // the message that the folder does not exist.
                if (Directory.Exists(newPath))
                {
                    var newDir = new FileInfo(newPath);

                    if (newDir.Attributes.HasFlag(FileAttributes.Directory))
                    {
                        if (newDir.CheckAccessGranted())
                        {
                            PathHistory.Add(CurrentPath);
                            CurrentPath = newDir.FullName;
                        }
                        else
                        {
                            MessageBox.Show("Je n'ai pas l'autorisation d'ouvrir ce dossier. :(", "Autorisation insuffisante", MessageBoxButton.OK, MessageBoxImage.Warning);
                            resetText = true;
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Ce dossier n'existe pas !", "Problème de chemin", MessageBoxButton.OK, MessageBoxImage.Warning);
                    resetText = true;
                }

                // Fix update value
                if (resetText) ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateTarget();

                // Move caret to the end of text
                ((TextBox)sender).SelectionLength = 0;
                ((TextBox)sender).CaretIndex = CurrentPath.Length;
            }
		}

		/// <summary>
		/// Parent is the TabControl that holds this tab; Ctrl+W in TabItem_KeyDown calls this with
		/// null arguments, which it never reads.
		/// </summary>
		private void Close_Click(object sender, RoutedEventArgs e)
		{
            ((TabControl)Parent).Items.Remove(this);
		}

		private void newTab_Click(object sender, RoutedEventArgs e)
		{
            // Folders that fail the access check are collected and then reported after the loop,
            // one message each, so the remaining folders still open; ChangePath with newTab true
            // always adds a tab.
            var problems = new System.Collections.Generic.List<string>();

            foreach (FileInfo dir in ListViewFiles.SelectedItems)
            {
                // Only a single selected folder gets its tab focused; with several folders
                // selected the tabs open in the background. Selected files are skipped.
                if (!dir.Attributes.HasFlag(FileAttributes.Directory)) continue;
                if (dir.CheckAccessGranted()) Window.ChangePath(true, ListViewFiles.SelectedItems.Count == 1, dir.FullName);
                else problems.Add(dir.Name);
            }

            if (problems.Count > 0) problems.ForEach(x => {
                MessageBox.Show($"Je ne peux pas ouvrir le dossier \"{x}\" en raison de son niveau de protection. :(", "Problème d'ouverture", MessageBoxButton.OK, MessageBoxImage.Information);
            });
        }

		private void TabItem_KeyDown(object sender, KeyEventArgs e)
		{
            // Ctrl+W closes the tab; Ctrl+V copies the clipboard's file drop list into the current
            // folder.
            if(e.Key == Key.W && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
                Close_Click(null,null);
            else if(e.Key == Key.V && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                if (System.Windows.Clipboard.GetFileDropList().Count > 0)
                {
                    foreach (string file in System.Windows.Clipboard.GetFileDropList())
                    {
                        // Only a new file gets a row; an overwritten one is listed already.
                        var isNew = !File.Exists(Path.Combine(CurrentPath, new FileInfo(file).Name));
                        if (isNew || MessageBox.Show($"La destination existe déjà ({new FileInfo(file).Name})\nVoulez-vous écraser cette destination ?", "Destination déjà existante", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            try
                            {
                                // The copy keeps the source file name: C:\a\report.txt pasted into
                                // D:\docs becomes D:\docs\report.txt. Overwrite is true because an
                                // existing target was already confirmed above.
                                File.Copy(file, Path.Combine(CurrentPath, new FileInfo(file).Name), true);
                                // Files.Add appends to the bound collection, so the row appears
                                // without listing the folder again.
                                if (isNew) Files.Add(new FileInfo(Path.Combine(CurrentPath, new FileInfo(file).Name)));
                            }
                            // A folder, or a file pasted onto itself, cannot be copied.
                            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                            {
                                MessageBox.Show($"Je ne peux pas copier \"{new FileInfo(file).Name}\" ici. :(", "Problème de copie", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }
                }
            }
		}
	}
}
