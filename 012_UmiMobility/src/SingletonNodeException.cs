using System;

namespace Umi.Mobility
{
	// Indicates something went wrong generating a graph and it is not suitable for use
	// Can be done, probably harmlessly, by having no network edges at all or only having
	// a network with a single node
	public class SingletonNodeException : Exception
	{
		/// <summary>
		/// Raised by Distances when the graph was built from a single node.
		/// </summary>
		internal SingletonNodeException() : base("The mobility network has only a single node.") { }
	}
}
