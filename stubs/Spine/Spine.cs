// Stand-in for the Spine runtime (Spine): an empty namespace that the game imports.
namespace Spine
{
    // Only here so that "using Spine;" resolves; nothing uses it.
    internal static class SpineRuntime
    {
    }
}
