using System.Linq;

namespace PhotoBooth.Base.Billing
{
	/// <summary>
	/// Abstraction layer built to decouple POS application from billing/payment system
	/// </summary>
	public class Payment
	{
		/// <summary>
		/// Has no members yet; callers only construct it.
		/// </summary>
		public Payment() { }
	}
}
