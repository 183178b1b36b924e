/*
 * Places up to four target markers for a projectile and drives their ready animations.
 * SetTargetControl must run first. It stores the projectile data, moves the root out by the
 * projectile's distance, and lays out, scales and shows or hides the markers according to the
 * projectile type. Then it turns the ready animation on. GetCurrentTarget and GetDelay read the
 * stored data later. The arrays targetList, targetRendererList and targetAnimator are parallel by
 * index, so entry i of each belongs to the same marker.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class TargetController : MonoBehaviour
{
    public Transform root;
    /// <summary>
    /// All three arrays need at least four entries, because ShowParticleEffect and SetTargetControl
    /// index 0 to 3 with no bounds check.
    /// </summary>
    public Transform[] targetList;
	public GameObject[] targetRendererList;
    public Animator[] targetAnimator;

    /// <summary>
    /// This is null until SetTargetControl assigns it, so GetDelay and GetCurrentTarget throw if
    /// they are called before that.
    /// </summary>
    public TGDataCommon.ProjectileData projectile;
	private Color red = new Color (255 / 255.0f, 0, 0, 255 / 255.0f);
	private Color black = new Color (0, 0, 0, 0.33f);

	public float GetDelay()
	{
		return projectile.delay;
	}

	/// <summary>
	/// Returns the world positions of the markers used by the stored type, in layout index order,
	/// with z dropped by the Vector3 to Vector2 conversion. An unknown type yields an empty list.
	/// "double" and "line2" both return two points, but SetTargetControl places them differently.
	/// </summary>
	public List<Vector2> GetCurrentTarget()
	{
		List<Vector2> ret = new List<Vector2>();

		if (projectile.type == "single") {
			ret.Add(targetList[0].position);
		} else if (projectile.type == "double") {
			ret.Add(targetList[0].position);
			ret.Add(targetList[1].position);
		} else if (projectile.type == "triple") {
			ret.Add(targetList[0].position);
			ret.Add(targetList[1].position);
			ret.Add(targetList[2].position);
		} else if (projectile.type == "line2") {
			ret.Add(targetList[0].position);
			ret.Add(targetList[1].position);
		} else if (projectile.type == "quad") {
			ret.Add(targetList[0].position);
			ret.Add(targetList[1].position);
			ret.Add(targetList[2].position);
			ret.Add(targetList[3].position);
		}

		return ret;
	}

    /// <summary>
    /// Only markers whose renderer object is active in the hierarchy get their "isReady" flag
    /// changed. Inactive ones keep their previous value, and so does every marker if a parent
    /// object is inactive.
    /// </summary>
    public void ShowParticleEffect(bool isShow)
    {

        if (isShow)
        {
            if (targetRendererList[0].activeInHierarchy)
            {
                targetAnimator[0].SetBool("isReady", true);

            }
            if (targetRendererList[1].activeInHierarchy)
            {
                targetAnimator[1].SetBool("isReady", true);
            }
            if (targetRendererList[2].activeInHierarchy)
            {
                targetAnimator[2].SetBool("isReady", true);
            }
            if (targetRendererList[3].activeInHierarchy)
            {
                targetAnimator[3].SetBool("isReady", true);
            }
        }
        else
        {
            if (targetRendererList[0].activeInHierarchy)
            {
                targetAnimator[0].SetBool("isReady", false);
            }
            if (targetRendererList[1].activeInHierarchy)
            {
                targetAnimator[1].SetBool("isReady", false);

            }
            if (targetRendererList[2].activeInHierarchy)
            {
                targetAnimator[2].SetBool("isReady", false);

            }
            if (targetRendererList[3].activeInHierarchy)
            {
                targetAnimator[3].SetBool("isReady", false);

            }
        }
    }

	public void SetTargetControl(TGDataCommon.ProjectileData pData)
	{
		projectile = pData;

        // The root moves along local x by one tenth of the distance, and z is fixed at -0.1. For
        // example, a distance of 50 puts the root at x = 5.
        root.localPosition = new Vector3(projectile.distance * 0.1f,0.0f,-0.1f);

		if (projectile.type == "single") {
			targetList[0].localPosition = Vector3.zero;
			SetParticleStartSize(targetList[0], projectile.radius * 0.1f);

			targetRendererList[0].SetActive(true);
			targetRendererList[1].SetActive(false);
			targetRendererList[2].SetActive(false);
			targetRendererList[3].SetActive(false);
		} else if (projectile.type == "double") {
			// For "double", the two markers sit above and below the root. An extraValue of 20 puts
			// them at y = -2 and y = +2.
			targetList[0].localPosition = (Vector2.up * projectile.extraValue  * -0.1f);
			SetParticleStartSize(targetList[0], projectile.radius * 0.1f);
			
			targetList[1].localPosition = (Vector2.up * projectile.extraValue * 0.1f);
			SetParticleStartSize(targetList[1], projectile.radius * 0.1f);

			targetRendererList[0].SetActive(true);
			targetRendererList[1].SetActive(true);
			targetRendererList[2].SetActive(false);
			targetRendererList[3].SetActive(false);
		} else if (projectile.type == "triple") {
			// For "triple", the centre marker comes first, then the lower one, then the upper one,
			// with the same spacing as "double".
			targetList[0].localPosition = Vector2.zero;
			SetParticleStartSize(targetList[0], projectile.radius * 0.1f);

			targetList[1].localPosition = (Vector2.up * projectile.extraValue * -0.1f);
			SetParticleStartSize(targetList[1], projectile.radius * 0.1f);

			targetList[2].localPosition = (Vector2.up * projectile.extraValue * 0.1f);
			SetParticleStartSize(targetList[2], projectile.radius * 0.1f);

			targetRendererList[0].SetActive(true);
			targetRendererList[1].SetActive(true);
			targetRendererList[2].SetActive(true);
			targetRendererList[3].SetActive(false);
		} else if (projectile.type == "line2") {
			// For "line2", the first marker stays at the root and the second sits extraValue * 0.1
			// to the right.
			targetList[0].localPosition = Vector2.zero;
			SetParticleStartSize(targetList[0], projectile.radius * 0.1f);

			targetList[1].localPosition = (Vector2.right * projectile.extraValue * 0.1f);
			SetParticleStartSize(targetList[1], projectile.radius * 0.1f);

			targetRendererList[0].SetActive(true);
			targetRendererList[1].SetActive(true);
			targetRendererList[2].SetActive(false);
			targetRendererList[3].SetActive(false);
		} else if (projectile.type == "quad") {
			// For "quad", the markers sit up, down, right and left of the root, all at the same
			// offset, in index order 0 to 3.
			targetList[0].localPosition = (Vector2.up * projectile.extraValue * 0.1f);
			SetParticleStartSize(targetList[0], projectile.radius * 0.1f);

			targetList[1].localPosition = (Vector2.up * projectile.extraValue * -0.1f);
			SetParticleStartSize(targetList[1], projectile.radius * 0.1f);

			targetList[2].localPosition = (Vector2.right * projectile.extraValue * 0.1f);
			SetParticleStartSize(targetList[2], projectile.radius * 0.1f);

			targetList[3].localPosition = (Vector2.right * projectile.extraValue * -0.1f);
			SetParticleStartSize(targetList[3], projectile.radius * 0.1f);

			targetRendererList[0].SetActive(true);
			targetRendererList[1].SetActive(true);
			targetRendererList[2].SetActive(true);
			targetRendererList[3].SetActive(true);
        }
        else
        {
            // An unknown type only logs this error. Marker positions, sizes and active states stay
            // as the previous call left them, and ShowParticleEffect still runs.
            Debug.LogError("No Projectile Type");
        }

        // This must come after the SetActive calls above, because ShowParticleEffect only updates
        // markers that are active in the hierarchy.
        ShowParticleEffect(true);
	}

	/// <summary>
	/// Scales the whole transform uniformly, which also scales its children. SetTargetControl
	/// passes radius * 0.1, so a radius of 30 gives a scale of 3.
	/// </summary>
	static public void SetParticleStartSize (Transform particle, float startSize)
	{
        particle.localScale = Vector3.one*startSize;
	}
}
