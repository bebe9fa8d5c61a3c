/*
 * Exception for socket client errors; the wrapping constructor reuses the inner exception's
 * message.
 */
using System;
namespace RALROVO.SoftPLC.DataAccess.Client
{
	public class SocketClientException : ApplicationException
	{
		public SocketClientException () : base ()
		{
		}
		public SocketClientException (Exception inner_exception) : base (inner_exception.Message, inner_exception)
		{
		}
	}
}
