/*
 * GM console panel: it sends typed commands to the server, keeps a history of recent commands for
 * recall, and shows server output in pages. Output arrives through GMCore's OnRefreshContent, is
 * split into lines and is capped at onePageSize × maxPage (150) lines, dropping the oldest first.
 * The command "cls" is handled locally by clearing the output. nowPage and nowCommand are the
 * paging and history cursors shared by the click and navigation methods.
 */
using System.Collections.Generic;

namespace SolriVio.Client.Olympus
{
	/// <summary>
	/// GM面板GUI行为
	/// </summary>
	public class GMPanelGUIBehaviour : GUIBehaviour
	{
		// GUI组件
		UILabel labelContent;		// GUI对象Label_Content
		UIInput inputCommand;		// GUI对象Input_Command

		// 其他
		private static int maxSaveCommand = 30;	//可记录的最大命令数,超过该数字就移除最早记录的那条命令,以达到记录常用命令的目的
		private static int onePageSize = 15;	//每页最大的显示行数
		private static int maxPage = 10;		//最大可翻页数
		/// <summary>
		/// Starts at maxPage (10) until output arrives.
		/// </summary>
		private int nowPage = maxPage;			//当前翻到了第几页
		/// <summary>
		/// -1 means the player is not browsing the history.
		/// </summary>
		private int nowCommand = -1;			//当前命令选择在第几条
		private List<string> commands = new List<string>();		//存储之前输入过的常用命令
		private List<string> infos = new List<string>();		//当前存储的所有回显信息

		// 启动
		void Awake()
		{
			GameObjectRef goRef = base.GetComponent<GameObjectRef>();
			labelContent = goRef["Label_Content"].GetComponent<UILabel>();
			inputCommand = goRef["Input_Command"].GetComponent<UIInput>();

			GMCore.Instance.OnRefreshContent += OnRefreshContent;
		}
	    void Update()
	    {
	    }
		
	    // OnClickXXX
		void OnClickSendButton()
		{
			// Empty input is neither sent nor recorded.
			if (inputCommand.value == string.Empty)
			{
				return;
			}

            // "cls" only clears the local output and is never sent, but it is still recorded in
            // the history below.
            if (inputCommand.value == "cls")
            {
                ClearInfos();
            }
            else
            {
                SolriVio.Client.NetworkCore.Instance.Send(SolriVio.Message.GMCommand.Build(inputCommand.value));
            }

			RecordCommand(inputCommand.value);
			inputCommand.value = string.Empty;
			// Moves focus back to the input so the next command can be typed straight away.
			UICamera.selectedObject = base.GetComponent<GameObjectRef>()["Input_Command"];
		}
		
	    /// 刷新日志内容
	    void OnRefreshContent(string content)
		{
			string[] contents = content.Split('\n');

			foreach (var eachContent in contents)
			{
				infos.Add(eachContent);
			}
			// For example, if adding lines brings the total to 160, the oldest 10 are removed.
			while (infos.Count > onePageSize * maxPage)
			{
				infos.RemoveAt(0);
			}
            // Points at the last page. For example, 150 lines give 10 and 16 lines give 2; with 0
            // lines, integer division gives (-1)/15 = 0, so the page is 1.
            nowPage = (infos.Count - 1) / onePageSize + 1;
			// Page 10 clamps to the line count, so this always shows the newest lines, up to 15.
			RefreshPage(maxPage);
		}

        /// 记录输入成功的命令
        void RecordCommand(string command)
		{
			nowCommand = -1;
			// Any send resets the history cursor, and an immediate repeat of the last command is
			// not stored twice.
			if (commands.Count > 0 && commands[commands.Count-1] == command)
			{
				return;
			}
			// Keeps at most 30 entries, dropping the oldest.
			while (commands.Count >= maxSaveCommand)
			{
				commands.RemoveAt(0);
			}
			commands.Add(command);
		}

        /// 切换到上一页
        /// 当处于第一页的时候不会有任何变动
        void OnClickPreButton()
		{
			if (nowPage <= 1)
			{
				nowPage = 1;
				return;
			}
			--nowPage;
			RefreshPage(nowPage);
		}

        /// 切换到下一页，会进行做合法性检查
		/// 当处于最末页的时候不会有任何变动
		void OnClickNextButton()
		{
            // This local variable shadows the static maxPage and is the last page for the current
            // line count.
            int maxPage = (infos.Count - 1)/onePageSize + 1;
			if (nowPage >= maxPage)
			{
                nowPage = maxPage;
				return;
			}
			++nowPage;
			RefreshPage(nowPage);
		}

		/// 翻到指定页数
		void RefreshPage(int page)
		{
			string content = string.Empty;
			// A page ends at page × 15, clamped to the line count, and starts 15 lines earlier.
			// With 20 lines, page 1 shows 0 to 14 and page 2 shows 5 to 19, so a short last page
			// overlaps the one before it.
			int end = page*onePageSize;
			if (end > infos.Count)
			{
				end = infos.Count;
			}
			int start = end - onePageSize;
			if (start < 0)
			{
				start = 0;
			}
			for (int i = start; i < end; ++i)
			{
				content = content + infos[i] + '\n';
			}
			labelContent.text = content;
		}

        ///清空输出信息,包括回显等
        void ClearInfos()
        {
            // 清空信息
            infos.Clear();

            // 重置页码
            nowPage = 1;
            RefreshPage(nowPage);
        }

        /// 之前一个命令
        void PreCommand()
		{
			// At the oldest entry the cursor stays where it is.
			if (nowCommand == 0)
			{
				return;
			}
			if (nowCommand < 0)
			{
				// The first press starts past the newest entry, so the decrement below selects the
				// newest command. With an empty history the cursor ends at -1 and nothing changes.
				nowCommand = commands.Count;
			}
			--nowCommand;
			if (nowCommand < 0 || nowCommand > commands.Count-1)
			{
				return;
			}
			inputCommand.value = commands[nowCommand];
		}

        /// 回到之前历史命令中的下一条
        void NextCommand()
		{
			// Only works while browsing. Stepping past the newest entry clears the input and ends
			// browsing.
			if (nowCommand < 0)
			{
				return;
			}
			++nowCommand;
			if (nowCommand < commands.Count)
			{
				inputCommand.value = commands[nowCommand];
			}
			else
			{
				inputCommand.value = string.Empty;
				nowCommand = -1;
			}
		}
	}
}
