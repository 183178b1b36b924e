/*
 * Mirrors server tanks as Unity physics bodies. AddNewTank creates an object with no gravity at
 * the given position, with a Rigidbody2D and a CircleCollider2D of the given radius, and
 * WorldPause hides or shows every body added so far. The list is static, so it outlives any single
 * manager instance.
 */
using TGServer;
using System.Collections.Generic;
using UnityEngine;

public class WorldUnityManager : MonoBehaviour
{

    static WorldUnityManager instance = null;

    public static WorldUnityManager Instance
    {
        get
        {
            // Created on first access by adding the component to a new GameObject.
            if (instance == null)
            {
                GameObject managerObject = new GameObject("WorldUnityManager");
                instance = managerObject.AddComponent<WorldUnityManager>();
            }
            return instance;
        }
    }


    static List<SimTank> bodyList = new List<SimTank>();

    private void Awake()
    {
    }

    public void WorldPause(bool isPause)
    {
        foreach (SimTank tank in bodyList)
        {
            tank.tank.SetActive(!isPause);
        }
    }

    public SimTank AddNewTank(Microsoft.Xna.Framework.FVector2 pos , float radius)
    {
        Vector2 position;
        position = new Vector2();
        position.x = pos.X;
        position.y = pos.Y;

        SimTank simTank = new SimTank();
        GameObject simUnit = new GameObject("tank");

        // Tanks go under the manager's parent, as its siblings, not under the manager itself.
        simUnit.transform.SetParent(this.transform.parent);
        simUnit.transform.position = position;

        Rigidbody2D rb = simUnit.AddComponent<Rigidbody2D>();
        CircleCollider2D col = simUnit.AddComponent<CircleCollider2D>();



        // With zero gravity, a body moves only when something pushes it.
        rb.gravityScale = 0f;
        col.radius = radius;

        simTank.rigidbody = rb;
        simTank.tank = simUnit;

        bodyList.Add(simTank);

        return simTank;

    }


}
