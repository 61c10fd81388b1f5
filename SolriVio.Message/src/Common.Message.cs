/*
 * Registers the common message types with the shared MessageCore and supplies their build and
 * unpack helpers. Ping and Reply carry an empty payload and unpack to an empty array. PromptOK
 * carries its text as raw UTF-8 with no length prefix, so unpacking decodes the whole payload.
 * Each Build call needs the type already registered, because BuildWithCode looks up its code.
 */
using System;
using System.Text;

namespace SolriVio.Message
{
    public static class Common
    {
        public static void RegisterCommonMessages()
        {
            // Registration fills MessageCore's maps, so it only works after Init has created them;
            // Init itself calls this method.
            RegisterMessage registerInfo = MessageCore.Instance.RegisterMessage;

            registerInfo(typeof(Ping), (short)Category.Common.Ping, Ping.Unpack);
            registerInfo(typeof(Reply), (short)Category.Common.Reply, Reply.Unpack);

            registerInfo(typeof(PromptOK), (short)Category.Common.PromptOK, PromptOK.Unpack);
        }

    }

    public static class Ping
    {
        public static byte[] Build()
        {
            return MessageCore.Instance.BuildWithCode(typeof(Ping), new byte[] { });
        }

        public static Object[] Unpack(byte[] data)
        {
            return new Object[] { };
        }
    }

    public static class Reply
    {
        public static byte[] Build()
        {
            return MessageCore.Instance.BuildWithCode(typeof(Reply), new byte[] { });
        }

        public static Object[] Unpack(byte[] data)
        {
            return new Object[] { };
        }
    }

    public static class PromptOK
    {
        public static byte[] Build(string message)
        {
            return MessageCore.Instance.BuildWithCode(typeof(PromptOK), Encoding.UTF8.GetBytes(message));
        }

        public static Object[] Unpack(byte[] data)
        {
            return new Object[] { Encoding.UTF8.GetString(data) };
        }
    }
}
