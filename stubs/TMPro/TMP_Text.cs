// Stand-in for TextMeshPro (TMPro): texts, font assets, link info and the dropdown. Plain state, nothing is drawn;
// the text's <link="id">...</link> tags are parsed into textInfo.linkInfo.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }

    /// <summary>One link of a text: its id and its shown text (tags removed).</summary>
    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string id;
        internal string linkText;

        public string GetLinkID()
        {
            return id;
        }

        public string GetLinkText()
        {
            return linkText;
        }
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    /// <summary>Base of TextMeshProUGUI and TextMeshPro.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex Tag = new Regex("<[^>]*>");
        static readonly Regex Link = new Regex("<link=(\"?)([^\">]*)\\1>(.*?)</link>", RegexOptions.Singleline);

        [SerializeField] protected string m_text = string.Empty;
        public TMP_FontAsset font;
        public float fontSize = 36f;
        public bool enableAutoSizing;
        [NonSerialized] private TMP_TextInfo m_TextInfo;
        [NonSerialized] private string m_ParsedText;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public float alpha
        {
            get { return color.a; }
            set
            {
                var c = color;
                c.a = value;
                color = c;
            }
        }

        /// <summary>The text's layout info, parsed again whenever the text changed.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_TextInfo == null || m_ParsedText != m_text)
                {
                    ForceMeshUpdate();
                }
                return m_TextInfo;
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        /// <summary>Reads the link tags of the text (the shown characters are counted without tags).</summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            var source = m_text ?? string.Empty;
            var info = new TMP_TextInfo { textComponent = this };
            var links = new List<TMP_LinkInfo>();
            foreach (Match m in Link.Matches(source))
            {
                var shown = Tag.Replace(m.Groups[3].Value, string.Empty);
                links.Add(new TMP_LinkInfo
                {
                    textComponent = this,
                    id = m.Groups[2].Value,
                    linkText = shown,
                    linkTextfirstCharacterIndex = Tag.Replace(source.Substring(0, m.Index), string.Empty).Length,
                    linkTextLength = shown.Length
                });
            }
            info.linkInfo = links.ToArray();
            info.linkCount = links.Count;
            m_TextInfo = info;
            m_ParsedText = m_text;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>The world-space (3D) text.</summary>
    public class TextMeshPro : TMP_Text
    {
    }

    public static class TMP_TextUtilities
    {
        /// <summary>
        /// No glyph geometry exists here: the position is taken to be on the text (the host's click has already
        /// picked the object), so the first link is hit; -1 when the text has none.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            return text != null && text.textInfo.linkCount > 0 ? 0 : -1;
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        public TMP_Text captionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return m_Options; }
            set
            {
                m_Options = value;
                RefreshShownValue();
            }
        }

        /// <summary>Clamped to the options; raises onValueChanged when it changes (not while there are none).</summary>
        public int value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        public void SetValueWithoutNotify(int input)
        {
            Set(input, false);
        }

        private void Set(int input, bool notify)
        {
            if (input == m_Value || m_Options.Count == 0)
            {
                return;
            }
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (notify)
            {
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text ?? string.Empty : string.Empty;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var text in options)
            {
                m_Options.Add(new OptionData(text));
            }
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }
}
