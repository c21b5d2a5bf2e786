/*
 * Data record for one friend's explore state: slot, friend id, production hours, remaining time
 * and whether it is complete.
 */
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.Model
{
    public class ExploreFriend
    {
        public string friendSlot;
        public string friendId;
        public double productHour;
        public long remainTime;
        public bool complete;
    }
}
