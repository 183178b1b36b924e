/*
 * Turns a destroyed tank into a flying wreck: spawns an explosion, throws the body with random
 * spin, and returns it to the poolerid pool after 5 seconds.
 */
using UnityEngine;

public class SpawnDestroyTank : MonoBehaviour
{
    public GameObject explotionEffect;
    public string poolerid;

    private Lean.LeanPool pooler;
    private Rigidbody rigid;

    private void Awake()
    {
        rigid = GetComponent<Rigidbody>();
    }

    public void Action()
    {
        pooler = PrefabPreloader.preload_pooler[poolerid];
        Vector3 position = transform.position;
        Quaternion rotation = transform.rotation;


        position.z = -0.1f;

        Lean.LeanPool.Spawn(explotionEffect, position, Quaternion.identity);

        // The unit-circle value fills only x and y; z is then set between -10 and -8, so the push
        // is mostly along negative z.
        Vector3 forceDir = Random.insideUnitCircle;
        forceDir.z = Random.Range(-10.0f, -8.0f);

        rigid.AddForce(forceDir, ForceMode.Impulse);
        rigid.AddTorque(Random.insideUnitSphere, ForceMode.Impulse);

     
         pooler.FastDespawn(this.gameObject, 5.0f);

    }
}
