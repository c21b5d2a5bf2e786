/*
 * Leaderboard whose constructor keeps a reference to the given list rather than copying it.
 */
using System.Collections.Generic;
using Zenletia.Model;

public class ValvadorLeaderboard : SdkLeaderboard
{
    public ValvadorLeaderboard(List<Ranking> rankings)
    {
        rankInfoes = rankings;
    }
}
