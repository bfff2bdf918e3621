// Stand-in for DOTween (DG.Tweening.Plugins.Options): an empty namespace that the game imports.
namespace DG.Tweening.Plugins.Options
{
    // Only here so that "using DG.Tweening.Plugins.Options;" resolves; nothing uses it.
    public struct NoOptions
    {
    }
}
