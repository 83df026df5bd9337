// Part of the Unity stand-in: the editor's side, for the level-design tools a designer runs while
// a stage is edited. In edit mode Application.isPlaying is false and, of the game's scripts, only
// those marked [ExecuteInEditMode] or [ExecuteAlways] get Awake, OnEnable, Start and the frame
// messages; the inspector sets a serialized field and sends OnValidate; the Scene view sends
// OnDrawGizmos to every enabled script. The frame loop stands for the editor's update.
using System;
using System.Linq;

namespace UnityEngine.StandIn
{
    public static class EditorStandIn
    {
        /// <summary>True while a scene is edited: from EnterEditMode until the engine is reset.</summary>
        public static bool EditMode { get; private set; }

        /// <summary>The editor opens the scene for editing (not playing).</summary>
        public static void EnterEditMode() => EditMode = true;

        internal static void Reset() => EditMode = false;

        /// <summary>Whether the object's messages run now: always in play mode; in edit mode for
        /// assets, the engine's own components and scripts marked to run there.</summary>
        internal static bool Runs(Object target)
        {
            if (!EditMode || target is ScriptableObject) return true;
            var type = target.GetType();
            return type.Assembly == typeof(Object).Assembly
                   || type.IsDefined(typeof(ExecuteInEditMode), true)
                   || type.IsDefined(typeof(ExecuteAlways), true);
        }

        /// <summary>The inspector's edit of one serialized field (public or [SerializeField]) of a
        /// script or asset, then OnValidate, as the editor sends it after a change.</summary>
        public static void SetField(Object target, string fieldName, object value)
        {
            var field = SerializedCopy.SerializedFields(target.GetType()).FirstOrDefault(f => f.Name == fieldName)
                        ?? throw new ArgumentException($"{target.GetType().Name} has no serialized field {fieldName}.");
            field.SetValue(target, value);
            Messages.Call(target, Messages.For(target.GetType()).OnValidate);
        }

        /// <summary>The Scene view's repaint: OnDrawGizmos on every enabled script of the loaded
        /// scenes, in play and edit mode alike.</summary>
        public static void DrawGizmos()
        {
            foreach (var c in Lifecycle.LiveComponents())
            {
                if (!c.gameObject.activeInHierarchy || !c.gameObject.scene.isLoaded) continue;
                if (c is Behaviour b && !b.enabled) continue;
                Messages.Call(c, Messages.For(c.GetType()).OnDrawGizmos);
            }
        }
    }
}
