/*
 * Exposes the log writer that a mod sends its messages to.
 */
using Selvedex.Core;

namespace Selvedex.ModLib
{
	public interface IModLogger
	{
		ILogWriter Logger { get; }
	}
}
