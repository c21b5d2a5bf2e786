/*
 * One ranking row. mid is read-only and comes from gameFriend, giving an empty string rather than
 * null when no friend is attached.
 */
using Zenletia.Model;
using System;

namespace Zenletia.Model {
	public class Ranking {

		public int rank	{ get; set; }
		public int score { get; set; }
		public int clearGrade { get; set; }
		public bool mine { get; set; }
		public GameFriend gameFriend { get; set; }
		public string mid {
			get {
				if (this.gameFriend != null) {
					return this.gameFriend.mid;
				} else {
					return String.Empty; 
				}
			}
		}
	}
}
