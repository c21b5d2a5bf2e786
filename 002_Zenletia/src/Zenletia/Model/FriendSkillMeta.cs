/*
 * One skill's type, unit string, and its base and per-level factors.
 */
namespace Zenletia.Model
{
    public class FriendSkillMeta
    {
        public double baseFactor { get; set; }

        public double levelFactor { get; set; }

        public FRIEND_SKILL_TYPE skillType { get; set; }

        public string unit { get; set; }
    }
}
