// Stand-in for the engine's UI package (UnityEngine.UI): texts, images, buttons, toggles with
// their groups, and sliders, with the change events the scripts are bound to.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }

    /// <summary>A click (see Headless.Engine.Click) fires onClick only while interactable.</summary>
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public readonly UnityEvent onClick = new UnityEvent();
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> m_toggles = new List<Toggle>();
        public bool allowSwitchOff;
    }

    /// <summary>
    /// Setting isOn to a new value fires onValueChanged. In a group the others are switched off
    /// (their events fire) before the one that came on fires its own; a group that does not allow
    /// switch-off keeps its last toggle on.
    /// </summary>
    public class Toggle : MonoBehaviour
    {
        bool m_isOn;
        ToggleGroup m_group;
        public bool interactable = true;
        public readonly UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public ToggleGroup group
        {
            get { return m_group; }
            set
            {
                if (m_group != null) m_group.m_toggles.Remove(this);
                m_group = value;
                if (value != null) value.m_toggles.Add(this);
            }
        }

        public bool isOn
        {
            get { return m_isOn; }
            set
            {
                if (m_isOn == value) return;
                m_isOn = value;
                if (m_group != null && gameObject.activeInHierarchy)
                {
                    if (m_isOn || (!m_group.allowSwitchOff && !m_group.m_toggles.Any(t => t.m_isOn)))
                    {
                        m_isOn = true;
                        foreach (Toggle other in m_group.m_toggles.Where(t => t != this).ToList()) other.isOn = false;
                    }
                }
                if (m_isOn == value) onValueChanged.Invoke(m_isOn);
            }
        }
    }

    /// <summary>Setting value to a new value (kept between 0 and 1) fires onValueChanged.</summary>
    public class Slider : MonoBehaviour
    {
        float m_value;
        public readonly UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get { return m_value; }
            set
            {
                float clamped = value < 0f ? 0f : value > 1f ? 1f : value;
                if (clamped == m_value) return;
                m_value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }
}
