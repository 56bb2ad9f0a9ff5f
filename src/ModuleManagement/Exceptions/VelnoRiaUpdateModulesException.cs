/*
 * Exception with no members of its own, built with or without a message for Exception.
 */
using System;

namespace ModuleManagement.Exceptions
{
    public class VelnoRiaUpdateModulesException : Exception
    {
        public VelnoRiaUpdateModulesException()
        {

        }

        public VelnoRiaUpdateModulesException(string szMessage):base(szMessage)
        {

        }
    }
}
