using UnityEngine;

namespace IXBEROEngine
{
	/// <summary>
	/// A rock or tree on the grid. StartDemolishing starts the removal; after demolishTime seconds
	/// the object gets FinaliseDemolish, leaves the grid and is destroyed.
	/// </summary>
	public class Scenery : GridTile
	{
		public float demolishTime = 2f;

		private float _demolishTimeLeft;

		protected virtual void Awake()
		{
		}

		public virtual void StartDemolishing()
		{
			state = BuildingState.Demolishing;
			_demolishTimeLeft = demolishTime;
		}

		protected virtual void Update()
		{
			if (state != BuildingState.Demolishing)
			{
				return;
			}
			_demolishTimeLeft -= Time.deltaTime;
			if (_demolishTimeLeft <= 0f)
			{
				SendMessage("FinaliseDemolish");
				if (grid != null)
				{
					grid.Remove(this);
				}
				Destroy(gameObject);
			}
		}
	}
}
