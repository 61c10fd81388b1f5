/*
 * Handles a story-task activation by refreshing the current character's story task, then raising
 * OnExecute with the same ID.
 */
using System;
using SolriVio.Base;

namespace SolriVio.Client.Command
{
	public class ActivateStoryTask
	{
		public static event Action<int> OnExecute; 

		public static void Execute(int storyTaskID)
		{
			GameWorld.Instance.CurrentCharacter.RefreshStoryTask(storyTaskID);

			if (OnExecute != null)
			{
				OnExecute(storyTaskID);
			}
		}
	}
}
