using System.IO;

/// <summary>
/// A record that reads and writes itself in the game's binary format; binary_read takes the
/// fields in the order binary_write writes them.
/// </summary>
public interface IBinarizable
{
    void binary_read(BinaryReader br);
    void binary_write(BinaryWriter bw);
}
