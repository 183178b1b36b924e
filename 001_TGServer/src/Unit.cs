/*
 * A grid entry for an item. It stores coordinates shifted by the grid's mapRadius, and Move
 * applies the same shift before handing the unit to Grid. Prev and Next start as null, so Grid can
 * link the unit.
 */
using System.Collections.Generic;
using TGServer;
using TGServer.Library;

public class Unit
{   
    private Grid grid;
    public Item UserData;

    public Unit(Grid _grid,float x, float y, float _mapRadius, Item userdata)
    {
        this.UserData = userdata;
        grid = _grid;
        // For example, with mapRadius 100 a world x of -30 is stored as 70.
        X = x + grid.mapRadius;
        Y = y + grid.mapRadius;
        Prev = null;
        Next = null;
    }

    public float X
    {
        get;
        set;
    }
  

    public float Y
    {
        get;
        set;
    }


    public Unit Prev
    {
        get;
        set;
    }

    public Unit Next
    {
        get;
        set;
    }

    public void Move(float x, float y)
    {
        grid.Move(this, x + grid.mapRadius, y + grid.mapRadius);
    }

    internal void Remove()
    {
        // UserData is cleared before Grid removes the unit.
        UserData = null;
        grid.Remove(this);
    }


}
