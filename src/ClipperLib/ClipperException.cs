/*
 * Internal exception type that carries only a message string, usable within its own assembly.
 */
using System;
using System.Runtime.CompilerServices;

namespace ClipperLib
{
	internal class ClipperException : System.Exception
	{
		public ClipperException(string description) : base(description)
		{
		}
	}
}
