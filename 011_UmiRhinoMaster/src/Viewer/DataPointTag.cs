/*
 * Links a chart point to its Rhino object id and holds a delegate that AdaptiveChart calls with
 * the point's X and first Y value to build its tooltip.
 */
namespace Umi.RhinoMaster.Viewer
{
    using System;

    internal class DataPointTag
    {
        public Guid CorrespondingObjectId { get; private set; }

        public DataPointTag(Guid correspondingObjectId, ToolTipCreator createToolTip)
        {
            this.CorrespondingObjectId = correspondingObjectId;
            this.toolTipCreator = createToolTip;
        }
        
        public delegate string ToolTipCreator(double x, double y);
        private ToolTipCreator toolTipCreator;

        public string CreateToolTip(double x, double y) => toolTipCreator(x, y);
    }
}
