// Stand-in for the 7-Zip LZMA SDK (SevenZip.Compression.LZMA): src only imports the namespace
// (`using SevenZip.Compression.LZMA;` in Crypt.cs) and calls nothing in it. Written for this project.
namespace SevenZip.Compression.LZMA
{
    // A namespace exists for `using` only once it declares a type.
    internal static class LzmaNamespacePlaceholder
    {
    }
}
