/*
 * Plays the blacksmith anvil animation for a craft or upgrade. StartAnvil stores the outcome and
 * shows the anvil, and each Punch plays a hit sound and sparks. The third punch runs Sequence,
 * which flashes, hides the anvil and calls Result. Result shows the icon, sound and label, reports
 * back to the BlacksmithMenu and reveals the close button. Close hides everything and resets the
 * punch count.
 */
using UnityEngine;
using System.Collections;

public class Anvil : MonoBehaviour {

	[Header ("References")]
	public GameObject blocker;
	public ParticleSystem spark;
	public ParticleSystem resultFlash;

	public Animator whiteFlash;
	public Animator anvil;

	public UISprite icon;
	public GameObject closeBtn;

	public Animator successLabel, failLabel;
	UILabel label;

	[Header("SoundClips")]
	public AudioClip upgradeSuccess;
	public AudioClip upgradeFailure;
	public AudioClip craftingSuccess;

	AudioSource m_audio;

	int count;
	int threshold;
	int currentLv;

	bool crafting;
	bool success;

	string iName;
	string id;

	BlacksmithMenu bs;

	void Start()
	{
		m_audio = GetComponent<AudioSource>();

		// The label is the icon's first child; StartAnvil writes its colour, so Start must run
		// first.
		label = icon.transform.GetChild(0).GetComponent<UILabel>();
	}

	public void Punch()
	{
		m_audio.Play();
		
		spark.Stop();
		spark.Play();

		count++;
		// The equality check fires the sequence once, because extra punches push count past
		// threshold; only Close resets it.
		if(count == threshold)
		{
			StartCoroutine(Sequence());
		}
	}

	IEnumerator Sequence()
	{
		anvil.SetTrigger("stop");
		whiteFlash.SetTrigger("go");



		yield return new WaitForSeconds(0.2f);

		anvil.gameObject.SetActive(false);

		yield return new WaitForSeconds(0.2f);

		Result();
	}

	public void StartAnvil(bool isCrafting, bool isSuccess, int currentLvl, string itemId, string itemName, Color col, BlacksmithMenu _bs)
	{
		crafting = isCrafting;
		success = isSuccess;
		id = itemId;
		iName = itemName;
		bs = _bs;
		label.color = col;
		

		blocker.SetActive(true);
		anvil.gameObject.SetActive(true);
		anvil.SetTrigger("go");

		if(isCrafting)
		{
			threshold = 3;
			currentLv = currentLvl;
		}
		else
		{
			threshold = 3;
			// The label shows the level after the attempt: level 4 becomes "+ 5" on success and
			// stays "+ 4" on failure.
			currentLv = success? currentLvl + 1 : currentLvl;
		}

	}

	void Result()
	{
		icon.gameObject.SetActive(true);
		icon.spriteName = id;


		if(crafting)
		{
			resultFlash.gameObject.SetActive(true);
			resultFlash.Play();

			// Sound clips are optional and skipped when unassigned.
			if(craftingSuccess)
			{
				m_audio.PlayOneShot(craftingSuccess);
			}
			
			label.text = iName;
			bs.CraftingDone();
		}
		else
		{
			if(success)
			{
				if(upgradeSuccess)
				{
					m_audio.PlayOneShot(upgradeSuccess);
				}
				
				successLabel.gameObject.SetActive(true);
				successLabel.SetTrigger("go");
			}
			else
			{
				if(upgradeFailure)
				{
					m_audio.PlayOneShot(upgradeFailure);
				}

				failLabel.gameObject.SetActive(true);
				failLabel.SetTrigger("go");
			}
			label.text = iName + " + " + currentLv;
			bs.UpgradeDone();
		}
		
		closeBtn.SetActive(true);

	}

	public void Close()
	{
		blocker.SetActive(false);
		anvil.gameObject.SetActive(false);

		resultFlash.Stop();
		resultFlash.gameObject.SetActive(false);


		closeBtn.SetActive(false);

		successLabel.gameObject.SetActive(false);
		failLabel.gameObject.SetActive(false);


		icon.gameObject.SetActive(false);
		
		count = 0;
	}
}
