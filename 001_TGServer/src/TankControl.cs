/*
 * Keeps every live tank in one shared static list so that selecting a tank hides the selection marker
 * on all the others. A tank is moved by giving a point to its NavMeshAgent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class TankControl : MonoBehaviour, ControlFunction {
    public static List<TankControl> listTankControls = new List<TankControl>();
    NavMeshAgent agent;
    public SpriteRenderer sprSelected;
    public TankControl() {
    }
    // Users implementation:
    public void SetSelected(bool isSelected) {
        if (isSelected) {
            this.sprSelected.enabled = true;
            // Only runs when selecting. The call with false never recurses further, because that
            // branch just hides the marker.
            foreach (var tankControl in listTankControls)
            {
                if (tankControl != this)
                {
                    tankControl.SetSelected(false);
                }
            }
        } else {
            this.sprSelected.enabled = false;
        }
    }

    public void SetTarget(Vector3 pos) {
        agent.destination = pos;
    }
    // Unity methods:
	// Use this for initialization
    void Awake (){
        agent = this.GetComponent<NavMeshAgent> ();
        // Runs before the tank joins the list, so each new tank starts unselected.
        SetSelected (false);
        listTankControls.Add (this);
    }
    void OnDestroy () {
        listTankControls.Remove (this);
    }
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

	}
}
