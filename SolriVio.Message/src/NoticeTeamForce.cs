/*
 * Packs two TeamForce values, attacker then defender, into a fixed 64-byte payload of sixteen
 * 4-byte integers, and Unpack builds two new TeamForce objects from the same layout. Each side is
 * written as eight fields in one fixed order: equipment, skill, goddess, hallow power, divinity,
 * honor, star level, total. Build and Unpack must list the fields in the same order, because
 * nothing in the payload names them.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Message {
    public static class NoticeTeamForce {
        public static byte[] Build(TeamForce attackerForce, TeamForce defenderForce) {
            // 64 bytes = 2 sides × 8 fields × 4 bytes.
            byte[] data = new byte[64];
            int offset = 0;
            Buffer.BlockCopy(new int[] { attackerForce.EquipmentForce, attackerForce.SkillForce,
                                         attackerForce.GoddessForce, attackerForce.HallowPowerForce,
                                         attackerForce.DivinityForce, attackerForce.HonorForce,
                                         attackerForce.StarLevelForce, attackerForce.TotalForce}, 0, data, offset, 32);
            // The defender block starts at byte 32, right after the attacker's eight integers.
            offset += 32;
            Buffer.BlockCopy(new int[] { defenderForce.EquipmentForce, defenderForce.SkillForce,
                                         defenderForce.GoddessForce, defenderForce.HallowPowerForce,
                                         defenderForce.DivinityForce, defenderForce.HonorForce,
                                         defenderForce.StarLevelForce, defenderForce.TotalForce}, 0, data, offset, 32);

            return MessageCore.Instance.BuildWithCode(typeof(NoticeTeamForce), data);
        }

        public static object[] Unpack(byte[] data) {
            int offset = 0;
            // Unpack fills a fresh TeamForce one field at a time in the order Build wrote them.
            // The total travels as its own field and is not computed from the others here.
            TeamForce attackerForce = new TeamForce();
            attackerForce.EquipmentForce = BitConverter.ToInt32(data, offset); offset += 4;
            attackerForce.SkillForce = BitConverter.ToInt32(data, offset); offset += 4;
            attackerForce.GoddessForce = BitConverter.ToInt32(data, offset); offset += 4;
            attackerForce.HallowPowerForce = BitConverter.ToInt32(data, offset); offset += 4;
            attackerForce.DivinityForce = BitConverter.ToInt32(data, offset); offset += 4;
            attackerForce.HonorForce = BitConverter.ToInt32(data, offset); offset += 4;
            attackerForce.StarLevelForce = BitConverter.ToInt32(data, offset); offset += 4;
            attackerForce.TotalForce = BitConverter.ToInt32(data, offset); offset += 4;
            // From offset 32 the same eight fields repeat for the defender.
            TeamForce defenderForce = new TeamForce();
            defenderForce.EquipmentForce = BitConverter.ToInt32(data, offset); offset += 4;
            defenderForce.SkillForce = BitConverter.ToInt32(data, offset); offset += 4;
            defenderForce.GoddessForce = BitConverter.ToInt32(data, offset); offset += 4;
            defenderForce.HallowPowerForce = BitConverter.ToInt32(data, offset); offset += 4;
            defenderForce.DivinityForce = BitConverter.ToInt32(data, offset); offset += 4;
            defenderForce.HonorForce = BitConverter.ToInt32(data, offset); offset += 4;
            defenderForce.StarLevelForce = BitConverter.ToInt32(data, offset); offset += 4;
            defenderForce.TotalForce = BitConverter.ToInt32(data, offset); offset += 4;

            return new object[] { attackerForce, defenderForce };
        }
    }
}
