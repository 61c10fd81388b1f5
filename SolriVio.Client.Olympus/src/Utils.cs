/*
 * Static helpers for the client's GUI and scenes. They map map names, combat actors, reward types,
 * attributes and skills to sprite names, lightmap names and display strings, many of them NGUI
 * color-tagged text built from the config cores (MonsterCore, SkillCore, MissionCore and others).
 * The highlight functions move an object onto the "Highlight" layer and draw it with an extra
 * camera parented under Camera.main; two static dictionaries track which objects each such camera
 * serves, and the camera is destroyed once its last object is released. A pair of AES helpers
 * turns a string into Base64 cipher text and back with a fixed static key and IV.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SolriVio.Base;
using SolriVio.Client;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using SolriVio.RoundCombat.Config;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Stateless apart from the static highlight bookkeeping, the color table and the AES key
    /// material; every member is static, so every caller shares that state.
    /// </summary>
    public class Utils
    {

        #region Constants
        /// <summary>
        /// Key strings for remembering the last login account, password and server.
        /// </summary>
        public static string PREFS_KEY_LOGIN_ACCOUNT = "lastLoginAccount";
        public static string PREFS_KEY_LOGIN_PASSWORD = "lastLoginPassword";
        public static string PREFS_KEY_LOGIN_SERVER = "lastLoginServer";
        #endregion

        #region Member Variables
        /// <summary>
        /// Each highlight camera mapped to the objects it draws; kept in step with
        /// highlightedObjectToCamera by cacheHighlightedObject and
        /// removeHighlightedObjectFromCamera.
        /// </summary>
        static Dictionary<Camera, List<GameObject>> cameraToHighlightedObject = new Dictionary<Camera, List<GameObject>>();
        /// <summary>
        /// Reverse map from a highlighted object to its camera, so CancelHighlight can find the
        /// camera from the object alone.
        /// </summary>
        static Dictionary<GameObject, Camera> highlightedObjectToCamera = new Dictionary<GameObject, Camera>();
        static Dictionary<string, int> ld;

        /// <summary>
        /// Looked up by layer name on every access rather than cached.
        /// </summary>
        public static int HighlightLayer { get { return LayerMask.NameToLayer("Highlight"); } }

        #endregion

        #region Functions
        /// <summary>
        /// Builds the lightmap name a scene loads. "LoginCharacter" gets none; "Login" uses the
        /// city lightmap; a scene tagged "GridScene" shares one lightmap per map type; any other
        /// map uses its own name. The "Far-0" suffix is appended in every non-empty case, e.g.
        /// "Expedition02" on a grid scene gives "Forest_BaseFar-0".
        /// </summary>
        public static string GetLightmapName(GameObject scene, string mapName)
        {
            if (mapName.Equals("LoginCharacter"))
            {
                return string.Empty;
            }

            string lightmapName; 
            if (mapName.Equals("Login"))
            {
                lightmapName = "CityTown01";
            }
            else if (scene.CompareTag("GridScene"))
            {
                // Grid maps are grouped by GetMapType, so an unknown expedition number gives
                // "_BaseFar-0".
                lightmapName = string.Format("{0}_Base", GetMapType(mapName));
            }
            else
            {
                lightmapName = mapName;
            }

            return string.Format("{0}Far-0", lightmapName);
        }

        /// <summary>
        /// Login and character screens count as the city. "Expedition" maps are chosen by the exact
        /// text after the prefix: "01" to "05" map to a region, and anything else, such as "06" or
        /// "2", gives an empty string. Every other name goes to Base.Utils.RemoveSuffixNumbers.
        /// </summary>
        public static string GetMapType(string mapName)
        {
            if (mapName == "CreateCharacter" || mapName == "LoginCharacter" || mapName == "Login")
            {
                return "CityTown";
            }

            string prefix = "Expedition";
            if (mapName.StartsWith(prefix))
            {
                // The remainder after the prefix, e.g. "Expedition03" gives "03".
                string divisionType = mapName.Substring(0 + prefix.Length, mapName.Length - prefix.Length);
                switch (divisionType)
                {
                    case "01":
                        return "DesertRemains";
                    case "02":
                        return "Forest";
                    case "03":
                        return "MineCave";
                    case "04":
                        return "Snowland";
                    case "05":
                        return "EvilDepths";
                    default:
                        return string.Empty;
                }
            }

            return Base.Utils.RemoveSuffixNumbers(mapName);
        }

        /// <summary>
        /// Returns the first listed name that occurs in the cell name, using a case-sensitive
        /// substring test, or empty if none does. List order matters: "GoddessPalace" comes before
        /// "Palace", so a cell named "GoddessPalace2" gets "GoddessPalace" and not the shorter
        /// "Palace" that it also contains.
        /// </summary>
        public static string GetTitanBattlefieldName(string gridCellName)
        {
            List<string> battlefieldNames = new List<string>() {
                "DesertRemains",
                "EvilDepths",
                "Forest",
                "GoddessPalace",
                "MineCave",
                "Palace",
                "ShipDeck",
                "Snowland"
            };

            foreach (string name in battlefieldNames)
            {
                if (gridCellName.Contains(name))
                {
                    return name;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The actor's Surface value is decoded by Character helpers into a role, a monster model
        /// index or a goddess ID, depending on the combatant type. Pets and monsters share the
        /// monster icon path. Any other type returns an empty string.
        /// </summary>
        public static string GetCombatActorPortraitName(CombatActor actor)
        {
            string portraitName = string.Empty;
            switch (actor.CombatantType)
            {
                case CombatantType.Character:
                    Base.RoleType role = Character.GetRoleBySurface(actor.Surface);
                    portraitName = GetCharacterPortraitName(role);
                    break;

                case CombatantType.Pet:
                case CombatantType.Monster:
                    int modelIndex = Character.GetModelIndexBySurface(actor.Surface);
                    int monsterID = MonsterCore.Instance.GetMonsterIDByIndex(modelIndex);
                    portraitName = GetMonsterPortraitName(monsterID);
                    break;

                case CombatantType.Goddess:
                    int goddessID = Character.GetGoddessIDBySurface(actor.Surface);
                    portraitName = GetGoddessPortraitName(goddessID);
                    break;

                default:
                    break;
            }

            return portraitName;
        }


        /// <summary>
        /// Character portraits are keyed by the role enum's name; monster, goddess and NPC icons
        /// are keyed by their model names from the config cores.
        /// </summary>
        public static string GetCharacterPortraitName(RoleType role)
        {
            return string.Format("Portrait_{0}", role.ToString());
        }

        public static string GetMonsterPortraitName(int petID)
        {
            return string.Format("Icon_{0}", MonsterCore.Instance.GetMonsterModelByID(petID));
        }

        public static string GetGoddessPortraitName(int goddessID)
        {
            return string.Format("Icon_{0}", GoddessCore.Instance.GetGoddessModelName(goddessID));
        }

        public static string GetNpcPortraitName(int npcID)
        {
            return string.Format("Icon_{0}", NpcCore.Instance.GetNpcModelByID(npcID));
        }


        /// <summary>
        /// Any mode not listed here falls back to the melee sprite.
        /// </summary>
        public static string GetFightingModeSpriteName(FightingMode fightingMode)
        {
            switch (fightingMode)
            {
                case FightingMode.MeleeAttack:
                    return "FightingMode_MeleeAttack";
                case FightingMode.RangedAttack:
                    return "FightingMode_RangedAttack";
                case FightingMode.SpellAttack:
                    return "FightingMode_SpellAttack";
                case FightingMode.Tank:
                    return "FightingMode_Tank";
                case FightingMode.Cure:
                    return "FightingMode_Cure";
                case FightingMode.Speed:
                    return "FightingMode_Speed";
                default:
                    return "FightingMode_MeleeAttack";
            }
        }

        /// <summary>
        /// Moves go onto the highlight layer and makes sure a child camera named "HighlightCamera"
        /// under Camera.main draws it. Null objects, and objects already on that layer, are
        /// ignored, so calling this twice is harmless. If the camera already exists it is reused
        /// and only the bookkeeping is updated. Needs Camera.main to exist.
        /// </summary>
        public static void HighlightWithAdditionalCamera(GameObject go)
        {
            if (go == null || go.layer == HighlightLayer)
            {
                return;
            }

            // The layer is set before the camera is found or made, so the object is on the only
            // layer the highlight camera culls to.
            CommonUtils.SetLayer(go, HighlightLayer);

            Camera mainCamera = Camera.main;
            Camera highlightCamera = null;
            Transform tResult = mainCamera.transform.Find("HighlightCamera");
            if (tResult != null)
            {
                highlightCamera = tResult.gameObject.GetComponent<Camera>();
                OlympusDebug.Assert(highlightCamera != null);

                cacheHighlightedObject(go, highlightCamera);
                return;
            }

            tResult = new GameObject("HighlightCamera").transform;
            tResult.parent = mainCamera.gameObject.transform;
            // With an identity local transform the child camera sits exactly on the main camera.
            CommonUtils.SetTransformToIdentity(tResult);
            highlightCamera = tResult.gameObject.AddComponent<Camera>();

            // Copying the main camera's projection makes the highlighted object line up on screen
            // with where the main camera would have drawn it.
            highlightCamera.backgroundColor = mainCamera.backgroundColor;
            highlightCamera.fieldOfView = mainCamera.fieldOfView;
            highlightCamera.nearClipPlane = mainCamera.nearClipPlane;
            highlightCamera.farClipPlane = mainCamera.farClipPlane;
            highlightCamera.projectionMatrix = mainCamera.projectionMatrix;

            //优先于UI摄像机
            float uiDepth = GUIResource.GetGUIRootCamera().depth;
            highlightCamera.depth = uiDepth + 1;
            highlightCamera.clearFlags = CameraClearFlags.Depth | CameraClearFlags.Color;
            // The camera draws nothing except objects on the highlight layer.
            highlightCamera.cullingMask = 1 << HighlightLayer;
            highlightCamera.enabled = true;

            // Without this the object would also be drawn by the main camera underneath the UI,
            // giving a second copy.
            mainCamera.cullingMask &= ~(1 << (HighlightLayer & 0x1f)); //去掉mainCamera Highlight Layer

            //用于响应highlight object 单击事件
            UICamera uiCamera = highlightCamera.gameObject.AddComponent<UICamera>();
            uiCamera.eventReceiverMask = 1 << HighlightLayer;           //设置事件接收遮罩掩膜，仅响应其左掩膜值的相应游戏物件的单击事件
            // Clicks on highlighted objects go through this UICamera, because the GUI camera draws
            // below it.
            uiCamera.allowMultiTouch = false;

            cacheHighlightedObject(go, highlightCamera);
        }

        /// <summary>
        /// Only acts on objects still on the highlight layer. It puts go back on the layer the
        /// caller passes, then releases it from its camera. Releasing the last object destroys the
        /// camera.
        /// </summary>
        public static void CancelHighlight(GameObject go, int originalLayer)
        {
            if (go == null || go.layer != HighlightLayer)
            {
                return;
            }

            CommonUtils.SetLayer(go, originalLayer);
            removeHighlightedObject(go);
        }

        /// <summary>
        /// Releases go from its camera but leaves it on the highlight layer; the caller must move
        /// it to another layer.
        /// </summary>
        public static void CancelHighlight(GameObject go)
        {
            if (go == null || go.layer != HighlightLayer)
            {
                return;
            }

            removeHighlightedObject(go);
        }

        /// <summary>
        /// Turns trans1 about the vertical axis so it faces trans2 and ignores any height
        /// difference. Returns without change when both sit at the same point, since LookRotation
        /// needs a non-zero direction.
        /// </summary>
        public static void HorzLookat(Transform trans1, Transform trans2)
        {
            Vector3 a = trans2.position - trans1.position;
            if (a == Vector3.zero)
            {
                return;
            }

            Vector3 horzDir = new Vector3(a.x, 0.0f, a.z);
            trans1.rotation = Quaternion.LookRotation(horzDir);
        }

        /// <summary>
        /// Amounts above 100000 are shown in units of ten thousand with the 万 suffix, truncated:
        /// 123456 gives "12万", and 100000 itself stays "100000". The integer division already
        /// truncates, so Floor does not change the result.
        /// </summary>
        public static string FormatMoneyStr(int money)
        {
            if (money > 100000)
            {
                return ((int)Mathf.Floor(money / 10000)).ToString() + "万";
            }

            return money.ToString();
        }

        /// <summary>
        /// Encrypts the UTF-8 text with .NET's default Aes mode and padding (CBC, PKCS7) and
        /// returns the cipher bytes as Base64; AesDecryptStringFromBytes reverses it. A null or
        /// empty plainText throws ArgumentNullException.
        /// </summary>
        public static string AesEncryptStringToBytes(string plainText)
        {
            if (plainText == null || plainText.Length <= 0)
            {
                throw new ArgumentNullException("plainText");
            }
            if (AesKey == null || AesKey.Length <= 0)
            {
                throw new ArgumentNullException("Key");
            }
            if (AesIV == null || AesIV.Length <= 0)
            {
                throw new ArgumentNullException("Key");
            }

            byte[] data;
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = AesKey;
                aesAlg.IV = AesIV;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
             
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    { 
                        // Disposing the StreamWriter flushes it and closes the CryptoStream, which
                        // writes the final padded block. The MemoryStream is read after that for
                        // this reason; reading it inside the writer's block would miss the last
                        // block. ToArray still works once the MemoryStream is closed.
                        using(StreamWriter streamWriter = new StreamWriter(cryptoStream)) 
                        {
                            streamWriter.Write(plainText);
                        }
                        data = memoryStream.ToArray();
                    }
                }
            }

            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Decodes the Base64 input and then decrypts it with the same key and IV. Malformed Base64
        /// throws FormatException, and an empty string decodes to no bytes, which throws
        /// ArgumentNullException. Cipher text made with another key fails the padding check and
        /// throws CryptographicException.
        /// </summary>
        public static string AesDecryptStringFromBytes(string cipherString)
        {
            byte[] cipherText = Convert.FromBase64String(cipherString);
            if (cipherText == null || cipherText.Length <= 0)
            {
                throw new ArgumentNullException("cipherText");
            }
            if (AesKey == null || AesKey.Length <= 0)
            {
                throw new ArgumentNullException("Key");
            }
            if (AesIV == null || AesIV.Length <= 0)
            {
                throw new ArgumentNullException("Key");
            }

            string plaintext = null;
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = AesKey;
                aesAlg.IV = AesIV;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream memoryStream = new MemoryStream(cipherText))
                {
                    using(CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read)) 
                    {
                        using (StreamReader streamReader = new StreamReader(cryptoStream))
                        {
                            plaintext = streamReader.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }
        #endregion



        /// <summary>
        /// For Pet and Goddess rewards, value is an ID: the icon and the short text come from the
        /// monster or goddess config. For every other type, value is an amount shown as a number
        /// next to a "Reward_{type}" icon. The full text wraps the short text in a unit format for
        /// five types, e.g. Money 500 gives icon "Reward_Money", ShortDesc "500" and FullDesc
        /// "金钱500".
        /// </summary>
        public static BonusDisplayInfo GetBonusDisplayInfo(RewardType rewardType, int value)
        {
            string iconName = string.Empty;
            string shortDesc = string.Empty;
            switch (rewardType)
            {
                case RewardType.Pet:
                    iconName = GetMonsterPortraitName(value);
                    shortDesc = MonsterCore.Instance.GetMonsterNameByID(value);
                    break;

                case RewardType.Goddess:
                    iconName = GetGoddessPortraitName(value);
                    shortDesc = GoddessCore.Instance.GetGoddessName(value);
                    break;

                default:
                    iconName = string.Format("Reward_{0}", rewardType.ToString());
                    shortDesc = value.ToString();
                    break;
            }

            string descFormat = string.Empty;
            switch (rewardType)
            {
                case RewardType.Exp:
                    descFormat = "经验{0}点";
                    break;

                case RewardType.Money:
                    descFormat = "金钱{0}";
                    break;

                case RewardType.Potential:
                    descFormat = "星石{0}个";
                    break;

                case RewardType.BlueSoul:
                    descFormat = "魂力{0}点";
                    break;

                case RewardType.Gem:
                    descFormat = "钻石{0}点";
                    break;

                default:
                    break;
            }

            // BonusDisplayInfo is a struct here, so all of its fields must be set before the local
            // can be returned.
            BonusDisplayInfo info;
            info.IconName = iconName;
            info.ShortDesc = shortDesc;
            // Types without a unit format, including Pet and Goddess, use the short text
            // unchanged.
            info.FullDesc = (descFormat.Length == 0) ? shortDesc : string.Format(descFormat, shortDesc);

            return info;
        }

        /// <summary>
        /// Ranks not listed return an empty sprite name.
        /// </summary>
        public static string GetMissionRankDisPlayInfo(MissionRankType rankType)
        {
            string missionRankSpriteName = string.Empty;
            switch (rankType)
            {
                case MissionRankType.RankC:
                    missionRankSpriteName = "MissionInfo_C";
                    break;

                case MissionRankType.RankB:
                    missionRankSpriteName = "MissionInfo_B";
                    break;

                case MissionRankType.RankA:
                    missionRankSpriteName = "MissionInfo_A";
                    break;

                case MissionRankType.RankS:
                    missionRankSpriteName = "MissionInfo_S";
                    break;

                default:
                    break;
            }

            return missionRankSpriteName;
        }

        /// <summary>
        /// Valid levels run from 1 to the table length. Each level reads its own table entry: a
        /// zero entry gives no suffix, and any other entry gives "+n". For example, level 6 reads 2
        /// and gives "+2", and level 4 reads 0 and gives "".
        /// </summary>
        public static string GetHallowPowerRankLevelAlias(int hallowPowerLv)
        {
            if (hallowPowerLv < 1 || hallowPowerLv > hpl2ColorIndexRegulation.Length)
            {
                return string.Empty;
            }

            int plusValue = hpl2ColorIndexRegulation[hallowPowerLv - 1];
            if (plusValue == 0)
            {
                return string.Empty;
            }

            return string.Format("+{0}", plusValue);
        }

        //每十级共用一种颜色
        public static int GetColorIndexByHonorLv(int honorLv)
        {
            // Levels 1 to 10 give index 1, 11 to 20 give 2, and 25 gives 3. Levels outside 1 to
            // MaxHonorLevel log a warning and return 1.
            int colorIndex = 1;  //默认为白色
            if (honorLv < 1 || honorLv > HonorCore.Instance.MaxHonorLevel)
            {
                OlympusDebug.LogWarning("HonorColorDisplay", string.Format("honorLv {0} is out of range", honorLv));
                return colorIndex;
            }

            colorIndex = (honorLv - 1) / 10 + 1;

            return colorIndex;
        }

        /// <summary>
        /// The color index is the number of zero entries in the table from level 1 up to and
        /// including this level. In the table as set below, each zero starts a new color and the
        /// entries after it are the "+n" steps that GetHallowPowerRankLevelAlias shows. Level 3
        /// counts two zeros, so it is color 2 shown as "+1"; level 7 counts four.
        /// </summary>
        public static int GetColorIndexByHallowPower(int hallowPowerLv)
        {
            int colorIndex = 1;  //默认为白色
            if (hallowPowerLv < 1 || hallowPowerLv > hpl2ColorIndexRegulation.Length)
            {
                OlympusDebug.LogWarning("HallowPower", string.Format("hallowPower {0} is out of range", hallowPowerLv));
                return colorIndex;
            }

            int countOfZero = 0;
            for (int i = 1; i <= hallowPowerLv; ++i)
            {
                if (hpl2ColorIndexRegulation[i - 1] == 0)
                {
                    ++countOfZero;
                }
            }

            // Only reachable if the table's first entry is not zero, because level 1 then counts
            // no zeros.
            if (countOfZero == 0)
            {
                OlympusDebug.LogWarning("HallowPower", string.Format("colorIndex can't be equal to 0"));
                return colorIndex;
            }

            colorIndex = countOfZero;
            return colorIndex;
        }

        public static int GetNormalLabelColorIndex()
        {
            return 9;
        }

        /// <summary>
        /// NGUI color tags color the name white, the boss mark magenta and the description yellow.
        /// The leading spaces indent the first two lines. The boss mark appears only for bosses.
        /// The overload below builds the same text from separate values, so the two formats have to
        /// change together.
        /// </summary>
        public static string GenerateMonsterTooltipDesc(Monster monster)
        {
            string strBosss = (monster.IsBoss) ? string.Format("{0}BOSS{1}", "【", "】") : string.Empty;
            string des = MonsterCore.Instance.GetMonsterBriefDescriptionByID(monster.ID);
            return string.Format("                [FFFFFF]【{0}】\n                  LV:{1}    [FF00FF]{2}\n\n\n[FFFF00]{3}", monster.Name, monster.Level, strBosss, des);
        }

        public static string GenerateMonsterTooltipDesc(int monsterID, string name, int level, bool isBoss)
        {
            string strBosss = (isBoss) ? string.Format("{0}BOSS{1}", "【", "】") : string.Empty;
            string des = MonsterCore.Instance.GetMonsterBriefDescriptionByID(monsterID);
            return string.Format("                [FFFFFF]【{0}】\n                  LV:{1}    [FF00FF]{2}\n\n\n[FFFF00]{3}", name, level, strBosss, des);
        }

        /// <summary>
        /// Writes both the text alias and the word sprite for the attribute into the given widgets.
        /// </summary>
        public static void RedrawAttrName(AttributeType attributeType, UILabel labelAttr, UISprite spriteAttr)
        {
            string atrrAlias = GetAttributeTypeAlias(attributeType);
            string attrSpriteName = GetAttributeTypeSpriteName(attributeType);

            labelAttr.text = atrrAlias;
            spriteAttr.spriteName = attrSpriteName;
        }

        /// <summary>
        /// MagicAttack, and any type not listed, falls through to the magic attack text.
        /// GetAttributeTypeSpriteName uses the same cases, so a new attribute needs a case in both.
        /// </summary>
        public static string GetAttributeTypeAlias(AttributeType attributeType)
        {
            string alias = string.Empty;
            switch (attributeType)
            {
                case AttributeType.Attack:
                    alias = "物攻";
                    break;

                case AttributeType.Defence:
                    alias = "物防";
                    break;

                case AttributeType.Hp:
                    alias = "生命";
                    break;

                case AttributeType.MagicDefence:
                    alias = "魔防";
                    break;

                case AttributeType.HitBack:
                    alias = "反击";
                    break;

                case AttributeType.CriticalHit:
                    alias = "暴击";
                    break;

                case AttributeType.Dodge:
                    alias = "闪避";
                    break;

                case AttributeType.Block:
                    alias = "格挡";
                    break;

                case AttributeType.MagicAttack:
                default:
                    alias = "魔攻";
                    break;
            }

            return alias;
        }

        public static string GetAttributeTypeSpriteName(AttributeType attributeType)
        {
            string spriteName = string.Empty;
            switch (attributeType)
            {
                case AttributeType.Attack:
                    spriteName = "Word_Atk";
                    break;

                case AttributeType.Defence:
                    spriteName = "Word_Def";
                    break;

                case AttributeType.Hp:
                    spriteName = "Word_HP";
                    break;

                case AttributeType.MagicDefence:
                    spriteName = "Word_MagicDef";
                    break;

                case AttributeType.HitBack:
                    spriteName = "Word_HitBack";
                    break;

                case AttributeType.CriticalHit:
                    spriteName = "Word_Crit";
                    break;

                case AttributeType.Dodge:
                    spriteName = "Word_Dodge";
                    break;

                case AttributeType.Block:
                    spriteName = "Word_Block";
                    break;

                case AttributeType.MagicAttack:
                default:
                    spriteName = "Word_MagicAtk";
                    break;
            }

            return spriteName;
        }

        /// <summary>
        /// Only PhysicalAttack maps to the physical attack text; every other attack type reads as
        /// magic attack.
        /// </summary>
        public static string GetAttackTypeAlias(AttackType attackType)
        {
            AttributeType attrType = GetAttackAttributeType(attackType);
            return GetAttributeTypeAlias(attrType);
        }

        public static AttributeType GetAttackAttributeTypeByFightingMode(FightingMode fightingMode)
        {
            AttackType attackType = Formulas.CalcAttackTypeByFightingMode(fightingMode);
            return GetAttackAttributeType(attackType);
        }

        public static AttributeType GetAttackAttributeType(AttackType attackType)
        {
            if (attackType == AttackType.PhysicalAttack)
            {
                return AttributeType.Attack;
            }

            return AttributeType.MagicAttack;
        }

        /// <summary>
        /// Takes a skill's target range: 1 is single-target, and every other value, including 0,
        /// reads as a group skill.
        /// </summary>
        public static string GetRangeAliasBySkillID(int range)
        {
            string alias = string.Empty;

            switch (range)
            {
                case 1:
                    alias = "单体";
                    break;
                default:
                    alias = "群体";
                    break;
            }

            return alias;
        }

        /// <summary>
        /// The header holds name, level and rage cost. A cost above zero adds a cost line,
        /// otherwise just a newline, so the detail text always starts on its own line. The detail
        /// uses GetTooltipSkillDetailDesc, which leaves out the cost so it is not shown twice.
        /// </summary>
        public static string GenerateSkillTooltipDesc(int skillID, int skillLevel, AttackType attackType, int attack)
        {
            string tooltipContent = string.Empty;

            string skillName = GetSkillName(skillID);
            string detailDesc = GetTooltipSkillDetailDesc(skillID, skillLevel, attackType, attack);
            int rage = SkillCore.Instance.GetSkillCostRage(skillID);
            string strRage = (rage > 0) ? string.Format("怒气消耗: {0}\n", rage) : "\n";
            tooltipContent += string.Format("[6699FF]※{0}※ Lv.{1}[-]    {2}\n[5A5AD7]{3}[-]", skillName, skillLevel, strRage, detailDesc);

            return tooltipContent;
        }

        public static string GetSkillName(int skillID)
        {
            string skillName = string.Empty;
            skillName = SkillCore.Instance.GetSkillNameByID(skillID);

            return skillName;
        }

        /// <summary>
        /// Built in three parts: the type and description from GetTooltipSkillDesc, a damage line
        /// (left out for Unique skills), and the config's value description for this level. The
        /// only difference from GetSkillDetailDesc is that the first part has no rage cost line.
        /// </summary>
        public static string GetTooltipSkillDetailDesc(int skillID, int skillLevel, AttackType attackType, int attack)
        {
            string descPart1 = GetTooltipSkillDesc(skillID, skillLevel, attackType);
            string descPart2;
            Skill skill = SkillCore.Instance.GetSkillConfig(skillID);
            if (skill.Type == SkillType.Unique)
            {
                descPart2 = descPart1;
            }
            else
            {
                string damageDesc = GetSkillDamageDesc(skillID, skillLevel, attackType, attack);

                descPart2 = string.Format("{0}\n{1}", descPart1, damageDesc);
            }
            string descPart3 = SkillCore.Instance.GetSkillValueDescriptionByID(skillID, skillLevel);
            descPart2 = string.Format("{0}\n{1}", descPart2, descPart3);

            return descPart2;
        }

        public static string GetSkillDetailDesc(int skillID, int skillLevel, AttackType attackType, int attack)
        {
            string descPart1 = GetSkillDesc(skillID, skillLevel, attackType);
            string descPart2;
            Skill skill = SkillCore.Instance.GetSkillConfig(skillID);
            if (skill.Type == SkillType.Unique)
            {
                descPart2 = descPart1;
            }
            else
            {
                string damageDesc = GetSkillDamageDesc(skillID, skillLevel, attackType, attack);

                descPart2 = string.Format("{0}\n{1}", descPart1, damageDesc);
            }
            string descPart3 = SkillCore.Instance.GetSkillValueDescriptionByID(skillID, skillLevel);
            descPart2 = string.Format("{0}\n{1}", descPart2, descPart3);

            return descPart2;
        }

        /// <summary>
        /// Unique skills show only their description. Other skills get a bracketed tag, either the
        /// passive label or range plus attack type, such as 【单体物攻】, in front of the description.
        /// </summary>
        public static string GetTooltipSkillDesc(int skillID, int skillLevel, AttackType attackType)
        {
            string tooltipContent = string.Empty;

            string curSkillDesc = SkillCore.Instance.GetSkillDescriptionByID(skillID, skillLevel);
            Skill curSkill = SkillCore.Instance.GetSkillConfig(skillID);

            if (curSkill.Type == SkillType.Unique)
            {
                return curSkillDesc;
            }

            tooltipContent += "【";
            if (curSkill.Type == SkillType.Passive)
            {
                tooltipContent += "被动技能";
            }
            else
            {
                int range = SkillCore.Instance.GetSkillRange(skillID);
                tooltipContent += GetRangeAliasBySkillID(range);
                tooltipContent += GetAttackTypeAlias(attackType);
            }
            tooltipContent += "】";

            tooltipContent += curSkillDesc;

            return tooltipContent;
        }

        /// <summary>
        /// Same as GetTooltipSkillDesc, but a rage cost line (or an empty line) sits between the
        /// tag and the description.
        /// </summary>
        public static string GetSkillDesc(int skillID, int skillLevel, AttackType attackType)
        {
            string tooltipContent = string.Empty;

            string curSkillDesc = SkillCore.Instance.GetSkillDescriptionByID(skillID, skillLevel);
            Skill curSkill = SkillCore.Instance.GetSkillConfig(skillID);

            if (curSkill.Type == SkillType.Unique)
            {
                return curSkillDesc;
            }

            int rage = SkillCore.Instance.GetSkillCostRage(skillID);

            tooltipContent += "【";
            if (curSkill.Type == SkillType.Passive)
            {
                tooltipContent += "被动技能";
            }
            else
            {
                int range = SkillCore.Instance.GetSkillRange(skillID);
                tooltipContent += GetRangeAliasBySkillID(range);
                tooltipContent += GetAttackTypeAlias(attackType);
            }
            tooltipContent += "】";
            tooltipContent += (rage > 0) ? string.Format("怒气消耗: {0}\n", rage) : "\n";

            tooltipContent += curSkillDesc;

            return tooltipContent;
        }

        /// <summary>
        /// The level is first corrected from the skill's required quality level. Passives report
        /// their flat EffectValue and the stat it raises. Cure skills report attack times strength
        /// percent plus the CureValue, passed through CalcFinalDamage with the skill's range. Other
        /// skills report only what this level adds over level 0, and an empty string when that is
        /// not positive.
        /// </summary>
        public static string GetSkillDamageDesc(int skillId, int fixedSkillLevel, AttackType attackType, int attack = 0)
        {
            string desc = string.Empty;

            fixedSkillLevel = Formulas.CalcFixSkillLevel(SkillCore.Instance.GetSkillConfig(skillId).RequiredQualityLevel, fixedSkillLevel);

            SkillType curSkillType = SkillCore.Instance.GetSkillType(skillId);
            if (curSkillType == SkillType.Passive)
            {
                string attrType = SkillCore.Instance.GetPassiveAttrType(skillId);
                int attrValue = SkillCore.Instance.GetSkillAddtion(skillId, fixedSkillLevel, "EffectValue");
                // An attribute code that GetPassiveAttr does not know gives an empty name, so the
                // text ends at the number.
                string attrName = GetPassiveAttr(attrType, attackType);
                desc = string.Format("增加 {0}", attrValue) + attrName;
            }
            else if (SkillCore.Instance.IsCureSkillType(skillId))
            {
                int strenghtValue = SkillCore.Instance.GetSkillStrengthAddtion(skillId, fixedSkillLevel);
                // Example: attack 1000 and strength 30 give 300; adding a CureValue of 50 gives
                // 350, which CalcFinalDamage then adjusts for range. The product attack * strength
                // is computed in int before the division.
                int cureValue = Formulas.CalcFinalDamage((int)(attack * strenghtValue / 100.0f) + SkillCore.Instance.GetSkillAddtion(skillId, fixedSkillLevel, "CureValue"), SkillCore.Instance.GetSkillConfig(skillId).Range);
                desc = string.Format("治疗强度 {0}", cureValue);
            }
            else
            {
                // Only the gain over level 0 is counted. For example, strengths of 130 and 100
                // give exStrength 30; with attack 1000 that adds 300, plus exFixedDamage, before
                // CalcFinalDamage.
                int exStrength = SkillCore.Instance.GetSkillStrengthAddtion(skillId, fixedSkillLevel) - SkillCore.Instance.GetSkillStrengthAddtion(skillId, 0);
                int exFixedDamage = SkillCore.Instance.GetSkillFixedDamageAddtion(skillId, fixedSkillLevel) - SkillCore.Instance.GetSkillFixedDamageAddtion(skillId, 0);
                int exDamage = Formulas.CalcFinalDamage((int)(attack * exStrength / 100.0f) + exFixedDamage, SkillCore.Instance.GetSkillConfig(skillId).Range);

                if (exDamage > 0)
                {
                    if (attackType == AttackType.PhysicalAttack)
                    {
                        desc = string.Format("物理伤害增加 {0}", exDamage);
                    }
                    else
                    {
                        desc = string.Format("魔法伤害增加 {0}", exDamage);
                    }
                }
            }

            return desc;
        }

        /// <summary>
        /// Characters take the mode of their role, pets and monsters the mode of their monster
        /// config, and goddesses always spell attack. Any other type keeps the melee default.
        /// </summary>
        public static FightingMode GetCombatActorFightingMode(CombatActor actor)
        {
            FightingMode fightingMode = FightingMode.MeleeAttack;
            if (actor.CombatantType == CombatantType.Character)
            {
                Base.RoleType role = Character.GetRoleBySurface(actor.Surface);
                fightingMode = RoleCore.Instance.GetFightingModeByRoleType(role);
            }
            else if (actor.CombatantType == CombatantType.Monster || actor.CombatantType == CombatantType.Pet)
            {
                int modelIndex = Character.GetModelIndexBySurface(actor.Surface);
                int monsterID = MonsterCore.Instance.GetMonsterIDByIndex(modelIndex);
                fightingMode = MonsterCore.Instance.GetFightingModeByID(monsterID);
            }
            else if (actor.CombatantType == CombatantType.Goddess)
            {
                fightingMode = FightingMode.SpellAttack;
            }

            return fightingMode;
        }

        /// <summary>
        /// Reads attack values from the current player character's own data, not from the actor. A
        /// pet actor is looked up by monster ID among that character's pets, and a goddess actor is
        /// taken as the character's active goddess. So the actor must belong to the current
        /// character: a pet it does not own gives a null pet here. Other combatant types return 0.
        /// </summary>
        public static int GetCombatActorAttack(CombatActor actor)
        {
            int attack = 0;
            var character = GameWorld.Instance.CurrentCharacter;
            if (actor.CombatantType == CombatantType.Character)
            {
                attack = character.TotalAtk;
            }
            else if (actor.CombatantType == CombatantType.Monster || actor.CombatantType == CombatantType.Pet)
            {
                int modelIndex = Character.GetModelIndexBySurface(actor.Surface);
                int monsterID = MonsterCore.Instance.GetMonsterIDByIndex(modelIndex);
                Pet pet = character.GetPetByID(monsterID);
                attack = pet.TotalAtk;
            }
            else if (actor.CombatantType == CombatantType.Goddess)
            {
                Goddess goddess = character.GetActiveGoddess();
                attack = goddess.Attack;
            }

            return attack;
        }

        public static void EnableCharacterShadow(GameObject model, bool enable)
        {
            // Inactive children are searched too, so a shadow that was turned off can be found and
            // turned back on. A model is expected to have at most one shadow.
            CharacterShadow[] shadows = model.GetComponentsInChildren<CharacterShadow>(true);
            if (shadows.Length == 0)
            {
                return;
            }

            OlympusDebug.Assert(shadows.Length == 1);
            shadows[0].gameObject.SetActive(enable);
        }

        /// <summary>
        /// The mission formation of the first pet's owner decides the order, so every pet in the
        /// array should share that owner. A null or empty array is left as is.
        /// </summary>
        public static void SortPets(Pet[] pets)
        {
            if (pets == null || pets.Length == 0)
            {
                return;
            }

            List<Pet> petsInFormation = new List<Pet>(pets[0].Owner.GetFormationPets(FormationType.Mission));
            SortPets(pets, petsInFormation);
        }

        /// <summary>
        /// Sorts in place: pets in the given formation first, then higher star level first, then
        /// original array position. The position tiebreak keeps equal pets in their old order,
        /// which Array.Sort alone does not guarantee. A pet listed twice makes index.Add throw.
        /// </summary>
        public static void SortPets(Pet[] pets, List<Pet> petsInFormation)
        {
            Dictionary<Pet, int> index = new Dictionary<Pet, int>();
            int i;
            for (i = 0; i < pets.Length; i++)
            {
                index.Add(pets[i], i);
            }

            System.Array.Sort<Pet>(pets, (pet1, pet2) =>
            {
                if (petsInFormation.Contains(pet1) != petsInFormation.Contains(pet2))
                {
                    return petsInFormation.Contains(pet1) ? -1 : 1;
                }
                else if (pet1.StarLevel != pet2.StarLevel)
                {
                    return pet1.StarLevel > pet2.StarLevel ? -1 : 1;
                }
                else
                {
                    return index[pet1].CompareTo(index[pet2]);
                }
            });
        }

        /// <summary>
        /// Returns an empty string for an unlocked module. Otherwise the text names the unlock
        /// condition: a character level for level-locked modules, or else the short name of the
        /// mission behind the unlocking task.
        /// </summary>
        public static string GetModuleLockedTips(string moduleName)
        {
            string tips = string.Empty;
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked(moduleName))
            {
                if (ModuleUnlockCore.Instance.IsModuleLevelLock(moduleName))
                {
                    int unlockLevel = ModuleUnlockCore.Instance.GetUnlockLevelByModuleName(moduleName);
                    tips = string.Format("■ 角色等级【Lv.{0}】后开启 ■", unlockLevel);
                }
                else
                {
                    int unlockMissionID = ModuleUnlockCore.Instance.GetUnlockTaskIDByModuleName(moduleName);
                    tips = string.Format("■ 通关副本【{0}】后开启 ■", GetTaskMissionShortCaptionAndName(unlockMissionID));
                }
            }

            return tips;
        }

        public static string GetMissionCaptionAndName(int missionStage)
        {
            string missionCaption = MissionCore.Instance.GetMissionCaptionName(missionStage);
            string missionName = MissionCore.Instance.GetMissionNameByStage(missionStage);

            return string.Format("{0} · {1}", missionCaption, missionName);
        }

        public static string GetEliteMissionCaptionAndName(int missionStage)
        {
            string missionCaption = MissionCore.Instance.GetMissionCaptionName(missionStage);
            string missionName = MissionCore.Instance.GetMissionNameByStage(missionStage);

            return string.Format("{0} · {1}【精英】", missionCaption, missionName);
        }

        public static string GetTaskMissionShortCaptionAndName(int unlockTaskID)
        {
            int missionStage = TaskCore.Instance.GetTaskMissionID(unlockTaskID);
            return GetMissionShortCaptionAndName(missionStage);
        }

        public static string GetMissionShortCaptionAndName(int missionStage)
        {
            string missionCaption = GetMissionShortCaption(missionStage);
            string missionName = MissionCore.Instance.GetMissionNameByStage(missionStage);

            return string.Format("{0} · {1}", missionCaption, missionName);
        }

        /// <summary>
        /// Returns the caption text before its first space, e.g. "Chapter3 Forest" gives
        /// "Chapter3". A caption with no space gives an empty string, so
        /// GetMissionShortCaptionAndName then starts with " · ".
        /// </summary>
        public static string GetMissionShortCaption(int missionStage)
        {
            string missionShortCaption = string.Empty;

            string missionCaption = MissionCore.Instance.GetMissionCaptionName(missionStage);
            if (missionCaption.Contains(" "))
            {
                string[] missionCaptions = missionCaption.Split(new char[] { ' ' });
                missionShortCaption = missionCaptions[0];
            }

            return missionShortCaption;
        }

        /// <summary>
        /// Quality 0 or 1 is white, 2 to 3 green, 4 to 6 blue, and 7 or more purple.
        /// </summary>
        public static string GetQualityColorAlias(int qualityLv)
        {
            if (qualityLv < 2)
            {
                return "白色";
            }

            if (qualityLv < 4)
            {
                return "绿色";
            }

            if (qualityLv < 7)
            {
                return "蓝色";
            }

            return "紫色";
        }

        /// <summary>
        /// Types without a case get the generic reward word.
        /// </summary>
        public static string GetRewardTypeAlias(RewardType rewardType)
        {
            string alias = string.Empty;
            switch (rewardType)
            {
                case RewardType.Exp:
                    alias = "经验";
                    break;
                case RewardType.Money:
                    alias = "金钱";
                    break;
                case RewardType.Gem:
                    alias = "钻石";
                    break;
                case RewardType.Potential:
                    alias = "星石";
                    break;
                case RewardType.BlueSoul:
                    alias = "战魂";
                    break;
                case RewardType.Energy:
                    alias = "体力";
                    break;
                default:
                    alias = "奖励";
                    break;
            }

            return alias;
        }

        /// <summary>
        /// Each tip is an NGUI blue-tagged title and one line of text; types without a case get the
        /// generic tip.
        /// </summary>
        public static string GetRewardTooltip(RewardType rewardType)
        {
            string tips = string.Empty;
            switch (rewardType)
            {
                case RewardType.Exp:
                    tips = "[6699FF]※经验※\n用于提升角色等级，站在人生巅峰[-]";
                    break;
                case RewardType.Money:
                    tips = "[6699FF]※金钱※\n变成白富美包养高富帅的必备物品[-]";
                    break;
                case RewardType.Gem:
                    tips = "[6699FF]※钻石※\n变成高富帅赢取白富美的必备物品[-]";
                    break;
                case RewardType.Potential:
                    tips = "[6699FF]※星石※\n用于提升星座等级[-]";
                    break;
                case RewardType.BlueSoul:
                    tips = "[6699FF]※战魂※\n用于提升技能等级[-]";
                    break;
                case RewardType.Energy:
                    tips = "[6699FF]※体力※\n用于挑战副本神马的[-]";
                    break;
                case RewardType.Exploit:
                    tips = "[6699FF]※战绩※\n用于竞技场商店兑换物品[-]";
                    break;
                case RewardType.Feat:
                    tips = "[6699FF]※功勋※\n用于泰坦战争商店兑换物品[-]";
                    break;
                case RewardType.Honor:
                    tips = "[6699FF]※荣誉※\n用于提升荣誉等级[-]";
                    break;
                case RewardType.Vitality:
                    tips = "[6699FF]※活力※\n用于打劫别人的奴隶[-]";
                    break;
                case RewardType.SanctuaryPoint:
                    tips = "[6699FF]※冠军点数※\n用于冠军商店兑换物品[-]";
                    break;
                default:
                    tips = "[6699FF]※奖励※\n就是奖励，就是真么任性[-]";
                    break;
            }

            return tips;
        }

        /// <summary>
        /// Maps the passive attribute codes from the skill config to stat names. AddAttack depends
        /// on the wielder's attack type. Unknown codes give an empty string.
        /// </summary>
        public static string GetPassiveAttr(string attr, AttackType type)
        {
            if (attr.Equals("AddHp"))
            {
                return "生命";
            }
            else if (attr.Equals("AddAttack"))
            {
                if (type == AttackType.PhysicalAttack)
                {
                    return "物攻";
                }
                else
                {
                    return "魔攻";
                }
            }
            else if (attr.Equals("AddDefense"))
            {
                return "物防";

            }
            else if (attr.Equals("AddMagicDefense"))
            {
                return "魔防";
            }
            else if (attr.Equals("AddCriticalHit"))
            {
                return "暴击";
            }
            else if (attr.Equals("AddBlock"))
            {
                return "格挡";
            }
            else if (attr.Equals("AddHitBack"))
            {
                return "反击";
            }
            else if (attr.Equals("AddDodge"))
            {
                return "闪避";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Registers go under highlightCamera in both maps without duplicates. If go was already
        /// tied to another camera, it is moved: the reverse map is updated and go is taken off the
        /// old camera's list, which destroys that camera if go was its last object.
        /// </summary>
        static void cacheHighlightedObject(GameObject go, Camera highlightCamera)
        {
            if (!cameraToHighlightedObject.ContainsKey(highlightCamera))
            {
                cameraToHighlightedObject.Add(highlightCamera, new List<GameObject>());
            }

            if (!cameraToHighlightedObject[highlightCamera].Contains(go))
            {
                cameraToHighlightedObject[highlightCamera].Add(go);
            }

            if (!highlightedObjectToCamera.ContainsKey(go))
            {
                highlightedObjectToCamera.Add(go, highlightCamera);
            }
            else
            {
                Camera oldHightCamera = highlightedObjectToCamera[go];
                if (oldHightCamera != highlightCamera)
                {
                    //go被重复赋予不一样的highlight camera的情况应该不存在，但为了安全
                    highlightedObjectToCamera[go] = highlightCamera;

                    OlympusDebug.Assert(cameraToHighlightedObject.ContainsKey(oldHightCamera) && cameraToHighlightedObject[oldHightCamera].Contains(go));
                    removeHighlightedObjectFromCamera(go, oldHightCamera);
                }
            }
        }

        /// <summary>
        /// Objects that were never registered are ignored. The reverse entry is dropped first. If
        /// the camera has already been destroyed, Unity's overloaded null test is true and there is
        /// no list left to update.
        /// </summary>
        static void removeHighlightedObject(GameObject go)
        {
            if (!highlightedObjectToCamera.ContainsKey(go))
            {
                //de-highlight go is not highlighted.
                return;
            }

            Camera highlightCamera = highlightedObjectToCamera[go];
            highlightedObjectToCamera.Remove(go);

            if (highlightCamera == null)
            {
                return;
            }

            OlympusDebug.Assert(cameraToHighlightedObject.ContainsKey(highlightCamera) && cameraToHighlightedObject[highlightCamera].Contains(go));
            removeHighlightedObjectFromCamera(go, highlightCamera);
        }

        /// <summary>
        /// Removing the last object also deletes the camera entry and destroys its GameObject,
        /// together with the UICamera on it. The next HighlightWithAdditionalCamera call builds a
        /// new one.
        /// </summary>
        static void removeHighlightedObjectFromCamera(GameObject go, Camera highlightCamera)
        {
            if (!cameraToHighlightedObject.ContainsKey(highlightCamera) || !cameraToHighlightedObject[highlightCamera].Contains(go))
            {
                return;
            }

            cameraToHighlightedObject[highlightCamera].Remove(go);
            if (cameraToHighlightedObject[highlightCamera].Count <= 0)
            {
                cameraToHighlightedObject.Remove(highlightCamera);
                GameObject.Destroy(highlightCamera.gameObject);
            }
        }
        #region class data

        /// <summary>
        /// One entry per hallow power level, read by GetHallowPowerRankLevelAlias and
        /// GetColorIndexByHallowPower; its length is the highest valid level.
        /// </summary>
        public static int[] hpl2ColorIndexRegulation = { 0, 0, 1, 0, 1, 2, 0, 1, 2 };
        #endregion

        /// <summary>
        /// Shared by both AES helpers; 16 bytes makes this an AES-128 key, and cipher text only
        /// decrypts with the same key and IV.
        /// </summary>
        private static byte[] AesKey =
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };
        /// <summary>
        /// 16 bytes, the AES block size that the IV must match.
        /// </summary>
        private static byte[] AesIV =
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };
    }
}
