/*
 * Holds a goods list alongside a list of probability values.
 */
using System.Collections.Generic;
using Zenletia.Model;

namespace Zenletia.Model
{
    public class RandomGoods
    {
        public List<Goods> goodsList { get; set; }
        public List<double> probList { get; set; }
    }
}
