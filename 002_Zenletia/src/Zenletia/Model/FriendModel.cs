/*
 * Per-friend model: id, order, name, grade, type, skills, produced goods and hours, slot, and
 * normal and premium flags.
 */
using System.Collections.Generic;

namespace Zenletia.Model
{
	public class FriendModel
	{
		public string id;
		public int order;
		public string name;
		public FRIEND_GRADE grade;
		public FRIEND_TYPE type;
		public List<FRIEND_SKILL_TYPE> skills;
		public Goods productGoods;
		public FriendSlot friendSlot;
		public double productHour;
		public bool normalFriend;
		public bool premiumFriend;
	}
}
