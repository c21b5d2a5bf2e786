/*
 * Plain data holder for a finished game's scores, star grade, coin count and star reward goods.
 */
using UnityEngine;
using Zenletia.Model;

public class MoleGameResult
{
    public int bestScore;
    public int score;
    public int coinCount;
    public int clearGrade;
    public Goods star2Reward;
    public Goods star3Reward;
    public Goods gainStar2Reward;
    public Goods gainStar3Reward;
}
