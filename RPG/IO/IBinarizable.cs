using System.IO;

/// <summary>
/// A game or database object that writes itself to a binary stream
/// and reads itself back from what it wrote.
/// </summary>
public interface IBinarizable
{
    /// <summary>
    /// binary_read must read the fields in exactly the order binary_write wrote them.
    /// </summary>
    void binary_write(BinaryWriter bw);
    void binary_read(BinaryReader br);
}
