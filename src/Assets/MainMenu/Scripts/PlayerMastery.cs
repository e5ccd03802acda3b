/*
 * Loads the saved attributes of the selected character, works out how many mastery points remain
 * from its level and spent passives, and shows that count on a label while toggling the
 * notification objects. UseMasteryPoint spends one point with a success or fail sound, and
 * ResetMasteryPoint clears mastery, recounts, then resets the character reference and the four
 * skill entries.
 */
using UnityEngine;

public class PlayerMastery : MonoBehaviour
{
    public PlayerStatus charReference;

    public AudioClip trainSuccess;
    public AudioClip trainFail;

    public GameObject[] notif;

    private AudioSource m_audio;
    private UILabel mpLabel;
    private PlayerAttributes player;
    private GameObject resetBtn;
    private int masteryPoint;
    private MenuSkill skillA;
    private MenuSkill skillB;
    private MenuSkill skillC;
    private MenuSkill skillD;

    // Use this for initialization
    void Start()
    {
        string selected;
        if (PlayerPrefs.HasKey("selected"))
        {
            selected = PlayerPrefs.GetString("selected");
        }
        else
        {
            // Falls back to this character when no selection has been saved.
            selected = "alaster";
        }
        switch (selected.ToLower())
        {
            case "alaster":
                player = GameDataManager.instance.LoadAlasterData();
                break;
            case "edna":
                player = GameDataManager.instance.LoadEdnaData();
                break;
            case "louisa":
                player = GameDataManager.instance.LoadLouisaData();
                break;
            case "soul":
                player = GameDataManager.instance.LoadSoulData();
                break;
            default:
                break;
        }
        charReference = MainMenu.instance.charRef;
        // The audio source is added here, so the clips need no component set up in the scene.
        m_audio = gameObject.AddComponent<AudioSource>();
        mpLabel = transform.Find("MP/Label").GetComponent<UILabel>();
        skillA = transform.Find("skillA").GetComponent<MenuSkill>();
        skillB = transform.Find("skillB").GetComponent<MenuSkill>();
        skillC = transform.Find("skillC").GetComponent<MenuSkill>();
        skillD = transform.Find("skillD").GetComponent<MenuSkill>();
        resetBtn = transform.Find("Reset").gameObject;
        // Refresh runs last because it writes to mpLabel and enables resetBtn, both found just
        // above.
        Refresh();
    }

    public bool UseMasteryPoint()
    {
        bool success;
        // At zero points nothing is spent, the fail sound plays and false is returned.
        if (masteryPoint - 1 < 0)
        {
            success = false;
            m_audio.PlayOneShot(trainFail, 1f);
        }
        else
        {
            --masteryPoint;
            success = true;
            m_audio.PlayOneShot(trainSuccess, 1f);
        }
        mpLabel.text = masteryPoint.ToString();
        if (masteryPoint > 0)
        {
            SetNotif(true);
        }
        else
        {
            SetNotif(false);
        }
        return success;
    }

    private void Refresh()
    {
        if (player.level >= 15)
        {
            resetBtn.SetActive(true);
            // Level 15 gives 5 points, level 20 gives 20, and the cap of 80 is reached at level
            // 40.
            int maxPoint = (player.level - 15) * 3 + 5;
            if (maxPoint > 80)
            {
                maxPoint = 80;
            }
            int used = player.passiveA + player.passiveB + player.passiveC + player.passiveD;
            // For example, level 20 with passives adding up to 7 leaves 13 points.
            masteryPoint = maxPoint - used;
        }
        else
        {
            masteryPoint = 0;
        }
        mpLabel.text = masteryPoint.ToString();
        if (masteryPoint > 0)
        {
            SetNotif(true);
        }
        else
        {
            SetNotif(false);
        }
    }

    public void ResetMasteryPoint()
    {
        // Mastery is cleared before Refresh, so the recount sees no spent passives and restores
        // the full amount.
        player.ResetMastery();
        Refresh();
        charReference.SetCharacterProperties();
        skillA.ResetPassives();
        skillB.ResetPassives();
        skillC.ResetPassives();
        skillD.ResetPassives();
    }

    private void SetNotif(bool state)
    {
        foreach (GameObject n in notif)
        {
            n.SetActive(state);
        }
    }
}
