// Stand-in for the DOTween library's namespace (DG.Tweening): the game's files import it but call nothing from it.
namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad }
}
