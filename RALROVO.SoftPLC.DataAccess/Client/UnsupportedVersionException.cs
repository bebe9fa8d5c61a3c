/*
 * Exception for an unsupported version; it offers empty, message and wrapping constructors, the
 * last reusing the inner exception's message.
 */
using System;
namespace RALROVO.SoftPLC.DataAccess.Client
{
	public class UnsupportedVersionException : ApplicationException
	{
		public UnsupportedVersionException () : base ()
		{
		}
		public UnsupportedVersionException (string message) : base (message)
		{
		}
		public UnsupportedVersionException (Exception inner_exception) : base (inner_exception.Message, inner_exception)
		{
		}
	}
}
