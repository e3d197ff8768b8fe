/*
 * Plain data holder for a zip code lookup result: the zip, country and state codes, plus optional
 * city and county. Every field stays settable after construction.
 */
namespace Portals.ObroLin.Core.Region.Entities
{
    public class ZipCodeInfo
    {
        public string ZipCode { get; set; }
        public string CountryCode { get; set; }
        public string StateCode { get; set; }
        public string City { get; set; }
        public string County { get; set; }

        public ZipCodeInfo()
        { }

        /// <summary>
        /// City and county default to null, so a caller may pass only the zip, country and state
        /// codes.
        /// </summary>
        public ZipCodeInfo(string zipCode, string countryCode, string stateCode, string city = null, string county = null)
        {
            ZipCode = zipCode;
            CountryCode = countryCode;
            StateCode = stateCode;
            City = city;
            County = county;
        }
    }
}
