// Stand-in for NGUI's controls (UISlider, UIButton, UIToggle, UIInput; the NGUI plug-in is not available here): our own code, written from the game's calls; nothing is drawn.
// Clicks arrive as the OnClick message, sent by the host to the control's GameObject.
using UnityEngine;

public class UISlider : MonoBehaviour {
	[SerializeField] float m_value = 1f;

	public float value {
		get { return m_value; }
		set { m_value = Mathf.Clamp01(value); }
	}
}

// A disabled button gets no touches in NGUI (its collider is off): a host should not click it while isEnabled is false.
public class UIButton : MonoBehaviour {
	public Color defaultColor = Color.white;
	[SerializeField] bool m_isEnabled = true;

	public bool isEnabled {
		get { return enabled && m_isEnabled; }
		set {
			m_isEnabled = value;
			Collider c = GetComponent<Collider>();
			if (c != null)
				c.enabled = value;
		}
	}
}

public class UIToggle : MonoBehaviour {
	public bool startsActive;

	public bool value { get; set; }

	void Start() {
		value = startsActive;
	}

	void OnClick() {
		value = !value;
	}
}

public class UIInput : MonoBehaviour {
	public string value = "";
}
