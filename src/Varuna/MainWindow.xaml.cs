/*
 * Hosts the list of ready drives and the tab control ExplorerManager, whose tabs are Explorer
 * instances. Drive clicks and new-tab requests, including those from Explorer tabs, go through
 * ChangePath, which either points the selected tab at a new path or adds a new tab. Tabs are
 * reordered by dragging one onto another tab or onto the empty tab strip.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Varuna.Modules.Explorer;

namespace Varuna
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
		public ObservableCollection<DriveInfo> Disks { get; set; }

		public IEnumerable<Explorer> Explorers => ExplorerManager.Items.OfType<Explorer>();

		public MainWindow()
		{
			// Disks raises no change notification, so it is filled before InitializeComponent
			// creates the bindings that read it.
			ResetDriveList();
			InitializeComponent();
		}

		private void ResetDriveList() => Disks = new ObservableCollection<DriveInfo>(DriveInfo.GetDrives().Where(x => x.IsReady));

		public void ChangePath(bool newTab, bool openNewTab, string newPath)
		{
			var explorer = (Explorer)ExplorerManager.SelectedItem;
			if (newTab || explorer == null)
			{
				explorer = new Explorer(this, newPath);
				ExplorerManager.Items.Add(explorer);
				if(openNewTab) ExplorerManager.SelectedItem = explorer;
			}
			else
				explorer.CurrentPath = newPath;
		}

		private void Disk_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Acting only while the left button is down ignores the change raised when
			// SelectedItem is reset to null below; that reset lets the same drive be clicked
			// again.
			if (((ListBox)sender).SelectedItem != null
				&& Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed)
			{
				var selectedItem = (DriveInfo)((ListBox)sender).SelectedItem;
				ChangePath(false, true, selectedItem.RootDirectory.FullName);
				DiskListBox.SelectedItem = null;
			}
		}

		private void newTab_Click(object sender, RoutedEventArgs e)
		{
			var selectedItem = (DriveInfo)DiskListBox.SelectedItem;
			ChangePath(true, true, selectedItem.RootDirectory.FullName);
			DiskListBox.SelectedItem = null;
		}

		private void TabItem_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (e.Source is Explorer explorer && Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed)
				DragDrop.DoDragDrop(ExplorerManager, explorer, DragDropEffects.All);
		}

		private void TabItem_Drop(object sender, DragEventArgs e)
		{
			if (e.Data.GetData(typeof(Explorer)) is Explorer explorer)
			{
				if (e.Source is Explorer target)
				{
					if (!target.Equals(explorer))
					{
						this.ExplorerManager.Items.Remove(explorer);
						// The index is taken after removal, so the dragged tab lands just after
						// the target. Example: with tabs A,B,C, dropping A on C gives B,C,A, and
						// dropping C on A gives A,C,B.
						this.ExplorerManager.Items.Insert(this.ExplorerManager.Items.IndexOf(target) + 1, explorer);
						this.ExplorerManager.SelectedItem = explorer;
					}
				}
                else if (e.OriginalSource is System.Windows.Controls.Primitives.TabPanel)
                {
					this.ExplorerManager.Items.Remove(explorer);
					this.ExplorerManager.Items.Add(explorer);
					this.ExplorerManager.SelectedItem = explorer;
				}
			}
		}

		private void ListBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			e.Handled = e.OriginalSource.GetType() == typeof(ScrollViewer);
		}
	}
}
