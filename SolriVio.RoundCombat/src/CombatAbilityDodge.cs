/*
 * Lets an actor dodge hits from non-monster attackers. A roll against the owner's Dodge value
 * zeroes the damage, moves the owner away from the attacker and tells the client the new position.
 * The constructor subscribes to the owner's received-damage handlers, and Dispose unsubscribes.
 */
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.RoundCombat
{
    public class CombatAbilityDodge : CombatAbility
    {
        public CombatAbilityDodge(CombatActor owner) : base(owner)
        {
            owner.FixReceivedDamageHandlers += handleFixReceivedDamage;
        }

        public override string GetAbilityName()
        {
            return "Dodge";
        }

        public override string GetAbilityAlias()
        {
            return "闪避";
        }

        public override void Dispose()
        {
            owner.FixReceivedDamageHandlers -= handleFixReceivedDamage;
        }

        private bool handleFixReceivedDamage(ref int damage, string sourceUID)
        {
            CombatActor attacker = owner.CombatOb.GetCombatActor(sourceUID);
            if (attacker.CombatantType == CombatantType.Monster)
            {
                return false;
            }
            // BossSaTan attackers return true at once, with no roll, no move and damage left as it
            // was.
            if (attacker.CombatantType == CombatantType.BossSaTan)
            {
                return true;
            }

            float oddsRate = owner.Dodge;

            System.Random random = Utils.GetRandom();
            if (random.NextDouble() < oddsRate)
            {
                // The dodged event fires before the damage is zeroed and the owner is moved.
                owner.FireDodgedEvent();
                damage = 0;
                PointF dstPos = GetDstDodgePos(sourceUID);
                owner.MoveTo(dstPos);
                owner.CombatOb.SendCombatMessageToClient(CombatDodge.Build(owner.UID, new float[]{dstPos.X, dstPos.Y}));
                return true;
            }

            return false;
        }

        private PointF GetDstDodgePos(string sourceUID)
        {
            float xOff = owner.DodgeOffsetX;
            float yOff = owner.DodgeOffsetY;

            CombatActor attacker = owner.CombatOb.GetCombatActor(sourceUID);
            // This unit vector points from the attacker to the owner. DodgeOffsetX pushes along
            // it, away from the attacker, and DodgeOffsetY pushes along it rotated by 90. Example:
            // attacker at (0,0), owner at (10,0), X offset 5: xVec is (5,0), giving 15 on X before
            // the sideways part is added.
            Vector2 relative = new Vector2(owner.Position.X - attacker.Position.X,
                                           owner.Position.Y - attacker.Position.Y).Normalized;
            Vector2 xVec = relative * xOff;
            Vector2 yVec = relative.Rotate(90) * yOff;
            Vector2 totalVec = xVec + yVec;
            float dstX = owner.Position.X + totalVec.X;
            float dstY = owner.Position.Y + totalVec.Y;

            // The raw point is passed through FixDstMovePos, together with the start position,
            // before the owner moves there.
            PointF dstPos = owner.CombatOb.FixDstMovePos(owner.Position, new PointF(dstX, dstY));
            return dstPos;
        }
    }
}
