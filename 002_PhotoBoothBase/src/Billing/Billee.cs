namespace PhotoBooth.Base.Billing
{
	/// <summary>
	/// Person or company being billed, with an optional postal address.
	/// </summary>
	public class Billee
	{
		/// <summary>
		/// Subscriber first name
		/// </summary>
		public string FirstName { get; set; }

		/// <summary>
		/// Subscriber last name
		/// </summary>
		public string LastName { get; set; }

		/// <summary>
		/// Subscriber company name
		/// </summary>

		public string CompanyName { get; set; }

		public Address Address { get; set; }

		public Billee() { }
	}
}
