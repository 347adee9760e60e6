/*
 * Contract exposing five settable postal address fields, all of them strings.
 */
namespace PhotoBooth.Base.Models.Interfaces
{
    public interface IAddress
    {
        string Address1 { get; set; }
        string Address2 { get; set; }
        string City { get; set; }
        string State { get; set; }
        string PostalCode { get; set; }

    }
}
