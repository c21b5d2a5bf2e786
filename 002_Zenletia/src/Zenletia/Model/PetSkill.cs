/*
 * Describes one pet skill: type, display texts, sprite and unit, plus a base factor and a level
 * factor.
 */
using UnityEngine;
using Zenletia.Model;


namespace Zenletia.Model	
{
    public class PetSkill
	{
        public FRIEND_SKILL_TYPE skillType;
        public string name;
        public double baseFactor;
        public double levelFactor;
        public string description;
        public string spriteName;
        public string unit;
	}
}
