/*
 * Stage state: active flag, clear grade and friends' Ranking rows.
 */
using Zenletia.Model;
using System.Collections.Generic;

namespace Zenletia.Model {
	public class StageStatus {
		public bool active { get; set; }
		public int clearGrade;
		public List<Ranking> friendRankings { get; set; }
	}
}
