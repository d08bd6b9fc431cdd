// Stand-in for the Lean Localization library (LeanLocalization, LeanTranslation): phrases from Resources/Localization/<Language>.json.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanTranslation
    {
        public string Name;
        /// <summary>The phrase in the current language (English when that language lacks it); null for an unknown name.</summary>
        public string Text;

        public LeanTranslation(string name, string text)
        {
            Name = name;
            Text = text;
        }
    }

    /// <summary>
    /// Phrases are read from the TextAsset "Localization/&lt;Language&gt;" (a flat JSON object of
    /// name to text). A name missing in the current language falls back to English. The chosen
    /// language is kept in PlayerPrefs, so it survives a restart.
    /// </summary>
    public class LeanLocalization : MonoBehaviour
    {
        public const string DefaultLanguage = "English";
        const string PrefKey = "LeanLocalization.CurrentLanguage";

        static string currentLanguage;
        static readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>Raised after the language has changed.</summary>
        public static event Action OnLocalizationChanged;

        public static string CurrentLanguage
        {
            get
            {
                if (currentLanguage == null)
                {
                    string saved = PlayerPrefs.GetString(PrefKey, DefaultLanguage);
                    currentLanguage = string.IsNullOrEmpty(saved) ? DefaultLanguage : saved;
                }
                return currentLanguage;
            }
            set
            {
                if (string.IsNullOrEmpty(value) || value == CurrentLanguage) return;
                currentLanguage = value;
                PlayerPrefs.SetString(PrefKey, value);
                Phrases(value);
                if (OnLocalizationChanged != null) OnLocalizationChanged();
            }
        }

        static Dictionary<string, string> Phrases(string language)
        {
            Dictionary<string, string> phrases;
            if (languages.TryGetValue(language, out phrases)) return phrases;
            phrases = new Dictionary<string, string>();
            languages[language] = phrases;
            var asset = Resources.Load<TextAsset>("Localization/" + language);
            string json = asset != null ? asset.text : null;
            if (string.IsNullOrEmpty(json)) return phrases;
            try
            {
                foreach (var p in JObject.Parse(json).Properties())
                    phrases[p.Name] = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString();
            }
            catch (Exception e)
            {
                Debug.LogWarning("LeanLocalization: cannot read Localization/" + language + ": " + e.Message);
            }
            return phrases;
        }

        static string Find(string name)
        {
            if (name == null) return null;
            string text;
            if (Phrases(CurrentLanguage).TryGetValue(name, out text)) return text;
            if (Phrases(DefaultLanguage).TryGetValue(name, out text)) return text;
            return null;
        }

        public static LeanTranslation GetTranslation(string name)
        {
            return new LeanTranslation(name, Find(name));
        }

        public static string GetTranslationText(string name, string fallback = null)
        {
            return Find(name) ?? fallback;
        }
    }
}
