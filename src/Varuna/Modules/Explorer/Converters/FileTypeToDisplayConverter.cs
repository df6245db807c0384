/*
 * Turns a FileInfo bound in a view into a 16x16 icon or a mouse cursor, chosen by the converter
 * parameter string. Directories get an application pack image chosen by whether they are empty or
 * unreadable, while other files go through ProcessHelper for an icon or an associated-program
 * check.
 */
using System;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Data;

namespace Varuna.Modules.Explorer.Converters
{
    public class FileTypeToDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string parameter makes this cast throw; null or any unmatched string falls to
            // default and yields null.
            switch ((string)parameter)
            {
                case "Image":
                    if ((((FileInfo)value).Attributes & FileAttributes.Directory) != 0)
                    {
                        string directoryImageName;
                        try
                        {
                            // Zero file-system entries selects the first image; one or more
                            // entries selects the second.
                            directoryImageName = Directory.GetFileSystemEntries(((FileInfo)value).FullName).Count() == 0 ? "Actions/Open" : "Support/Article";
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // An unreadable directory shows a permission image instead of failing
                            // the binding; other exceptions still propagate.
                            directoryImageName = "Business Objects/BOPermission";
                        }
                        return new BitmapImage(new Uri(string.Format("pack://application:,,,/Images/{0}_16x16.png", directoryImageName)));
                    }
                    else
                        return ProcessHelper.FindIcon(((FileInfo)value).Name, false);
                case "Cursor":
                    if ((((FileInfo)value).Attributes & FileAttributes.Directory) != 0)
                        return ((FileInfo)value).CheckAccessGranted() ? Cursors.Hand : Cursors.Arrow;
                    else
                    {
                        var executable = ProcessHelper.FindExecutable(((FileInfo)value).FullName);
                        // An empty result or one beginning with "Error:" counts as no associated
                        // program, so the cursor stays an arrow.
                        return !string.IsNullOrEmpty(executable) && !executable.StartsWith("Error:") ? Cursors.Hand : Cursors.Arrow;
                    }
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported; any binding that writes back throws here.
            throw new NotImplementedException();
        }
    }
}
