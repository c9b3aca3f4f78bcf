using System;
using System.Collections.Generic;
using UnityEngine;

namespace IXBEROEngine
{
	/// <summary>
	/// Something that stands on the grid: a building, a road or a rock. (u, v) is its lowest cell and
	/// width x height the cells it covers. A tap on it goes to the grid's TileClicked.
	/// </summary>
	public class GridTile : MonoBehaviour
	{
		public int u;
		public int v;
		public int width = 1;
		public int height = 1;
		public BuildingState state = BuildingState.Normal;

		[NonSerialized]
		public Grid grid;

		#region Public API
		public bool IsOnGrid
		{
			get { return grid != null; }
		}

		public void Serialize(Dictionary<string, object> values)
		{
			OnSerialize(values);
		}

		public void Deserialize(Dictionary<string, object> values)
		{
			OnDeserialize(values);
			OnDeserialized();
		}
		#endregion

		protected virtual void OnSerialize(Dictionary<string, object> values)
		{
			values["state"] = state.ToString();
		}

		protected virtual void OnDeserialize(Dictionary<string, object> values)
		{
			object value;
			if (values.TryGetValue("state", out value))
			{
				state = (BuildingState)Enum.Parse(typeof(BuildingState), (string)value);
			}
		}

		protected virtual void OnDeserialized()
		{
		}

		protected virtual void OnMouseUpAsButton()
		{
			if (grid != null)
			{
				grid.FireTileClicked(this);
			}
		}
	}
}
