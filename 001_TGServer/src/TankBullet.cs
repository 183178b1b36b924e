/*
 * Moves a pooled bullet straight ahead and removes it once it passes its range or hits a "Player"
 * object, which is sent Hit.
 */
using UnityEngine;
using Lean;

public class TankBullet : MonoBehaviour
{
    public float speed;
    public float range;
    public float damage;


    public Transform thisTransform;
    private TrailRenderer trail;
    private Vector2 startPos;
    private bool isDead;

    void Awake ()
    {
        thisTransform = transform;
        trail = GetComponent<TrailRenderer>();
    }


    /// <summary>
    /// Runs when the pool hands the object out again: the trail is cleared so it does not streak
    /// from the last position, and the start point and flag are reset.
    /// </summary>
    private void OnSpawn()
    {
        trail.Clear();
        startPos = thisTransform.position;
        isDead = false;

    }
    void Start()
    {
        startPos = thisTransform.position;
    }
	
	// Update is called once per frame
	void Update ()
    {
        {
            thisTransform.position += thisTransform.forward * speed * Time.deltaTime;

            // Distance is measured in x and y only, because both sides become Vector2. With speed
            // 10 and range 5, the bullet ends after about half a second.
            if (Vector2.Distance(startPos, thisTransform.position) > range)
            {
                isDead = true;
            }
        }
        
	}

    void LateUpdate()
    {
        // Despawning waits for LateUpdate, so a range end and a hit in the same frame despawn only
        // once.
        if (isDead)
        {
            isDead = false;
            LeanPool.Despawn(this.gameObject, 0.0f);
        }
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject != this.gameObject && collision.gameObject.tag == "Player")
        {
            collision.gameObject.SendMessage("Hit", SendMessageOptions.DontRequireReceiver);


            isDead = true;
        }
    }
}
