/*
 * Animates one popup entry. Pop fades the background and flash sprites in over one second, waits
 * 0.4 seconds, then reveals the icon and label, plays the sound and particles, and fades only the
 * flash back out over 0.2 seconds. iTween calls UpdateTransparency, WaitForPop and
 * UpdateTransparency2 by their string names, so renaming any of them breaks the sequence. Pop must
 * run before the others, because it creates the audio source and caches the sprite they use.
 */
using UnityEngine;

public class GetItemPrefab : MonoBehaviour 
{
    float transparency= 0f;
    public UISprite flash;
    public UISprite item;
    public UILabel infoTxt;
    public ParticleSystem vfx;
    public AudioClip clip;

    GetItemNotification.GetItemData itemData;
    UISprite spr;

    AudioSource m_audio;

    public void Pop(GetItemNotification.GetItemData _item)
    {
        m_audio= gameObject.AddComponent<AudioSource> ();
        spr= GetComponent<UISprite> ();
        spr.alpha= 0f;
        item.alpha= 0f;
        itemData= _item;

        iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1, "time", 1f, "onupdate", "UpdateTransparency", "oncomplete", "WaitForPop"));
    }

    void UpdateTransparency(float val)
    {
        // Repeated tween values are skipped, so the colors are not rebuilt when nothing has
        // changed.
        if (val == transparency)
            return;

        transparency= val;
        flash.color= new Color (1f, 1f, 1f, transparency);
        spr.color= new Color (1f, 1f, 1f, transparency);
    }

    void UpdateTransparency2(float val)
    {
        if (val == transparency)
            return;

        transparency= val;
        flash.color= new Color (1f, 1f, 1f, transparency);
    }

    void WaitForPop()
    {
        Invoke ("PopDone", 0.4f);
    }

    void PopDone()
    {
        if (clip) 
        {
            m_audio.PlayOneShot (clip);
        }

        item.alpha= 1f;
        // The icon is looked up by the item id, so the atlas needs a sprite named after each id.
        item.spriteName= itemData.id;
        infoTxt.text= GetLabel (itemData.name, itemData.amount);

        // The particle object is activated first, because a ParticleSystem on an inactive object
        // does not emit.
        if (!vfx.gameObject.activeSelf) 
        {
            vfx.gameObject.SetActive (true);
        }

        vfx.Play ();

        iTween.ValueTo (gameObject, iTween.Hash ("from", 1, "to", 0, "time", 0.2f, "onupdate", "UpdateTransparency2"));
    }

    string GetLabel(string name, int amount)
    {
        // Gold shows only its amount with thousands separators, so 12500 becomes "12,500"; any
        // other name with amount 3 becomes "name x3".
        if (name.ToLower () == "gold") 
        {
            return string.Format ("{0:#,0}", amount);
        } 
        return name + " x" + amount;
    }
}
