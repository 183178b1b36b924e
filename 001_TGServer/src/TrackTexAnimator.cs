/*
 * Loops while the app is playing, copying each mesh vertex colour and setting its alpha to
 * Floor(Repeat(time * 10, 2)), which alternates between 0 and 1 every tenth of a second.
 */
using UnityEngine;
using System.Collections;

public class TrackTexAnimator : MonoBehaviour {

	IEnumerator __Start () {
		MeshFilter mf = GetComponent<MeshFilter> ();
		Color[] colors = new Color[mf.mesh.vertexCount];
		while (Application.isPlaying) {
			for(int i = 0; colors.Length > i; i++)
			{
				colors[i] = mf.mesh.colors[i];
				colors[i].a = Mathf.Floor(Mathf.Repeat(Time.time * 10, 2));
			}
			mf.mesh.colors = colors;
			yield return 0;
		}
	}
}
