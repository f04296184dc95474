/*
 * Shared numeric limits for appointment links and periodic garbage collection.
 */
namespace PrineVio
{
	public class Constants
	{
		public const int			ApptLinksCapacity = 50;
		public const int			GarbageCollectionInterval = 25;	// collect garbage after this number of prop loops

		public Constants()
		{}
	}
}
