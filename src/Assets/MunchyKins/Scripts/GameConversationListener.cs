/*
 * Plays level conversations at stage begin, spawn and stage clear, each enabled by its flag and
 * using id prefix plus 0, 1 or 2. The prefix is built in Start, so these methods depend on Start
 * having run. Listed method names are also registered as Lua functions.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using PixelCrushers.DialogueSystem;

public class GameConversationListener : MonoBehaviour
{

	public static GameConversationListener instance;

	public bool begin;
	public bool spawn;
	public bool end;

	public bool disableSkip;

    public string[] LuaFunctions;

    public float beginDelay;
	public float spawnDelay;
	public float endDelay;

	public bool characterSpecific = true;

	private string id;
	private string levelName;
	private string character;
	private string prefix;

	private float delay;

	void Awake()
	{
		instance = this;
	}

	void Start(){

		if (LuaFunctions.Length > 0)
		{
			for (int i = 0; i < LuaFunctions.Length; i++)
			{
				// Each name must match a public method of this class, because GetMethod looks it
				// up by name.
				Lua.RegisterFunction(LuaFunctions[i], this, typeof(GameConversationListener).GetMethod(LuaFunctions[i]));
			}
		}

        levelName = SceneManager.GetActiveScene().name;
		character = PlayerPrefs.GetString("selected");

		if (characterSpecific) {
			// For example, character alaster in scene lvl1 gives alaster/lvl1/, so stage begin
			// plays alaster/lvl1/0.
			prefix = character + "/" + levelName + "/";
		} else {
			prefix = levelName + "/";
		}

		StageBegin();
	}

	public void StageBegin(){
		if (!begin) {
			// With no opening conversation, the interaction is ended straight away.
			GameManager.instance.EndInteraction();
			return;
		}

		id = prefix + "0";
		delay = beginDelay;
		PlayConversation();
	}

	public void SpawnBegin(){
		if (!spawn) {
			return;
		}

		id = prefix + "1";
		delay = spawnDelay;
		PlayConversation();
	}

	public void StageCleared(){
		if (!end)
		{
			return;
		}

		id = prefix + "2";
		delay = endDelay;
		PlayConversation();
	}

	void PlayConversation(){
		GameDataManager.instance.PlayConversation(id, delay);
	}

	//////////////// more event

	public void MaxFury(){
		GameManager.instance.MaxFury();
	}

	public void SetHighlight(double i){
		GameDataManager.instance.SetTutorialHighlight((int)i);
	}

}
