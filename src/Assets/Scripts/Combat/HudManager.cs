/*
 * Shows short floating text labels over world objects and forwards critical-hit effects to
 * CriticalFX. Each Pop method only builds its text and offset and hands them to Pop. Pop adds a
 * copy of the popText prefab under this HUD object, places it on the UI over the target's world
 * position and destroys it after popTime seconds. The combat pops use a fixed offset of 3 units
 * above the target.
 */
using UnityEngine;

public class HudManager : MonoBehaviour {

    public static HudManager instance;

    // label prefab of the pop-up texts, added under this object (the HUD)
    public GameObject popText;
    public float popTime = 1f;

    void Awake()
    {
        instance = this;
    }

    #region Pop-ups

    public void PopMoney(Transform target, float yOffset, int amount)
    {
        Pop(target, yOffset, "+" + amount + " Gold");
    }

    public void PopRuby(Transform target, float yOffset)
    {
        Pop(target, yOffset, "+1 Ruby");
    }

    public void PopItem(Transform target, string id, string name, int amount)
    {
        Pop(target, 0f, name + " x" + amount);
    }

    public void PopHealMP(Transform target, float yOffset, float amount)
    {
        Pop(target, yOffset, "+" + Mathf.RoundToInt(amount) + " MP");
    }

    public void PopLowMp(Transform target, float yOffset, float lacking)
    {
        // The shortfall is rounded up, so 2.1 MP lacking shows "Need 3 more MP".
        Pop(target, yOffset, "Need " + Mathf.CeilToInt(lacking) + " more MP");
    }

    public void PopCooldown(Transform target, float yOffset, float remaining)
    {
        // Shows one decimal, so 1.26 seconds shows "Cooldown 1.3s".
        Pop(target, yOffset, "Cooldown " + remaining.ToString("F1") + "s");
    }

    public void PopSilenced(Transform target, float yOffset)
    {
        Pop(target, yOffset, "Silenced");
    }

    public void PopBite(Transform target)
    {
        Pop(target, 3f, "Bite!");
    }

    public void PopBullseye(Transform target)
    {
        Pop(target, 3f, "Bullseye!");
    }

    public void PopPerfect(Transform target)
    {
        Pop(target, 3f, "Perfect!");
    }

    public void PopMiss(Transform target)
    {
        Pop(target, 3f, "Miss");
    }

    // a label over the target, gone after popTime
    void Pop(Transform target, float yOffset, string text)
    {
        GameObject pop = NGUITools.AddChild(gameObject, popText);
        // Projects the raised world point through Camera.main onto the NGUI camera, so the label
        // appears where the target is on screen at the moment of the pop.
        NGUIMath.OverlayPosition(pop.transform, target.position + Vector3.up * yOffset, Camera.main, UICamera.mainCamera);
        pop.GetComponent<UILabel>().text = text;
        Destroy(pop, popTime);
    }

    #endregion

    public void CritFx(Transform target, bool overrideTimeBreak, AttackType type)
    {
        // Does nothing when no CriticalFX is in the scene.
        if (CriticalFX.instance)
            CriticalFX.instance.Crit(target.position + Vector3.up * 3f, overrideTimeBreak, type);
    }
}
