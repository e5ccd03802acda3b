// Stand-in for the Virtual Controls plug-in's on-screen buttons and D-pad (not available here): our own code, written from the game's calls.
// Each control registers under its vcName when it is enabled, for GetInstance. With no touch screen, the host plays the
// player's finger: Press() and Release() on a button (they set Pressed and call OnPress/OnRelease), SetAxes(x, y) on a joystick.
using System.Collections.Generic;
using UnityEngine;

public delegate void VCButtonHandler(VCButtonBase button);

public class VCButtonBase : MonoBehaviour {
	static readonly Dictionary<string, VCButtonBase> byName = new Dictionary<string, VCButtonBase>();
	public string vcName;
	public VCButtonHandler OnPress;
	public VCButtonHandler OnRelease;

	public bool Pressed { get; private set; }

	public static VCButtonBase GetInstance(string name) {
		return name != null && byName.TryGetValue(name, out VCButtonBase b) && b != null ? b : null;
	}

	void OnEnable() {
		if (vcName != null)
			byName[vcName] = this;
	}

	void OnDestroy() {
		if (vcName != null && byName.TryGetValue(vcName, out VCButtonBase b) && b == this)
			byName.Remove(vcName);
	}

	// Host only: a finger goes down on the button (ignored while the button is hidden or already held).
	public void Press() {
		if (Pressed || !isActiveAndEnabled)
			return;
		Pressed = true;
		OnPress?.Invoke(this);
	}

	// Host only: the finger comes off the button.
	public void Release() {
		if (!Pressed)
			return;
		Pressed = false;
		OnRelease?.Invoke(this);
	}
}

public class VCAnalogJoystickBase : MonoBehaviour {
	static readonly Dictionary<string, VCAnalogJoystickBase> byName = new Dictionary<string, VCAnalogJoystickBase>();
	public string vcName;

	public float AxisXRaw { get; private set; }
	public float AxisYRaw { get; private set; }

	public static VCAnalogJoystickBase GetInstance(string name) {
		return name != null && byName.TryGetValue(name, out VCAnalogJoystickBase j) && j != null ? j : null;
	}

	void OnEnable() {
		if (vcName != null)
			byName[vcName] = this;
	}

	void OnDestroy() {
		if (vcName != null && byName.TryGetValue(vcName, out VCAnalogJoystickBase j) && j == this)
			byName.Remove(vcName);
	}

	// Host only: where the thumb holds the stick, each axis from -1 to 1 (0, 0 when it lets go).
	public void SetAxes(float x, float y) {
		AxisXRaw = Mathf.Clamp(x, -1f, 1f);
		AxisYRaw = Mathf.Clamp(y, -1f, 1f);
	}
}
