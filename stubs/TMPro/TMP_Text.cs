// Stand-in for TextMeshPro (TMPro): texts, font assets, link info and the dropdown. Plain state, nothing is drawn;
// the ids of the text's <link="id">...</link> tags are parsed into textInfo.linkInfo.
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

    /// <summary>One link of a text: its id.</summary>
    public struct TMP_LinkInfo
    {
        internal string id;

        public string GetLinkID()
        {
            return id;
        }
    }

    public class TMP_TextInfo
    {
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    /// <summary>Base of TextMeshProUGUI and TextMeshPro.</summary>
    public abstract class TMP_Text : Graphic
    {
        static readonly Regex Link = new Regex("<link=(\"?)([^\">]*)\\1>(.*?)</link>", RegexOptions.Singleline);

        [SerializeField] protected string m_text = string.Empty;
        public TMP_FontAsset font;
        [NonSerialized] private TMP_TextInfo m_TextInfo;
        [NonSerialized] private string m_ParsedText;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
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

        /// <summary>Reads the link tags of the text.</summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            var links = new List<TMP_LinkInfo>();
            foreach (Match m in Link.Matches(m_text ?? string.Empty))
            {
                links.Add(new TMP_LinkInfo { id = m.Groups[2].Value });
            }
            m_TextInfo = new TMP_TextInfo { linkInfo = links.ToArray(), linkCount = links.Count };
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
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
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
    }
}
