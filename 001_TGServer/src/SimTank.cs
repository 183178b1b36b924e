using UnityEngine;

using TGServer.Libary;
public class SimTank
{
    public GameObject tank;
    public Rigidbody2D rigidbody;
    public Tank UserData;
}
