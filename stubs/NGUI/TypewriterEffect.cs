// Stand-in for NGUI's TypewriterEffect (the NGUI plug-in is not available here): our own code, written from the game's calls.
// It types its UILabel's text out: when enabled or reset it takes the label's text as the full text and shows it charsPerSecond
// characters a second (colour and style tags such as [ff0000] or [-] cost no time); when all is shown, or on Finish, it executes onFinished.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class TypewriterEffect : MonoBehaviour {
	static readonly Regex tag = new Regex(@"\G\[(?:[0-9a-fA-F]{6}(?:[0-9a-fA-F]{2})?|-|/?(?:b|i|u|s|c|sub|sup))\]");

	public int charsPerSecond = 20;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	UILabel label;
	string fullText = "";
	string shown;          // what this effect last wrote into the label
	int count;
	float budget;
	bool typing;
	bool restart;

	void OnEnable() {
		restart = true;
	}

	public void ResetToBeginning() {
		restart = true;
		Begin();
	}

	public void Finish() {
		if (restart)
			Begin();
		if (!typing)
			return;
		count = fullText.Length;
		Show();
		Done();
	}

	void Update() {
		if (restart)
			Begin();
		if (!typing)
			return;
		budget += Mathf.Max(1, charsPerSecond) * Time.unscaledDeltaTime;
		while (budget >= 1f && count < fullText.Length) {
			count = Next(count);
			budget -= 1f;
		}
		Show();
		if (count >= fullText.Length)
			Done();
	}

	// Takes the label's text as the text to type, unless the label still shows part of the text being typed.
	void Begin() {
		if (label == null)
			label = GetComponent<UILabel>();
		if (label == null)
			return;
		if (label.text != shown)
			fullText = label.text ?? "";
		restart = false;
		typing = true;
		count = Skip(0);
		budget = 0f;
		Show();
	}

	int Next(int i) {
		if (i < fullText.Length)
			i++;
		return Skip(i);
	}

	int Skip(int i) {
		Match m;
		while (i < fullText.Length && (m = tag.Match(fullText, i)).Success)
			i += m.Length;
		return i;
	}

	void Show() {
		shown = fullText.Substring(0, count);
		label.text = shown;
	}

	void Done() {
		typing = false;
		EventDelegate.Execute(onFinished);
	}
}
