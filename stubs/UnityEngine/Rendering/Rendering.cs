// Stand-in for Unity's UnityEngine.Rendering namespace: Main.cs imports it but uses none of its types, so it only needs to exist.
namespace UnityEngine.Rendering
{
    internal static class NamespaceMarker
    {
    }
}
