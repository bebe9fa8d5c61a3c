/*
 * Exception for operations the connected platform cannot perform; it can be built empty, with a
 * message, or around an inner exception whose message it reuses.
 */
using System;
namespace RALROVO.SoftPLC.DataAccess.Client
{
	public class UnsupportedOnConnectedPlatformException : ApplicationException
	{
		public UnsupportedOnConnectedPlatformException () : base ()
		{
		}
		public UnsupportedOnConnectedPlatformException (string message) : base (message)
		{
		}
		public UnsupportedOnConnectedPlatformException (Exception inner_exception) : base (inner_exception.Message, inner_exception)
		{
		}
	}
}
