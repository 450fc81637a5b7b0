/*
 * Pairs the NUM_DOC integer with a UUID string through plain settable properties.
 */
namespace ReaderCFDI.BusinessLayer.SQL
{
	public class MasterSummaryDto
	{
		public int NUM_DOC { get; set; }
		public string UUID { get; set; }
	}
}
