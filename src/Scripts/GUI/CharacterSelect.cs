/*
 * Runs the character-choice screen. Start restores the last saved choice from PlayerPrefs,
 * defaulting to "alaster", works out whether the two lockable characters are unlocked, and
 * displays that choice. Each public button handler sets `selected` and calls SelectCharacter. That
 * method hides every model, info panel and highlight, then shows only those that match the key,
 * with a lock placeholder standing in for a character that is still locked. Confirm saves the key
 * and starts GoToMenu, which fades the screen out, waits one second and loads the "load" scene
 * with "menu" as its target.
 */
using UnityEngine;
using System.Collections;

public class CharacterSelect : MonoBehaviour
{
	public Animator sview;
	public TweenAlpha fader;
	[Header ("Character Model")]
	public GameObject m_alaster;
	public GameObject m_edna;
	public GameObject m_louisa;
	public GameObject m_lockLouisa;
	public GameObject m_lockSoul;
	public GameObject m_soul;

	[Header ("Character Info")]
	public GameObject i_alaster;
	public GameObject i_edna;
	public GameObject i_louisa;
	public GameObject i_lockLouisa;
	public GameObject i_lockSoul;
	public GameObject i_soul;

	[Header ("Buttons")]
	public UISprite b_alaster;
	public UISprite b_edna;
	public UISprite b_louisa;
	public UISprite b_soul;
	/// <summary>
	/// Looked up in Start as the "hi" child of each button, so ButtonHighlight cannot run before
	/// Start.
	/// </summary>
	private GameObject hi_alaster;
	private GameObject hi_edna;
	private GameObject hi_louisa;
	private GameObject hi_soul;

	private UILabel l_louisa;
	private UILabel l_soul;

	public GameObject confirmButton;
	public GameObject buyLouisaBtn;
	/// <summary>
	/// Holds one of the lowercase keys "alaster", "edna", "louisa" or "soul". Any other value
	/// reaches the default case in every switch and leaves nothing shown.
	/// </summary>
	private string selected;
	private bool isLouisaUnlocked;
	private bool isSoulUnlocked;

	private UILabel text;

	void Start ()
	{
		if(PlayerPrefs.HasKey("selected"))
			selected = PlayerPrefs.GetString("selected");
		else
			selected = "alaster";

		hi_alaster = b_alaster.transform.Find("hi").gameObject;
		hi_edna = b_edna.transform.Find("hi").gameObject;
		hi_louisa = b_louisa.transform.Find("hi").gameObject;
		hi_soul = b_soul.transform.Find("hi").gameObject;
		text = sview.transform.GetChild(0).GetComponent<UILabel>();

		l_louisa = b_louisa.transform.Find("Label").GetComponent<UILabel>();
		l_soul = b_soul.transform.Find("Label").GetComponent<UILabel>();
		// A stage progress of 17 or more unlocks the character and saves the flag. For example,
		// progress 20 sets the flag to 1. Below 17, the next block falls back to a flag saved in
		// an earlier session.
		if(!isLouisaUnlocked)
		{
			int s17 = GameDataManager.instance.stageProgress;
			if(s17 >= 17)
			{
				isLouisaUnlocked = true;
				PlayerPrefs.SetInt("louisaUnlock", 1);
			}
		}
		if(!isLouisaUnlocked)
		{
			int i = PlayerPrefs.GetInt("louisaUnlock");
			if(i == 1)
			{
				isLouisaUnlocked = true;
			}
		}
		if(isLouisaUnlocked)
			l_louisa.text = "Louisa";
		else
			l_louisa.text = "???";

		// Works the same way as the check above, with a threshold of 34. The "soul" key is
		// labelled "Zerav" once unlocked.
		if(!isSoulUnlocked)
		{
			int s34 = GameDataManager.instance.stageProgress;
			if(s34 >= 34)
			{
				isSoulUnlocked = true;
				PlayerPrefs.SetInt("soulUnlock", 1);
			}
		}
		if(!isSoulUnlocked)
		{
			int i = PlayerPrefs.GetInt("soulUnlock");
			if(i == 1)
			{
				isSoulUnlocked = true;
			}
		}
		if(isSoulUnlocked)
			l_soul.text = "Zerav";
		else
			l_soul.text = "???";

		// A saved choice of a character that is now locked displays that character's lock
		// placeholder.
		SelectCharacter(selected);

		PlayerPrefs.SetInt("fromStart", 1);
	}
	
	void SelectCharacter(string ch)
	{
		// Hidden on every change of selection.
		buyLouisaBtn.SetActive(false);
		ModelSelect(ch);
		InfoSelect(ch);
		ButtonHighlight(ch);
	}
	
