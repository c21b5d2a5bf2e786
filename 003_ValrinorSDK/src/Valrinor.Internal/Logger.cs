using System;
using System.Diagnostics;
using Valrinor.Base;

namespace Valrinor.Internal
{
    /// <summary>
    /// Marks a call in the verbose log: "using (new Logger())" logs the calling method when it
    /// starts and when the block ends.
    /// </summary>
    public sealed class Logger : IDisposable
    {
        private readonly string name;

        public Logger()
        {
            var method = new StackFrame(1).GetMethod();
            this.name = method == null ? "?" : method.DeclaringType.Name + "::" + method.Name;
            NZDebug.Verbose(this.name + " - begin");
        }

        public void Dispose()
        {
            NZDebug.Verbose(this.name + " - end");
        }
    }
}
