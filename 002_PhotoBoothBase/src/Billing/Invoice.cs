
/*
 * Empty invoice type that has only a parameterless constructor.
 */
namespace PhotoBooth.Base.Billing
{
	public class Invoice
	{
		public Invoice() { }
	}
}
