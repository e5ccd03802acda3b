/*
 * Fills one skill panel of a menu with the level, experience and stat text for a single skill of
 * the selected character, and lets the player spend mastery points on that character's passive
 * skills. Start loads the character's saved attributes from GameDataManager. The public skill
 * value then picks one Set method, which reads levels and experience from those saved attributes
 * and the live numbers from the PlayerStatus held by MainMenu. The passive Set methods also fetch
 * the PlayerMastery on the parent object, and the public Upgrade methods dereference it, so a
 * passive panel must be rendered before its Upgrade runs. Each Upgrade spends a point, raises the
 * saved level, calls PlayerStatus, redraws and saves; ResetPassives redraws and saves without
 * spending.
 */
using UnityEngine;

/// <summary>
/// One instance drives one panel, and the skill field fixes which skill that is, so every panel in
/// the menu needs its own instance with its own label references.
/// </summary>
public class MenuSkill : MonoBehaviour {

    /// <summary>
    /// Source of the stat numbers and of the experience table; it is taken from MainMenu in Start,
    /// so MainMenu.instance must exist before this Start runs.
    /// </summary>
    private PlayerStatus charReference;
    /// <summary>
    /// Shows 'n / 7' for active skills, 'n / 20' for passives, 'MAX' at the top level, or the red
    /// unlock level when the skill is still at level 0.
    /// </summary>
    public UILabel level;
    /// <summary>
    /// Shows experience progress for active skills; passives blank it, and at max level its whole
    /// GameObject is deactivated, which nothing in this class reverses.
    /// </summary>
    public UILabel exp;

    /// <summary>
    /// Main value of the skill: damage percent for active skills, first passive value for passives.
    /// </summary>
    public UILabel currentA;
    /// <summary>
    /// Second value; several Set methods never write it, so for those skills it keeps whatever text
    /// it already had.
    /// </summary>
    public UILabel currentB;
    /// <summary>
    /// Cooldown in seconds with one decimal, written only by the active-skill Set methods.
    /// </summary>
    public UILabel currentCd;
    public UILabel addLabel;

    /// <summary>
    /// Chooses which Set method Start calls and which branch ResetPassives takes; a value with no
    /// case leaves the labels untouched.
    /// </summary>
    public MenuSkillList skill;

    /// <summary>
    /// Hidden when a passive is at level 0 or level 20; ResetPassives is the only place that turns
    /// it back on.
    /// </summary>
    public GameObject trainButton;

    /// <summary>
    /// Assigned only by the passive Set methods, from the parent object; the Upgrade methods
    /// dereference it, so they depend on one of those having run first.
    /// </summary>
    private PlayerMastery mastery;

    /// <summary>
    /// Singleton cached in Start and used there only to load the saved character record.
    /// </summary>
    private GameDataManager gdm;
    /// <summary>
    /// Saved per-character record: levels and experience of the four active skills, levels of the
    /// four passives, and SaveAll for persisting changes.
    /// </summary>
    private PlayerAttributes chardata;


