/*
 * Empty component, so attaching it adds no behaviour to a GameObject.
 */
using UnityEngine;

public class AutoCulling : MonoBehaviour {
	

}
