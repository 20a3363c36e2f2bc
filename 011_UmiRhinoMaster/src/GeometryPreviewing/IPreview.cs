/*
 * Contract for disposable objects that draw themselves when given Rhino display event arguments.
 */
using Rhino.Display;

using System;

namespace Umi.RhinoMaster.GeometryPreviewing;

public interface IPreview : IDisposable {
	void Draw(DrawEventArgs e);
}
