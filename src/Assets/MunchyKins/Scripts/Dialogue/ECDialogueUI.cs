/*
 * Drives the on-screen conversation box as the Dialogue System's IDialogueUI. ShowSubtitle fills
 * the portrait, name and line labels and restarts the typewriter. Update then uses a mouse click
 * or Z press first to finish typing and, once OnTypeWriterFinished has set isFinished, to ask
 * DialogueManager for the next line. canContinue gates both that advance and the end-of-line
 * marker, and Hold and the yes/no response path turn it off and on. Close fades the panel and,
 * half a second later, clears it and tells GameDataManager the conversation has ended.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

using System.Collections;

public class ECDialogueUI : MonoBehaviour, IDialogueUI
{

	/// <summary>
	/// Assigned in Awake, so the last instance to wake is the one other scripts reach.
	/// </summary>
	public static ECDialogueUI instance;

	public GameObject dialoguePanel;

	public UILabel line;
	public UILabel nameLbl;

	public GameObject endLineNotifier;

	public AudioClip showClip;
	public AudioClip closeClip;

	public AudioClip clickClip;
	public AudioClip completeClip;

	public UITexture portrait;

	public GameObject skipBtn;

	public GameObject[] tutHighlight;

	public GameObject response;

	public GameObject blocker;
	private UILabel responseYes;
	private UILabel responseNo;

	private UISprite blockerAlpha;

	private AudioSource m_audio;
	private TypewriterEffect writer;
	private bool isFinished;
	private bool canContinue = true;

	private string dialogueTxt;

	private float transparency;

	public event System.EventHandler<SelectedResponseEventArgs> SelectedResponseHandler;

    void Awake() {
		instance = this;
		writer = line.GetComponent<TypewriterEffect>();
		m_audio = GetComponent<AudioSource>();

		// Requires the response object to have children named "Yes" and "No", each with a UILabel
		// on its first child; otherwise Awake throws here.
		responseYes = response.transform.Find("Yes").GetChild(0).GetComponent<UILabel>();
		responseNo = response.transform.Find("No").GetChild(0).GetComponent<UILabel>();

		blockerAlpha = blocker.GetComponent<UISprite>();
    }

    void Update()
    {
		// Input is ignored unless GameDataManager reports a running conversation.
		if (!GameDataManager.instance.IsConversationRunning()){
			return;
		}

		if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Z)){
			
			// isFinished only becomes true in OnTypeWriterFinished, so a press during typing
			// completes the line and only a later press advances.
			if (!isFinished){
				writer.Finish();
				if (completeClip){ m_audio.PlayOneShot(completeClip, 0.5f); }
			} else {
				if (canContinue){
					OnContinue();
					if (clickClip){ m_audio.PlayOneShot(clickClip, 0.5f); }
				}
			}
			}

	}

	public void Open(){

		if (showClip){ m_audio.PlayOneShot(showClip, 0.5f); }

		ShowDialogue();
		EnableContinue();

		// Exceptions from either check are swallowed. DialogueRoom is checked second, so when both
		// singletons exist, its disableSkip setting wins.
		if (GameConversationListener.instance) try{
			if (GameConversationListener.instance.disableSkip){
				skipBtn.SetActive(false);
			} else {
				skipBtn.SetActive(true);
			}
		} catch { }

		if (DialogueRoom.instance) try{
			if (DialogueRoom.instance.disableSkip){
				skipBtn.SetActive(false);
			} else {
				skipBtn.SetActive(true);
			}
		} catch { }

	}


	public void Close() {
		if (closeClip){ m_audio.PlayOneShot(closeClip, 0.5f); }
		dialoguePanel.GetComponent<TweenAlpha>().PlayReverse();
		// The panel is only deactivated after EndInteraction's half-second wait, leaving the
		// reverse fade time to play.
		StartCoroutine(EndInteraction());
	}


	public void ShowSubtitle(Subtitle subtitle)
	{
		isFinished = false;
		endLineNotifier.SetActive(false);

		Texture2D speakerPortrait = subtitle.GetSpeakerPortrait();
		if (speakerPortrait == null){
			portrait.gameObject.SetActive(false);
		}
		else
		{
			portrait.mainTexture = subtitle.GetSpeakerPortrait();
			portrait.gameObject.SetActive(true);
		}

		// The full text is kept so OnTypeWriterFinished can put it back after typing.
		dialogueTxt = subtitle.formattedText.text;
		line.text = dialogueTxt;

		nameLbl.text = subtitle.speakerInfo.nameInDatabase;

		writer.ResetToBeginning();
	}

	public void HideSubtitle(Subtitle subtitle)
	{
	}

	public void OnContinue()
	{
		// Sends OnConversationContinue to the DialogueManager's GameObject, which advances the
		// conversation.
		DialogueManager.Instance.SendMessage("OnConversationContinue");

		isFinished = false;
		endLineNotifier.SetActive(false);
	}


	public void OnTypeWriterFinished(){
		line.text = dialogueTxt;
		isFinished = true;

		if (canContinue){
			// The end-of-line marker is only shown while continuing is allowed.
			endLineNotifier.SetActive(true);
		}

	}

	public void Skip(){
		DialogueManager.StopConversation();
	}


	IEnumerator EndInteraction(){
		yield return new WaitForSeconds(0.5f);

		portrait.mainTexture = null;
		line.text = string.Empty;
		dialoguePanel.gameObject.SetActive(false);
		// Resets the lock so the next conversation can always be advanced.
		canContinue = true;

		GameDataManager.instance.EndConversation();
	}

	public void DisableSkip(){
		skipBtn.SetActive(false);
	}

	public void EnableSkip(){
		skipBtn.SetActive(true);
	}

	public void DisableContinue(){
		canContinue = false;
	}

	public void EnableContinue(){
		canContinue = true;
	}



	public void ShowDialogue(){
		dialoguePanel.GetComponent<TweenAlpha>().PlayForward();
		dialoguePanel.SetActive(true);
	}

	public void HideDialogue(){
		dialoguePanel.GetComponent<TweenAlpha>().PlayReverse();
	}

	/// <summary>
	/// The time string is parsed as whole seconds, e.g. "3" blocks advancing for three seconds
	/// before EnableContinue runs again.
	/// </summary>
	public void Hold(string time){
		DisableContinue();
		Invoke("EnableContinue", int.Parse(time));
	}

	public void StopConversation(){
		DialogueManager.StopConversation();
	}

	/// <summary>
	/// Only one highlight stays on. With three entries, idx 1 shows the second one, while idx 3
	/// leaves all of them off.
	/// </summary>
	public void SetHighlight(int idx){
		DisableAll();
		if (idx < tutHighlight.Length){
			tutHighlight[idx].SetActive(true);
		}
		else {
			DisableAll();
		}
	}

	private void DisableAll(){
		for (int i = 0; i < tutHighlight.Length; i++){
			tutHighlight[i].SetActive(false);
		}
	}


	public void EnableBlocker(){
		blocker.SetActive(true);
	}

	public void DisableBlocker(){
		blocker.SetActive(false);
	}

	public void SetBlockerOpacity(float targetOpacity, float tweenTime){

		float alpha = blockerAlpha.alpha;

		// Tweens from the blocker's current alpha to the target, calling UpdateTransparency on
		// each step.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", alpha,
			"to", targetOpacity,
			"time", tweenTime,
			"onupdate", "UpdateTransparency"
		));

	}


	void UpdateTransparency(float val){
		if (val == transparency)
			return;
		transparency = val;
		// Overwrites the whole colour, so the blocker is always drawn black, whatever tint it had.
		blockerAlpha.color = new Color(0, 0, 0, transparency);

	}

	/// <summary>
	/// Shows the yes/no buttons. Yes and No store the choice in the Lua variable "yes", and
	/// Responded then advances.
	/// </summary>
	public void SetResponse(string yes, string no){
		responseYes.text = yes;
		responseNo.text = no;
		response.SetActive(true);
	}

	public void Yes(){
		DialogueLua.SetVariable("yes", true);
		StartCoroutine(Responded());
	}

	public void No(){
		DialogueLua.SetVariable("yes", false);
		StartCoroutine(Responded());
	}

	public void DestroyBgm(){
		try{
			CutsceneBGM.instance.Delete();
		} catch { }
	}

	IEnumerator Responded(){
		// After one second, advances the conversation, unlocks continuing and hides the buttons.
		yield return new WaitForSeconds(1);
		OnContinue();
		EnableContinue();
		response.SetActive(false);
	}

	public void ShakeH(){
        // Punches the portrait sideways by 0.2 over one second.
        iTween.PunchPosition(portrait.gameObject, iTween.Hash(
            "x", 0.2f, "time", 1
        ));
	}

		#region Unused Functions
		/// <summary>
		/// Required by IDialogueUI and left empty.
		/// </summary>
		public void ShowResponses(Subtitle subtitle, Response[] responses, float timeout) { }
	public void HideResponses() { }

	public void ShowQTEIndicator(int index) { }
		public void HideQTEIndicator(int index) { }
	public void ShowAlert(string message, float duration) { }
	public void HideAlert() { }
	
	#endregion
}
