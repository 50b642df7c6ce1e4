/*
 * Holds the list of sound bindings in an asset and keeps it in step with the string constants of
 * SoundKeys. Init reads the constants by reflection, keeps bindings whose name matches a constant,
 * adds an empty binding for each constant without one, and groups the bindings by the part of the
 * name before the dot into DataGroup. Get looks a binding up by its full key, and SoundBinding
 * turns its asset path into a path relative to a Resources folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreBex.Helpers;
using UnityEngine;

namespace Assets.Scripts.UI.Sound
{
    public class SoundSettings : ScriptableObject
    {
        /// <summary>
        /// Serialized bindings; Init rewrites the array, dropping entries whose Name is no longer a
        /// SoundKeys value.
        /// </summary>
        [SerializeField] public SoundBinding[] DataList = new SoundBinding[0];
        [NonSerialized] private List<string> keyList;
        [NonSerialized] private List<Group<string>> schema;

        [NonSerialized] public List<Group<SoundBinding>> DataGroup;

        public SoundSettings()
        {
            Init();
        }

        /// <summary>
        /// The key list is refreshed only when the number of constants changes, and the schema is
        /// rebuilt with it. Bindings already in DataList come first in their stored order, followed
        /// by new empty bindings for unbound keys in constant order.
        /// </summary>
        public void Init()
        {
            List<string> names = SoundHelper.GetConstantNames(typeof(SoundKeys));
            if (keyList == null || keyList.Count != names.Count)
            {
                keyList = names;
                schema = null;
            }

            if (schema == null)
            {
                schema = SoundHelper.GetGroupsFromConstantNames(keyList);
            }

            List<SoundBinding> list = new List<SoundBinding>();
            for (int i = 0; i < DataList.Length; i++)
            {
                var data = DataList[i];
                if (keyList.Contains(data.Name))
                {
                    list.Add(data);
                }
            }

            for (int i = 0; i < keyList.Count; i++)
            {
                string key = keyList[i];
                SoundBinding findElement = ListHelper.FindElement(DataList, (el) => el.Name == key);
                if (findElement == null)
                {
                    var data = new SoundBinding() { Name = key };
                    list.Add(data);
                }
            }

            DataList = list.ToArray();

            // Example: the key "Lobby.LobbyBackground" puts the binding with that full name into a
            // group named "Lobby".
            DataGroup = new List<Group<SoundBinding>>();

            for (int i = 0; i < schema.Count; i++)
            {
                var sch = schema[i];
                var group = new Group<SoundBinding>() { Name = sch.Name, Children = new List<SoundBinding>() };
                DataGroup.Add(group);
                for (int j = 0; j < sch.Children.Count; j++)
                {
                    string child = sch.Children[j];
                    string key = sch.Name + "." + child;
                    SoundBinding findElement = ListHelper.FindElement(DataList, (el) => el.Name == key);
                    if (findElement != null)
                    {
                        group.Children.Add(findElement);
                    }
                }
            }
        }

        public void Awake()
        {
            Init();
        }

        public SoundBinding Get(string key)
        {
            return ListHelper.FindElement(DataList, (el) => el.Name == key);
        }
    }

    /// <summary>
    /// A named group holding the items that share the part of a key before the dot.
    /// </summary>
    public class Group<T>
    {
        public string Name;
        public List<T> Children;
    }

    public static class SoundHelper
    {
        /// <summary>
        /// Public static fields, inherited ones included; IsLiteral and not IsInitOnly select const
        /// fields, and only string ones are kept.
        /// </summary>
        private static System.Reflection.FieldInfo[] GetConstants(Type type)
        {
            System.Reflection.FieldInfo[] fieldInfos = type.GetFields(System.Reflection.BindingFlags.Public |
                                                                      System.Reflection.BindingFlags.Static |
                                                                      System.Reflection.BindingFlags.FlattenHierarchy);
            var list = new List<System.Reflection.FieldInfo>();
            foreach (var fi in fieldInfos)
            {
                if (fi.IsLiteral && !fi.IsInitOnly && fi.FieldType == typeof(string))
                    list.Add(fi);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Returns the constants' values, not their field names, since the values are the keys
        /// bindings are matched on.
        /// </summary>
        public static List<string> GetConstantNames(Type type)
        {
            var list = new List<string>();
            System.Reflection.FieldInfo[] fieldInfos = GetConstants(type);
            for (int i = 0; i < fieldInfos.Length; i++)
            {
                list.Add(fieldInfos[i].GetValue(null) as string);
            }

            return list;
        }

        /// <summary>
        /// Each key must split on dots into exactly two non-empty parts, group and child, otherwise
        /// an exception is thrown: "A.B.C" throws, while "A..B" passes because empty parts are
        /// dropped. Groups appear in the order their first key appears.
        /// </summary>
        public static List<Group<string>> GetGroupsFromConstantNames(List<string> keys)
        {
            var list = new List<Group<string>>();
            for (int i = 0; i < keys.Count; i++)
            {
                string name = keys[i];
                string[] els = name.Split(new[] { ".", }, StringSplitOptions.RemoveEmptyEntries);
                if (els.Length != 2)
                {
                    throw new Exception(string.Format("not valid name {0}", name));
                }

                Group<string> group = list.Find((el) => el.Name == els[0]);
                if (group == null)
                {
                    group = new Group<string>() { Name = els[0], Children = new List<string>() };
                    list.Add(group);
                }

                group.Children.Add(els[1]);
            }

            return list;
        }
    }

    [System.Serializable]
    public class SoundBinding
    {
        [SerializeField] public string Name;
        [SerializeField] public string Path;
        [SerializeField] public string Guid;
        private const string ResourceFolder = "Resources";

        [NonSerialized] [HideInInspector]
        private string lastPath;

        [NonSerialized] [HideInInspector]
        private string lastResourcePath;

        /// <summary>
        /// Cached against Path and recomputed only when Path differs from the last one seen. Every
        /// ".mp3" in the result is removed, so "Assets/Audio/Resources/Music/lobby.mp3" gives
        /// "Music/lobby".
        /// </summary>
        public string ResourcePath
        {
            get
            {
                if (Path == lastPath)
                {
                    return lastResourcePath;
                }

                lastPath = Path;
                lastResourcePath = GetPathFromResourceFolder(Path);
                if (lastResourcePath != null)
                {
                    lastResourcePath = lastResourcePath.Replace(".mp3", string.Empty);
                }

                return lastResourcePath;
            }
        }

        /// <summary>
        /// Returns null for an empty path or one with no segment named exactly Resources, splitting
        /// on either slash; otherwise returns the text after the last "Resources" and the one
        /// separator character that follows it.
        /// </summary>
        public static string GetPathFromResourceFolder(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            bool containsResources =
                Array.IndexOf(path.Split(new[] { "\\", "/", },
                    StringSplitOptions.RemoveEmptyEntries), ResourceFolder) > -1;
            if (!containsResources)
            {
                return null;
            }

            return path.Substring(path.LastIndexOf(ResourceFolder) + ResourceFolder.Length + 1);
        }
    }
}
