// Stand-in for the product's hidden string table. The product keeps its own strings behind
// numeric ids; they are not decoded here and no text is put in their place, so every id gives
// the empty string.
namespace StringTable
{
    internal static class Strings
    {
        internal static string Get(int id)
        {
            return string.Empty;
        }
    }
}
