/*
 * Extends MatchRanking with a list of goods attached to the entry.
 */
using System.Collections.Generic;
using Zenletia.Model;

namespace Zenletia.Model
{
    public class MatchLastRanking : Zenletia.Model.MatchRanking
    {
        public List<Goods> goodsList { get; set; }
    }
}
