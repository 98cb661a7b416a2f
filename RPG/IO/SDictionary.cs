using System.Collections.Generic;
using System.IO;

/// <summary>
/// A Dictionary that writes itself to a binary stream: its keys as a list, then its values as a list
/// (read back by the BinaryReader extensions ReadDictionary...).
/// </summary>
public class SDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    public SDictionary() { }
    public SDictionary(int capacity) : base(capacity) { }

    public void Compact()
    {
        TrimExcess();
    }

    /// <summary>
    /// Keys and Values enumerate in matching order, so the i-th key pairs with the i-th value when
    /// the ReadDictionary extensions zip them back.
    /// </summary>
    public void binary_write(BinaryWriter bw)
    {
        new List<TKey>(Keys).binary_write(bw);
        new List<TValue>(Values).binary_write(bw);
    }
}