	void ModelSelect(string ch)
	{
		// Everything is hidden first so that at most one model is active afterwards. The click
		// handlers rely on this when they read activeSelf.
		m_alaster.SetActive(false);
		m_edna.SetActive(false);
		m_louisa.SetActive(false);
		m_lockLouisa.SetActive(false);
		m_lockSoul.SetActive(false);
		m_soul.SetActive(false);

		// Lowercasing the key makes the match case-insensitive, so "Edna" also selects Edna.
		switch(ch.ToLower())
		{
		case "alaster":
			m_alaster.SetActive(true);
			break;
		case "edna":
			m_edna.SetActive(true);
			break;
		case "louisa":
			if(isLouisaUnlocked)
				m_louisa.SetActive(true);
			else
				m_lockLouisa.SetActive(true);
			break;
		case "soul":
			if(isSoulUnlocked)
				m_soul.SetActive(true);
			else
				m_lockSoul.SetActive(true);
			break;
		default:
			break;
		}
	}
	
	void InfoSelect(string ch)
	{
		i_alaster.SetActive(false);
		i_edna.SetActive(false);
		i_louisa.SetActive(false);
		i_lockLouisa.SetActive(false);
		i_lockSoul.SetActive(false);
		i_soul.SetActive(false);

		switch(ch.ToLower())
		{
		case "alaster":
			i_alaster.SetActive(true);
			break;
		case "edna":
			i_edna.SetActive(true);
			break;
		case "louisa":
			if(isLouisaUnlocked)
				i_louisa.SetActive(true);
			else
				i_lockLouisa.SetActive(true);
			break;
		case "soul":
			if(isSoulUnlocked)
				i_soul.SetActive(true);
			else
				i_lockSoul.SetActive(true);
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Unlike the model and info panels, the highlight ignores lock state, so a locked character is
	/// still highlighted.
	/// </summary>
	void ButtonHighlight(string ch)
	{
		hi_alaster.SetActive(false);
		hi_edna.SetActive(false);
		hi_louisa.SetActive(false);
		hi_soul.SetActive(false);

		switch(ch.ToLower())
		{
		case "alaster":
			hi_alaster.SetActive(true);
			break;
		case "edna":
			hi_edna.SetActive(true);
			break;
		case "louisa":
			hi_louisa.SetActive(true);
			break;
		case "soul":
			hi_soul.SetActive(true);
			break;
		default:
			break;
		}
	}
	
	public void Alaster()
	{
		// Uses the visible model as the "already selected" test. Clicking the current choice again
		// does nothing.
		if(m_alaster.activeSelf == true)
			return;
		
		selected = "alaster";
		SelectCharacter(selected);
		confirmButton.SetActive(true);
	}
	
	public void Edna()
	{
		if(m_edna.activeSelf == true)
			return;
		
		selected = "edna";
		SelectCharacter(selected);
		confirmButton.SetActive(true);
	}
	
	public void Louisa()
	{
		if(m_louisa.activeSelf == true)
			return;
		// A locked character whose placeholder is already showing is also ignored on a repeat
		// click.
		if(m_lockLouisa.activeSelf == true)
			return;
		
		if(isLouisaUnlocked)
		{
			selected = "louisa";
			SelectCharacter(selected);
			confirmButton.SetActive(true);
		}
		else
		{
			selected = "louisa";
			SelectCharacter(selected);
			// A locked character can be previewed but not confirmed, because the confirm button is
			// hidden.
			confirmButton.SetActive(false);
		}
	}

	public void Soul()
	{
		if(m_soul.activeSelf == true)
			return;
		if(m_lockSoul.activeSelf == true)
			return;
		
		if(isSoulUnlocked)
		{
			selected = "soul";
			SelectCharacter(selected);
			confirmButton.SetActive(true);
		}
		else
		{
			selected = "soul";
			SelectCharacter(selected);
			confirmButton.SetActive(false);
		}
	}
	
	/// <summary>
	/// Start reads the saved key on the next visit. Lock placeholders stay visible during the fade;
	/// only the four real models are hidden.
	/// </summary>
	public void Confirm()
	{
		PlayerPrefs.SetString("selected", selected);
		
		m_alaster.SetActive(false);
		m_edna.SetActive(false);
		m_louisa.SetActive(false);
		m_soul.SetActive(false);
		
		StartCoroutine (GoToMenu());
	}

	/// <summary>
	/// Uses the same "loadLevel" key and "load" scene as GoToMenu, but with the level key "1-0-0"
	/// and no fade.
	/// </summary>
	void GoToTutorial()
	{
		PlayerPrefs.SetString("loadLevel", "1-0-0");
		UnityEngine.SceneManagement.SceneManager.LoadScene("load");
	}

	/// <summary>
	/// The wait uses scaled time, so the one-second delay matches the fade only if the time scale
	/// is 1.
	/// </summary>
	IEnumerator GoToMenu()
	{
		fader.PlayForward ();
		yield return new WaitForSeconds (1f);
		PlayerPrefs.SetString("loadLevel", "menu");
		UnityEngine.SceneManagement.SceneManager.LoadScene("load");
	}

	/// <summary>
	/// Sets the in-memory flag, selects the character, enables confirm and shows the real name.
	/// </summary>
	public void UnlockLouisa()
	{
		isLouisaUnlocked = true;
		selected = "louisa";
		SelectCharacter(selected);
		confirmButton.SetActive(true);
		buyLouisaBtn.SetActive(false);
		l_louisa.text = "Louisa";
	}
}
