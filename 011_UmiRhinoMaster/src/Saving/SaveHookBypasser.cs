/*
 * Counts open bypass scopes, and BypassSaveHooks is true while any scope is open. The save
 * listener checks this flag to skip its own bundle save when UMI runs Rhino's Save command itself.
 * Each BypassContext adds one on creation and removes one on disposal, so nested scopes keep the
 * flag set until the outermost one ends.
 */
using System;

namespace Umi.RhinoMaster.Saving;

public class SaveHookBypasser : ISaveHookBypasser
{
    private int bypassCount;

    public bool BypassSaveHooks => bypassCount != 0;

    public IDisposable CreateBypassContext()
    {
        return new BypassContext(this);
    }

    private void DecrementBypassCount()
    {
        bypassCount -= 1;
    }

    private void IncrementBypassCount()
    {
        bypassCount += 1;
    }

    public class BypassContext : IDisposable
    {
        private readonly SaveHookBypasser registry;

        public BypassContext(SaveHookBypasser registry)
        {
            this.registry = registry;
            registry.IncrementBypassCount();
        }

        ~BypassContext()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            registry.DecrementBypassCount();
        }
    }
}
