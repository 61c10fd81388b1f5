/*
 * Drives the character login for one account. An HTTP server-list query yields the character UID,
 * and once the network is open and Initializer has finished, a login message is sent. This class
 * also handles network open and close events, kickout commands and login results. A failed open,
 * or a close that was not caused by a kickout, queues another AssureConnect through
 * Main.PerformOnMainUpdate, so reconnecting repeats until an open succeeds. A kickout sets a flag
 * that stops that reconnect and returns the game to the login stage. FetchServerInfo must set
 * Account and LoginCharacterUID before a login is started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;
using SolriVio.Client.Command;
using SolriVio.Client.Config;
using SolriVio.Message;
using JsonFx;
using JsonFx.Json;
using SolriVio.Client;
using SolriVio.RoundCombat;

namespace SolriVio.Client.Olympus
{
public class LoginCharacter : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, which asserts that only one instance is created.
    /// </summary>
    private static LoginCharacter instance = null;

    public static LoginCharacter Instance
    {
        get
        {
            return instance;
        }
    }

    public string Account { get; private set; }
    public string LoginCharacterUID { get; private set; }

    /// <summary>
    /// Set by a kickout and cleared by the next successful open. While it is set, a closed
    /// connection is not reconnected.
    /// </summary>
    private bool isKickout = false;

    public bool IsKickout
    {
        get
        {
            return isKickout;
        }
    }

    public delegate void CharacterDataUpdated(string characterUID, Dictionary<string, object> serverInfo);
    public event CharacterDataUpdated OnCharacterDataUpdated;

    private void Awake()
    {
        OlympusDebug.Assert(instance == null);
        instance = this;
    }

    /// <summary>
    /// Paired one for one with the removals in OnDisable, so a disabled component stops reacting to
    /// network and command events.
    /// </summary>
    public void OnEnable()
    {
        NetworkCore.Instance.OnNetworkOpen += handleOnNetworkOpen;
        NetworkCore.Instance.OnNetworkClose += handleOnNetworkClose;
        SolriVio.Client.Command.LoginCharacterResult.OnExecute += handleLoginCharacterResult;
        SolriVio.Client.Command.Kickout.OnExecute += handleOnKickout;
    }

    public void OnDisable()
    {
        NetworkCore.Instance.OnNetworkOpen -= handleOnNetworkOpen;
        NetworkCore.Instance.OnNetworkClose -= handleOnNetworkClose;
        SolriVio.Client.Command.LoginCharacterResult.OnExecute -= handleLoginCharacterResult;
        SolriVio.Client.Command.Kickout.OnExecute -= handleOnKickout;
    }

    public void OnApplicationQuit()
    {
    }

    public void StartConnect()
    {
        NetworkCore.Instance.AssureConnect();
    }

    public void StartLoginCharacter()
    {
        // Before init is done, the login waits for Initializer.OnInitDone. That event is raised
        // from a Main.PerformOnMainUpdate action after every delayed init function has run.
        if (Initializer.Instance.InitDone)
        {
            startLoginCharacterImp();
        }
        else
        {
            LoginGUIBehaviour.Instance.ShowTip("■ 初始化中 ■");
            Initializer.Instance.OnInitDone +=
                () =>
                {
                    startLoginCharacterImp();
                };
        }
    }

    public void FetchServerInfo(string account, string host, int port)
    {
        Account = account;

        StartCoroutine(fetchServerInfoImp(host, port));
    }

    private IEnumerator fetchServerInfoImp(string host, int port)
    {
        string url = string.Format("http://{0}:{1}/ListServer?account={2}", host, port, Account);

        WWW www = new WWW(url);
        yield return www;

        // After an HTTP error or JSON that fails to parse, this stays null. Subscribers then
        // receive an empty UID together with a null dictionary.
        Dictionary<string, object> characterData = null;

        if (www.error != null && www.error.Length > 0)
        {
            OlympusDebug.LogError("Login", www.error);
            characterData = null;
        }
        else
        {
            string content = www.text;

            try
            {
                characterData = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(content);
            }
            catch (Exception exc)
            {
                characterData = null;
                OlympusDebug.LogError("Login", exc.ToString());
            }
        }

        if (characterData != null && characterData.ContainsKey("UID"))
        {
            // If the "UID" value is not a string, the as cast stores null here rather than
            // throwing.
            LoginCharacterUID = characterData["UID"] as string;
        }
        else
        {
            LoginCharacterUID = string.Empty;
        }

        if (OnCharacterDataUpdated != null)
        {
            OnCharacterDataUpdated(LoginCharacterUID, characterData);
        }
    }

    private void startLoginCharacterImp()
    {
        // Both values are checked, but only Account and the collected system info go into the
        // message built below.
        OlympusDebug.Assert(!string.IsNullOrEmpty(Account));
        OlympusDebug.Assert(!string.IsNullOrEmpty(LoginCharacterUID));

        byte[] content = SolriVio.Message.LoginCharacter.Build(
            Account,
            string.Empty,
            SystemInfoCollector.Instance.MacAddress,
            SystemInfoCollector.Instance.Platform,
            SystemInfoCollector.Instance.OSVersion);
        NetworkCore.Instance.Send(content);
    }

    private void handleOnNetworkOpen(System.Object sender, bool success)
    {
        // A failed open queues the reconnect for the next Main.Update instead of calling it from
        // inside this handler. A successful open with a known UID sends the login again without
        // further calls.
        if (!success)
        {
            Main.Instance.PerformOnMainUpdate(
                () =>
                {
                    NetworkCore.Instance.AssureConnect();
                });
        }
        else
        {
            isKickout = false;

            if (LoginCharacterUID.Length > 0)
            {
                StartLoginCharacter();
            }
        }
    }

    private void handleOnKickout(KickoutType type)
    {
        isKickout = true;

        // Any running online operation is completed before the stage change and the character
        // cleanup.
        OnlineOperation runningOption = OperationCore.Instance.CurrentOnlineOperation;
        if (runningOption != null)
        {
            OperationCore.Instance.CompleteOnlineOperation(runningOption.Type);
        }

        GameStageManager.Instance.ChangeStage(StageTag.Login);
        CharacterManager.Instance.ClearAllCharacters();

        // Kickout types other than these two only change the stage and clear characters; no
        // message is shown.
        if (type == KickoutType.Replaced)
        {
            MessageBox.Instance.Show("■ 您的账号已经在其他设备登录，请注意账号安全! ■");
        }
        else if (type == KickoutType.TokenPastDue)
        {
            MessageBox.Instance.Show("■ 登录过期，请重新登录 ■");
        }
    }

    private void handleOnNetworkClose(System.Object sender, bool byRemote)
    {
        // After a kickout the close is expected, so no reconnect is queued.
        if (isKickout)
        {
            return;
        }

        Main.Instance.PerformOnMainUpdate(
            () =>
            {
                NetworkCore.Instance.AssureConnect();
            });
    }

    private void handleLoginCharacterResult(LoginErrorCode result)
    {
        // Success and the two not-exist codes show nothing here. CharacterFrozen shows its own
        // notice, and any other code shows a generic failure notice.
        switch (result)
        {
            case LoginErrorCode.Success:
                break;
            case LoginErrorCode.CharacterFrozen:
                NotifyCore.DisplayTextNotify("■ 此角色被冻结，登录失败 ■");
                break;
            case LoginErrorCode.AccountNotExist:
            case LoginErrorCode.CharacterNotExist:
                break;
            default:
                NotifyCore.DisplayTextNotify("■ 登录失败 ■");
                break;
        }
    }
}
}
