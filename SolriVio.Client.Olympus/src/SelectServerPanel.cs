/*
 * Server-selection panel fed by a JSON list of server groups. SetServerList parses the list and
 * picks a default server, and it must run before the panel is enabled, because OnEnable reads the
 * list's length and draws from it. Awake builds a fixed pool of ten server rows from the template.
 * OnEnable grows the group-tab pool to the number of groups and redraws the last-login row, the
 * group tabs and the current group's servers. Clicking a tab changes currentGroupIndex and redraws
 * the panel; clicking a server or the last-login row hides the panel and raises OnServerSelected
 * with that server's dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

using SolriVio.Message;
using SolriVio.Client.Command;

namespace SolriVio.Client.Olympus
{
    public class SelectServerPanel : MonoBehaviour
    {
        // Use this for initialization
        void Awake()
        {
            // Every widget is looked up by key through GameObjectRef, so the prefab must expose
            // each of these names.
            GameObjectRef objectRef = GetComponent<GameObjectRef>();
            goGroupTemplate = objectRef[ "Group" ];
            goServerTemplate = objectRef[ "Server" ];
            goLastLoginServer = objectRef[ "LastLoginServer" ];
            labelGroupName = objectRef[ "Label_Group" ].GetComponent<UILabel>();
            gridServerList = objectRef[ "ServerLists" ].GetComponent<UIGrid>();

            groupGoLists = new List<GameObject>();
            serverGoLists = new List<GameObject>();
            // Server rows are pooled once here; group tabs are created later in OnEnable, because
            // their count depends on the parsed list.
            initServerGoLists();
        }

        private void OnEnable()
        {
            // The group template only serves as a clone source and stays hidden; its clones are
            // what the player sees.
            goGroupTemplate.SetActive( false );
            goLastLoginServer.SetActive( true );
            initGroupGoLists();
            redraw();
        }

        private void OnDisable()
        {
        }
        #region public method
        /// <summary>
        /// 发服务器列表信息
        /// </summary>
        public void SetServerList( string strServerList ) {
            // Each entry is a group with GroupName and ServerList; each server has ServerName,
            // State and an optional Recommended. Later code casts ServerList straight to an array
            // of dictionaries.
            allServers = JsonReader.Deserialize<Dictionary<string, object>[]>( strServerList );

            setDefaultServer();
        }

        /// <summary>
        /// 默认服务器选择
        /// </summary>
        private void setDefaultServer() {
            // A null or empty list leaves DefaultServer as it was.
            if( (allServers == null) || (allServers.Length == 0) ) {
                return;
            }
            Dictionary<string, object> defaultServer = null;
            Dictionary<string, object> recommend = null;
            // The saved name is URL-unescaped and then compared exactly and case-sensitively with
            // each ServerName.
            string loginServerValue = PlayerPrefs.GetString( Utils.PREFS_KEY_LOGIN_SERVER );
            loginServerValue = WWW.UnEscapeURL( loginServerValue );

            foreach( var group in allServers ) {
                Dictionary<string, object>[] serveries = (Dictionary<string, object>[])group[ "ServerList" ];

                foreach( var serverInfo in serveries ) {
                    string serverName = (string)serverInfo[ "ServerName" ];
                    // 上次登陆
                    if( (loginServerValue != null) && (loginServerValue.Equals( serverName )) ) {
                        defaultServer = serverInfo;
                        // A match ends this inner loop, and the check below ends the outer one, so
                        // no server after the match is looked at.
                        break;
                    }

                    // 推荐服
                    if( (null == recommend) && (serverInfo.ContainsKey( "Recommended" )) ) {
                        int recommended = Convert.ToInt32( serverInfo[ "Recommended" ] );
                        if( recommended > 0 ) {
                            recommend = serverInfo;
                        }
                    }
                }

                if( null != defaultServer ) {
                    break;
                }
            }

            // Priority order: saved name, then first recommended, then first server. Example:
            // groups A[s1, s2 Recommended=1] and B[s3] with saved name s3 give s3; with no saved
            // match they give s2.
            if( null != defaultServer ) {
                DefaultServer = defaultServer;
            } else if( null != recommend ) {
                DefaultServer = recommend;
            } else {
                // Fallback to the first server of the first group.
                DefaultServer = ((Dictionary<string, object>[])allServers[ 0 ][ "ServerList" ])[ 0 ];
            }
        }

        /// <summary>
        /// Raised with the chosen server's dictionary, after the panel has already hidden itself.
        /// </summary>
        public event Action<Dictionary<string, object>> OnServerSelected;
        /// <summary>
        /// 默认选择的服务器
        /// </summary>
        public Dictionary<string, object> DefaultServer { get; private set; }
        #endregion
        #region GUI object
        GameObject goGroupTemplate;
        GameObject goServerTemplate;
        GameObject goLastLoginServer;
        UILabel labelGroupName;
        UIGrid gridServerList;
        #endregion
        #region data members
        /// <summary>
        /// Index into allServers of the group being shown; it starts at 0 and changes only on a tab
        /// click.
        /// </summary>
        int currentGroupIndex;
        /// <summary>
        /// Ten pooled rows; row i shows the current group's ServerList[i], so a group with more
        /// than ten servers shows only its first ten.
        /// </summary>
        List<GameObject> serverGoLists;
        List<GameObject> groupGoLists;
        Dictionary<string, object>[] allServers;
        #endregion
        #region private method

        private void initGroupGoLists() {
            // The pool only grows. With 3 groups and 5 tabs left from an earlier list, nothing is
            // added and redrawGroupList hides tabs 3 and 4. New tabs are named Group1, Group2 and
            // so on.
            for( int i = 0; i < allServers.Length; i++ ) {
                if( i > (groupGoLists.Count - 1) ) {
                    GameObject go = Instantiate( goGroupTemplate ) as GameObject;
                    go.SetParent( goGroupTemplate.transform.parent );
                    go.name = "Group" + (i + 1);
                    go.SetActive( false );
                    groupGoLists.Add( go );
                }
            }
        }

        private void initServerGoLists() {
            // The template itself becomes row 0, so the loop skips i = 0 because the count is
            // already 1. It then clones Server1 to Server9, giving ten rows.
            goServerTemplate.name = "Server" + 0;
            goServerTemplate.SetActive( false );
            serverGoLists.Add( goServerTemplate );
            for( int i = 0; i < 10; i++ ) {
                if( i > (serverGoLists.Count - 1) ) {
                    GameObject go = Instantiate( goServerTemplate ) as GameObject;
                    go.name = "Server" + i;
                    go.SetActive( false );
                    go.SetParent( goServerTemplate.transform.parent );
                    serverGoLists.Add( go );
                }
            }
        }

        /// <summary>
        /// 界面刷新
        /// </summary>
        private void redraw() {
            redrawLastLoginServer();
            redrawGroupList();
            redrawServerList();
        }

        /// <summary>
        /// 上次登陆
        /// </summary>
        private void redrawLastLoginServer() {
            redrawGoServer( goLastLoginServer, DefaultServer );
        }

        /// <summary>
        /// 分组列表
        /// </summary>
        private void redrawGroupList() {
            // Loops over the pool rather than the data, so tabs left over from a longer earlier
            // list get hidden.
            for( int i = 0; i < groupGoLists.Count; i++ ) {
                if( i > (allServers.Length - 1) ) {
                    groupGoLists[ i ].SetActive( false );
                } else {
                    Dictionary<string, object> group = allServers[ i ];
                    string groupname = (string)group[ "GroupName" ];

                    GameObjectRef reference = groupGoLists[ i ].GetComponent<GameObjectRef>();
                    UILabel labelGroupNameInGroup = reference[ "Label_Group" ].GetComponent<UILabel>();
                    GameObject goSelected = reference[ "Selected" ];

                    labelGroupNameInGroup.text = groupname;
                    // Only the tab at currentGroupIndex shows its Selected marker, and its name
                    // also goes to the panel's header label.
                    goSelected.SetActive( i == currentGroupIndex );
                    if( (i == currentGroupIndex) ) {
                        labelGroupName.text = groupname;
                    }

                    groupGoLists[ i ].SetActive( true );
                }
            }
        }

        /// <summary>
        /// 服务器列表
        /// </summary>
        private void redrawServerList() {
            Dictionary<string, object> groupInfo = allServers[ currentGroupIndex ];
            Dictionary<string, object>[] currentServerList = (Dictionary<string, object>[])groupInfo[ "ServerList" ];

            for( int i = 0; i < serverGoLists.Count; i++ ) {
                // Rows past the group's server count are hidden; the grid is re-laid out after all
                // the toggles.
                serverGoLists[ i ].SetActive( i < currentServerList.Length );
                if( i < currentServerList.Length ) {
                    redrawGoServer( serverGoLists[ i ], currentServerList[ i ] );
                }
            }
            gridServerList.Reposition();
        }

        /// <summary>
        /// Shows the raw ServerName and State strings; if either key is missing, the dictionary
        /// lookup throws.
        /// </summary>
        private void redrawGoServer( GameObject goServer, Dictionary<string, object> serverInfo ) {
            string serverName = (string)serverInfo[ "ServerName" ];
            string stateName = (string)serverInfo[ "State" ];

            GameObjectRef reference = goServer.GetComponent<GameObjectRef>();
            UILabel labelServerName = reference[ "ServerName" ].GetComponent<UILabel>();
            UILabel labelServerState = reference[ "ServerState" ].GetComponent<UILabel>();
            labelServerName.text = serverName;
            labelServerState.text = stateName;
        }

        /// <summary>
        /// 切换分组
        /// </summary>
        private void onClickGroup( GameObject goGroup ) {
            // A tab's position in the pool is its group index, because tab i was drawn from
            // allServers[i].
            currentGroupIndex = Array.IndexOf<GameObject>( groupGoLists.ToArray(), goGroup );
            redraw();
        }

        /// <summary>
        /// 切换服务器
        /// </summary>
        private void onClickServer( GameObject goServer ) {
            // A row's position is its server index; a click on a row past the current list is
            // ignored.
            int serverIndex = Array.IndexOf<GameObject>( serverGoLists.ToArray(), goServer );
            Dictionary<string, object> currentGroup = allServers[ currentGroupIndex ];
            Dictionary<string, object>[] currentServerList = (Dictionary<string, object>[])currentGroup[ "ServerList" ];
            if( serverIndex >= currentServerList.Length ) {
                return;
            }

            // The panel hides before the event fires, so handlers see it already disabled.
            gameObject.SetActive( false );
            if( null != OnServerSelected ) {
                OnServerSelected( currentServerList[ serverIndex ] );
            }
        }

        /// <summary>
        /// 切换上次登入服务器
        /// </summary>
        private void onClickLastLoginServer() {
            // The panel hides even when there is no default server; the event fires only when
            // there is one.
            gameObject.SetActive( false );
            if( null == DefaultServer ) {
                return;
            }
            if( null != OnServerSelected ) {
                OnServerSelected( DefaultServer );
            }
        }
        #endregion
    }
}
