/*
 * Plays the prologue as one coroutine. After a fade, returning players with a saved character go
 * straight to the start scene. New players see paged text over changing backgrounds, then a
 * scrolling middle sequence, then a white fade into start. Clicks advance text through Continue,
 * while the typewriter and animator report completion through TypeEnd and AnimationEnd, which the
 * coroutine polls each frame. Skipping asks for confirmation, then stops the sequence and fades to
 * start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System.Collections;

public class Prologue_World : MonoBehaviour
{

	public UITexture background;
	public TweenAlpha black;
	public TweenAlpha white;

	public UILabel bottomText;
	public UILabel middleText;

	public Animator sview;

	public AudioClip[] bgm;

	[System.Serializable]
	public struct TextInfo {
		public Texture background;
		[TextArea]
		public string[] lines;
	}

	public TextInfo[] lines;

	public Texture midBg;
	[TextArea]
	public string[] middles;

	public GameObject notifier;
	public GameObject GG;

	private AudioSource m_audio;
	private TypewriterEffect writer;
	private TweenAlpha botTextAlpha;
	private TweenAlpha middleAlpha;
	private bool next;

	public AudioSource mainAudio;

	public GameObject skipBtn;
	public GameObject confirmSkip;

	bool isTyping;
	bool isAnimating;
	bool isChangingBg = true;

	void Start(){
		m_audio = GetComponent<AudioSource>();
		writer = bottomText.GetComponent<TypewriterEffect>();
		botTextAlpha = bottomText.GetComponent<TweenAlpha>();
		middleAlpha = middleText.GetComponent<TweenAlpha>();
		StartCoroutine(Sequence());
	}

    void Update() {
        if (Input.GetMouseButtonDown(0)){
			Continue();
		}
    }

	/// <summary>
	/// isChangingBg starts true, so clicks do nothing until a section with a background finishes
	/// swapping; a click during typing completes the line instead of advancing.
	/// </summary>
	void Continue(){
		if (isChangingBg)
			return;

		if (isTyping){
			writer.Finish();
			return;
		}

		next = true;

		notifier.SetActive(false);
	}

	IEnumerator Sequence(){
		yield return new WaitForSeconds(1f);
		black.PlayReverse();
		yield return new WaitForSeconds(1f);
		GG.SetActive(false);

		// Any non-empty selected preference counts as having played before, so the prologue is
		// bypassed.
		bool alreadyPlay = string.IsNullOrEmpty(PlayerPrefs.GetString("selected")) ? false : true;
		if (alreadyPlay){
			SceneManager.LoadScene("start");
		} else {

		yield return new WaitForSeconds(3f);
		skipBtn.SetActive(true);
		black.PlayForward();
		mainAudio.Play();

			for (int b = 0; b < lines.Length; b++){
				
				// A section with no texture keeps the previous background.
				if (lines[b].background != null){
					isChangingBg = true;
					black.PlayReverse();
					yield return new WaitForSeconds(0.5f);
					background.mainTexture = lines[b].background;
					black.PlayForward();
					isChangingBg = false;
				}

				for (int i = 0; i < lines[b].lines.Length; i++){
					isTyping = true;
					botTextAlpha.PlayReverse();
					bottomText.text = lines[b].lines[i];
					writer.ResetToBeginning();

					// Polls each frame until TypeEnd clears isTyping.
					while(isTyping){
						yield return null;
					}

					notifier.SetActive(true);
			
					// Then waits for a click to set next through Continue.
					while (!next){
						yield return null;
					}

					botTextAlpha.PlayForward();
					yield return new WaitForSeconds(0.5f);
					// Clearing next only after the half-second fade discards clicks made during
					// it, so each line needs its own click.
					next = false;


				}
			}

		// The first middle line swaps in midBg; each line then triggers the go animation and waits
		// for AnimationEnd before fading out.
		for (int i = 0; i < middles.Length; i++){
			if (i == 0){
				black.PlayReverse();
				yield return new WaitForSeconds(0.5f);
				background.mainTexture = midBg;
				black.PlayForward();
			}

			isAnimating = true;

				middleAlpha.PlayReverse();
				middleText.text = middles[i];
				sview.SetTrigger("go");
				
				while(isAnimating){ yield return null; }
				yield return new WaitForSeconds(0.5f);
				middleAlpha.PlayForward();
				yield return new WaitForSeconds(0.5f);
			
		}

		yield return new WaitForSeconds(0.5f);

		white.PlayForward();
		yield return new WaitForSeconds(2f);
		SceneManager.LoadScene("start");
		}
	}

	public void TypeEnd(){
		isTyping = false;
	}

	public void AnimationEnd(){
		isAnimating = false;
	}

	// FOR SKIP

	public void SkipProlog(){
		confirmSkip.SetActive(true);
	}

	public void ConfirmSkip(){
		// Stops the running sequence first so it cannot change visuals or load a scene during the
		// skip fade.
		StopAllCoroutines();
		CancelSkip();
		StartCoroutine(_Skip());
	}

	public void CancelSkip(){
		confirmSkip.SetActive(false);
	}

	IEnumerator _Skip(){
		white.PlayForward();
		yield return new WaitForSeconds(2f);
		SceneManager.LoadScene("start");
	}

	public void SkipToMenu(){
		SceneManager.LoadScene("menu");
	}

}
