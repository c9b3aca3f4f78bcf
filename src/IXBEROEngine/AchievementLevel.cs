/*
 * One step of an achievement: the Target its Value must reach, and its Reward.
 */
using System;

namespace IXBEROEngine
{
	[Serializable]
	public class AchievementLevel
	{
		public long Target;
		public Currencies Reward = Currencies.Zero;

		public AchievementLevel(long target, Currencies reward)
		{
			Target = target;
			Reward = reward;
		}
	}
}
