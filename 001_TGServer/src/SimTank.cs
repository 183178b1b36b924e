/*
 * Groups a tank's scene object and its Rigidbody2D with the server's Tank data.
 */
using UnityEngine;

using TGServer.Library;
public class SimTank
{
    public GameObject tank;
    public Rigidbody2D rigidbody;
    public Tank UserData;
}
