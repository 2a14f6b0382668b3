// Stand-in for the UI types that the engine keeps in namespace UnityEngine: Canvas, CanvasGroup,
// RectOffset and TextAnchor. They hold their values; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
        private float _alpha = 1f;
    }

    /// <summary>Padding of a layout group; a copy goes with each Instantiate, as in the engine.</summary>
    public class RectOffset : ICloneable
    {
        public int left { get; set; }
        public int right { get; set; }
        object ICloneable.Clone() => MemberwiseClone();
    }

    public enum TextAnchor { UpperLeft = 0, MiddleCenter = 4 }
}
