/// <summary>
/// Zip archives kept in a file store.
/// </summary>
public abstract class ZipManager
{
    protected readonly FileManager fileManager;

    protected ZipManager(FileManager fileManager)
    {
        this.fileManager = fileManager;
    }
}

public class ZipManager_SharpZipLib : ZipManager
{
    public ZipManager_SharpZipLib(FileManager fileManager) : base(fileManager) { }
}
