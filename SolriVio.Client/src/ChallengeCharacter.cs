/*
 * Holds a snapshot of one character's identity, role, name, level, force, appearance and ranking,
 * built either from raw values or copied from a Character. All setters are private or protected,
 * so after construction the values change only through the Refresh overloads. Those overloads
 * chain from the narrowest one upward, and each adds fields on top of level and force.
 */
using SolriVio.Base;

namespace SolriVio.Client
{
    public class ChallengeCharacter : IUniqueID
    {
        /// <summary>
        /// 角色唯一ID
        /// </summary>
        public string UID { get; private set; }
        /// <summary>
        /// 角色类型
        /// </summary>
        public RoleType Role { get; private set; }
        /// <summary>
        /// 角色名
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// 角色等级
        /// </summary>
        public int Level { get; private set; }
        /// <summary>
        /// 角色战力
        /// </summary>
        public int Force { get; private set; }
        /// <summary>
        /// 角色排名
        /// </summary>
        public int Ranking { get; private set; }
        /// <summary>
        /// 角色外形
        /// </summary>
        public uint Surface { get; protected set; }

        /// <summary>
        /// Only the ID is set here; Name stays null and the numeric fields stay zero until a
        /// Refresh call fills them.
        /// </summary>
        public ChallengeCharacter(string uid)
        {
            UID = uid;
        }

        public ChallengeCharacter(string uid, RoleType role, string name, int level, int force, uint surface, int ranking)
            :this(uid)
        {
            Role = role;
            Name = name;
            Level = level;
            Force = force;
            Surface = surface;
            Ranking = ranking;
        }

        public ChallengeCharacter(Character character)
        {
            UID = character.UID;
            Role = character.Role;
            Name = character.Name;
            Level = character.Level;
            // Force is computed by GetTotalForce at copy time and stored as a plain int, so it
            // does not follow later changes on the Character.
            Force = character.GetTotalForce();
            Surface = character.Surface;
            Ranking = character.Ranking;
        }

        public void Refresh(int level, int force)
        {
            Level = level;
            Force = force;
        }

        public void Refresh(int level, int force, uint surface)
        {
            Refresh(level, force);
            Surface = surface;
        }

        /// <summary>
        /// Watch the argument order: ranking comes before surface here, unlike the seven-argument
        /// constructor and Refresh, where surface comes first.
        /// </summary>
        public void Refresh(int level, int force, int ranking, uint surface)
        {
            Refresh(level, force, surface);
            Ranking = ranking;
        }

        public void Refresh(string uid, RoleType role, string name, int level, int force, uint surface, int ranking)
        {
            UID = uid;
            Role = role;
            Name = name;
            Refresh(level, force, surface);
            Ranking = ranking;
        }
    }
}
