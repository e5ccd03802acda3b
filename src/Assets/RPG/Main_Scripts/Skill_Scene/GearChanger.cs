/*
 * Dresses a character model with its equipped weapon and chosen costume. Start loads the saved
 * attributes for the character named in PlayerStatus, spawns the equipped weapon, and applies the
 * saved costume. ChangeWeapon destroys the previous sword and shield instances and then builds new
 * ones through a different helper for each character, using GearChangeManager lookups by weapon
 * id. The costume methods swap the shared meshes and materials of hair, face and body and switch
 * extra objects and DynamicBone components on or off. Every public method relies on gc and ps,
 * which are assigned in Start.
 */
using UnityEngine;

public class GearChanger : MonoBehaviour
{
    public Transform swordHolder;
    public Transform shieldHolder;
    public SkinnedMeshRenderer weaponMesh;
    [Header("Costume References")]
    public SkinnedMeshRenderer hair;
    public SkinnedMeshRenderer face;
    public SkinnedMeshRenderer body;
    [Header("Special Object")]
    public GameObject book;
    public GameObject tail;
    public GameObject alasterCape;
    public GameObject louisaQuiver;
    public GameObject cnyOrnament;
    public GameObject louisaDrill;
    public GameObject ednaScarf;

    /// <summary>
    /// The instances spawned now; ChangeWeapon destroys them before it spawns replacements.
    /// </summary>
    private GameObject sword;
    private GameObject shield;
    private GameObject swordPrefab;
    private GameObject shieldPrefab;
    private GearChangeManager gc;
    private PlayerAttributes attribute;
    /// <summary>
    /// Scratch fields holding the local transform of the prefab being spawned, overwritten on each
    /// spawn.
    /// </summary>
    private Vector3 pos;
    private Vector3 scale;
    private Quaternion rot;
    private PlayerStatus ps;
    /// <summary>
    /// The enhancement level from the last ChangeWeapon; the helpers read it for each spawned aura.
    /// </summary>
    private int stage;
    private int cosId;

    /// <summary>
    /// When true, ChangeWeapon, ChangeCostume and ChangeCostumeById return at once, which keeps the
    /// current look.
    /// </summary>
    public bool disableChange;

    #region BUILT_IN

    void Start ()
    {
        gc = GearChangeManager.instance;
        ps = GetComponent<PlayerStatus>();

        // Only these four characters load attributes; for any other character, attribute is still
        // unset when GetWeapon is called below.
        if (ps.character == Character.Alaster)
        {
            attribute = GameDataManager.instance.LoadAlasterData();
        }

        else if (ps.character == Character.Edna)
        {
            attribute = GameDataManager.instance.LoadEdnaData();
        }

        else if (ps.character == Character.Louisa)
        {
            attribute = GameDataManager.instance.LoadLouisaData();
        }

        else if (ps.character == Character.Soul)
        {
            attribute = GameDataManager.instance.LoadSoulData();
        }

        string id = attribute.GetWeapon().id;

        ChangeWeapon(id, attribute.GetWeapon().enhanceLevel);

        // COSTUME
        ChangeCostume();
    }

    #endregion


    #region WEAPON

    public void ChangeWeapon (string id, int enhanceLv)
    {
        if (disableChange) return;

        // This must be stored before the helpers run, because each helper passes stage to the new
        // weapon's aura.
        stage = enhanceLv;

        // Old instances are removed first, so repeated calls never leave two weapons in a holder.
        if (sword)
        {
            Destroy(sword);
        }

        if (shield)
        {
            Destroy(shield);
        }

        if (ps.character == Character.Alaster)
        {
            ChangeWeaponAlaster(id);
        }

        else if (ps.character == Character.Edna)
        {
            ChangeWeaponEdna(id);
        }

        else if (ps.character == Character.Louisa)
        {
            ChangeWeaponLouisa(id);
        }

        else if(ps.character == Character.Soul)
        {
            ChangeWeaponSoul(id);
        }
    }

