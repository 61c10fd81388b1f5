using System;
using System.Collections;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Client.Olympus;
using SolriVio.RoundCombat;
using SolriVio.Message;

/// <summary>
/// Main-loop driver that runs the per-frame cores and executes actions queued from other threads.
/// </summary>
public class Main : MonoBehaviour
{
    private static Main _instance = null;
    public static Main Instance
    {
        get
        {
            return _instance;
        }
    }

    private Queue _mainUpdateActionQueue;

    private void Awake()
    {
        OlympusDebug.Assert(_instance == null);
        _instance = this;

        var queue = new Queue(100);
        _mainUpdateActionQueue = Queue.Synchronized(queue);
    }

    private void Start()
    {
        // Timer callbacks are routed through the queue, so they run on the main thread.
        Timer.PerformHandler = PerformOnMainUpdate;

        // -1 keeps the screen awake during play; -2 on quit hands the timeout back to the system
        // setting.
        Screen.sleepTimeout = -1;

        Application.targetFrameRate = 45;
    }

    private void OnApplicationQuit()
    {
        NetworkCore.Instance.CloseConnection();

        Screen.sleepTimeout = -2;
    }

    private void Update()
    {
        ClientCore.Instance.Update();

        ResourceLoader.Process();

        try
        {
            MainUpdateProc();
        }
        catch (Exception exc)
        {
            OlympusDebug.LogError("Main", exc);
        }

        CharacterManager.Instance.CustomUpdate();
    }

    public void PerformOnMainUpdate(Action action)
    {
        lock (_mainUpdateActionQueue)
        {
            _mainUpdateActionQueue.Enqueue(action);
        }
    }

    /// <summary>
    /// The queue is snapshotted and cleared first, so actions enqueued while it runs wait for the
    /// next frame. The lock is held while actions run; this works on the main thread because
    /// Monitor locks are reentrant. An exception from one action is logged, and the rest of the
    /// snapshot still runs.
    /// </summary>
    private void MainUpdateProc()
    {
        lock (_mainUpdateActionQueue)
        {
            Queue q = new Queue(_mainUpdateActionQueue);
            _mainUpdateActionQueue.Clear();

            int n = q.Count;
            while (n-- > 0)
            {
                Action action = (q.Dequeue() as Action);
                try
                {
                    action();
                }
                catch (Exception exc)
                {
                    OlympusDebug.LogError("Main", exc);
                }
            }
        }
    }
}
