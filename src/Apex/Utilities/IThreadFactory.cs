/*
 * Abstracts thread creation so callers get a named Thread whose entry point takes one object
 * argument.
 */
using System.Threading;

namespace Apex.Utilities
{
    public interface IThreadFactory
    {
        /// <summary>
        /// With ParameterizedThreadStart, the argument proc receives is the one passed to
        /// Thread.Start(object).
        /// </summary>
        Thread CreateThread(string name, ParameterizedThreadStart proc);
    }
}
