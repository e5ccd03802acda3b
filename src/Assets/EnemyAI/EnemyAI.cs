/*
 * Base class whose virtual methods all do nothing, so callers can send pull, hit, death,
 * targeting, movement, threshold, shield, snare and release events to any enemy, and only
 * subclasses that override a method react to it.
 */
using UnityEngine;

public class EnemyAI : MonoBehaviour {

	public virtual void Pull(Transform source, float distance, float maxDistance)
    {

    }

    public virtual void Hit()
    {

    }

    public virtual void Dead()
    {

    }

    public virtual void SetTarget(Transform source)
    {

    }

    public virtual void SetMove(bool state)
    {

    }

    public virtual void OneMinionKilled()
    {

    }

    public virtual void BerserkThresholdBreached()
    {

    }

    public virtual void UltHalfThresholdBreached()
    {

    }

    public virtual void UltQuarterThresholdBreached()
    {

    }

    public virtual void FiftyThresholdBreached()
    {

    }

    public virtual void ShieldBreak()
    {

    }

    public virtual void ForceSnare()
    {

    }

    public virtual void Release()
    {

    }
}
