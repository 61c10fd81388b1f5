/*
 * Relays a verification result to OnExecute subscribers; when none are subscribed the call does
 * nothing.
 */
using System;

namespace SolriVio.Client.Command
{
	public class DragonCombatVerifyResult
	{
		public static event Action<bool> OnExecute;
		
		public DragonCombatVerifyResult()
		{
		}
		
		public static void Execute(bool virifyResult)
		{
			if (OnExecute != null)
			{
				OnExecute(virifyResult);
			}
		}
	}
}
