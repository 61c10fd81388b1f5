/*
 * Pairs an actor UID with a skill ID as one value type.
 */
namespace SolriVio.Client
{
    public struct InputActorSkill
    {
        public string ActorUID;
        public int skillID;
    }
}
