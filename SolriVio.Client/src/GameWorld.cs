/*
 * Game-world singleton derived from ClientCore; its static constructor stores a GameWorld in
 * ClientCore's shared field, so both Instance properties return it afterwards. It holds the
 * player's own Character and the other visible characters keyed by UID, creating and disposing
 * them as calls report them and raising events for listeners. It subscribes to NetworkCore's close
 * event to mark the player offline and drop all other characters.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;

namespace SolriVio.Client
{
    /// <summary>
    /// 游戏世界控制类
    /// </summary>
    public class GameWorld : ClientCore
    {
        /// <summary>
        /// 游戏世界内存在的最大玩家数量
        /// </summary>
        private int maxCharactersInCityTown;

        /// <summary>
        /// 人物登陆事件
        /// </summary>
        public event Action OnLoginCharacter;


        /// <summary>
        /// 客户端识别的主人公模型
        /// </summary>
        private Character currentCharacter;

        /// <summary>
        /// 客户端识别的玩家模型
        /// </summary>
        private Dictionary<string, SimpleCharacter> otherCharacters;

        /// <summary>
        /// 游戏世界实例
        /// </summary>
        public static GameWorld Instance
        {
            get
            {
                // The cast holds because the static constructor has put a GameWorld in the shared
                // field before any static member runs.
                return (GameWorld)instance;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        static GameWorld()
        {
            instance = new GameWorld();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private GameWorld()
            : base()
        {
            otherCharacters = new Dictionary<string, SimpleCharacter>();
            // Attached once, for the lifetime of the singleton.
            NetworkCore.Instance.OnNetworkClose += HandleOnNetworkClose;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            base.Init();
            CurrentCharacter = null;
            // Until Init runs the cap is 0 and CharacterAppear accepts no one.
            MaxCharactersInCityTown = ConfigCore.Instance.CommonConfig.MaxCharactersInCitytown;
        }

        /// <summary>
        /// 游戏世界内存在的最大玩家数量
        /// </summary>
        public int MaxCharactersInCityTown
        {
            get
            {
                return maxCharactersInCityTown;
            }
            set
            {
                maxCharactersInCityTown = value;
            }
        }

        /// <summary>
        /// 客户端识别的主人公模型
        /// </summary>
        public Character CurrentCharacter
        {
            get
            {
                return currentCharacter;
            }
            private set
            {
                // Listeners are notified only when the reference changes, including a change to
                // null.
                if (currentCharacter == value)
                {
                    return;
                }
                currentCharacter = value;
                if (OnCurrentCharacterSet != null)
                {
                    OnCurrentCharacterSet();
                }
            }
        }

        /// <summary>
        /// 人物角色信息被设置
        /// </summary>
        public event Action OnCurrentCharacterSet;

        /// <summary>
        /// 更新角色信息
        /// </summary>
        public void CharacterUIDInfo(string UID)
        {
            // A different UID disposes and clears the old character before a new one is created;
            // the same UID keeps the object. Switching therefore raises OnCurrentCharacterSet
            // twice, for null and then for the new one.
            if (CurrentCharacter != null && CurrentCharacter.UID != UID)
            {
                CurrentCharacter.Dispose();
                CurrentCharacter = null;
            }
            if (CurrentCharacter == null)
            {
                Character cha = new Character(UID);
                CurrentCharacter = cha;
            }
        }

        /// <summary>
        /// 更新角色信息
        /// </summary>
        public void CharacterInfo(Dictionary<string, object> fields)
        {
            // Needs CharacterUIDInfo to have set CurrentCharacter first.
            CurrentCharacter.RefreshCharacter(fields);
        }

        /// <summary>
        /// 角色链接成功
        /// </summary>
        public void CharacterLoginSuccess()
        {
            // Same precondition; the character is marked online before listeners run.
            CurrentCharacter.Online = true;
            if (OnLoginCharacter != null)
            {
                OnLoginCharacter();
            }
        }

        /// <summary>
        /// 获取其它角色
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public SimpleCharacter GetOtherCharacter(string uid)
        {
            if (!otherCharacters.ContainsKey(uid))
            {
                return null;
            }
            return otherCharacters[uid];
        }

        /// <summary>
        /// 其他玩家出现事件
        /// </summary>
        public event Action<string> OnOtherCharacterAppear;

        /// <summary>
        /// 其他玩家消失事件
        /// </summary>
        public event Action<string> OnOtherCharacterDisappear;

        /// <summary>
        /// 其它角色出现
        /// </summary>
        public void CharacterAppear(string uid, string name, uint surface, uint honorLv, float posX, float posY, float posZ, float rotX, float rotY, float rotZ, float rotW)
        {
            // Appearances beyond the cap are ignored: with a cap of 20, the twentieth is added at
            // Count 19 and the next is dropped. Dictionary.Add throws for a UID already present.
            if (otherCharacters.Count >= MaxCharactersInCityTown)
            {
                return;
            }
            SimpleCharacter newCha = new SimpleCharacter(uid, name, surface, honorLv, posX, posY, posZ, rotX, rotY, rotZ, rotW);
            otherCharacters.Add(uid, newCha);
            // Raised after the character is stored, so handlers can fetch it with
            // GetOtherCharacter.
            if (OnOtherCharacterAppear != null)
            {
                OnOtherCharacterAppear(uid);
            }
        }

        /// <summary>
        /// 其他角色消失
        /// </summary>
        /// <param name="uid"></param>
        public void CharacterDisappear(string uid)
        {
            SimpleCharacter cha = GetOtherCharacter(uid);
            if (cha == null)
            {
                return;
            }

            // Raised before removal so handlers can still look the character up.
            if (OnOtherCharacterDisappear != null)
            {
                OnOtherCharacterDisappear(uid);
            }
            otherCharacters.Remove(uid);
            cha.Dispose();
            cha = null;
        }

        private void HandleOnNetworkClose(object sender, bool byRemote)
        {
            if (CurrentCharacter != null)
            {
                CurrentCharacter.Online = false;
            }
            // Other characters are disposed without raising OnOtherCharacterDisappear; the current
            // character is kept but marked offline.
            foreach (SimpleCharacter cha in otherCharacters.Values)
            {
                cha.Dispose();
            }
            otherCharacters.Clear();
        }
    }   
}
