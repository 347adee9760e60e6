using Newtonsoft.Json;

namespace PhotoBooth.Base.Billing
{
	public class USAddress : Address
	{
		/// <summary>
		/// Physical (vanity) state, used for shipping and 1099-related 
		/// documents. Must be a two-letter abbreviation of a US state,
		/// all caps, e.g. CA, or GA.
		/// </summary>
		public string State { get { return Region; } set { Region = value; } }

		/// <summary>
		/// Physical (vanity) ZIP code, used for shipping and 1099-related 
		/// documents. Must be in XXXXX or XXXXX-XXXX format.
		/// </summary>
		public string Zip { get { return PostalCode; } set { PostalCode = value; } }
	}
}
