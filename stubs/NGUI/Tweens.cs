// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenPosition, TweenScale, TweenColor; the NGUI plug-in is not available here): our own code, written from the game's calls.
// An enabled tween moves its factor between 0 (from) and 1 (to) over duration seconds, one step each Update, and applies
// the value; a Once tween that reaches its end disables itself and executes onFinished. A tween enabled in the scene plays forward.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;
	public float delay;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float factor;
	int direction = 1;
	float waitLeft;
	bool starting;         // the delay is taken at the first Update after enabling or resetting

	protected abstract void Apply(float f);

	void OnEnable() {
		starting = true;
	}

	void Update() {
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (starting) {
			starting = false;
			waitLeft = delay;
		}
		if (waitLeft > 0f) {
			waitLeft -= dt;
			if (waitLeft > 0f)
				return;
			dt = -waitLeft;
			waitLeft = 0f;
		}
		factor += duration > 0f ? direction * dt / duration : direction;
		bool finished = false;
		if (style == Style.Loop) {
			factor -= Mathf.FloorToInt(factor);
		} else if (style == Style.PingPong) {
			if (factor > 1f || factor < 0f) {
				factor = factor > 1f ? 2f - factor : -factor;
				direction = -direction;
			}
		} else if (direction > 0 ? factor >= 1f : factor <= 0f) {
			factor = Mathf.Clamp01(factor);
			finished = true;
		}
		Apply(factor);
		if (finished) {
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	public void Play(bool forward) {
		direction = forward ? 1 : -1;
		enabled = true;
	}

	public void PlayForward() {
		Play(true);
	}

	public void PlayReverse() {
		Play(false);
	}

	// Back to the start of the current direction, with the start value applied; the tween keeps its enabled state.
	public void ResetToBeginning() {
		factor = direction > 0 ? 0f : 1f;
		starting = true;
		Apply(factor);
	}
}

// Fades the widget on its GameObject, or the panel if there is no widget.
public class TweenAlpha : UITweener {
	public float from = 1f;
	public float to = 1f;

	protected override void Apply(float f) {
		float a = Mathf.Lerp(from, to, f);
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) {
			w.alpha = a;
			return;
		}
		UIPanel p = GetComponent<UIPanel>();
		if (p != null)
			p.alpha = a;
	}
}

public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void Apply(float f) {
		transform.localPosition = Vector3.Lerp(from, to, f);
	}
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Apply(float f) {
		transform.localScale = Vector3.Lerp(from, to, f);
	}
}

public class TweenColor : UITweener {
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void Apply(float f) {
		// Only a UIWidget takes the colour here, whereas NGUI's TweenColor also colours a Light, a
		// SpriteRenderer or a renderer's material.
		UIWidget w = GetComponent<UIWidget>();
		if (w != null)
			w.color = Color.Lerp(from, to, f);
	}
}
