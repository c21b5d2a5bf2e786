/*
 * Plain data holder for one world-map stage: index, world, position, status, clear grade and gift,
 * plus a friend list and three textures.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Model;

namespace Zenletia.World
{
	public class StageInfo
	{
		public int iStageIndex { get; set; }
		public int iWorldNum { get; set; }
		public Vector3 vt3Pos { get; set; }
		public StageStatus Stagestatus { get; set; }
		public int iClearGrade { get; set; }
		public StageSpecialGift specialGift { get; set; }
				
		public List<GameFriend> m_FriendList = new List<GameFriend>();
		public Texture2D[] m_Texs = new Texture2D[3];
	}
}
