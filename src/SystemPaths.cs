/*
 * Builds folder paths as LocalApplicationData/name/kind, where kind is Saves, ApplicationSupport
 * or Cache, and creates the folder only when create is true.
 */
using System;
using System.IO;

/// <summary>
/// The game's folders under the user's local application data.
/// </summary>
public static class SystemPaths
{
    public static bool FileAccessPermitted;

    public static string UserDataFolder(string name, bool create)
    {
        return Folder(name, "Saves", create);
    }

    public static string ApplicationSupportFolder(string name, bool create)
    {
        return Folder(name, "ApplicationSupport", create);
    }

    public static string CacheFolder(string name, bool create)
    {
        return Folder(name, "Cache", create);
    }

    static string Folder(string name, string kind, bool create)
    {
        // DoNotVerify returns the path even if the base folder is missing. CreateDirectory does
        // nothing when the folder already exists.
        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), name, kind);
        if (create)
            Directory.CreateDirectory(path);
        return path;
    }
}
