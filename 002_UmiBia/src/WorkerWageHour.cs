/*
 * A mutable wrapper around a single double, WageText.
 */
namespace Umi.Bia
{
    internal class WorkerWageHour
    {
        public double WageText { get; set; }
    }
}
