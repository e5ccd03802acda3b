/*
 * Credits items granted to the player and then shows them in an animated popup. AddItem queues
 * each entry and credits it at once: ruby and gold go to MainMenu, everything else to
 * InventoryManager. Show starts GetItem, which scales the panel in, spawns one GetItemPrefab per
 * queued entry, pops them 0.3 seconds apart, then clears the queue. After a further second, a left
 * click destroys the spawned entries and reverses the scale tween. If the popup came from a prize
 * box, that click also returns the camera and plays the closing sounds. Items must be added before
 * Show, because GetItem reads the queue when it starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GetItemNotification : MonoBehaviour {
    public static GetItemNotification instance;

    public GameObject itemPrefab;
    public AudioClip openChest;
    public AudioClip openWindow;
    public AudioClip closeWindow;
    public AudioClip closeChest;

    public struct GetItemData
    {
        public string id;
        public string name;
        public int amount;
    }

    UITable table;
    List<GetItemData> items= new List<GetItemData>();
    GameObject[] g;
    AudioSource m_audio;
    bool done= false;

    [HideInInspector]
    public bool prizebox;

    void Awake()
    {
        instance= this;
    }

    void Start()
    {
        m_audio= gameObject.AddComponent<AudioSource> ();
        table= transform.Find ("Table").GetComponent<UITable>();
    }

    void Update () 
    {
        if (Input.GetMouseButtonDown (0)) 
        {
            // Clicks are ignored until GetItem sets done, so the popup cannot be closed
            // mid-animation; clearing done here lets a single click close it.
            if (!done)
                return;
            done= false;

            if (prizebox) 
            {
                MouseOrbit.instance.Return ();
                prizebox= false;

                if (closeChest) 
                {
                    m_audio.PlayOneShot (closeChest);
                }
                if (closeWindow)
                {
                    m_audio.PlayOneShot (closeWindow);
                }
            }

            // g holds the entries spawned by the latest GetItem, and it is always assigned before
            // done can become true.
            for (int i = 0; i < g.Length; i++) 
            {
                Destroy (g [i]);    
            }

            GetComponent<TweenScale> ().PlayReverse ();
        }
    }

    public void AddItem(string id, string name, int amount, ItemCategory category)
    {
        GetItemData data= new GetItemData ();
        data.id= id;
        data.name= name;
        data.amount= amount;

        items.Add (data);

        // The entry is queued for display whatever its id; only the place it is credited to
        // differs.
        if (id == "ruby") {
            MainMenu.instance.AddRuby (amount);
        } else if (id == "gold") {
            MainMenu.instance.AddGold (amount);
        } else {
            InventoryManager.instance.AddItem (id, category, amount);
        }
    }

    public void Show(bool fromPrizebox)
    {
        prizebox= fromPrizebox;
        StartCoroutine (GetItem ());

        if (openChest && prizebox) 
        {
            m_audio.PlayOneShot (openChest);
        }

        if (openWindow) 
        {
            m_audio.PlayOneShot (openWindow);
        }
    }

    IEnumerator GetItem()
    {
        done= false;

        GetComponent<TweenScale> ().PlayForward ();

        // The count is read once, so exactly one child is spawned per queued entry, and the table
        // lays them out together before any of them pops.
        int len= items.Count;
        g= new GameObject[len];

        for (int i = 0; i < len; i++) 
        {
            g[i]= NGUITools.AddChild (table.gameObject, itemPrefab);
        }

        table.Reposition ();

        int index= 0;
        while (index < len) 
        {
            g [index].GetComponent<GetItemPrefab> ().Pop (items [index]);
            yield return new WaitForSeconds (0.3f);
            index++;
        }

        // Clearing the queue means the next Show displays only items added after this one.
        items.Clear ();

        // For three items, clicks stay blocked for 3 × 0.3 + 1 = 1.9 seconds after Show.
        yield return new WaitForSeconds (1f);

        done= true;
    }
}
