// Stand-in for Unity UI's InputField, Dropdown, Toggle, Button and ScrollRect (UnityEngine.UI).
// Values are plain fields; the events are there for the host to wire, as the scene does.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }

    public class Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        int _value;
        // Setting a new value raises onValueChanged, as picking an entry does.
        public int value { get { return _value; } set { if (value == _value) return; _value = value; onValueChanged.Invoke(value); } }
    }

    public class Toggle : MonoBehaviour
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool _isOn;
        public bool isOn { get { return _isOn; } set { if (value == _isOn) return; _isOn = value; onValueChanged.Invoke(value); } }
    }

    public class Button : MonoBehaviour { }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition;
    }
}
