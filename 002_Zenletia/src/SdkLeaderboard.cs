/*
 * Abstract base exposing a public list of Ranking entries for subclasses to fill.
 */
using UnityEngine;
using System.Collections.Generic;

using Zenletia.Model;

public abstract class SdkLeaderboard
{
    public List<Ranking> rankInfoes;
}
