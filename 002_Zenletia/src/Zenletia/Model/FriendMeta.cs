/*
 * Definition data for one friend: name, grade, type, acquisition methods, start and end values,
 * skill lists, slot name and production hours.
 */
namespace Zenletia.Model
{
    public class FriendMeta
    {
        public string name;
        public FRIEND_GRADE grade;
        public FRIEND_TYPE type;
        public FRIEND_ACQUSITION[] acqusitions;
        public long startDtm;
        public long endDtm;
        public FriendSkillMeta[] skill;

        // 個別にもたせているが、基本的にspecial2とspecial3は共通のためspecial2や3の中身は同じになっている。
        public FriendSkillMeta[] matchSkills;
        public string friendSlot;
        public double productHour;
    }
}
