/*
 * Exception type whose optional message goes to the base Exception; it adds no members.
 */
using System;

namespace ModuleManagement.Exceptions
{
    public class PelmemexMethodNotImplementedException : Exception
    {
        public PelmemexMethodNotImplementedException()
        {

        }

        public PelmemexMethodNotImplementedException(string szMessage):base(szMessage)
        {

        }
    }
}
