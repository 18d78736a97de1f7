using System;
using UnityEngine;
using ZergRush;

/// <summary>
/// An object that an InstantiationPool can make and take back.
/// </summary>
public class InstantiatableInPool : MonoBehaviour, IPooled
{
    [NonSerialized]
    Action returnToPool;

    Action IPooled.returnToPool { set { returnToPool = value; } }

    /// <summary>
    /// Goes back to the pool that made it, deactivated; without a pool it is destroyed.
    /// </summary>
    public void Recycle()
    {
        if (returnToPool != null)
        {
            returnToPool();
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
