/*
 * Plain data holders for a catalog treasure, its per-level effects, and a user's owned treasure,
 * with no logic of their own.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Zenletia.Model
{    
    public class Treasure
    {
        public int no;
        public string id;
        public string name;
        public int grade;
        public TreasureType type;
        /// <summary>
        /// TreasureInspector.GetTreasureEffect returns the first entry whose level matches.
        /// </summary>
        public List<TreasureEffect> effects;
        public bool display;
        /// <summary>
        /// TreasureInspector's comparers rewrite 100000 and -1 in this field in place.
        /// </summary>
        public int order;
		public int unlockStage;
		public bool limited;
    }    
    
    public class TreasureEffect
    {           
        public int level;
        public TreasureSkillType skillType;
        public GoodsType goodsType;
        public string friendId;
        public double val;           
        public string unit;
		public int piece;

    }
	
	public class UserTreasure
	{
		public string treasureId;		
		public int level;
		public int piece;
		public int nextLevel;
		public int nextRemainPiece;
		public bool active;
	}

}
