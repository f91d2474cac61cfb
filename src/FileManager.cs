using System.IO;

/// <summary>
/// The base of a file store; every path is relative to the store's root.
/// </summary>
public abstract class FileManager
{
    public abstract bool Initialized { get; }
    public abstract bool Initializing { get; }

    public abstract bool FileExists(string path);
    public abstract Stream OpenStreamRead(string path);
    /// <summary>
    /// Makes the folders as needed and starts the file empty.
    /// </summary>
    public abstract Stream CreateFile(string path);
    /// <summary>
    /// A missing file is no error.
    /// </summary>
    public abstract void DeleteFile(string path);
    /// <summary>
    /// The file's full path.
    /// </summary>
    public abstract string getWinPath(string path);

    public Stream OpenStreamWrite(string path)
    {
        return CreateFile(path);
    }

    /// <summary>
    /// Throws FileNotFoundException for a missing file.
    /// </summary>
    public BinaryReader OpenStreamBinaryRead(string path)
    {
        return new BinaryReader(OpenStreamRead(path));
    }

    /// <summary>
    /// Reads the whole file into memory, so the file is closed when this returns.
    /// </summary>
    public BinaryReader OpenStreamBinaryReadMemory(string path)
    {
        var ms = new MemoryStream();
        using (var stream = OpenStreamRead(path))
            stream.MyCopyTo(ms);
        ms.Position = 0;
        return new BinaryReader(ms);
    }

    public virtual void BeginStorageAccess(StorageAccessRequest request, bool wait) { }
    public virtual void EndStorageAccess(StorageAccessRequest request, bool wait) { }
    public virtual void Update() { }
    public virtual void OnGameActivated() { }
    public virtual void OnGameDeactivated() { }
}

public enum StorageAccessRequest { Read, Write }

public enum SaveMethod { LocalStorageCloudSync, SharedStorage }
