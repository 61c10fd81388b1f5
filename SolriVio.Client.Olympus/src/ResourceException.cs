/*
 * An Exception subclass whose only constructor passes a message to its base class.
 */
using System;

namespace SolriVio.Client.Olympus
{
    public class ResourceException : Exception
    {
        public ResourceException(String message)
            : base(message)
        { 

        }
    }
}
