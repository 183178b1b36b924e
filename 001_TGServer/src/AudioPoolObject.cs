/*
 * The pooled "audio" object: plays one clip at a position and returns to its pool when done.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioPoolObject : MonoBehaviour
{
    public void Spawn(Vector3 pos, AudioClip clip)
    {
        transform.position = pos;
        AudioSource source = GetComponent<AudioSource>();
        source.clip = clip;
        source.Play();
        Lean.LeanPool.Despawn(gameObject, clip != null ? clip.length : 0f);
    }
}
