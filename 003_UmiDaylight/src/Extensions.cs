/*
 * Forget lets a caller drop a task unawaited; its body is empty.
 */
using System.Threading.Tasks;

namespace Umi.Daylight
{
	public static class Extensions
	{
		public static void Forget(this Task task) { }
	}
}
