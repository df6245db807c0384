/*
 * Tests access by listing a path's entries; only UnauthorizedAccessException gives false, and
 * other listing errors reach the caller.
 */
using System;
using System.IO;

public static class SystemClassesExtensions
{
    public static bool CheckAccessGranted(this FileSystemInfo fsi) {
        try
        {
            Directory.GetFileSystemEntries(fsi.FullName);
            return true;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }
}
