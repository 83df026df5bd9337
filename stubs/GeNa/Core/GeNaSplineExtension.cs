// Stand-in for GeNa's spline extensions (GeNa.Core.GeNaSplineExtension, ExtensionEntry): the
// base of the assets a spline runs, and the spline's list entry for one of them.
using System;
using UnityEngine;

namespace GeNa.Core
{
    public abstract partial class GeNaSplineExtension : ScriptableObject
    {
        /// <summary>The spline the extension was added to.</summary>
        public Spline Spline { get; internal set; }

        /// <summary>Called when the extension is added to a spline; does nothing by default.</summary>
        public virtual void OnAttach(Spline spline) { }
    }

    [Serializable]
    public partial class ExtensionEntry
    {
        public GeNaSplineExtension Extension;
    }
}
