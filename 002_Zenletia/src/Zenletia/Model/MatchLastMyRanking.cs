/*
 * Adds level and grade to a last-ranking entry; the new goodsList hides the base class's property
 * of the same name.
 */
using Zenletia.Model;
using System.Collections.Generic;

namespace Zenletia.Model
{
    public class MatchLastMyRanking : MatchLastRanking
    {
        public int level;
        public MatchGrade matchGrade;
        public new List<Goods> goodsList { get; set; }
    }
}
