// Stand-in for Unity's UnityEngine canvas components (Canvas, CanvasGroup, CanvasRenderer): they hold their values and render nothing.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasRenderer : Component
    {
        public bool cull { get; set; }
    }
}
