/*
 * Exception whose message appends the given node name to a fixed invalid-node-name text.
 */
using System;

namespace OraVersion.Core.Project
{
    internal class InvalidScriptLocatorNodeNameException : Exception
    {
        public InvalidScriptLocatorNodeNameException(string nodeName) : base("Invalid script locator node name: " + nodeName)
        {
        }
    }
}
