/*
 * Keeps the tiles on a width by height cell area in one flat list and answers every cell query by
 * scanning that list. Add does not test whether cells are free; IsFree and FindFree answer that.
 * Add records the tile's lowest cell, parents the tile under the grid and sets its isometric
 * position. Add, Remove and Grow raise Changed, and tiles report taps through FireTileClicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IXBEROEngine
{
	/// <summary>
	/// A square grid of width x height cells; each cell holds at most one tile. Cells map to isometric
	/// positions below the grid's transform.
	/// </summary>
	public class Grid : MonoBehaviour
	{
		public int width = 12;
		public int height = 12;
		public float tileWidth = 1f;
		public float tileHeight = 0.5f;

		private readonly List<GridTile> _tiles = new List<GridTile>();

		public event Action<GridTile> TileClicked;
		public event Action Changed;

		#region Public API
		public List<GridTile> Tiles
		{
			get { return _tiles; }
		}

		/// <summary>
		/// Returns the first tile whose footprint covers the cell, so every cell of a multi-cell
		/// tile maps to that tile: a 2x1 tile at (2,3) answers for (3,3) but not for (4,3).
		/// </summary>
		public GridTile GetTile(int u, int v)
		{
			foreach (GridTile tile in _tiles)
			{
				if (u >= tile.u && u < tile.u + tile.width && v >= tile.v && v < tile.v + tile.height)
				{
					return tile;
				}
			}
			return null;
		}

		public bool IsFree(int u, int v, int w, int h)
		{
			// The whole footprint must lie inside the grid: with width 12 and w 2, u 10 fits and u
			// 11 does not.
			if (u < 0 || v < 0 || u + w > width || v + h > height)
			{
				return false;
			}
			for (int i = u; i < u + w; i++)
			{
				for (int j = v; j < v + h; j++)
				{
					if (GetTile(i, j) != null)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The first free spot of w x h cells, row by row; near, when given, picks one touching it.
		/// </summary>
		public bool FindFree(int w, int h, GridTile near, out int u, out int v)
		{
			// v is the outer loop, so the lowest row wins, and within that row the lowest u.
			for (v = 0; v < height; v++)
			{
				for (u = 0; u < width; u++)
				{
					if (IsFree(u, v, w, h) && (near == null || Touches(near, u, v, w, h)))
					{
						return true;
					}
				}
			}
			u = v = -1;
			return false;
		}

		/// <summary>
		/// The tiles on the cells along the sides of tile.
		/// </summary>
		public List<GridTile> Neighbours(GridTile tile)
		{
			List<GridTile> result = new List<GridTile>();
			foreach (GridTile other in _tiles)
			{
				if (other != tile && Touches(tile, other.u, other.v, other.width, other.height))
				{
					result.Add(other);
				}
			}
			return result;
		}

		public void Add(GridTile tile, int u, int v)
		{
			tile.u = u;
			tile.v = v;
			tile.grid = this;
			tile.transform.SetParent(transform);
			tile.transform.localPosition = CellPosition(u, v);
			_tiles.Add(tile);
			FireChanged();
		}

		public void Remove(GridTile tile)
		{
			if (_tiles.Remove(tile))
			{
				tile.grid = null;
				FireChanged();
			}
		}

		public void Grow(int cells)
		{
			width += cells;
			height += cells;
			FireChanged();
		}

		public Vector3 CellPosition(int u, int v)
		{
			// A step along u moves right and up, and a step along v moves left and up. With the
			// default sizes, (2,0) lands at (1, 0.5) and (0,2) at (-1, 0.5).
			return new Vector3((u - v) * tileWidth / 2f, (u + v) * tileHeight / 2f, 0f);
		}

		public Bounds WorldBounds
		{
			get
			{
				Vector3 origin = transform.position;
				Bounds bounds = new Bounds(origin + CellPosition(0, 0), Vector3.zero);
				bounds.Encapsulate(origin + CellPosition(width, 0));
				bounds.Encapsulate(origin + CellPosition(0, height));
				bounds.Encapsulate(origin + CellPosition(width, height));
				return bounds;
			}
		}

		public void FireTileClicked(GridTile tile)
		{
			if (TileClicked != null)
			{
				TileClicked(tile);
			}
		}
		#endregion

		/// <summary>
		/// Only shared edges count, never corners. A 1x1 tile at (0,0) touches (1,0) but not (1,1),
		/// because the strict range tests need overlap on the other axis.
		/// </summary>
		private static bool Touches(GridTile tile, int u, int v, int w, int h)
		{
			bool besideU = (u + w == tile.u || tile.u + tile.width == u) && v < tile.v + tile.height && tile.v < v + h;
			bool besideV = (v + h == tile.v || tile.v + tile.height == v) && u < tile.u + tile.width && tile.u < u + w;
			return besideU || besideV;
		}

		private void FireChanged()
		{
			if (Changed != null)
			{
				Changed();
			}
		}
	}
}
