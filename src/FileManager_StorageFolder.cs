using System.IO;

/// <summary>
/// A file store on a real folder, through System.IO; it is ready at once.
/// </summary>
public class FileManager_StorageFolder : FileManager
{
    readonly string folder;
    /// <summary>
    /// True for the store that holds the saves.
    /// </summary>
    public readonly bool holdsSaves;

    public FileManager_StorageFolder(string folder, bool holdsSaves)
    {
        this.folder = folder;
        this.holdsSaves = holdsSaves;
    }

    public override bool Initialized { get { return true; } }
    public override bool Initializing { get { return false; } }

    public override string getWinPath(string path)
    {
        return Path.Combine(folder, path);
    }

    public override bool FileExists(string path)
    {
        return File.Exists(getWinPath(path));
    }

    public override Stream OpenStreamRead(string path)
    {
        return File.OpenRead(getWinPath(path));
    }

    public override Stream CreateFile(string path)
    {
        var fullPath = getWinPath(path);
        Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
        return File.Create(fullPath);
    }

    public override void DeleteFile(string path)
    {
        if (FileExists(path))
            File.Delete(getWinPath(path));
    }
}
