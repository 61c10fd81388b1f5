/*
 * Feeds framed server messages straight into the client's CommandCore and checks how the client
 * world changes. Receive is the only entry point, and InitMessaging sets up both registries before
 * any frame arrives. Once CharacterUIDInfo names the current character, later messages that carry
 * that UID change it. A final test drives OperationCore: only one online operation is current at a
 * time, and only a reply of that operation's own type clears it.
 */
using System;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Message;
using Xunit;

namespace SolriVio.Tests
{
    public class ClientTests
    {
        static ClientTests()
        {
            // Runs once for the class, before any test.
            TestStart.Chat();
        }

        // Both message registries before the first frame.
        private static void InitMessaging()
        {
            MessageCore.Instance.Init();
            CommandCore.Instance.Init();
        }

        private static void Receive(byte[] built)
        {
            // The built message is given the same header the session would add and goes through
            // the client's normal command dispatch.
            CommandCore.Instance.ExecuteCommandFromMessage(TestMessages.Frame(built));
        }

        [Fact]
        public void CharacterInfoReachesItsExecutorAndSetsTheCharacter()
        {
            InitMessaging();
            // The UID comes first, so the CharacterInfo that follows applies to the character it
            // names.
            Receive(CharacterUIDInfo.Build("uid-client-1"));
            // Name and Money are read by Character itself, CurrentMission by a [PartialRefresh] piece.
            Receive(CharacterInfo.Build("Name", "Aria", "Money", 1500, "CurrentMission", 4));

            Client.Character character = GameWorld.Instance.CurrentCharacter;
            Assert.Equal("uid-client-1", character.UID);
            Assert.Equal("Aria", character.Name);
            Assert.Equal(1500, character.Money);
            Assert.Equal(4, character.CurrentMission);
        }

        [Fact]
        public void BroadcastTransformFromTheServerMovesTheNamedCharacter()
        {
            InitMessaging();
            // This UID is the same one the broadcast below carries, which is why the current
            // character moves.
            Receive(CharacterUIDInfo.Build("uid-client-2"));
            // The server relays a walk with the walker's UID after the seven floats.
            Receive(BroadcastTransform.Build("uid-client-2", 1f, 2f, 3f, 0f, 0f, 0f, 1f));

            Client.Character character = GameWorld.Instance.CurrentCharacter;
            Assert.Equal(1f, character.Position.X);
            Assert.Equal(3f, character.Position.Z);
        }

        [Fact]
        public void OneOnlineOperationRunsUntilTheReplyOfItsOwnTypeCompletesIt()
        {
            InitMessaging();
            bool titanVerified = false;
            // The handler records only that the event ran, not its verdict, so it is true even for
            // the false reply below.
            TitanCore.Instance.OnTitanCombatVerified += ok => titanVerified = true;
            OperationCore core = OperationCore.Instance;

            core.DoOnlineOperation(OperationType.VerifyTitanCombat, new byte[0]);
            // Started while Titan is pending; the null after Titan's reply shows nothing of this
            // call is left to run.
            core.DoOnlineOperation(OperationType.VerifyDragonCombat, new byte[0]);
            Assert.Equal(OperationType.VerifyTitanCombat, core.CurrentOnlineOperation.Type);

            // A reply for another operation leaves the pending one in place.
            Receive(DragonCombatVerifyResult.Build(true));
            Assert.Equal(OperationType.VerifyTitanCombat, core.CurrentOnlineOperation.Type);

            // The reply of the pending operation's own type completes it and leaves no current
            // operation.
            Receive(TitanCombatVerifyResult.Build(false));
            Assert.True(titanVerified);
            Assert.Null(core.CurrentOnlineOperation);

            core.DoOnlineOperation(OperationType.VerifyDragonCombat, new byte[0]);
            Assert.Equal(OperationType.VerifyDragonCombat, core.CurrentOnlineOperation.Type);
            // Completed so that no operation is left pending on the singleton.
            core.CompleteOnlineOperation(OperationType.VerifyDragonCombat);
        }
    }
}
