// Stand-in for spine-unity (namespace Spine.Unity): SkeletonGraphic, the UI component that plays
// a skeleton's animations (its AnimationState moves once a frame while the component is active
// and enabled), SkeletonDataAsset, the slot colour extension, and the DOFade shortcut that
// DOTween gives it as a Graphic.
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject { }

    /// <summary>
    /// In spine-unity this derives from the UI's MaskableGraphic; here from MonoBehaviour, with the
    /// Graphic members that the game calls (color, SetMaterialDirty).
    /// </summary>
    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        private static readonly List<SkeletonGraphic> Playing = new List<SkeletonGraphic>();

        static SkeletonGraphic()
        {
            Engine_Loop.Tick += UpdateAll;
        }

        public SkeletonDataAsset skeletonDataAsset;

        private AnimationState _state;
        private Skeleton _skeleton;

        /// <summary>Made on first use (a copy made by Instantiate gets its own).</summary>
        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return _state;
            }
        }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return _skeleton;
            }
        }

        /// <summary>With overwrite, a new skeleton and state: the old state's handlers are dropped.</summary>
        public void Initialize(bool overwrite)
        {
            if (!overwrite && _state != null && ReferenceEquals(_state.Owner, this)) return;
            _state = new AnimationState(this);
            _skeleton = new Skeleton();
            if (!Playing.Contains(this)) Playing.Add(this);
        }

        public void SetMaterialDirty() { }

        private static void UpdateAll()
        {
            float now = Time.time;
            foreach (var g in Playing.ToArray())
            {
                if (g == null) { Playing.Remove(g); continue; }
                try
                {
                    if (g.isActiveAndEnabled && !g.gameObject._isAsset) g._state.Update(now);
                    else g._state.Hold(now);
                }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Slot slot, Color color)
        {
            slot.r = color.r;
            slot.g = color.g;
            slot.b = color.b;
            slot.a = color.a;
        }
    }
}

namespace DG.Tweening
{
    public static class ShortcutExtensionsSpine
    {
        public static Tweener DOFade(this SkeletonGraphic target, float endValue, float duration) =>
            DOTween.To(() => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration)
                .SetTarget(target);
    }
}
