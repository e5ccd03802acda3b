/*
 * Holds inspector-filled gear and costume tables for four characters and looks entries up by id.
 * Awake publishes the component through the static instance field. Each Get method calls Init on
 * its first use, which copies every array into a matching dictionary and then sets all costume
 * material colors to white. After that, lookups read only the dictionaries, so changes made to the
 * arrays after the first lookup are not seen.
 */
using UnityEngine;
using System.Collections.Generic;

public class GearChangeManager : MonoBehaviour
{
    /// <summary>
    /// One costume entry, keyed by an int id, holding a mesh and a material for each of hair, face
    /// and body.
    /// </summary>
    [System.Serializable]
    public struct CostumeData
    {
        public int id;
        public Mesh mesh_hair;
        public Mesh mesh_face;
        public Mesh mesh_body;
        public Material mat_hair;
        public Material mat_face;
        public Material mat_body;
    }

    [System.Serializable]
    public struct GearData
    {
        public string id;
        public GameObject prefab1;
        public GameObject prefab2;
    }

    [System.Serializable]
    public struct MeshSkinData
    {
        public string id;
        public Mesh mesh;
        public Material material;
    }

    /// <summary>
    /// Set in Awake, so it is only usable after this component has awoken; if several instances
    /// exist, the last one to wake wins.
    /// </summary>
    public static GearChangeManager instance;

    /// <summary>
    /// Becomes true only at the end of Init, after every dictionary is filled and ResetColor has
    /// run.
    /// </summary>
    bool isInited= false;
    public GearData[] alasterWeapon;
    public GearData[] ednaWeapon;
    public GearData[] louisaAura;
    /// <summary>
    /// Unlike the other weapon tables, this one holds a mesh and material pair rather than prefabs.
    /// </summary>
    public MeshSkinData[] louisaWeapon;
    public GearData[] soulWeapon;

    [Header("Costume References")]
    public CostumeData[] alasterCostume;
    public CostumeData[] ednaCostume;
    public CostumeData[] louisaCostume;
    public CostumeData[] soulCostume;


    Dictionary<string, GearData> alasterWeaponDict= new Dictionary<string, GearData> ();
    Dictionary<string, GearData> ednaWeaponDict= new Dictionary<string, GearData> ();
    Dictionary<string, GearData> louisaAuraDict= new Dictionary<string, GearData> ();
    Dictionary<string, MeshSkinData> louisaWeaponDict= new Dictionary<string, MeshSkinData> ();
    Dictionary<string, GearData> soulWeaponDict= new Dictionary<string, GearData> ();


    Dictionary<int, CostumeData> alasterCostumeDict= new Dictionary<int, CostumeData> ();
    Dictionary<int, CostumeData> ednaCostumeDict= new Dictionary<int, CostumeData> ();
    Dictionary<int, CostumeData> louisaCostumeDict= new Dictionary<int, CostumeData> ();
    Dictionary<int, CostumeData> soulCostumeDict= new Dictionary<int, CostumeData> ();

    void Awake()
    {
        instance= this;
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate id within one array, or on a null string id. Ids only
    /// need to be unique within their own array, so the same string may appear in, for example,
    /// both alasterWeapon and ednaWeapon.
    /// </summary>
    void Init()
    {
        foreach(var item in alasterWeapon)
        {
            alasterWeaponDict.Add (item.id, item);
        }
        foreach(var item in ednaWeapon)
        {
            ednaWeaponDict.Add (item.id, item);
        }
        foreach(var item in louisaAura)
        {
            louisaAuraDict.Add (item.id, item);
        }
        foreach(var item in louisaWeapon)
        {
            louisaWeaponDict.Add (item.id, item);
        }
        foreach(var item in soulWeapon)
        {
            soulWeaponDict.Add (item.id, item);
        }
        foreach(var item in alasterCostume)
        {
            alasterCostumeDict.Add (item.id, item);
        }
        foreach(var item in ednaCostume)
        {
            ednaCostumeDict.Add (item.id, item);
        }
        foreach(var item in louisaCostume)
        {
            louisaCostumeDict.Add (item.id, item);
        }
        foreach(var item in soulCostume)
        {
            soulCostumeDict.Add (item.id, item);
        }

        // Runs once, as part of the lazy first lookup.
        ResetColor ();

        isInited= true;
    }

    /// <summary>
    /// Changes the color on the referenced Material objects themselves, so every renderer sharing
    /// one of them turns white. It loops over the arrays rather than the dictionaries, so it can be
    /// called before Init, and an unassigned material slot makes it throw.
    /// </summary>
    public void ResetColor()
    {
        for (int i = 0; i < alasterCostume.Length; i++) 
        {
            alasterCostume[i].mat_hair.color= Color.white;
            alasterCostume[i].mat_face.color= Color.white;
            alasterCostume[i].mat_body.color= Color.white;
        }

        for (int i = 0; i < ednaCostume.Length; i++) 
        {
            ednaCostume[i].mat_hair.color= Color.white;
            ednaCostume[i].mat_face.color= Color.white;
            ednaCostume[i].mat_body.color= Color.white;
        }

        for (int i = 0; i < louisaCostume.Length; i++) 
        {
            louisaCostume[i].mat_hair.color= Color.white;
            louisaCostume[i].mat_face.color= Color.white;
            louisaCostume[i].mat_body.color= Color.white;
        }

        for (int i = 0; i < soulCostume.Length; i++) 
        {
            soulCostume[i].mat_hair.color= Color.white;
            soulCostume[i].mat_face.color= Color.white;
            soulCostume[i].mat_body.color= Color.white;
        }
    }


    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an unknown key. The returned struct
    /// is a copy, but its prefab fields still refer to the same GameObjects.
    /// </summary>
    public GearData GetAlasterWeapon(string key)
    {
        if (!isInited) 
        {
            Init ();
        }
        return alasterWeaponDict [key];
    }

    public GearData GetEdnaWeapon(string key)
    {
        if (!isInited) 
        {
            Init ();
        }
        return ednaWeaponDict [key];
    }

    public GearData GetLouisaAura(string key)
    {
        if (!isInited) 
        {
            Init ();
        }
        return louisaAuraDict [key];
    }

    public MeshSkinData GetLouisaWeapon(string key)
    {
        if (!isInited) 
        {
            Init ();
        }
        return louisaWeaponDict [key];
    }

    public GearData GetSoulWeapon(string key)
    {
        if (!isInited) 
        {
            Init ();
        }
        return soulWeaponDict [key];
    }

    /// <summary>
    /// Costume lookups take the int id from CostumeData, while gear lookups take string ids.
    /// </summary>
    public CostumeData GetCostumeAlaster(int key)
    {
        if (!isInited) 
        {
            Init ();
        }
        return alasterCostumeDict [key];
    }

    public CostumeData GetCostumeEdna(int key)
    {
        if (!isInited) 
        {
            Init ();
        }
        return ednaCostumeDict [key];
    }

    public CostumeData GetCostumeLouisa(int key)
    {
        if (!isInited) 
        {
            Init ();
        }
        return louisaCostumeDict [key];
    }

    public CostumeData GetCostumeSoul(int key)
    {
        if (!isInited) 
        {
            Init ();
        }
        return soulCostumeDict [key];
    }
}
