/*
 * Handles a dropped pickup. Spawn or SpawnItem launches it with a random push and arms it after a
 * delay, Update starts homing once the player comes within pullDistance, and GetItem awards it by
 * type. Every exit goes through DestroyThis, which despawns the shadow and resets the pull,
 * collider and rigidbody state so the pooled instance can be reused.
 */
using UnityEngine;
using EZ_Pooling;
using System;
public class DropItem : MonoBehaviour {

    public DropItemType type;
    public string itemId;
    public ItemCategory category;

    //default 6f
    public float pullDistance = 6f;

    //item value
    private float amount;

    public Transform getFx, shadow;
    public bool customSize;
    public bool instapick;

    private Transform player, shad;
    private float distanceToTarget, step;
    /// <summary>
    /// Only EnableCol or instapick set colEnabled, and Update does nothing toward the player until
    /// it is set.
    /// </summary>
    private bool colEnabled, pulled;

    //velocity / constraints
    private Rigidbody rb;
    private Collider col;
    /// <summary>
    /// These are captured in Awake and restored on despawn, because OnCollisionEnter overwrites the
    /// rigidbody constraints.
    /// </summary>
    private RigidbodyConstraints con;

    #region BASIC
    void Awake()
    {
        //velocity / constraints
        rb = GetComponent<Rigidbody>();
        con = rb.constraints;
        col = GetComponent<Collider>();
    }

    void Update()
    {
        if (player && colEnabled)
        {
            if (pulled)
            {
                distanceToTarget = Vector3.Distance(transform.position, player.position + Vector3.up * 2f);
                if (distanceToTarget > 1f)
                {
                    // The pickup moves at 30 units per second regardless of frame rate, and it is
                    // collected once it is within 1 unit of the point two units above the player.
                    step = 30f * Time.deltaTime;
                    transform.position = Vector3.MoveTowards(transform.position, player.position + Vector3.up * 2f, step);
                }
                else
                {
                    GetItem();
                }
            }
            else
            {
                distanceToTarget = Vector3.Distance(transform.position, player.position);
                if (distanceToTarget < pullDistance)
                {
                    pulled = true;
                    // The collider is turned off once homing starts, so the pickup no longer
                    // collides with anything on its way to the player.
                    col.enabled = false;
                }
            }
        }

        if (shad)
        {
            shad.transform.position = new Vector3(transform.position.x, -0.2f, transform.position.z);
        }

        // Pickups that fall below y -2 are removed without being awarded.
        if (transform.position.y < -2f)
        {
            DestroyThis();
        }
    }

    #region FUNC
    private void GetItem()
    {
        switch (type)
        {
            case DropItemType.gold:
                GameManager.instance.GetGold((int)amount);
                GameDataManager.instance.AddGold((int)amount);
                HudManager.instance.PopMoney(transform, 0f, (int)amount);
                break;
            case DropItemType.ruby:
                // A ruby pickup always grants exactly one ruby, whatever amount holds.
                GameDataManager.instance.AddRuby(1);
                HudManager.instance.PopRuby(transform, 0f);
                break;
            case DropItemType.item:
                InventoryManager.instance.AddItem(itemId, category, (int)amount);
                string itemName = string.Empty;
                switch (category)
                {
                    case ItemCategory.equip:
                        itemName = InventoryManager.instance.equipDatabase.GetItem(itemId).m_name;
                        break;
                    case ItemCategory.material:
                        itemName = InventoryManager.instance.materialDatabase.GetItem(itemId).m_name;
                        break;
                    case ItemCategory.consume:
                        itemName = InventoryManager.instance.consumeDatabase.GetItem(itemId).m_name;
                        break;
                    default:
                        break;
                }
                HudManager.instance.PopItem(transform, itemId, itemName, (int)amount);
                break;
            case DropItemType.lifeorb:
                GameManager.instance.activeChr.health.LifeOrbHeal(amount);
                break;
            default:
                break;
        }

        if (getFx)
        {
            EZ_PoolManager.Spawn(getFx, transform.position, Quaternion.identity);
        }

        DestroyThis();
    }
    #endregion

    private void OnCollisionEnter(Collision other)
    {
        // After the first contact, X and Z are frozen so the pickup only moves vertically and
        // stops drifting sideways from the launch push.
        rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
    }

    #endregion

    #region SPAWN
    public void Spawn(float value, float randomPct)
    {
        player = ActivePlayer.instance.transform;

        //spawn shadow
        if (shadow)
        {
            shad = EZ_PoolManager.Spawn(shadow, new Vector3(transform.position.x, -0.2f, transform.position.z),
                shadow.transform.rotation);
        }
        //if customize size
        if (customSize)
        {
            // Scale grows with randomPct: 50 gives 1 + 0.5 × 1.3 = 1.65, and 0 leaves it at 1.
            float sizeFactor = 1f + (randomPct / 100f) * 1.3f;
            transform.localScale = Vector3.one * sizeFactor;
        }

        // amount is floored, and anything that floors to 0 becomes 1: 0.7 gives 1, and 3.9 gives
        // 3.
        amount = Mathf.FloorToInt(value);
        if (amount == 0)
        {
            amount = 1;
        }

        //add force
        float rndX = UnityEngine.Random.Range(-100, 100);
        float rndZ = UnityEngine.Random.Range(-100, 100);
        // Both sideways components come from the int overload of Random.Range, so they are whole
        // numbers from -100 to 99, while the upward push is fixed at 500.
        rb.AddForce(new Vector3(rndX, 500, rndZ));

        // instapick skips the arming delay and the distance check, so the pickup starts flying to
        // the player on the next frame.
        if (instapick)
        {
            colEnabled = true;
            pulled = true;
        }
        else
        {
            Invoke("EnableCol", 2f);
        }
    }

    /// <summary>
    /// SpawnItem takes an already whole amount and an item id and arms after 1.5 seconds instead of
    /// 2. It neither rescales the pickup nor looks at instapick.
    /// </summary>
    public void SpawnItem(int value, string id)
    {
        if (value == 0)
        {
            value = 1;
        }
        player = ActivePlayer.instance.transform;
        amount = value;
        itemId = id;
        //add force
        float rndX = UnityEngine.Random.Range(-100, 100);
        float rndZ = UnityEngine.Random.Range(-100, 100);
        GetComponent<Rigidbody>().AddForce(new Vector3(rndX, 500, rndZ));

        if (shadow)
        {
            shad = EZ_PoolManager.Spawn(shadow, new Vector3(transform.position.x, 0.01f, transform.position.z),
                shadow.transform.rotation);

        }
        Invoke("EnableCol", 1.5f);
    }
    #endregion

    #region Immediate Function
    private void EnableCol()
    {
        col.enabled = true;
        colEnabled = true;
    }

    private void DisableCol()
    {
        pulled = false;
        player = null;
        col.enabled = false;
        colEnabled = false;
        //velocity / constraints
        rb.constraints = con;
        rb.velocity = Vector3.zero;
    }

    private void DestroyThis()
    {
        if (shad)
        {
            EZ_PoolManager.Despawn(shad);
        }
        DisableCol();
        EZ_PoolManager.Despawn(transform);
    }
    #endregion
}