    private void ChangeWeaponAlaster (string id)
    {
        swordPrefab = gc.GetAlasterWeapon(id).prefab1;
        shieldPrefab = gc.GetAlasterWeapon(id).prefab2;

        if (swordPrefab)
        {
            // The prefab's own local offset, rotation and scale are applied again under the
            // holder, so the weapon sits as it was made in the prefab.
            pos = swordPrefab.transform.localPosition;
            rot = swordPrefab.transform.localRotation;
            scale = swordPrefab.transform.localScale;

            GameObject spawn = Instantiate(swordPrefab, swordHolder);
            spawn.transform.localPosition = pos;
            spawn.transform.localRotation = rot;
            spawn.transform.localScale = scale;
            sword = spawn;
            // Every spawned weapon prefab needs a WeaponAura component, or this line throws.
            spawn.GetComponent<WeaponAura>().SetEnhancementAura(stage);
        }

        if (shieldPrefab)
        {
            pos = shieldPrefab.transform.localPosition;
            rot = shieldPrefab.transform.localRotation;
            scale = shieldPrefab.transform.localScale;

            GameObject spawn = Instantiate(shieldPrefab, shieldHolder);
            spawn.transform.localPosition = pos;
            spawn.transform.localRotation = rot;
            spawn.transform.localScale = scale;
            shield = spawn;
            spawn.GetComponent<WeaponAura>().SetEnhancementAura(stage);
        }
    }

    private void ChangeWeaponEdna (string id)
    {
        swordPrefab = gc.GetEdnaWeapon(id).prefab1;
        // Edna has no off-hand item, so no shield is spawned.
        shieldPrefab = null;

        if (swordPrefab)
        {
            pos = swordPrefab.transform.localPosition;
            rot = swordPrefab.transform.localRotation;
            scale = swordPrefab.transform.localScale;

            // Edna's weapon is not parented. It spawns at the holder's world position with the
            // prefab's local rotation, and FollowObject then keeps it on the holder.
            GameObject spawn = Instantiate(swordPrefab, swordHolder.position, rot);
            sword = spawn;
            spawn.GetComponent<WeaponAura>().SetEnhancementAura(stage);
            spawn.GetComponent<FollowObject>().SetTarget(swordHolder);
        }
    }

    private void ChangeWeaponLouisa (string id)
    {
        // Louisa's weapon is swapped as a mesh and material on an existing renderer rather than
        // spawned. Setting the colour changes the shared material, so every renderer using it is
        // affected.
        weaponMesh.sharedMesh = gc.GetLouisaWeapon(id).mesh;
        weaponMesh.sharedMaterial = gc.GetLouisaWeapon(id).material;
        weaponMesh.sharedMaterial.color = Color.white;

        // Louisa's spawned objects are auras looked up on their own by the same weapon id.
        swordPrefab = gc.GetLouisaAura(id).prefab1;
        shieldPrefab = gc.GetLouisaAura(id).prefab2;

        if (swordPrefab)
        {
            pos = swordPrefab.transform.localPosition;
            rot = swordPrefab.transform.localRotation;
            scale = swordPrefab.transform.localScale;

            GameObject spawn = Instantiate(swordPrefab, swordHolder);
            spawn.transform.localPosition = pos;
            spawn.transform.localRotation = rot;
            spawn.transform.localScale = scale;
            sword = spawn;
            spawn.GetComponent<WeaponAura>().SetEnhancementAura(stage);
        }

        if (shieldPrefab)
        {
            pos = shieldPrefab.transform.localPosition;
            rot = shieldPrefab.transform.localRotation;
            scale = shieldPrefab.transform.localScale;

            GameObject spawn = Instantiate(shieldPrefab, shieldHolder);
            spawn.transform.localPosition = pos;
            spawn.transform.localRotation = rot;
            spawn.transform.localScale = scale;
            shield = spawn;
            spawn.GetComponent<WeaponAura>().SetEnhancementAura(stage);
        }
    }
    
