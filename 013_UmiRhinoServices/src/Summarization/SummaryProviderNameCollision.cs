/*
 * Carries a single summary provider name, exactly as passed to the constructor.
 */
namespace Umi.RhinoServices.Summarization
{
    internal class SummaryProviderNameCollision
    {
        public SummaryProviderNameCollision(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
