using Newtonsoft.Json;

namespace PhotoBooth.Base.Billing
{
	/// <summary>
	/// Generic postal address; subclasses map country-specific names onto Region and PostalCode.
	/// </summary>
	public class Address
	{
		/// <summary>
		/// Physical street address, used for shipping and 1099-related 
		/// documents.
		/// </summary>
		public string Address1 { get; set; }

		/// <summary>
		/// Physical street address (optional).
		/// </summary>
		public string Address2 { get; set; }

		/// <summary>
		/// Physical (vanity) city, used for shipping and 1099-related 
		/// documents.
		/// </summary>
		public string City { get; set; }

		/// <summary>
		/// Physical (vanity) region, used for shipping and 1099-related 
		/// documents.
		/// </summary>
		public string Region { get; set; }

		/// <summary>
		/// Physical (vanity) postal code, used for shipping and 1099-related 
		/// documents.
		/// </summary>
		public string PostalCode { get; set; }

		/// <summary>
		/// Physical (vanity) country, used for shipping and 1099-related 
		/// documents.
		/// </summary>
		public string Country { get; set; }

		/// <summary>
		/// Serializes all public properties as JSON, so a USAddress also shows State and Zip next
		/// to Region and PostalCode.
		/// </summary>
		public override string ToString()
		{
			string jsonThis = JsonConvert.SerializeObject(this);
			return jsonThis;
		}

		public Address() { }
	}
}
