/*
 * Pairs the goods and the treasure piece result that make up an explore reward.
 */
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Model
{
    public class ExploreResult
    {
        public Goods goods;
        public TreasurePieceResult treasurePieceResult;
    }
}
