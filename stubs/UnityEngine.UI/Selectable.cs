// Stand-in for Unity's UnityEngine.UI controls (Selectable, Button, Toggle, InputField, Dropdown): they hold their values and fire their UnityEvents.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        /// <summary>
        /// Only this flag is checked; Unity also returns false when a parent CanvasGroup has
        /// interactable off.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick ??= new ButtonClickedEvent(); set => m_OnClick = value; }

        // A left click on an active, interactable button fires onClick.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();
        public ToggleEvent onValueChanged { get => m_OnValueChanged ??= new ToggleEvent(); set => m_OnValueChanged = value; }

        // Setting a new value fires onValueChanged.
        public bool isOn { get => m_IsOn; set => Set(value, true); }

        /// <summary>
        /// No ToggleGroup is consulted, so turning a toggle on never turns another one off, as a
        /// group in Unity would.
        /// </summary>
        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (notify) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private ContentType m_ContentType;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit ??= new SubmitEvent(); set => m_OnEndEdit = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged ??= new OnChangeEvent(); set => m_OnValueChanged = value; }

        // The text is filtered by the content type; a change fires onValueChanged. The edit ends with onEndEdit.
        public string text
        {
            get => m_Text;
            set
            {
                string v = Validate(value ?? "");
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(m_Text);
            }
        }

        private string Validate(string s)
        {
            // Only IntegerNumber, DecimalNumber and Pin filter characters here; Alphanumeric, Name
            // and EmailAddress text passes unchanged, while Unity filters those too.
            if (m_ContentType != ContentType.IntegerNumber && m_ContentType != ContentType.DecimalNumber && m_ContentType != ContentType.Pin) return s;
            var sb = new StringBuilder();
            foreach (char c in s)
                if (char.IsDigit(c) || (c == '-' && sb.Length == 0 && m_ContentType != ContentType.Pin)
                    || (c == '.' && m_ContentType == ContentType.DecimalNumber && sb.ToString().IndexOf('.') < 0)) sb.Append(c);
            return sb.ToString();
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get => m_Text; set => m_Text = value; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options ??= new List<OptionData>(); set => m_Options = value; }
        public DropdownEvent onValueChanged { get => m_OnValueChanged ??= new DropdownEvent(); set => m_OnValueChanged = value; }

        // A new value is clamped to the options and fires onValueChanged; with no options it is ignored.
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }

        public void ClearOptions() { options.Clear(); m_Value = 0; }
        public void AddOptions(List<OptionData> options) => this.options.AddRange(options);
        public void AddOptions(List<string> options) { foreach (var s in options) this.options.Add(new OptionData(s)); }
    }
}
