// Stand-in of the CAD host: the namespace VectorDraw.Geometry.Utility, which the plug-in imports and calls nothing of. Not the host itself; see README.
namespace VectorDraw.Geometry.Utility
{
    /// <summary>Holds no members: it only makes the imported namespace exist.</summary>
    internal static class NamespaceAnchor
    {
    }
}
