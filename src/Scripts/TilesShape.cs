/*
 * Set of 2D tile coordinates, where duplicates collapse through the HashSet. It has helpers that
 * scale a shape to twice the resolution and extract its border cells.
 */
using UnityEngine;
using System.Collections.Generic;

public class TilesShape : HashSet<Tile3dBehaviour.Coord>{
    public bool Add(int x, int y)
    {
        return Add(new Tile3dBehaviour.Coord(x, y));
    }
    /// <summary>
    /// Each cell becomes a 2×2 block. For example, (1, -1) gives (2, -2), (3, -2), (2, -1) and (3,
    /// -1), covering the same region at double resolution.
    /// </summary>
    public TilesShape DoubleSize()
    {
        TilesShape result = new TilesShape();
        foreach(var v in this)
        {
            result.Add(new Tile3dBehaviour.Coord(v.x * 2, v.y * 2));
            result.Add(new Tile3dBehaviour.Coord(v.x * 2 + 1, v.y * 2));
            result.Add(new Tile3dBehaviour.Coord(v.x * 2, v.y * 2 + 1));
            result.Add(new Tile3dBehaviour.Coord(v.x * 2 + 1, v.y * 2 + 1));
        }
        return result;
    }
    /// <summary>
    /// A cell is kept if any of its eight neighbours, diagonals included, is missing. A 3×3 square
    /// yields its eight outer cells, and a single cell yields itself.
    /// </summary>
    public TilesShape Perimeter()
    {
        TilesShape result = new TilesShape();
        foreach (var v in this)
        {
            if (Contains(new Tile3dBehaviour.Coord(v.x + 1, v.y)) &&
                Contains(new Tile3dBehaviour.Coord(v.x - 1, v.y)) &&
                Contains(new Tile3dBehaviour.Coord(v.x, v.y + 1)) &&
                Contains(new Tile3dBehaviour.Coord(v.x, v.y - 1)) &&
                Contains(new Tile3dBehaviour.Coord(v.x + 1, v.y - 1)) &&
                Contains(new Tile3dBehaviour.Coord(v.x + 1, v.y + 1)) &&
                Contains(new Tile3dBehaviour.Coord(v.x - 1, v.y - 1)) &&
                Contains(new Tile3dBehaviour.Coord(v.x - 1, v.y + 1)))
            {
            }
            else
            {
                result.Add(v);
            }
        }
        return result;
    }
}
