/*
 * Slides a pooled tail effect to the target's x and y over delay seconds, keeping its own z, then
 * despawns it after twice that time.
 */
using UnityEngine;

public class TankBulletTail : MonoBehaviour
{

    private GameObject thisGameObject;
    private Transform thisTransform;
    private TrailRenderer thisTrailRenderer;
    private Vector3[] bulletSplines;

    void Awake()
    {
        thisGameObject = gameObject;
        thisTransform = transform;
        thisTrailRenderer = GetComponent<TrailRenderer>();
        bulletSplines = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
    }

    public void StartAction(Vector3 moveTo, float delay)
    {
        LeanTween.move(thisGameObject, new Vector3(moveTo.x, moveTo.y, thisTransform.position.z), delay).setEase(LeanTweenType.easeOutSine);

        // The extra delay seconds leave the tail resting at the target before it goes back to the
        // pool.
        LeanTween.delayedCall(delay * 2.0f, () =>
        {
            Lean.LeanPool.Despawn(thisGameObject);
        });
    }
}
