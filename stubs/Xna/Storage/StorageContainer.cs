// Stand-in for XNA Game Studio 3.1, not the framework: the storage namespace the files import.
namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer
    {
        private StorageContainer() { }
    }
}
