namespace SimpleJson
{
    using System;
    using System.CodeDom.Compiler;

    /// <summary>
    /// Provides way to implement whole serialization and deserialization.
    /// </summary>
    [GeneratedCode("simple-json", "1.0.0")]
    public interface IJsonSerializerStrategy
    {
        bool TrySerializeNonPrimitiveObject(object input, out object output);
        object DeserializeObject(object value, Type type);
    }
}
