/*
 * Each time this object is spawned from the pool, it places a pooled explosion effect at its
 * position, flipped and given a random roll.
 */
using Lean;
using TGDataCommon;
using TGServerCommon;
using UnityEngine;

public class TankExplosion : MonoBehaviour
{
    public GameObject effectExplosion;
    Transform thisTransform;
    public float power = 3f;
    public float range = 3f;
    public TankExplosion()
    {
    }
    void Awake()
    {
        thisTransform = transform;
    }
    public void OnSpawn()
    {
        LeanPool.Spawn(effectExplosion, thisTransform.position, Quaternion.Euler(180f, 0f, UnityEngine.Random.Range(-180f, 180f)));
    }
    void LateUpdate()
    {
        // Despawns itself in the first LateUpdate, so the object lasts at most one frame.
        LeanPool.Despawn(this.gameObject, 0f);
    }
}
