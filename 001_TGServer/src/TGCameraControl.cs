/*
 * Lets the player steer a tank with the mouse. Pressing on a collider tagged "tank" selects it,
 * holding the button draws an arrow from that tank to the point under the cursor, and releasing
 * sends that point to the tank as its target. The selection survives later presses, so the next
 * drag retargets the same tank.
 */
using UnityEngine;

public class TGCameraControl : MonoBehaviour
{
    Vector2 mouseStartPos;
    Vector2 mouseLastPos;
    bool isMouseDown;

    Ray ray;
    RaycastHit hit;

    public SpriteRenderer sprTargetPoint;
    public SpriteRenderer sprArrow;
    public Transform arrowPoint;
    public Transform targetPoint;

    Vector3 lastTargetPoint;
    bool targetSet;


    TankControl selectedTankControl;

	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        //find target
        if (isMouseDown)
        {
            // This block runs before the press check below, so the arrow first appears on the
            // frame after the button goes down.
            if (selectedTankControl)
            {
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                // 콜라이더에 레이캐스팅
                if (Physics.Raycast(ray, out hit))                      // going 3D
                {
                    Vector3 aimDir = hit.point - selectedTankControl.transform.position;
                    // Signed yaw from forward to the aim direction. For example, aiming along +x
                    // gives 90, and Euler(0, 90, 0) turns the arrow to face +x.
                    float angle = AngleSigned(aimDir, Vector3.forward, Vector3.down);
                    
                    sprArrow.enabled = true;
                    arrowPoint.position = selectedTankControl.transform.position;
                    arrowPoint.rotation = Quaternion.Euler(0, angle, 0);
                    // Stretches the arrow along z to the aim distance; a point 4 units away gives
                    // a z scale of 4.
                    arrowPoint.localScale = new Vector3(1,1, aimDir.magnitude);

                    lastTargetPoint = hit.point;
                    // Pins the target to height 0.01, whatever the height of the hit.
                    lastTargetPoint.y = 0.01f;
                    // A frame whose ray hits nothing clears this flag, so releasing over empty
                    // space keeps the tank's old target.
                    targetSet = true;
                }
                else
                    targetSet = false;
            }
        }
        else
        {
            sprArrow.enabled = false;
        }

        if (Input.GetMouseButtonDown(0))
        {
            isMouseDown = true;

            ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // 콜라이더에 레이캐스팅
            if (Physics.Raycast(ray, out hit))                      // going 3D
            {

                print(hit.collider.name);
                // Only a collider tagged "tank" that has a TankControl changes the selection; any
                // other hit leaves the selection as it was.
                if (hit.collider.tag == "tank")
                {
                    var tank = hit.collider.GetComponent<TankControl>();
                    if (tank)
                    {
                        selectedTankControl = tank;

                        tank.SetSelected(true);
                    }
                }
                else if (hit.collider.tag == "ground")
                {
                }
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            isMouseDown = false;
           
            // The target is applied only when the last held frame hit a collider.
            if (targetSet)
            {
                targetPoint.position = lastTargetPoint;
                if (selectedTankControl)
                {
                    selectedTankControl.SetTarget(lastTargetPoint);
                }
                else
                {
                    selectedTankControl = null;
                }

                targetSet = false;
            }

           
                
        }

    }

    /// <summary>
    /// Pans the camera sideways with the drag: the pixel delta divided by Screen.dpi moves it one
    /// world unit per inch dragged, opposite to the drag direction.
    /// </summary>
    void UpdateScroll()
    {
        if (Input.GetMouseButtonDown(0))
        {
            isMouseDown = true;
            mouseStartPos = Input.mousePosition;
            mouseLastPos = mouseStartPos;

        }
        else if (Input.GetMouseButtonUp(0))
        {
            isMouseDown = false;

        }

        if (isMouseDown)
        {
            Vector2 delta = mouseLastPos - (Vector2)Input.mousePosition;
            mouseLastPos = Input.mousePosition;

            transform.position += Vector3.right * delta.x / Screen.dpi;

        }
    }

    #region math
    /// <summary>
    /// Returns the angle in degrees, from -180 to 180, between v1 and v2 about axis n. The sign
    /// comes from which way the cross product points along n.
    /// </summary>
    public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
    {
        return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;

    }
    #endregion
}
