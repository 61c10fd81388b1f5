/*
 * Relays a character creation result code to OnExecute subscribers; with no subscriber, the result
 * is dropped.
 */
namespace SolriVio.Client.Command
{
    using System;
    using SolriVio.Base;

    public class CreateCharacterResult
    {
        public static event Action<CreateCharacterErrorCode> OnExecute;

        public static void Execute(CreateCharacterErrorCode result)
        {
            if (OnExecute != null)
                OnExecute(result);
        }
    }
}
