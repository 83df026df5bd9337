/*
 * Attribute carrying an autoUpdate flag (default true) and an optional callback name; EventLoop
 * marks its controller field with it.
 */
using System;

namespace DRIVE.Metagame.Core
{
    public class InstaBind: Attribute
    {
        public readonly bool autoUpdate;
        public readonly string callback;

        public InstaBind(bool autoUpdate = true, string callback = null)
        {
            this.autoUpdate = autoUpdate;
            this.callback = callback;
        }
    }
}
