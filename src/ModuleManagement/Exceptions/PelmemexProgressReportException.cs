/*
 * Exception type that only passes an optional message to the base Exception class.
 */
using System;

namespace ModuleManagement.Exceptions
{
    public class PelmemexProgressReportException : Exception
    {
        public PelmemexProgressReportException()
        {

        }

        public PelmemexProgressReportException(string szMessage):base(szMessage)
        {

        }
    }
}
