using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using SolriVio.Base;
using JsonFx;
using JsonFx.Json;

namespace SolriVio.Client.Olympus
{
public class Initializer : MonoBehaviour
{
    private static Initializer _instance = null;
    public static Initializer Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool InitDone { get; private set; }

    public delegate void InitFunc();
    private List<InitFunc> initFuncs;
    private List<InitFunc> initDelayedFuncs;

    public delegate void InitCallback();
    public event InitCallback OnConfigInitialized;

    public GameObject splashRoot;

    public event Action OnInitDone;

    private bool initPaused = false;

    public void Awake()
    {
        OlympusDebug.Assert(_instance == null);
        _instance = this;

        // The bundle loaders, one after the other: each pauses the start until its bundle is in.
        initFuncs = new List<InitFunc>
        {
            GUIResource.Init, ScenesLoader.Init, ShadersLoader.Init, AudiosLoader.Init,
        };
        // Once configs and bundles are in: the messages, then each core that reads the configs
        // after the ones it reads (Common first), then the scripts' singletons and the first stage.
        initDelayedFuncs = new List<InitFunc>
        {
            () => SolriVio.Message.MessageCore.Instance.Init(), () => CommandCore.Instance.Init(),
            () => ConfigCore.Instance.Init(), () => DistCore.Instance.Init(), () => TimerCore.Instance.Init(),
            () => GameWorld.Instance.Init(), () => RoleCore.Instance.Init(), () => LevelCore.Instance.Init(),
            () => AbilityCore.Instance.Init(), () => SkillCore.Instance.Init(), () => StatusCore.Instance.Init(),
            () => ItemCore.Instance.Init(), () => EquipmentCore.Instance.Init(), () => MonsterCore.Instance.Init(),
            () => PetCore.Instance.Init(), () => MissionCore.Instance.Init(), () => EliteMissionCore.Instance.Init(),
            () => ExpeditionCore.Instance.Init(), () => CombatCore.Instance.Init(), () => GoddessCore.Instance.Init(),
            () => DivinityCore.Instance.Init(), () => DivinityEffectCore.Instance.Init(), () => HonorCore.Instance.Init(),
            () => GalaxyCore.Instance.Init(), () => HallowPowerCore.Instance.Init(), () => ModuleUnlockCore.Instance.Init(),
            () => NpcCore.Instance.Init(), () => TaskCore.Instance.Init(), () => StoryTaskCore.Instance.Init(),
            () => AchievementCore.Instance.Init(), () => DailyTaskCore.Instance.Init(), () => NewbieGuideCore.Instance.Init(),
            () => ResourceAcquireCore.Instance.Init(), () => VipCore.Instance.Init(), () => VitalityCore.Instance.Init(),
            () => ShopCore.Instance.Init(), () => ExchangeCore.Instance.Init(), () => ConjureCore.Instance.Init(),
            () => ArenaCore.Instance.Init(), () => TrialSiteCore.Instance.Init(), () => SanctuaryCore.Instance.Init(),
            () => SlaveCore.Instance.Init(), () => TitanCore.Instance.Init(), () => DragonCore.Instance.Init(),
            () => GodTrialCore.Instance.Init(), () => ExploreCore.Instance.Init(), () => MailCore.Instance.Init(),
            () => ChatCore.Instance.Init(), () => NoticeCore.Instance.Init(),
            () => GUIManager.Instance.Init(), () => CharacterManager.Instance.Init(), () => CombatMonitor.Instance.Init(),
            () => CombatScenarioConverterClient.Instance.Init(), () => CombatUtilityClient.Instance.Init(),
            () => CombatResourceProviderClient.Instance.Init(), () => CameraAnimationCore.Instance.Init(),
            () => GameStageManager.Instance.Init(), () => GameStageManager.Instance.Start(),
        };
    }

    public IEnumerator Start()
    {
        // ThreadStart config initialize procedure
        #if !CONFIG_CANCEL
        // Paused here, before the thread runs, so the first loader cannot start ahead of the configs.
        PauseInit();
        Thread initializeThread = new Thread(() =>
            {
                initConfigs();
            });
        initializeThread.Start();
        #endif

        List<UnityEngine.Object> objsForLoad = new List<UnityEngine.Object>
        {
            ResourceLoader.Load(splashRoot, false),
        };

        bool canGo = false;
        do
        {
            canGo = true;

            foreach (UnityEngine.Object obj in objsForLoad)
            {
                if (obj == null)
                {
                    Thread.Sleep(1);
                    canGo = false;
                    break;
                }
            }
        }
        while (!canGo);

        LocalEvaluator.LoadImage();

        foreach (InitFunc initFunc in initFuncs)
        {
            // A frame at least, then until the configs and the loader before are in.
            do
            {
                yield return null;
            }
            while (initPaused);

            initFunc();
        }

        while (initPaused)
        {
            yield return null;
        }

        initDelayed();
    }

    public void Update()
    {
        ResourceLoader.Process();
    }

    public void PauseInit()
    {
        initPaused = true;
    }

    public void ContinueInit()
    {
        initPaused = false;
    }

    private void initConfigs()
    {
        ResourceLoader.LoadAll("ConfigFiles", (UnityEngine.Object obj) =>
        {
            if (obj == null)
            {
                ContinueInit();

                if (OnConfigInitialized != null)
                {
                    OnConfigInitialized();
                }

                return;
            }

            TextAsset jsonFile = obj as TextAsset;

            if (jsonFile.name.Equals("FamilyName"))
            {
                CreateCharacterName.FamilyNameAsset = jsonFile;
            }
            else if (jsonFile.name.Equals("GivenName"))
            {
                CreateCharacterName.GivenNameAsset = jsonFile;
            }
            else if (jsonFile.name.Equals("BanWords"))
            {
                BanWordCore.Instance.CacheConfig(jsonFile);
            }
            else
            {
                ConfigManager.Instance.CacheConfigContent(jsonFile.name, jsonFile.text);
            }
        });
    }

    private void initDelayed()
    {
        int n = 0;
        while (n < initDelayedFuncs.Count)
        {
            initDelayedFuncs[n++]();
        }

        Main.Instance.PerformOnMainUpdate(
            () =>
            {
                InitDone = true;

                enabled = false;

                if (OnInitDone != null)
                {
                    OnInitDone();
                }
            });
    }
}
}
