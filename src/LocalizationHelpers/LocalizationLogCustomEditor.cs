/*
 * Custom inspector for LocalizationLogger that lists its missed and its empty localization keys,
 * one row per entry showing the language code and the key. Pressing UNDO on a row starts a
 * coroutine on the logger. That coroutine removes the entry from the logger's list and rewrites
 * the list as XML under the persistent data path, using the file name the logger loads on awake.
 */
using UnityEngine;
using System.Collections;
using UnityEditor;
using System.Collections.Generic;
using System.IO;

namespace LocalizationHelpers
{
    [CustomEditor(typeof(LocalizationLogger))]
    public class LocalizationLogCustomEditor : Editor
    {
        private const string EMPTY_FILE_NAME = "/emptyLocalizationKeys.txt";
        private const string MISSED_FILE_NAME = "/missedLocalizationKeys.txt";

        private LocalizationLogger logger;

        void OnEnable()
        {
            logger = (LocalizationLogger)target;
        }

        public override void OnInspectorGUI()
        {
            EditorGUILayout.Space();

            DrawKeyArray("Missed localization keys", logger._missedKeys, MISSED_FILE_NAME);

            EditorGUILayout.Space();

            DrawKeyArray("Empty localization data keys", logger._emptyKeys, EMPTY_FILE_NAME);
        }

        private void DrawKeyArray(string title, List<LocalizationLogUnit> list, string path)
        {
            // A null list draws nothing, not even its title.
            if (list == null) { return; }

            EditorGUILayout.BeginVertical();

            EditorGUILayout.LabelField(title);

            if (list.Count == 0)
            {
                EditorGUILayout.LabelField("- Empty -");
            }
            else
            {
                // Entries with an empty key are hidden. Rows come from this filtered copy, so a
                // removal from the logger's list does not shift the rows being drawn.
                List<LocalizationLogUnit> keys = list.FindAll(unit => !string.IsNullOrEmpty(unit.LanguageKey));
                for (int i = 0; i < keys.Count; ++i)
                {
                    EditorGUILayout.BeginHorizontal();
                    EditorGUILayout.LabelField(keys[i].LanguageCode);
                    EditorGUILayout.LabelField(keys[i].LanguageKey);
                    if (GUILayout.Button("UNDO", GUILayout.ExpandWidth(false)))
                    {
                        // StartCoroutine is a MonoBehaviour method, so the logger hosts the
                        // removal.
                        logger.StartCoroutine(RemoveUnit(list, path, keys[i]));
                    }
                    EditorGUILayout.EndHorizontal();
                }
            }

            EditorGUILayout.Space();
            EditorGUILayout.EndVertical();
        }

        private IEnumerator RemoveUnit(List<LocalizationLogUnit> list, string path, LocalizationLogUnit unit)
        {
            list.Remove(unit);
            File.Delete(Application.dataPath + path);
            GALMEZA.Patterns.Base.XmlSerial.WriteXml<List<LocalizationLogUnit>>(Application.persistentDataPath + path,
                                                                          list, isAddDateTime : false);
            yield return null;
        }
    }
}
