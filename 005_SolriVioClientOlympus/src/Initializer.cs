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
    }

    public IEnumerator Start()
    {
        // ThreadStart config initialize procedure
        #if !CONFIG_CANCEL
        Thread initializeThread = new Thread(() =>
            {
                initConfigs();
            });
        initializeThread.Start();
        #endif

        List<UnityEngine.Object> objsForLoad = new List<UnityEngine.Object>
        {
            // The splash root is an object of the first scene, so it is loaded once it is set.
            splashRoot,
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
        PauseInit();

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
