/*
 * Localizes text by copying the values of public static fields from a same-named type in this
 * assembly into the fields of L. The first switch away from the default language snapshots L's
 * field values, so that switching back can restore them. After each switch, every UILabelEx in the
 * scene is asked to update. GetString reads a field by name and replaces embedded references
 * matched by sRegex with other fields' values.
 */
namespace COCLocalization
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Localization for Clash-of-Clan Project.
    /// </summary>
    public static partial class L
    {
        /// <summary>
        /// Current selected language.
        /// </summary>
        /// <param name="name">2 characters indicate specific language.</param>
        public static void SetLanguage(string name)
        {
            // Asking for the current language returns at once, with no reflection work and no
            // label refresh.
            if (name == sSelectedLanguage)
            {
                return;
            }

            // The snapshot is taken only once, and only while the default language is active, so
            // it holds the default values keyed by field name.
            if ((sSelectedLanguage == sDefaultLanguage) && (sDictDefaultLanguage == null))
            {
                sDictDefaultLanguage = new Dictionary<string, object>();
                FieldInfo[] array_info = typeof(L).GetFields();
                for (int i = 0; i != array_info.Length; ++i)
                {
                    sDictDefaultLanguage.Add(array_info[i].Name, array_info[i].GetValue(null));
                }
            }

            // Restoring the default writes each snapshotted value back into the field of the same
            // name.
            if (name == sDefaultLanguage)
            {
                Type type = typeof(L);
                foreach (KeyValuePair<string, object> it in sDictDefaultLanguage)
                {
                    FieldInfo info = type.GetField(it.Key);
                    info.SetValue(null, it.Value);
                }
            }
            else if(name == "TC")
            {
                try
                {
                    // Any exception here is swallowed, and the name is still recorded as selected
                    // below.
                    _CS2T();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    // If no type with this name exists, type_target is null. Each per-field lookup
                    // then throws and is caught, so every field keeps its current value.
                    Type type_target = Assembly.GetAssembly(typeof(L)).GetType("COCLocalization." + name);
                    FieldInfo[] field_infos = typeof(L).GetFields();

                    for (int i = 0; i != field_infos.Length; ++i)
                    {
                        try
                        {
                            // A field missing from the target type keeps whatever value it had
                            // before, which may belong to the previously selected language rather
                            // than the default.
                            FieldInfo value_target = type_target.GetField(field_infos[i].Name);
                            field_infos[i].SetValue(null, value_target.GetValue(null));
                        }
                        catch
                        {

                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // The language is recorded even when loading its values failed.
            sSelectedLanguage = name;

            //refresh
            UnityEngine.Object[] collection = UnityEngine.GameObject.FindObjectsOfType(typeof(UILabelEx));
            // The refresh step runs after the fields are updated, so labels read the new values.
            foreach (UnityEngine.Object item in collection)
            {
                UILabelEx label = item as UILabelEx;
                if (label != null)
                {
                    label.UpdateLanguage();
                }
            }
        }

        /// <summary>
        /// Get current selected language
        /// </summary>
        /// <returns>current selected language</returns>
        public static string Language
        {
            get { return sSelectedLanguage; }
        }

        /// <summary>
        /// The default language will take effect if the localization is failed. 
        /// </summary>
        public static string DefaultLanguage
        {
            get { return sDefaultLanguage; }
        }

        private static string MatchEvalInnerLocalize(Match match)
        {
            // Group 1 of the match is used as a field name. An unknown name leaves the matched
            // text unchanged.
            string name = match.Groups[1].Value;
            FieldInfo field_info = sLType.GetField(name);
            if (field_info == null)
            {
                return match.Value; // return original text.
            }
            return (string)field_info.GetValue(null);
        }

        /// <summary>
        /// Get string.
        /// </summary>
        /// <param name="agent">Agent string.</param>
        /// <returns>Mapping string. </returns>
        public static string GetString(string agent)
        {
            FieldInfo info = sLType.GetField(agent);
            if (info == null)
            {
                return null;
            }

            string text = (string)info.GetValue(null);
            // Each match is replaced once in a single pass, and the inserted values are not
            // scanned again for further references.
            return sRegex.Replace(text, MatchEvalInnerLocalize);
        }

        /// <summary>
        /// Get string.
        /// </summary>
        /// <param name="agent">Agent string.  </param> /// <param name="lang">Language.</param>
        /// <returns>Mapping string.</returns>
        public static string GetString(string agent, string lang)
        {
            if (lang == sSelectedLanguage)
            {
                return GetString(agent);
            }

            // Other languages are read straight from their own type with no inner expansion, and a
            // miss returns an empty string rather than null.
            Type type = Assembly.GetAssembly(typeof(L)).GetType("COCLocalization." + lang);
            if (type == null)
            {
                return string.Empty;
            }

            FieldInfo info = type.GetField(agent);
            if (info == null)
            {
                return string.Empty;
            }

            return (string)info.GetValue(null);
        }
    }

}
