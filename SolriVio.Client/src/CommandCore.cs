/*
 * Dispatches incoming messages to command handlers. ExecuteCommandFromMessage unpacks the bytes
 * into a message type and argument array, then either calls a hook registered for that type or
 * falls back to ExecuteCommand, which finds a static Execute method on a class named after the
 * message type under this namespace's Command sub-namespace. Init must run before any dispatch or
 * registration, because it creates both lookup maps.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SolriVio.Message;
using SolriVio.RoundCombat;
using SolriVio.Base;
using JsonFx.Json;

namespace SolriVio.Client
{
	public class CommandCore
	{
		protected static CommandCore _instance = new CommandCore();

		public static CommandCore Instance {
			get{
				return _instance;
			}
		}

		Dictionary<Type, MethodInfo> executorCaches;

		Dictionary<Type, Action<Type, object[]>> commandHooks;


		public void Init ()
		{
			executorCaches = new Dictionary<Type, MethodInfo> ();
			commandHooks = new Dictionary<Type, Action<Type, object[]>> ();
		}

		public void ExecuteCommandFromMessage(byte[] message)
		{
			Type msgType = null;
			object[] para = MessageCore.Instance.UnpackMessage (message, ref msgType);
			if(commandHooks.ContainsKey(msgType))
			{
				commandHooks [msgType].Invoke (msgType, para);
			}
			else
			{
				ExecuteCommand (msgType, para);
			}
		}

		/// <summary>
		/// Only successful lookups are cached, so a message type with no matching class or Execute
		/// method is searched for across all loaded assemblies again on every call. Example: a
		/// message type named Ping resolves to SolriVio.Client.Command.Ping.Execute.
		/// </summary>
		public void ExecuteCommand(Type messageType, object[] para)
		{
			MethodInfo commandInstance;
			if (executorCaches.ContainsKey (messageType)) {
				commandInstance = executorCaches [messageType];
			} else {
				string commandExectorName = GetType ().Namespace + ".Command." + messageType.Name;

				Type exectorType = null;

				foreach(Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					exectorType = assembly.GetType(commandExectorName);
					if(exectorType != null)
					{
						break;
					}
				}

				if(exectorType == null)
				{
					return;
				}

				commandInstance = exectorType.GetMethod ("Execute");
				if (commandInstance == null) {
					return;
				}
				executorCaches.Add (messageType, commandInstance);
			}

			List<string> paramTexts = new List<string>();

			foreach(object o in para)
			{
				if(o is System.Collections.IEnumerable)
				{
					paramTexts.Add(JsonFx.Json.JsonWriter.Serialize(o));
				}
				else
				{
					paramTexts.Add(o.ToString());
				}
			}

			try{
				// Called statically with the unpacked array, so its length and element types must
				// match the Execute signature; any exception, including a mismatch, is caught and
				// discarded.
				commandInstance.Invoke (null, para);
			}catch(Exception){
			}
		}

		/// <summary>
		/// Each message type takes one hook, and a second registration throws; a hooked type
		/// bypasses the reflective Execute dispatch entirely.
		/// </summary>
		public void RegisterCommandHook(Type messageType, Action<Type, object[]> hooker)
		{
			if (commandHooks.ContainsKey (messageType))
			{
				throw new Exception (messageType.Name + "message has been hooked");
			}
			else
			{
				commandHooks.Add (messageType, hooker);
			}
		}
	}
}
