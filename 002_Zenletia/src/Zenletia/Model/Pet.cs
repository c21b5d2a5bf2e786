/*
 * Data record for a pet, with separate skill arrays for regular play and for matches. Only name is
 * a plain field; every other member is an auto-property.
 */
using UnityEngine;
using Zenletia.Model;


namespace Zenletia.Model
{
	public class Pet
	{
        public string name;

        public string friendId { get; set; }
        public FRIEND_GRADE grade { get; set; }
        public double order { get; set; }
        public PetSkill[] petSkills { get; set; }
        public PetSkill[] matchSkills { get; set; }
        public FriendSlot friendSlot { get; set; }
        public double productHour { get; set; }
        public FRIEND_ACQUSITION[] acqusitions { get; set; }
        public FRIEND_TYPE type { get; set; }
        public long startDtm { get; set; }
        public long endDtm { get; set; }
    }
}
