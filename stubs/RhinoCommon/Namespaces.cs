// Stand-in for RhinoCommon (the Rhino host): namespaces the plug-ins import without using anything from them.
namespace Rhino.Collections { internal class Imported { } }
namespace Rhino.DocObjects.Custom { internal class Imported { } }
namespace Rhino.Runtime.InProcess { internal class Imported { } }
namespace Rhino.UI.Controls { internal class Imported { } }
namespace Rhino.UI.Forms { internal class Imported { } }
