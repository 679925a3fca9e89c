// Stand-in for Unity's editor API (UnityEditor): no editor window here; a custom inspector draws its labels and buttons as
// lines of text (GUILayout.Lines) that the host's inspector prints, and the button the host presses answers true once.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CustomEditor : Attribute
    {
        public CustomEditor(Type inspectedType) { this.inspectedType = inspectedType; }
        internal readonly Type inspectedType;
    }

    public class Editor : ScriptableObject
    {
        public UnityEngine.Object target { get; set; }
        public virtual void OnInspectorGUI() { }

        // The custom editor for the object's type, as the inspector makes it when the object is selected: target set, then OnEnable.
        public static Editor CreateEditor(UnityEngine.Object targetObject)
        {
            Type type = typeof(Editor).Assembly.GetTypes().FirstOrDefault(t => t.IsSubclassOf(typeof(Editor))
                && t.GetCustomAttribute<CustomEditor>() != null && t.GetCustomAttribute<CustomEditor>().inspectedType == targetObject.GetType());
            if (type == null) return null;
            var editor = (Editor)Activator.CreateInstance(type, true);
            editor.target = targetObject;
            EngineHost.Call(editor, "OnEnable");
            return editor;
        }
    }

    public static class EditorGUILayout
    {
        public static void LabelField(string label) { GUILayout.Draw(label); }
        public static void Space() { }
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void BeginHorizontal() { GUILayout.Lines.Add(""); GUILayout.s_Row = true; }
        public static void EndHorizontal() { GUILayout.s_Row = false; }
    }
}