    /// <summary>
    /// Data is loaded before the second switch because every Set method reads both chardata and
    /// charReference; swapping the two switches would render from unset fields.
    /// </summary>
    private void Start () {
        gdm = GameDataManager.instance;
        charReference = MainMenu.instance.charRef;
        // PlayerPrefs returns an empty string when the key is missing, and that, like any name not
        // listed, falls to the default case and loads Alaster's data.
        string character = PlayerPrefs.GetString("selected");
           // Matching on the lowercased name makes 'Edna' and 'EDNA' select the same branch.
           switch (character.ToLower())
            {
            case "edna" :
                chardata = gdm.LoadEdnaData();
                break;
            case "louisa" :
                chardata = gdm.LoadLouisaData();
                break;
            case "soul" :
                chardata = gdm.LoadSoulData();
                break;
            default :
                chardata = gdm.LoadAlasterData();
                break;
            } 
        // The Set methods do not check which character was loaded; they read whatever chardata
        // holds, so the panel's skill value is expected to belong to the selected character.
        switch (skill)
        {
            case MenuSkillList.Als_Counter:
                SetCounterAttack();
                break;
            case MenuSkillList.Als_Rend:
                SetSavageRend();
                break;
            case MenuSkillList.Als_Rush:
                SetShieldRush();
                break;
            case MenuSkillList.Als_Break:
                SetEarthBreak();
                break;
            case MenuSkillList.Als_A:
                SetAlsPassiveA();
                break;
            case MenuSkillList.Als_B:
                SetAlsPassiveB();
                break;
            case MenuSkillList.Als_C:
                SetAlsPassiveC();
                break;
            case MenuSkillList.Als_D:
                SetAlsPassiveD();
                break;
            case MenuSkillList.Ed_Strike:
                SetFlameStrike();
                break;
            case MenuSkillList.Ed_Wave:
                SetPyroWave();
                break;
            case MenuSkillList.Ed_Pillar:
                SetFlamePillar();
                break;
            case MenuSkillList.Ed_Field:
                SetBurningField();
                break;
            case MenuSkillList.Ed_A:
                SetEdPassiveA();
                break;
            case MenuSkillList.Ed_B:
                SetEdPassiveB();
                break;
            case MenuSkillList.Ed_C:
                SetEdPassiveC();
                break;
            case MenuSkillList.Ed_D:
                SetEdPassiveD();
                break;
            case MenuSkillList.Lu_Trap:
                SetTrap();
                break;
            case MenuSkillList.Lu_Siege:
                SetSiege();
                break;
            case MenuSkillList.Lu_Rapid:
                SetRapidShot();
                break;
            case MenuSkillList.Lu_Ult:
                SetDecisiveShot();
                break;
            case MenuSkillList.Lu_A:
                SetLouPassiveA();
                break;
            case MenuSkillList.Lu_B:
                SetLouPassiveB();
                break;
            case MenuSkillList.Lu_C:
                SetLouPassiveC();
                break;
            case MenuSkillList.Lu_D:
                SetLouPassiveD();
                break;
            case MenuSkillList.So_Snatch:
                SetSnatch();
                break;
            case MenuSkillList.So_Reap:
                SetReap();
                break;
            case MenuSkillList.So_Chasm:
                SetChasm();
                break;
            case MenuSkillList.So_Erupt:
                SetEruption();
                break;
            case MenuSkillList.So_A:
                SetSoulPassiveA();
                break;
            case MenuSkillList.So_B:
                SetSoulPassiveB();
                break;
            case MenuSkillList.So_C:
                SetSoulPassiveC();
                break;
            case MenuSkillList.So_D:
                SetSoulPassiveD();
                break;
            // Values without a case leave every label as it was set up in the scene.
            default :
                break;  
        } 
    }

    /******************************** Alaster's Skill ********************************/

    private void SetCounterAttack()
    {
        // The first active skill has no level-0 branch, so this path expects a level from 1 to 7.
        int getLevel= chardata.skillA_lv;
        int nexp;
        if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            // The table is indexed by level minus one: level 1 reads entry 0 and level 6 reads
            // entry 5, while level 7 never reads it.
            nexp = charReference.skill.nextExp[getLevel -1];
            // For example, level 3 with 40 saved experience and a table entry of 120 shows 'EXP :
            // 40/120'.
            exp.text = "EXP : " + chardata.skillA_exp + "/" + nexp;   
        }
        else 
        {
            level.text = "MAX";
            nexp = 0;
            // Deactivating the object, rather than clearing its text, removes the experience row
            // entirely at max level.
            exp.gameObject.SetActive(false);
        }
        // The stats come from PlayerStatus, not chardata, so they show whatever PlayerStatus
        // currently holds for this skill.
        float dmg = charReference.skillA.damage;
        float attrib = charReference.skillA.attribute;
        float cd = charReference.skillA.cooldown;