    private void ChangeWeaponSoul(string id)
    {
        // Soul uses only the sword holder.
        swordPrefab = gc.GetSoulWeapon(id).prefab1;

        if (swordPrefab)
        {
            pos = swordPrefab.transform.localPosition;
            rot = swordPrefab.transform.localRotation;
            scale = swordPrefab.transform.localScale;

            GameObject spawn = Instantiate(swordPrefab, swordHolder);
            spawn.transform.localPosition = pos;
            spawn.transform.localRotation = rot;
            spawn.transform.localScale = scale;
            sword = spawn;
            spawn.GetComponent<WeaponAura>().SetEnhancementAura(stage);
        }
    }

    /// <summary>
    /// This uses SetAura rather than the SetEnhancementAura used at spawn time, and gives the same
    /// level to both sword and shield.
    /// </summary>
    public void RefreshAura (int lv)
    {
        if (sword)
        {
            sword.GetComponent<WeaponAura>().SetAura(lv);
        }

        if (shield)
        {
            shield.GetComponent<WeaponAura>().SetAura(lv);
        }
    }

    #endregion


    #region COSTUME

    public void ChangeCostume ()
    {
        if (disableChange) return;

        // PlayerPrefs.GetInt returns 0 for a missing key, so costumes show unless hideCostume was
        // saved as 1, in which case list entry 0 is used.
        if (PlayerPrefs.GetInt("hideCostume") == 1)
        {
            ChangeCostumeById(0);
            return;
        }

        if (ps.character == Character.Alaster)
        {
            // The saved value is passed straight in as a costume id; ChangeCostumeById instead
            // treats its argument as a list index.
            cosId = PlayerPrefs.GetInt("costume_alaster");
            ChangeCostumeAlaster(cosId);
        }

        else if (ps.character == Character.Edna)
        {
            cosId = PlayerPrefs.GetInt("costume_edna");
            ChangeCostumeEdna(cosId);
        }

        else if (ps.character == Character.Louisa)
        {
            cosId = PlayerPrefs.GetInt("costume_louisa");
            ChangeCostumeLouisa(cosId);
        }

        else if (ps.character == Character.Soul)
        {
            cosId = PlayerPrefs.GetInt("costume_soul");
            ChangeCostumeSoul(cosId);
        }
    }

    /// <summary>
    /// id is an index into the character's costume list in GearChangeManager, and the id field of
    /// that entry is what gets applied. An index outside the list throws.
    /// </summary>
    public void ChangeCostumeById(int id)
    {
        if (disableChange) return;

        if (PlayerPrefs.GetInt("hideCostume") == 1)
        {
            id = 0;
        }

        int costumeId = 0;

        if (ps.character == Character.Alaster)
        {
            costumeId = gc.alasterCostume[id].id;
            ChangeCostumeAlaster(costumeId);
        }

        else if (ps.character == Character.Edna)
        {
            costumeId = gc.ednaCostume[id].id;
            ChangeCostumeEdna(costumeId);
        }

        else if (ps.character == Character.Louisa)
        {
            costumeId = gc.louisaCostume[id].id;
            ChangeCostumeLouisa(costumeId);
        }

        else if (ps.character == Character.Soul)
        {
            costumeId = gc.soulCostume[id].id;
            ChangeCostumeSoul(costumeId);
        }
    }

    public void ChangeCostumeAlaster (int id)
    {
        hair.sharedMesh = gc.GetCostumeAlaster(id).mesh_hair;
        hair.sharedMaterial = gc.GetCostumeAlaster(id).mat_hair;
        face.sharedMesh = gc.GetCostumeAlaster(id).mesh_face;
        face.sharedMaterial = gc.GetCostumeAlaster(id).mat_face;
        body.sharedMesh = gc.GetCostumeAlaster(id).mesh_body;
        body.sharedMaterial = gc.GetCostumeAlaster(id).mat_body;

        // Only costume 2 shows the cape, and it switches on the first DynamicBone found on this
        // object along with it.
        if (id == 2)
        {
            alasterCape.SetActive(true);
            GetComponent<DynamicBone>().enabled = true;
        }

        else
        {
            alasterCape.SetActive(false);
            GetComponent<DynamicBone>().enabled = false;
        }
    }
    
