// Stand-in for DOTween's DG.Tweening enums and delegates (Ease, LoopType, RotateMode,
// TweenCallback, DOGetter, DOSetter).
namespace DG.Tweening
{
    /// <summary>The easing curves; Unset means the default ease (OutQuad).</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce,
    }

    public enum LoopType
    {
        /// <summary>Each loop starts again from the start value.</summary>
        Restart,
        /// <summary>Every other loop runs backwards.</summary>
        Yoyo,
        /// <summary>Each loop goes on from where the last one ended, by the same change.</summary>
        Incremental,
    }

    public enum RotateMode
    {
        /// <summary>Each Euler angle turns the shorter way, never more than 180 degrees.</summary>
        Fast,
        /// <summary>The Euler angles go straight to the given values, turning beyond 360 degrees
        /// when they say so.</summary>
        FastBeyond360,
        /// <summary>The given angles are added to the rotation, about the world axes.</summary>
        WorldAxisAdd,
        /// <summary>The given angles are added to the rotation, about the local axes.</summary>
        LocalAxisAdd,
    }

    public delegate void TweenCallback();
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
