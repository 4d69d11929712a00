// Stand-in for DOTween's path plugin namespace, which Level2 imports: an empty Path is enough.
namespace DG.Tweening.Plugins.Core.PathCore
{
    public class Path
    {
    }
}
