// Stand-in for XNA's Microsoft.Xna.Framework.Storage.StorageContainer, which MonoGame dropped.
// Scene_File only declares a field of it; saves go through FileTools.
namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer
    {
    }
}
