/*
 * Declares the stage contracts: a game stage initialises in steps (StartInit, then progress read
 * through GetInitProcess, then FinishInit) and reports InitOK. An in-game stage adds a
 * character-login event and its handler. An overlayable stage is also told when another in-game
 * stage is layered over it or taken away.
 */
using System;
using UnityEngine;
using SolriVio.RoundCombat;
using Object = UnityEngine.Object;

namespace SolriVio.Client.Olympus
{
    public interface IGameStage : IDisposable
    {
        bool InitOK { get; }

        void StartInit();

        void FinishInit();

        float GetInitProcess();

        GameObject Scene
        {
            get;
        }

        /// <summary>
        /// Stages are components on the stage manager's object; these are the component's own.
        /// </summary>
        bool enabled { get; set; }

        GameObject gameObject { get; }
    }

    public interface IInGameStage : IGameStage
    {
        event Action OnLoginCharacter;
        
        void HandleOnLoginCharacter();
    }

    public interface IOverlayableStage : IInGameStage
    {
        void OnOverlayStageAdded(IInGameStage stage);

        void OnOverlayStageRemoved();
    }

    /// <summary>
    /// Holds a Type together with its parameter array as two plain fields.
    /// </summary>
    internal struct CombatMessage
    {
        public Type type;
        public object[] para;
    }

    public enum ClientLoginErrorCode : int
    {
        //请求区服信息参数错误
        MissZoneId = 1001, 
    }
}
