// Binarymission GOLD parser engine, a plain stand-in: the one file that names it
// (PreviewDataCommand) only imports the namespace Binarymission.GoldParser.Semantic and calls
// nothing in it, so the stand-in holds that namespace and no member.
namespace Binarymission.GoldParser.Semantic
{
    static class NamespaceMarker
    {
    }
}
