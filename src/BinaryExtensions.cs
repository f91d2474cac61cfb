/*
 * Reads and writes string and int arrays as an Int32 count followed by the items, and tests a
 * reader for end of stream. Each reader reads the count first to size its array, so a count of
 * zero gives an empty array.
 */
using System.IO;

/// <summary>
/// Arrays are stored as an Int32 count followed by the items; each reader mirrors its writer.
/// </summary>
public static class BinaryExtensions
{
    /// <summary>
    /// Unlike the other readers this is not an extension method, so it is called as
    /// BinaryExtensions.ReadArrayString(br).
    /// </summary>
    public static string[] ReadArrayString(BinaryReader br)
    {
        var result = new string[br.ReadInt32()];
        for (int i = 0; i < result.Length; i++)
            result[i] = br.ReadString();
        return result;
    }

    public static int[] ReadArrayInt32(this BinaryReader br)
    {
        var result = new int[br.ReadInt32()];
        for (int i = 0; i < result.Length; i++)
            result[i] = br.ReadInt32();
        return result;
    }

    public static void binary_write(this string[] array, BinaryWriter bw)
    {
        bw.Write(array.Length);
        foreach (var s in array)
            bw.Write(s);
    }

    public static void binary_write(this int[] array, BinaryWriter bw)
    {
        bw.Write(array.Length);
        foreach (var i in array)
            bw.Write(i);
    }

    public static bool IsEOF(this BinaryReader br)
    {
        // Needs a stream that can report Length and Position.
        return br.BaseStream.Position >= br.BaseStream.Length;
    }

    public static void MyCopyTo(this Stream source, Stream destination)
    {
        source.CopyTo(destination);
    }
}
