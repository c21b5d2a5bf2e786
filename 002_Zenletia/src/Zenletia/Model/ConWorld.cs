/*
 * World availability data: begin, end, remaining seconds, availability flag, minimum stage, reward
 * type, and integer lists of coin pouches and clear grades.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenletia.Model
{
	public class ConWorld
	{
		public long begin { get; set; }

		public long end { get; set; }

		public int rewardType { get; set; }

	    public int minStageNum { get; set; }

		public int remainSeconds { get; set; }

		public bool available { get; set; }

		public List<int> rewardsCoinPouchList { get; set; }

		public List<int> clearGrades { get; set; }
	}
}
