/*
 * Tests CheckAccessGranted: an existing temp folder wrapped in FileInfo must be granted, and a
 * missing folder must throw DirectoryNotFoundException instead of returning a result.
 */
using System;
using System.IO;
using Xunit;

public class SystemClassesExtensionsTests
{
    [Fact]
    public void ReadableFolderWrappedAsInTheListingIsGranted()
    {
        // The listing wraps folders in FileInfo; opening one rests on this check.
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        try
        {
            Assert.True(new FileInfo(folder.FullName).CheckAccessGranted());
        }
        finally
        {
            // Runs in finally so the folder is removed even when the assertion fails.
            folder.Delete();
        }
    }

    [Fact]
    public void MissingFolderThrowsToTheCaller()
    {
        // A fresh GUID name makes this folder almost surely absent.
        var missing = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        Assert.Throws<DirectoryNotFoundException>(() => missing.CheckAccessGranted());
    }
}
