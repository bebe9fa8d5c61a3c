/*
 * Turns the exception-or-null outcome of a file operation into an error code and message that can
 * be reported.
 */
using System;

namespace RALROVO.SoftPLC.DataAccess.Client
{
    public struct FileOperationResult
    {
        public FileManagerErrorCode ErrorCode;
        public String ExceptionMessage;

        /// <summary>
        /// Any non-null exception maps to IOError with its message, and null maps to OK with an
        /// empty, never null, message.
        /// </summary>
        public static FileOperationResult CreateFileOperationResult(Exception exc)
        {
            FileOperationResult foResult = new FileOperationResult();
            if (exc != null) 
            {
                foResult.ErrorCode = FileManagerErrorCode.IOError;
                foResult.ExceptionMessage = exc.Message;
            }
            else 
            {
                foResult.ErrorCode = FileManagerErrorCode.OK;
                foResult.ExceptionMessage = "";
            }
            return foResult;
        }
    }
}