        // Damage uses default float formatting, so 150 shows '150%', while attribute and cooldown
        // use F1, so 2.5 shows '2.5s' and 3 shows '3.0s'.
        currentA.text = dmg + "%";
        currentB.text = attrib.ToString("F1") + "s";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetSavageRend()
    {
        // From the second active skill on, level 0 means not learned yet, and both the level and
        // experience rows show the unlock level instead of progress.
        int getLevel= chardata.skillB_lv;
        if (getLevel == 0)
        {
            // MasteryUnavailable(5) gives '[FF0000]Lv5[-]', red text in the label's color markup.
            level.text = MasteryUnavailable(5);
            exp.text = LearnedLevel(5);
        }
        else if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            int nexp = charReference.skill.nextExp[getLevel -1];
            exp.text = "EXP : " + chardata.skillB_exp + "/" + nexp;   
        }
        else 
        {
            level.text = "MAX";
            int nexp = 0;
            exp.gameObject.SetActive(false);
        }
        // Stats are written after every branch, including level 0, so an unlearned skill still
        // shows the numbers PlayerStatus holds.
        float dmg = charReference.skillB.damage;
        float cd = charReference.skillB.cooldown;

        // Only damage and cooldown are written here; currentB keeps its previous text for this
        // skill.
        currentA.text = dmg + "%";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetShieldRush()
    {
        // Same three-way layout as the second skill, but it unlocks at level 10.
        int getLevel= chardata.skillC_lv;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(10);
            exp.text = LearnedLevel(10);
        }
        else if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            int nexp = charReference.skill.nextExp[getLevel -1];
            exp.text = "EXP : " + chardata.skillC_exp + "/" + nexp;   
        }
        else 
        {
            level.text = "MAX";
            int nexp = 0;
            exp.gameObject.SetActive(false);
        }
        float dmg = charReference.skillC.damage;
        float cd = charReference.skillC.cooldown;

        currentA.text = dmg + "%";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetEarthBreak()
    {
        // The fourth active skill unlocks at level 20, the highest unlock level among the active
        // skills.
        int getLevel= chardata.skillD_lv;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(20);
            exp.text = LearnedLevel(20);
        }
        else if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            int nexp = charReference.skill.nextExp[getLevel -1];
            exp.text = "EXP : " + chardata.skillD_exp + "/" + nexp;   
        }
        else 
        {
            level.text = "MAX";
            int nexp = 0;
            exp.gameObject.SetActive(false);
        }
        float dmg = charReference.skillD.damage;
        float cd = charReference.skillD.cooldown;

        currentA.text = dmg + "%";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetAlsPassiveA()
    {
        // Fetched again on every render, so the Upgrade methods see the PlayerMastery of the
        // current parent; GetComponent returns null if the parent has none.
        mastery = transform.parent.GetComponent<PlayerMastery>();
        // Passive levels run from 0 to 20: 0 is unlearned, 1 to 19 can still be trained, and 20 is
        // maxed.
        int getLevel = chardata.passiveA;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            // The train button is hidden both when unlearned and when maxed, so only levels 1 to
            // 19 leave it as it was.
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            // Passives have no experience, so this row is blanked but its object stays active.
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        // Values are read after the level branch, so after an upgrade they show what PlayerStatus
        // holds once SetPassiveAlaster has run.
        float valA = charReference.passive1ValA;
        float valB = charReference.passive1ValB;
        // F2 prints two decimals, so 1.5 shows '1.50%'.
        currentA.text = valA.ToString("F2") + "%";
        currentB.text = valB.ToString("F2") + "%";
    }

    private void SetAlsPassiveB()
    {
        // Same level rules as the first passive; only the level field and the passive2 source
        // fields differ.
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveB;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        float valA = charReference.passive2ValA;
        float valB = charReference.passive2ValB;
        currentA.text = valA.ToString("F2") + "%";
        currentB.text = valB.ToString("F2") + "%";
    }

    private void SetAlsPassiveC()
    {
        // Same level rules again, but this passive shows whole numbers without a unit.
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveC;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        // Mathf.RoundToInt rounds halves to the even integer, so 2.5 shows '2' and 3.5 shows '4';
        // stored back in a float, ToString then prints no decimals.
        float valA = Mathf.RoundToInt(charReference.passive3ValA);
        float valB = Mathf.RoundToInt(charReference.passive3ValB);
        currentA.text = valA.ToString();
        currentB.text = valB.ToString();
    }

    private void SetAlsPassiveD()
    {
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveD;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        float valA = charReference.passive4ValA;
        float valB = charReference.passive4ValB;
        // One decimal for both values, so 8.24 shows '8.2%'.
        currentA.text = valA.ToString("F1") + "%";
        // The second value gets a '< ' prefix, so 12.34 shows '< 12.3%'.
        currentB.text = "< " + valB.ToString("F1") + "%";
    }

    public void UpgradeAlsA ()
    {
        // Nothing changes and nothing is saved when UseMasteryPoint returns false.
        if (mastery.UseMasteryPoint())
        {
            // The level rises before SetPassiveAlaster and before the redraw, so both run with the
            // new value; once it reaches 20 the redraw hides the train button.
            chardata.passiveA++;
            // The redraw reads passive values from PlayerStatus, so this call has to come before
            // it.
            charReference.SetPassiveAlaster();
            SetAlsPassiveA();
            // Saving comes last and persists the new level after the panel already shows it.
            chardata.SaveAll();
        }
    }

    public void UpgradeAlsB()
    {
        // Same spend, raise, update, redraw and save order as UpgradeAlsA, applied to passiveB.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveB++;
            charReference.SetPassiveAlaster();
            SetAlsPassiveB();
            chardata.SaveAll();
        }
    }

    public void UpgradeAlsC()
    {
        // Same order as the other Alaster upgrades, applied to passiveC.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveC++;
            charReference.SetPassiveAlaster();
            SetAlsPassiveC();
            chardata.SaveAll();
        }
    }

    public void UpgradeAlsD()
    {
        // Same order as the other Alaster upgrades, applied to passiveD.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveD++;
            charReference.SetPassiveAlaster();
            SetAlsPassiveD();
            chardata.SaveAll();
        }
    }


    /******************************** Edna's Skill ********************************/

    private void SetFlameStrike()
    {
        // Like the first Alaster skill there is no level-0 branch, but this one leaves currentB
        // untouched and writes only damage and cooldown.
        int getLevel = chardata.skillA_lv;
        int nexp;
        if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            nexp = charReference.skill.nextExp[getLevel - 1];
            exp.text = "EXP : " + chardata.skillA_exp + "/" + nexp;
        }
        else
        {
            level.text = "MAX";
            nexp = 0;
            exp.gameObject.SetActive(false);
        }
        float dmg = charReference.skillA.damage;
        float cd = charReference.skillA.cooldown;

        currentA.text = dmg + "%";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetPyroWave()
    {
        // Unlock levels follow the same 5, 10, 20 ladder that every character's second to fourth
        // active skills use.
        int getLevel = chardata.skillB_lv;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(5);
            exp.text = LearnedLevel(5);
        }
        else if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            int nexp = charReference.skill.nextExp[getLevel - 1];
            exp.text = "EXP : " + chardata.skillB_exp + "/" + nexp;
        }
        else
        {
            level.text = "MAX";
            int nexp = 0;
            exp.gameObject.SetActive(false);
        }
        float dmg = charReference.skillB.damage;
        float cd = charReference.skillB.cooldown;

        currentA.text = dmg + "%";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetFlamePillar()
    {
        // Unlocks at level 10; otherwise identical to the second skill's layout.
        int getLevel = chardata.skillC_lv;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(10);
            exp.text = LearnedLevel(10);
        }
        else if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            int nexp = charReference.skill.nextExp[getLevel - 1];
            exp.text = "EXP : " + chardata.skillC_exp + "/" + nexp;
        }
        else
        {
            level.text = "MAX";
            int nexp = 0;
            exp.gameObject.SetActive(false);
        }
        float dmg = charReference.skillC.damage;
        float cd = charReference.skillC.cooldown;

        currentA.text = dmg + "%";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetBurningField()
    {
        // Unlocks at level 20, like every character's fourth active skill.
        int getLevel = chardata.skillD_lv;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(20);
            exp.text = LearnedLevel(20);
        }
        else if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            int nexp = charReference.skill.nextExp[getLevel - 1];
            exp.text = "EXP : " + chardata.skillD_exp + "/" + nexp;
        }
        else
        {
            level.text = "MAX";
            int nexp = 0;
            exp.gameObject.SetActive(false);
        }
        float dmg = charReference.skillD.damage;
        float cd = charReference.skillD.cooldown;

        currentA.text = dmg + "%";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetEdPassiveA()
    {
        // The passive reference is refreshed here so UpgradeEdA has a PlayerMastery to spend from.
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveA;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        float valA = charReference.passive1ValA;
        float valB = charReference.passive1ValB;
        currentA.text = valA.ToString("F2") + "%";
        currentB.text = valB.ToString("F2") + "%";
    }

    private void SetEdPassiveB()
    {
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveB;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        // Only the first value is written, so currentB keeps its existing text for this passive.
        float valA = charReference.passive2ValA;
        currentA.text = valA.ToString("F2") + "%";
    }

    private void SetEdPassiveC()
    {
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveC;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        float valA = charReference.passive3ValA;
        float valB = charReference.passive3ValB;
        // Both values get a '+' prefix with two decimals, so 4 shows '+4.00%'.
        currentA.text = "+" + valA.ToString("F2") + "%";
        currentB.text = "+" + valB.ToString("F2") + "%";
    }

    private void SetEdPassiveD()
    {
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveD;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        // Only the first value gets the '+' prefix; the second is a plain two-decimal percentage.
        float valA = charReference.passive4ValA;
        currentA.text = "+" + valA.ToString("F2") + "%";
        float valB = charReference.passive4ValB;
        currentB.text = valB.ToString("F2") + "%";
    }

    public void UpgradeEdA()
    {
        // Same spend, raise, update, redraw and save order as the Alaster upgrades, but
        // PlayerStatus is updated through SetPassiveEdna.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveA++;
            charReference.SetPassiveEdna();
            SetEdPassiveA();
            chardata.SaveAll();
        }
    }

    public void UpgradeEdB()
    {
        // Same order as UpgradeEdA, applied to passiveB.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveB++;
            charReference.SetPassiveEdna();
            SetEdPassiveB();
            chardata.SaveAll();
        }
    }

    public void UpgradeEdC()
    {
        // Same order as UpgradeEdA, applied to passiveC.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveC++;
            charReference.SetPassiveEdna();
            SetEdPassiveC();
            chardata.SaveAll();
        }
    }

    public void UpgradeEdD()
    {
        // Same order as UpgradeEdA, applied to passiveD.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveD++;
            charReference.SetPassiveEdna();
            SetEdPassiveD();
            chardata.SaveAll();
        }
    }

    /******************************** Louisa's Skill ********************************/

    private void SetTrap()
    {
        // Same layout as the first Alaster skill: damage, the attribute with an 's' suffix, and
        // cooldown, with no level-0 branch.
        int getLevel = chardata.skillA_lv;
        int nexp;
        if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            nexp = charReference.skill.nextExp[getLevel - 1];
            exp.text = "EXP : " + chardata.skillA_exp + "/" + nexp;
        }
        else
        {
            level.text = "MAX";
            nexp = 0;
            exp.gameObject.SetActive(false);
        }
        float dmg = charReference.skillA.damage;
        float attrib = charReference.skillA.attribute;
        float cd = charReference.skillA.cooldown;

        currentA.text = dmg + "%";
        currentB.text = attrib.ToString("F1") + "s";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetSiege()
    {
        // Unlocks at level 5, then shows experience against the shared table.
        int getLevel = chardata.skillB_lv;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(5);
            exp.text = LearnedLevel(5);
        }
        else if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            int nexp = charReference.skill.nextExp[getLevel - 1];
            exp.text = "EXP : " + chardata.skillB_exp + "/" + nexp;
        }
        else
        {
            level.text = "MAX";
            int nexp = 0;
            exp.gameObject.SetActive(false);
        }
        float dmg = charReference.skillB.damage;
        float cd = charReference.skillB.cooldown;

        currentA.text = dmg + "%";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetRapidShot()
    {
        // Unlocks at level 10 and writes only damage and cooldown.
        int getLevel = chardata.skillC_lv;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(10);
            exp.text = LearnedLevel(10);
        }
        else if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            int nexp = charReference.skill.nextExp[getLevel - 1];
            exp.text = "EXP : " + chardata.skillC_exp + "/" + nexp;
        }
        else
        {
            level.text = "MAX";
            int nexp = 0;
            exp.gameObject.SetActive(false);
        }
        float dmg = charReference.skillC.damage;
        float cd = charReference.skillC.cooldown;

        currentA.text = dmg + "%";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetDecisiveShot()
    {
        int getLevel = chardata.skillD_lv;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(20);
            exp.text = LearnedLevel(20);
        }
        else if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            int nexp = charReference.skill.nextExp[getLevel - 1];
            exp.text = "EXP : " + chardata.skillD_exp + "/" + nexp;
        }
        else
        {
            level.text = "MAX";
            int nexp = 0;
            exp.gameObject.SetActive(false);
        }
        // Unlike most active skills, this fourth skill also fills currentB.
        float dmg = charReference.skillD.damage;
        float attrib = charReference.skillD.attribute;
        float cd = charReference.skillD.cooldown;

        currentA.text = dmg + "%";
        // The attribute uses default formatting with a percent sign, so 25 shows '25%', not the
        // one-decimal seconds used by the first skill.
        currentB.text = attrib + "%";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetLouPassiveA()
    {
        // The passive reference is refreshed here so UpgradeLouA has a PlayerMastery to spend
        // from.
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveA;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        float valA = charReference.passive1ValA;
        float valB = charReference.passive1ValB;
        currentA.text = valA.ToString("F2") + "%";
        currentB.text = valB.ToString("F2") + "%";
    }

    private void SetLouPassiveB()
    {
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveB;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        // Only the first value is written; currentB keeps its existing text.
        float valA = charReference.passive2ValA;
        currentA.text = valA.ToString("F2") + "%";
    }

    private void SetLouPassiveC()
    {
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveC;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        float valA = charReference.passive3ValA;
        float valB = charReference.passive3ValB;
        currentA.text = valA.ToString("F2") + "%";
        currentB.text = valB.ToString("F2") + "%";
    }

    private void SetLouPassiveD()
    {
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveD;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        float valA = charReference.passive4ValA;
        // Only the first value is shown, with one decimal, so 7.25 shows '7.3%' or '7.2%'
        // depending on float rounding.
        currentA.text = valA.ToString("F1")+ "%";
    }

    public void UpgradeLouA()
    {
        // Same spend, raise, update, redraw and save order as the other upgrades, using
        // SetPassiveLouisa.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveA++;
            charReference.SetPassiveLouisa();
            SetLouPassiveA();
            chardata.SaveAll();
        }
    }

    public void UpgradeLouB()
    {
        // Same order as UpgradeLouA, applied to passiveB.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveB++;
            charReference.SetPassiveLouisa();
            SetLouPassiveB();
            chardata.SaveAll();
        }
    }

    public void UpgradeLouC()
    {
        // Same order as UpgradeLouA, applied to passiveC.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveC++;
            charReference.SetPassiveLouisa();
            SetLouPassiveC();
            chardata.SaveAll();
        }
    }

    public void UpgradeLouD()
    {
        // Same order as UpgradeLouA, applied to passiveD.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveD++;
            charReference.SetPassiveLouisa();
            SetLouPassiveD();
            chardata.SaveAll();
        }
    }

    /******************************** Soul's Skill ********************************/

    private void SetSnatch()
    {
        // Same layout as the other first skills: damage, the attribute in seconds with one
        // decimal, and cooldown.
        int getLevel = chardata.skillA_lv;
        int nexp;
        if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            nexp = charReference.skill.nextExp[getLevel - 1];
            exp.text = "EXP : " + chardata.skillA_exp + "/" + nexp;
        }
        else
        {
            level.text = "MAX";
            nexp = 0;
            exp.gameObject.SetActive(false);
        }
        float dmg = charReference.skillA.damage;
        float attrib = charReference.skillA.attribute;
        float cd = charReference.skillA.cooldown;

        currentA.text = dmg + "%";
        currentB.text = attrib.ToString("F1") + "s";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetReap()
    {
        // Unlocks at level 5, like every second active skill.
        int getLevel = chardata.skillB_lv;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(5);
            exp.text = LearnedLevel(5);
        }
        else if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            int nexp = charReference.skill.nextExp[getLevel - 1];
            exp.text = "EXP : " + chardata.skillB_exp + "/" + nexp;
        }
        else
        {
            level.text = "MAX";
            int nexp = 0;
            exp.gameObject.SetActive(false);
        }
        float dmg = charReference.skillB.damage;
        float cd = charReference.skillB.cooldown;

        currentA.text = dmg + "%";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetChasm()
    {
        // Unlocks at level 10 and writes only damage and cooldown.
        int getLevel = chardata.skillC_lv;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(10);
            exp.text = LearnedLevel(10);
        }
        else if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            int nexp = charReference.skill.nextExp[getLevel - 1];
            exp.text = "EXP : " + chardata.skillC_exp + "/" + nexp;
        }
        else
        {
            level.text = "MAX";
            int nexp = 0;
            exp.gameObject.SetActive(false);
        }
        float dmg = charReference.skillC.damage;
        float cd = charReference.skillC.cooldown;

        currentA.text = dmg + "%";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetEruption()
    {
        int getLevel = chardata.skillD_lv;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(20);
            exp.text = LearnedLevel(20);
        }
        else if (getLevel != 7)
        {
            level.text = getLevel + " / 7";
            int nexp = charReference.skill.nextExp[getLevel - 1];
            exp.text = "EXP : " + chardata.skillD_exp + "/" + nexp;
        }
        else
        {
            level.text = "MAX";
            int nexp = 0;
            exp.gameObject.SetActive(false);
        }
        float dmg = charReference.skillD.damage;
        // As with Louisa's fourth skill, the attribute goes to currentB as a plain percent.
        float attrib = charReference.skillD.attribute;
        float cd = charReference.skillD.cooldown;

        currentA.text = dmg + "%";
        currentB.text = attrib + "%";
        currentCd.text = cd.ToString("F1") + "s";
    }

    private void SetSoulPassiveA()
    {
        // The passive reference is refreshed here so UpgradeSoulA has a PlayerMastery to spend
        // from.
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveA;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        float valA = charReference.passive1ValA;
        float valB = charReference.passive1ValB;
        currentA.text = valA.ToString("F2") + "%";
        currentB.text = valB.ToString("F2") + "%";
    }

    private void SetSoulPassiveB()
    {
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveB;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        // Only the first value is written; currentB keeps its existing text.
        float valA = charReference.passive2ValA;
        currentA.text = valA.ToString("F2") + "%";
    }

    private void SetSoulPassiveC()
    {
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveC;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        float valA = charReference.passive3ValA;
        float valB = charReference.passive3ValB;
        // The first value gets an 's' suffix instead of '%', so 1.5 shows '1.50s'.
        currentA.text = valA.ToString("F2") + "s";
        currentB.text = valB.ToString("F2") + "%";
    }

    private void SetSoulPassiveD()
    {
        mastery = transform.parent.GetComponent<PlayerMastery>();
        int getLevel = chardata.passiveD;
        if (getLevel == 0)
        {
            level.text = MasteryUnavailable(15);
            exp.text = LearnedLevel(15);
            trainButton.SetActive(false);
        }
        else if (getLevel != 20)
        {
            level.text = getLevel + " / 20";
            exp.text = string.Empty;
        }
        else
        {
            level.text = "MAX";
            exp.gameObject.SetActive(false);
            trainButton.SetActive(false);
        }
        // Only the first value is shown, with one decimal and a percent sign.
        float valA = charReference.passive4ValA;
        currentA.text = valA.ToString("F1") + "%";
    }

    public void UpgradeSoulA()
    {
        // Same spend, raise, update, redraw and save order as the other upgrades, using
        // SetPassiveSoul.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveA++;
            charReference.SetPassiveSoul();
            SetSoulPassiveA();
            chardata.SaveAll();
        }
    }

    public void UpgradeSoulB()
    {
        // Same order as UpgradeSoulA, applied to passiveB.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveB++;
            charReference.SetPassiveSoul();
            SetSoulPassiveB();
            chardata.SaveAll();
        }
    }

    public void UpgradeSoulC()
    {
        // Same order as UpgradeSoulA, applied to passiveC.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveC++;
            charReference.SetPassiveSoul();
            SetSoulPassiveC();
            chardata.SaveAll();
        }
    }

    public void UpgradeSoulD()
    {
        // Same order as UpgradeSoulA, applied to passiveD.
        if (mastery.UseMasteryPoint())
        {
            chardata.passiveD++;
            charReference.SetPassiveSoul();
            SetSoulPassiveD();
            chardata.SaveAll();
        }
    }

    /// <summary>
    /// Wraps the unlock level in red color markup, so 15 gives '[FF0000]Lv15[-]'; the closing [-]
    /// ends the color so later text keeps its own.
    /// </summary>
    private string MasteryUnavailable(int lv)
    {
        return "[FF0000]Lv" + lv + "[-]";
    }

    /// <summary>
    /// Reads the 'lang' preference on every call, so a language change appears the next time a
    /// panel is rendered.
    /// </summary>
    private string LearnedLevel(int lv)
    {
        string feedback;
        // Only 'id', in any letter case, selects the alternate text; a missing key returns an
        // empty string and falls to the English default.
        switch (PlayerPrefs.GetString("lang").ToLower())
        {   
            case "id" :
                feedback = "[FF0000][Terbuka Lv" + lv + "][-]";
                break; 
            default :
                // For example, 20 gives '[FF0000][Learned at Lv20][-]', red like the level row
                // beside it.
                feedback = "[FF0000][Learned at Lv" + lv + "][-]";
                break; 
        }
        return feedback;
    }

    /// <summary>
    /// Turns the train button on first, because the passive Set methods can only hide it; the
    /// redraw then hides it again when the level is 0 or 20.
    /// </summary>
    public void ResetPassives()
    {
        trainButton.SetActive(true);
        // Only passive values have cases here; for an active-skill panel this just enables
        // trainButton and saves.
        switch (skill)
        {
            case MenuSkillList.Als_A :
                SetAlsPassiveA();
                break;
            case MenuSkillList.Als_B :
                SetAlsPassiveB();
                break;
            case MenuSkillList.Als_C :
                SetAlsPassiveC();
                break;
            case MenuSkillList.Als_D :
                SetAlsPassiveD();
                break;
            case MenuSkillList.Ed_A :
                SetEdPassiveA();
                break;
            case MenuSkillList.Ed_B :
                SetEdPassiveB();
                break;
            case MenuSkillList.Ed_C :
                SetEdPassiveC();
                break;
            case MenuSkillList.Ed_D :
                SetEdPassiveD();
                break;
            case MenuSkillList.Lu_A :
                SetLouPassiveA();
                break;
            case MenuSkillList.Lu_B :
                SetLouPassiveB();
                break;
            case MenuSkillList.Lu_C :
                SetLouPassiveC();
                break;
            case MenuSkillList.Lu_D :
                SetLouPassiveD();
                break;
            case MenuSkillList.So_A :
                SetSoulPassiveA();
                break;
            case MenuSkillList.So_B :
                SetSoulPassiveB();
                break;
            case MenuSkillList.So_C :
                SetSoulPassiveC();
                break;
            case MenuSkillList.So_D :
                SetSoulPassiveD();
                break;
            default :
                break;
        }
        // Saves the record even though nothing in this method changes it.
        chardata.SaveAll();
    }
}
