/*
 * Tracks the character's slaves in arrays indexed by slot: Slaves, SlaveRecords,
 * HarvestedMoneyFromSlaves, capture times and elapsed spans, each created at MaxSlaveNum length on
 * first use. The capturedSlaveIndex list records which slots are occupied. Server-driven public
 * methods either only raise a matching event or first change state through obtainSlave, loseSlave
 * and addHarvestedMoney. obtainSlave moves a candidate into a slot and marks it captured;
 * loseSlave resets each per-slot entry to its empty marker (null, 0, -1 seconds,
 * DateTime.MinValue) and unmarks it. Query methods and the refreshCan methods derive UI flags from
 * that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SolriVio.Base;

namespace SolriVio.Client {
    public partial class Character {
        #region property
        /// <summary>
        /// Server push for one owned slave. Slaves is sized from MaxSlaveNum here as in
        /// obtainSlave, so whichever path runs first gives the same array length and
        /// slaveIndex must fit it.
        /// </summary>
        public void RefreshSlave(int slaveIndex, string uid, string name, int level, uint surface) {
            int maxSlaveNum = SlaveCore.Instance.SlaveConfig.MaxSlaveNum;
            if (Slaves == null) {
                Slaves = new SlaveAttribute[maxSlaveNum];
            }
            // An existing slot object is reused and refreshed, so other holders of that
            // SlaveAttribute see the new values.
            if (Slaves[slaveIndex] == null) {
                Slaves[slaveIndex] = new SlaveAttribute();
            }
            Slaves[slaveIndex].Refresh(uid, name, level, 0, surface);

            // The slot is marked captured here without setting the capture time or elapsed span,
            // which only obtainSlave sets.
            if (!capturedSlaveIndex.Contains(slaveIndex)) {
                capturedSlaveIndex.Add(slaveIndex);
            }

            if (OnSlaveChanged != null) {
                OnSlaveChanged(slaveIndex);
            }
            if (OnCaptureSlaveIndexRefreshed != null) {
                OnCaptureSlaveIndexRefreshed();
            }
        }

        /// <summary>
        /// Stores the server's production record for a slot; SlaveRecords is also sized from
        /// MaxSlaveNum on first use.
        /// </summary>
        public void RefreshSlaveRecord(int slaveIndex, string uid, int producedMoney, int robbedMoney,
            int totalForce, int deltaTime, int lv, int servicePeriod) {
            int maxSlaveNum = SlaveCore.Instance.SlaveConfig.MaxSlaveNum;
            if (SlaveRecords == null) {
                SlaveRecords = new SlaveRecord[maxSlaveNum];
            }
            // An existing record object is refreshed in place rather than replaced.
            if (SlaveRecords[slaveIndex] == null) {
                SlaveRecords[slaveIndex] = new SlaveRecord();
            }
            SlaveRecords[slaveIndex].Refresh(uid, producedMoney, robbedMoney, totalForce, deltaTime, lv, servicePeriod);

            if (OnSlaveRecordChanged != null) {
                OnSlaveRecordChanged(slaveIndex);
            }
        }

        /// <summary>
        /// obtainSlave finds the slave in CandidateSlaves, so the candidates can only be cleared
        /// after it. Clearing them first would leave no slave to move into the slot.
        /// </summary>
        public void CaptureSlaveSucceeded(string slaveUID, int slaveIndex) {
            obtainSlave(slaveUID, slaveIndex);
            clearCandidateSlaves();

            // trigger event
            if (null != OnCaptureSlaveSucceeded) {
                OnCaptureSlaveSucceeded(slaveIndex);
            }
        }

        /// <summary>
        /// This and the following relay methods change no slave state. They only forward the
        /// server's result to subscribers.
        /// </summary>
        public void CaptureSlaveFailed(string slaveUID) {
            // trigger event
            if (null != OnCaptureSlaveFailed) {
                OnCaptureSlaveFailed();
            }
        }

        public void RobSlaveSucceeded(string slaveUID, int slaveIndex) {
            // trigger event
            if (null != OnRobSlaveSucceeded) {
                OnRobSlaveSucceeded(slaveIndex);
            }
        }

        public void RobSlaveFailed(string slaveUID) {
            // trigger event
            if (null != OnRobSlaveFailed) {
                OnRobSlaveFailed();
            }
        }

        public void CaptureSlaveInvalid(int candidateSlaveIndex) {
            if (OnCaptureSlaveInvalid != null) {
                OnCaptureSlaveInvalid(candidateSlaveIndex);
            }
        }

        public void RobSlaveInvalid(int robSlaveIndex) {
            if (OnRobSlaveInvalid != null) {
                OnRobSlaveInvalid(robSlaveIndex);
            }
        }

        public void SlaveIsUnderProtection(int candidateSlaveIndex) {
            if (OnSlaveIsUnderProtection != null) {
                OnSlaveIsUnderProtection(candidateSlaveIndex);
            }
        }

        public void RobSlaveIsUnderProtection(int robSlaveIndex) {
            if (OnRobSlaveIsUnderProtection != null) {
                OnRobSlaveIsUnderProtection(robSlaveIndex);
            }
        }

        public void RequireConfirmRobSlave(int candidateSlaveIndex) {
            if (OnConfirmRobSlaveRequired != null) {
                OnConfirmRobSlaveRequired(candidateSlaveIndex);
            }
        }

        /// <summary>
        /// The slot is found by UID. addHarvestedMoney then credits the money both to that slot's
        /// counter and to the character's money.
        /// </summary>
        public void HarvestMoneyFromSlave(string slaveUID, int money) {
            int index = GetSlaveIndex(slaveUID);
            addHarvestedMoney(index, money);
            
            // trigger event
            if (null != OnHarvestMoneyFromSlaveSucceeded) {
                OnHarvestMoneyFromSlaveSucceeded(index, money);
            }
        }

        public void HasRobSlave(int index) {
            // trigger event
            if (null != OnSlaveHasRobbed) {
                OnSlaveHasRobbed(index);
            }
        }

        /// <summary>
        /// The gem cost is scaled by the share of output not yet harvested. Example: total output
        /// 1000, harvested 400 and full gem cost 50 give moneyRest 600 and actualGemCost Round(0.6
        /// × 50) = 30. Math.Round rounds halves to even, so 12.5 becomes 12.
        /// </summary>
        public void BleedSlaveWhite(string slaveUID) {
            int slaveIndex = GetSlaveIndex(slaveUID);
            // The array is created here so that a slave never harvested from reads 0 harvested and
            // its full output counts as remaining.
            if (HarvestedMoneyFromSlaves == null) {
                HarvestedMoneyFromSlaves = new int[SlaveCore.Instance.SlaveConfig.MaxSlaveNum];
            }
            int totalMoneyOutputFromSlave = Formulas.CalcTotalMoneyOutputFromSlave(Slaves[slaveIndex].Level);
            int moneyRest = totalMoneyOutputFromSlave - HarvestedMoneyFromSlaves[slaveIndex];
            int gemCost = Formulas.CalcGemCostForBleedSlaveWhite(Slaves[slaveIndex].Level);
            int actualGemCost = (int)Math.Round(((double)moneyRest / totalMoneyOutputFromSlave) * gemCost);
            subGem(actualGemCost);
            // The rest is credited before loseSlave, because loseSlave resets the slot's harvested
            // counter to 0.
            addHarvestedMoney(slaveIndex, moneyRest);
            loseSlave(slaveIndex);

            // trigger event
            if (null != OnBleedSlaveWhiteSucceeded) {
                OnBleedSlaveWhiteSucceeded(slaveIndex, moneyRest);
            }
        }

        /// <summary>
        /// The server decides the final harvest amount. It is credited, then the slot is cleared.
        /// </summary>
        public void LiberateSlave(string slaveUID, int harvestMoney) {
            int index = GetSlaveIndex(slaveUID);
            addHarvestedMoney(index, harvestMoney);
            loseSlave(index);

            // trigger event
            if (null != OnLiberateSlaveSucceeded) {
                OnLiberateSlaveSucceeded(index, harvestMoney);
            }
        }

        /// <summary>
        /// The slot index comes directly from the server rather than from a UID lookup.
        /// </summary>
        public void SlaveExpire(int slaveIndex, string slaveName, int harvestMoney) {
            addHarvestedMoney(slaveIndex, harvestMoney);
            loseSlave(slaveIndex);

            // trigger event
            if (null != OnSlaveExpired) {
                OnSlaveExpired(slaveIndex, slaveName, harvestMoney);
            }
        }

        /// <summary>
        /// Only the event is raised. Unlike SlaveExpire, the slot is not cleared here.
        /// </summary>
        public void SlaveIsNone(int slaveIndex) {
            // trigger event
            if (null != OnSlaveIsExpired) {
                OnSlaveIsExpired(slaveIndex);
            }
        }

        /// <summary>
        /// The record is updated, then the slave is lost as on expiry; a missing record is skipped
        /// without error.
        /// </summary>
        public void SlaveIsRobbed(int slaveIndex, string slaveName, string robberName, int robbedMoney) {
            if (null != SlaveRecords && null != SlaveRecords[slaveIndex]) {
                SlaveRecords[slaveIndex].UpdateRobbedMoney(robbedMoney);
            }
            loseSlave(slaveIndex);

            // trigger event
            if (null != OnSlaveIsRobbed) {
                OnSlaveIsRobbed(slaveIndex, slaveName, robberName, robbedMoney);
            }
        }
        #endregion property

        /// <summary>
        /// Indices outside 0..MaxSlaveNum-1 are rejected. A slot in the server's UnlockedSlaveSlots
        /// list counts as unlocked at any level. Any other slot unlocks once Level reaches the
        /// slot's unlock level; for example, an unlock level of 20 with Level 25 returns true.
        /// </summary>
        public bool IsSlaveSlotUnlocked(int slotIndex) {
            if (slotIndex < 0 ||
                slotIndex >= SlaveCore.Instance.SlaveConfig.MaxSlaveNum) {
                return false;
            }

            if (null != UnlockedSlaveSlots && Array.IndexOf(UnlockedSlaveSlots, slotIndex) != -1) {
                return true;
            }
            else if (Level >= SlaveCore.Instance.GetSlotUnlockLevel(slotIndex)) {
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Empty slots are skipped, and UIDs are compared by exact string equality.
        /// </summary>
        public bool IsMySlave(string slaveUID) {
            if (null == Slaves) {
                return false;
            }
            foreach (var curSlave in Slaves) {
                if (null != curSlave && curSlave.UID.Equals(slaveUID)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns -1 when the array has not been created or no slot holds the UID.
        /// </summary>
        public int GetSlaveIndex(string slaveUID) {
            if (null == Slaves) {
                return -1;
            }
            for (int i = 0; i < Slaves.Length; ++i) {
                if (null != Slaves[i] && Slaves[i].UID.Equals(slaveUID)) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// An index out of range, or a missing array, gives null instead of throwing.
        /// </summary>
        public SlaveAttribute GetSlave(int index) {
            if (null != Slaves && index >= 0 && index < Slaves.Length) {
                return Slaves[index];
            }
            return null;
        }

        /// <summary>
        /// Occupancy is read from capturedSlaveIndex, not from the Slaves array.
        /// </summary>
        public bool HasSlave(int index) {
            if (null == capturedSlaveIndex) {
                return false;
            }
            if (capturedSlaveIndex.Contains(index)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A slot can take a new capture only when it is both free and unlocked.
        /// </summary>
        public bool CanCaptureSlave(int index) {
            if (HasSlave(index)) {
                    return false;
                }
            if (IsSlaveSlotUnlocked(index)) {
                    return true;
                }
            return false;
        }

        public SlaveAttribute GetCandidateSlave(int index) {
            if (null != CandidateSlaves && index >= 0 && index < CandidateSlaves.Length) {
                return CandidateSlaves[index];
            }
            return null;
        }

        public SlaveAttribute GetRobSlave(int index) {
            if (null != RobSlaves && index >= 0 && index < RobSlaves.Length) {
                return RobSlaves[index];
            }
            return null;
        }

        /// <summary>
        /// Output builds up linearly over the service period, which is given in hours, and is
        /// capped at the total. A slot's record, when present, overrides the configured period.
        /// Example: a total of 3600 over 2 hours gives 0.5 per second, so 1800 seconds yield 900,
        /// and 10000 seconds yield min(5000, 3600) = 3600.
        /// </summary>
        public int GetOutputMoneyFromSlave(int slaveLevel, double serviceSeconds, int index) {
            int servicePeriod = SlaveCore.Instance.SlaveConfig.SlaveServicePeriod;
            SlaveRecord slaveRecord = SlaveRecords[index];
            if (null != slaveRecord) {
                servicePeriod = slaveRecord.SlaveServicePeriod;
            }

            int totalMoney = Formulas.CalcTotalMoneyOutputFromSlave(slaveLevel);

            double speedPerSec = (double)totalMoney / (servicePeriod * 3600);
            double moneyOutput = Math.Min(serviceSeconds * speedPerSec, totalMoney);
            return (int)Math.Round(moneyOutput);
        }

        /// <summary>
        /// -1 seconds marks an empty slot. obtainSlave sets the span to zero on capture, and
        /// loseSlave restores -1.
        /// </summary>
        private void initElapsedTimeSpansSinceCapture() {
            ElapsedTimeSpansSinceCapture = new TimeSpan[SlaveCore.Instance.SlaveConfig.MaxSlaveNum];
            for (int i = 0; i < ElapsedTimeSpansSinceCapture.Length; ++i) {
                ElapsedTimeSpansSinceCapture[i] = TimeSpan.FromSeconds(-1);
            }
        }

        /// <summary>
        /// DateTime.MinValue marks a slot with no capture time.
        /// </summary>
        private void initSlavesCaptureTimeForClient() {
            SlavesCaptureTimeForClient = new DateTime[SlaveCore.Instance.SlaveConfig.MaxSlaveNum];
            for (int i = 0; i < SlavesCaptureTimeForClient.Length; ++i) {
                SlavesCaptureTimeForClient[i] = DateTime.MinValue;
            }
        }

        /// <summary>
        /// The slave object is taken from CandidateSlaves by UID, reassigned to the character, and
        /// has its owner data cleared. Missing arrays are created first. The guard formation is
        /// only initialised when the slot has none yet.
        /// </summary>
        private void obtainSlave(string slaveUID, int slaveIndex) {
            SlaveAttribute slaveAttribute = null;
            bool isMySlave = isMyCandidateSlave(slaveUID, ref slaveAttribute);
            slaveAttribute.OwnerType = SlaveOwnerType.Me;
            slaveAttribute.OwnerAttribute = null;
            if (null == Slaves) {
                Slaves = new SlaveAttribute[SlaveCore.Instance.SlaveConfig.MaxSlaveNum];
            }
            Slaves[slaveIndex] = slaveAttribute;

            if (null == ElapsedTimeSpansSinceCapture) {
                initElapsedTimeSpansSinceCapture();
            }
            ElapsedTimeSpansSinceCapture[slaveIndex] = TimeSpan.Zero;

            if (null == SlavesCaptureTimeForClient) {
                initSlavesCaptureTimeForClient();
            }
            SlavesCaptureTimeForClient[slaveIndex] = DateTime.Now;

            if (null == FormationForSlaveGuard || null == FormationForSlaveGuard[slaveIndex]) {
                initCharacterFormationIndexForSlave(slaveIndex);
            }

            if (!capturedSlaveIndex.Contains(slaveIndex)) {
                capturedSlaveIndex.Add(slaveIndex);
            }
        }

        /// <summary>
        /// Each per-slot array is reset only if it has been created. The harvested counter is reset
        /// through clearHarvestedMoney so that the harvest event also fires.
        /// </summary>
        private void loseSlave(int slaveIndex) {
            if (null != Slaves) {
                Slaves[slaveIndex] = null;
            }

            if (null != FormationForSlaveGuard) {
                FormationForSlaveGuard[slaveIndex] = null;
            }

            clearHarvestedMoney(slaveIndex);

            if (null != ElapsedTimeSpansSinceCapture) {
                ElapsedTimeSpansSinceCapture[slaveIndex] = TimeSpan.FromSeconds(-1);
            }

            if (null != SlavesCaptureTimeForClient) {
                SlavesCaptureTimeForClient[slaveIndex] = DateTime.MinValue;
            }

            if (capturedSlaveIndex.Contains(slaveIndex)) {
                capturedSlaveIndex.Remove(slaveIndex);
            }

            if (null != SlaveRecords) {
                SlaveRecords[slaveIndex] = null;
            }
        }

        private void clearCandidateSlaves() {
            CandidateSlaves = null;
        }

        /// <summary>
        /// Besides the slot counter, this adds to the character's money, raises the money-changed
        /// notification and then the harvest event.
        /// </summary>
        private void addHarvestedMoney(int slaveIndex, int money) {
            if (null == HarvestedMoneyFromSlaves) {
                HarvestedMoneyFromSlaves = new int[SlaveCore.Instance.SlaveConfig.MaxSlaveNum];
            }
            HarvestedMoneyFromSlaves[slaveIndex] += money;
            addMoney(money);
            TriggerMoneyChanged();

            // trigger event
            if (null != OnHarvestedMoneyFromSlavesChanged) {
                OnHarvestedMoneyFromSlavesChanged();
            }
        }

        /// <summary>
        /// The harvest event fires on a reset as well, so harvest displays drop the slot's amount.
        /// </summary>
        private void clearHarvestedMoney(int slaveIndex) {
            HarvestedMoneyFromSlaves[slaveIndex] = 0;

            // trigger event
            if (null != OnHarvestedMoneyFromSlavesChanged) {
                OnHarvestedMoneyFromSlavesChanged();
            }
        }

        /// <summary>
        /// check whether uid is one of your candidate slaves.
        /// </summary>
        /// <param name="slaveAttribute">a slave have the specified uid</param>
        private bool isMyCandidateSlave(string slaveUID, ref SlaveAttribute slaveAttribute) {
            // A null or empty UID, or no candidate list, returns false and leaves slaveAttribute
            // unchanged.
            if (string.IsNullOrEmpty(slaveUID) || null == CandidateSlaves) {
                return false;
            }
            foreach (var curSlave in CandidateSlaves) {
                if (null != curSlave && curSlave.UID.Equals(slaveUID)) {
                    slaveAttribute = curSlave;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only slot indices 0..CandidateSlaveNum-1 are checked. The flag is set true at the first
        /// free, unlocked slot.
        /// </summary>
        private void refreshCanCaptureSlaves() {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Slave")) {
                CanCaptureSlaves = false;
                return;
            }
            for (int i = 0; i < SlaveCore.Instance.SlaveConfig.CandidateSlaveNum; ++i) {
                if (CanCaptureSlave(i)) {
                    CanCaptureSlaves = true;
                    return;
                }
            }
            CanCaptureSlaves = false;
        }

        /// <summary>
        /// True when at least one owned slave still has output left. If nothing has been harvested
        /// yet, the array is null and each slave counts its full output as left.
        /// </summary>
        private void refreshCanHarvest() {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Slave")) {
                CanHarvest = false;
                return;
            }
            if (null == Slaves) {
                CanHarvest = false;
                return;
            }
            for (int i = 0; i < Slaves.Length; ++i) {
                if (null == Slaves[i]) {
                    continue;
                }
                // Example: a total output of 1000 with 1000 already harvested leaves moneyRest 0,
                // so this slave does not make CanHarvest true.
                int totalMoneyOutputFromSlave = Formulas.CalcTotalMoneyOutputFromSlave(Slaves[i].Level);
                int moneyRest = totalMoneyOutputFromSlave - (null == HarvestedMoneyFromSlaves ? 0 : HarvestedMoneyFromSlaves[i]);
                if (moneyRest > 0) {
                    CanHarvest = true;
                    return;
                }
            }
            CanHarvest = false;
        }
    }
}
