/*
 * Turns a Rhino display conduit on only while the caller has asked for it and a project context is
 * open. The requested state lives in isEnabled. The wrapped conduit's real state is recomputed
 * from it in the setter, forced off on project close, and restored on project open through the
 * shared event source. WrappedDisplayConduit adapts Rhino's conduit to IRhinoDisplayConduit, so
 * the internal constructor accepts any implementation of that interface.
 */
using Umi.RhinoServices.Context;
using Umi.RhinoServices.UmiEvents;

namespace Umi.RhinoServices.Previewing
{
    public sealed class UmiDisplayConduit : IUmiDisplayConduit
    {
        private readonly IContextService contextService;
        private readonly IRhinoDisplayConduit wrappedConduit;
        private bool isEnabled;

        public UmiDisplayConduit(Rhino.Display.DisplayConduit conduit)
            : this(new WrappedDisplayConduit(conduit), new ContextService(), UmiEventSource.Instance)
        {
        }

        internal UmiDisplayConduit(IRhinoDisplayConduit rhinoDisplayConduit, IContextService contextService, UmiEventSource eventSource)
        {
            this.contextService = contextService;
            wrappedConduit = rhinoDisplayConduit;
            eventSource.ProjectClosed += OnProjectClosed;
            eventSource.ProjectOpened += OnProjectOpened;
            isEnabled = false;
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                // A request alone is not enough: with no context open the wrapped conduit stays
                // off. For example, setting IsEnabled = true before any project opens leaves it
                // off until OnProjectOpened runs.
                wrappedConduit.IsEnabled = isEnabled && IsUmiActive;
            }
        }

        private bool IsUmiActive => contextService.Context is not null;

        private void OnProjectClosed(object sender, System.EventArgs e)
        {
            // isEnabled is kept, so the next project open can turn drawing back on.
            wrappedConduit.IsEnabled = false;
        }

        private void OnProjectOpened(object sender, UmiContext e)
        {
            // Reapplies the stored request without checking IsUmiActive, so a conduit requested
            // before opening starts drawing now.
            wrappedConduit.IsEnabled = isEnabled;
        }
    }

    internal class WrappedDisplayConduit : IRhinoDisplayConduit
    {
        private readonly Rhino.Display.DisplayConduit wrapped;

        public WrappedDisplayConduit(Rhino.Display.DisplayConduit wrapped)
        {
            this.wrapped = wrapped;
        }

        public bool IsEnabled
        {
            get => wrapped.Enabled;
            set => wrapped.Enabled = value;
        }
    }
}
