using System;
using System.Collections.Generic;

namespace IXBEROEngine
{
	/// <summary>
	/// One achievement: a counted Value that passes Levels one after another. Level is the index of
	/// the next level to reach (Levels.Count when maxed out). Scale divides values for display (e.g.
	/// 60 to show minutes as hours).
	/// </summary>
	[Serializable]
	public class AchievementDefinition
	{
		public string Key;
		public string SpriteName;
		public string TitleSingular;
		public string TitlePlural;
		public float Scale = 1f;
		public List<AchievementLevel> Levels = new List<AchievementLevel>();
		public bool active = true;

		[NonSerialized]
		internal AchievementManager manager;

		private long _value;
		private int _level;
		private bool _shown = true;

		#region Public API
		public long Value
		{
			get { return _value; }
			set
			{
				_value = value;
				List<int> reached = new List<int>();
				while (_level < Levels.Count && _value >= Levels[_level].Target)
				{
					reached.Add(_level);
					_level++;
				}
				if (reached.Count > 0)
				{
					_shown = false;
				}
				if (manager != null)
				{
					manager.OnValueChanged(this, reached);
				}
			}
		}

		public void Add(long amount)
		{
			Value = _value + amount;
		}

		public int Level
		{
			get { return _level; }
		}

		/// <summary>
		/// Value as a part of the next level's target (1 when maxed out).
		/// </summary>
		public float Progress
		{
			get { return _level >= Levels.Count ? 1f : (Levels[_level].Target == 0 ? 1f : (float)_value / Levels[_level].Target); }
		}

		public float ScaledValue
		{
			get { return _value / Scale; }
		}

		public float ScaledTarget(int level)
		{
			AchievementLevel entry = GetLevel(level);
			return entry == null ? 0f : entry.Target / Scale;
		}

		public AchievementLevel GetLevel(int level)
		{
			return level >= 0 && level < Levels.Count ? Levels[level] : null;
		}

		public bool IsActive
		{
			get { return active; }
			set
			{
				if (active != value)
				{
					active = value;
					if (manager != null)
					{
						manager.FireAchievementsActiveChanged(new AchievementDefinition[] { this });
					}
				}
			}
		}

		/// <summary>
		/// False after a level is reached until the player has looked at it.
		/// </summary>
		public bool Shown
		{
			get { return _shown; }
			set
			{
				if (_shown != value)
				{
					_shown = value;
					if (manager != null)
					{
						manager.OnShownChanged(this);
					}
				}
			}
		}
		#endregion

		internal Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			values["Value"] = _value;
			values["Level"] = _level;
			values["Shown"] = _shown;
			values["Active"] = active;
			return values;
		}

		internal void Deserialize(Dictionary<string, object> values)
		{
			_value = Convert.ToInt64(values["Value"]);
			_level = Convert.ToInt32(values["Level"]);
			_shown = (bool)values["Shown"];
			active = (bool)values["Active"];
		}
	}
}