    public void ChangeCostumeEdna (int id)
    {
        hair.sharedMesh = gc.GetCostumeEdna(id).mesh_hair;
        hair.sharedMaterial = gc.GetCostumeEdna(id).mat_hair;
        face.sharedMesh = gc.GetCostumeEdna(id).mesh_face;
        face.sharedMaterial = gc.GetCostumeEdna(id).mat_face;
        body.sharedMesh = gc.GetCostumeEdna(id).mesh_body;
        body.sharedMaterial = gc.GetCostumeEdna(id).mat_body;

        // At least two DynamicBone components are expected, in GetComponents order: the first
        // drives the tail and the second drives the scarf.
        DynamicBone[] db = GetComponents<DynamicBone>();

        // Each extra belongs to one costume id. For example, id 1 turns on the tail and db[0], and
        // turns off the book, the ornament, the scarf and db[1].
        if (id == 0)
        {
            book.SetActive(true);
        }

        else
        {
            book.SetActive(false);
        }

        if (id == 1)
        {
            tail.SetActive(true);
            db[0].enabled = true;
        }
        else
        {
            tail.SetActive(false);
            db[0].enabled = false;
        }

        if (id == 3)
        {
            cnyOrnament.SetActive(true);
        }

        else
        {
            cnyOrnament.SetActive(false);
        }

        if (id == 4)
        {
            ednaScarf.SetActive(true);
            db[1].enabled = true;
        }
        else
        {
            ednaScarf.SetActive(false);
            db[1].enabled = false;
        }
    }

    public void ChangeCostumeLouisa (int id)
    {
        hair.sharedMesh = gc.GetCostumeLouisa(id).mesh_hair;
        hair.sharedMaterial = gc.GetCostumeLouisa(id).mat_hair;
        face.sharedMesh = gc.GetCostumeLouisa(id).mesh_face;
        face.sharedMaterial = gc.GetCostumeLouisa(id).mat_face;
        body.sharedMesh = gc.GetCostumeLouisa(id).mesh_body;
        body.sharedMaterial = gc.GetCostumeLouisa(id).mat_body;

        // Costume 4 turns on both of the first two DynamicBone components together with the drill;
        // any other id turns both off.
        DynamicBone[] db = GetComponents<DynamicBone>();

        if (id == 0)
        {
            louisaQuiver.SetActive(true);
        }

        else
        {
            louisaQuiver.SetActive(false);
        }

        if (id == 3)
        {
            cnyOrnament.SetActive(true);
        }

        else
        {
            cnyOrnament.SetActive(false);
        }

        if (id == 4)
        {
            louisaDrill.SetActive(true);
            db[0].enabled = true;
            db[1].enabled = true;
        }
        else
        {
            louisaDrill.SetActive(false);
            db[0].enabled = false;
            db[1].enabled = false;
        }
    }

    public void ChangeCostumeSoul(int id)
    {
        // Soul costumes only swap meshes and materials and switch no extra objects or bones.
        hair.sharedMesh = gc.GetCostumeSoul(id).mesh_hair;
        hair.sharedMaterial = gc.GetCostumeSoul(id).mat_hair;
        face.sharedMesh = gc.GetCostumeSoul(id).mesh_face;
        face.sharedMaterial = gc.GetCostumeSoul(id).mat_face;
        body.sharedMesh = gc.GetCostumeSoul(id).mesh_body;
        body.sharedMaterial = gc.GetCostumeSoul(id).mat_body;
    }

    #endregion
}
