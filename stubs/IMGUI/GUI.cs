// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin): draws nothing; GUIHost records what was drawn and takes clicks.
using System.Collections.Generic;

namespace UnityEngine
{
    // The screen of the immediate-mode GUI: what the last pass drew, and the clicks for the next one.
    public static class GUIHost
    {
        public static readonly List<string> Labels = new List<string>();
        private static readonly List<string> pending = new List<string>(), armed = new List<string>();
        private static int frame = -1;

        // What the screen shows now: the last pass, or nothing when no GUI call was made in the last frame.
        public static List<string> Shown => frame == Time.frameCount ? Labels : new List<string>();

        // The next pass's button (or toggle) with this caption answers as clicked.
        public static void Click(string caption) => pending.Add(caption);

        // The first GUI call of a frame starts a new pass.
        private static void Pass()
        {
            if (Time.frameCount == frame) return;
            frame = Time.frameCount;
            Labels.Clear();
            armed.Clear();
            armed.AddRange(pending);
            pending.Clear();
        }

        internal static void Show(string text) { Pass(); if (text != null) Labels.Add(text); }
        internal static bool Clicked(string caption) { Show(caption); return caption != null && armed.Remove(caption); }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public RectOffset padding = new RectOffset();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            normal = new GUIStyleState { background = other.normal.background };
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
        }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    // A layout hint (width, height); nothing is laid out.
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        private static GUISkin skinValue;

        public static GUISkin skin { get => skinValue != null ? skinValue : (skinValue = ScriptableObject.CreateInstance<GUISkin>()); set => skinValue = value; }

        // The window's title is drawn, then its contents.
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            GUIHost.Show(text);
            func?.Invoke(id);
            return clientRect;
        }

        public static void DragWindow(Rect position) { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption();
        public static GUILayoutOption MaxHeight(float maxHeight) => new GUILayoutOption();

        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }

        public static void Label(string text, params GUILayoutOption[] options) => GUIHost.Show(text);
        public static bool Button(string text, params GUILayoutOption[] options) => GUIHost.Clicked(text);
        // A click on the caption flips the toggle.
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUIHost.Clicked(text) ? !value : value;
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => value;
        // The value is kept within topValue..bottomValue - size, as the scrollbar's thumb is.
        public static float VerticalScrollbar(float value, float size, float topValue, float bottomValue, params GUILayoutOption[] options) => Mathf.Clamp(value, Mathf.Min(topValue, bottomValue), Mathf.Max(topValue, bottomValue) - size);
    }
}
