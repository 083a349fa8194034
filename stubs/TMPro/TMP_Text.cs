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

        [SerializeField] protected string _text = string.Empty;
        public TMP_FontAsset font;
        [NonSerialized] private TMP_TextInfo _textInfo;
        [NonSerialized] private string _parsedText;

        public virtual string text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>The text's layout info, parsed again whenever the text changed.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (_textInfo == null || _parsedText != _text)
                {
                    ForceMeshUpdate();
                }
                return _textInfo;
            }
        }

        /// <summary>Reads the link tags of the text.</summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            var links = new List<TMP_LinkInfo>();
            foreach (Match m in Link.Matches(_text ?? string.Empty))
            {
                links.Add(new TMP_LinkInfo { id = m.Groups[2].Value });
            }
            _textInfo = new TMP_TextInfo { linkInfo = links.ToArray(), linkCount = links.Count };
            _parsedText = _text;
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
        [SerializeField] private List<OptionData> _options = new List<OptionData>();
        [SerializeField] private int _value;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return _options; }
            set
            {
                _options = value;
                RefreshShownValue();
            }
        }

        /// <summary>Clamped to the options; raises onValueChanged when it changes (not while there are none).</summary>
        public int value
        {
            get { return _value; }
            set
            {
                if (value == _value || _options.Count == 0)
                {
                    return;
                }
                _value = Mathf.Clamp(value, 0, _options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(_value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = _value >= 0 && _value < _options.Count ? _options[_value].text ?? string.Empty : string.Empty;
            }
        }
    }
}
