/*
 * Spatial hash of the map square [-mapRadius, mapRadius]: 20 x 20 cells of 20 units, cell id
 * x + y * 20. Each cell heads an intrusive list of Units linked through Prev and Next. Units hold
 * coordinates already shifted by mapRadius, so a cell index is the coordinate divided by 20.
 */
using System;
using Microsoft.Xna.Framework;

namespace TGServer
{
    public class Grid
    {
        public const int CELL_COUNT = 20;
        public const float CELL_SIZE = 20f;
        /// <summary>
        /// Half size of the square searched around a point by FastFindUnitByRect.
        /// </summary>
        public const float FIND_RANGE = 10f;

        public float mapRadius;
        private Unit[] cells = new Unit[CELL_COUNT * CELL_COUNT];

        public Grid(float _mapRadius)
        {
            mapRadius = _mapRadius;
        }

        /// <summary>
        /// -1 for a point outside the grid; GetGridX(-1) is then -1, which callers test.
        /// </summary>
        public int GetGridID(FVector2 pos)
        {
            int x = (int)((pos.X + mapRadius) / CELL_SIZE);
            int y = (int)((pos.Y + mapRadius) / CELL_SIZE);
            if (x < 0 || x >= CELL_COUNT || y < 0 || y >= CELL_COUNT)
                return -1;
            return x + y * CELL_COUNT;
        }

        public int GetGridX(int id)
        {
            return id % CELL_COUNT;
        }

        public int GetGridY(int id)
        {
            return id / CELL_COUNT;
        }

        private static int Cell(float shifted)
        {
            return Math.Min(Math.Max((int)(shifted / CELL_SIZE), 0), CELL_COUNT - 1);
        }

        public void Add(Unit unit)
        {
            int id = Cell(unit.X) + Cell(unit.Y) * CELL_COUNT;
            unit.Prev = null;
            unit.Next = cells[id];
            if (cells[id] != null)
                cells[id].Prev = unit;
            cells[id] = unit;
        }

        public void Remove(Unit unit)
        {
            int id = Cell(unit.X) + Cell(unit.Y) * CELL_COUNT;
            if (unit.Prev != null)
                unit.Prev.Next = unit.Next;
            else if (cells[id] == unit)
                cells[id] = unit.Next;
            if (unit.Next != null)
                unit.Next.Prev = unit.Prev;
            unit.Prev = null;
            unit.Next = null;
        }

        public void Move(Unit unit, float x, float y)
        {
            bool sameCell = Cell(unit.X) == Cell(x) && Cell(unit.Y) == Cell(y);
            if (!sameCell)
                Remove(unit);
            unit.X = x;
            unit.Y = y;
            if (!sameCell)
                Add(unit);
        }

        /// <summary>
        /// Items within FIND_RANGE of pos on both axes, at most buf.Length of them; returns the count.
        /// </summary>
        public int FastFindUnitByRect(ref FVector2 pos, Item[] buf)
        {
            float px = pos.X + mapRadius;
            float py = pos.Y + mapRadius;
            int count = 0;
            for (int y = Cell(py - FIND_RANGE); y <= Cell(py + FIND_RANGE); y++)
            {
                for (int x = Cell(px - FIND_RANGE); x <= Cell(px + FIND_RANGE); x++)
                {
                    for (Unit u = cells[x + y * CELL_COUNT]; u != null && count < buf.Length; u = u.Next)
                    {
                        if (Math.Abs(u.X - px) <= FIND_RANGE && Math.Abs(u.Y - py) <= FIND_RANGE)
                            buf[count++] = u.UserData;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Every item of one cell, at most buf.Length; a cell outside the grid has none.
        /// </summary>
        public int FastFindUnitByRect(int cellX, int cellY, Item[] buf)
        {
            if (cellX < 0 || cellX >= CELL_COUNT || cellY < 0 || cellY >= CELL_COUNT)
                return 0;
            int count = 0;
            for (Unit u = cells[cellX + cellY * CELL_COUNT]; u != null && count < buf.Length; u = u.Next)
                buf[count++] = u.UserData;
            return count;
        }
    }
}
