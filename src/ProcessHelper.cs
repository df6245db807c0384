/*
 * Turns file names into WPF icon images through the Windows shell, and looks up the program
 * associated with a file. FindIcon keeps one ImageSource per extension in two static dictionaries,
 * one for each size. Only on a cache miss does it call GetFileIcon, which calls SHGetFileInfo,
 * clones the returned native icon and destroys the handle. FindExecutable reports a failure as a
 * string starting with "Error:" instead of throwing, and callers test for that prefix.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Text;

public static class ProcessHelper
{
	/// <summary>
	/// Keys are extensions exactly as Path.GetExtension returns them, compared case-sensitively, so
	/// ".TXT" and ".txt" get separate entries for the life of the process.
	/// </summary>
	private static readonly Dictionary<string, ImageSource> _smallIconCache = new Dictionary<string, ImageSource>();
	private static readonly Dictionary<string, ImageSource> _largeIconCache = new Dictionary<string, ImageSource>();

	private static class Shell32
	{
		private const int MaxPath = 256;

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct Shfileinfo
		{
			private const int Namesize = 80;
			public readonly IntPtr hIcon;
			private readonly int iIcon;
			private readonly uint dwAttributes;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
			private readonly string szDisplayName;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = Namesize)]
			private readonly string szTypeName;
		};

		public const uint ShgfiIcon = 0x000000100;     // get icon
		public const uint ShgfiLinkoverlay = 0x000008000;     // add shortcut overlay
		public const uint ShgfiLargeicon = 0x000000000;     // get large icon
		public const uint ShgfiSmallicon = 0x000000001;     // get small icon
		public const uint ShgfiUsefileattributes = 0x000000010;     // use passed dwFileAttribute
		public const uint FileAttributeNormal = 0x00000080;

		[DllImport("Shell32.dll")]
		public static extern IntPtr SHGetFileInfo(
			string pszPath,
			uint dwFileAttributes,
			ref Shfileinfo psfi,
			uint cbFileInfo,
			uint uFlags
			);

		[DllImport("User32.dll")]
		public static extern int DestroyIcon(IntPtr hIcon);

		[DllImport("shell32.dll")]
		public static extern long FindExecutable(
			string lpFile,
			string lpDirectory,
			StringBuilder lpResult
		);
	}

	private enum IconSize
	{
		Large = 0,
		Small = 1
	}

	public static ImageSource FindIcon(string fileName, bool large)
	{
		var ext = Path.GetExtension(fileName);
		// GetExtension returns null only for a null name; a name with no extension gives "", so
		// all such files share one cache entry.
		if (ext == null) return null;

		// Check the cache
		var icons = large ? _largeIconCache : _smallIconCache;
		if (icons.TryGetValue(ext, out ImageSource imageSource)) {
			return imageSource;
		}

		// Create an icon source
		imageSource = Imaging.CreateBitmapSourceFromHIcon(
				GetFileIcon(fileName, large ? IconSize.Large : IconSize.Small, false).Handle,
				Int32Rect.Empty,
				BitmapSizeOptions.FromEmptyOptions());

		// Cache the new image source
		icons.Add(ext,imageSource);

		// Return it
		return imageSource;
	}

	public static string FindExecutable(string pathToFile)
	{
		StringBuilder sbOut = new StringBuilder(1024);

		long returnCode = Shell32.FindExecutable(pathToFile, string.Empty, sbOut);
		if (returnCode < 32)
		{
			// an error occurred
			return $"Error: ({returnCode})";
		}
		else return sbOut.ToString();
	}

	private static Icon GetFileIcon(string name, IconSize size, bool linkOverlay)
	{
		var shfi = new Shell32.Shfileinfo();
		uint flags = Shell32.ShgfiIcon | Shell32.ShgfiUsefileattributes;

		if (linkOverlay) flags += Shell32.ShgfiLinkoverlay;

		/* Check the size specified for return. */
		flags += size == IconSize.Small ? Shell32.ShgfiSmallicon : Shell32.ShgfiLargeicon;

		// With ShgfiUsefileattributes the shell works from the name's extension and the given
		// attributes without opening the file, which is why one cached icon per extension is
		// enough.
		Shell32.SHGetFileInfo(name, Shell32.FileAttributeNormal, ref shfi, (uint)Marshal.SizeOf(shfi), flags);

		// Copy (clone) the returned icon to a new object, thus allowing us to clean-up properly
		var icon = (Icon)Icon.FromHandle(shfi.hIcon).Clone();

		// Then delete the original as no longer needed.
		Shell32.DestroyIcon(shfi.hIcon);
		return icon;
	}
}
