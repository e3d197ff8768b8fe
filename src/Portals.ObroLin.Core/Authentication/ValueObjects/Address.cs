/*
 * Value object for a user's postal and phone details. The short constructor sets phone, city,
 * state, country and zip. The long one chains to it and adds both address lines and fax, which the
 * short one leaves null. ContainsValue supports a text search across the location fields.
 */
using Portals.ObroLin.Core.Region.Entities;
using Portals.ObroLin.SharedKernel.Domain.ValueObjects;
using System.Collections.Generic;

namespace Portals.ObroLin.Core.Authentication.ValueObjects
{
    public class Address : ValueObject
    {
        protected Address() { }

        public Address(string phone, string cityName, State state, Country country, string zipcode)
        {
            Phone = phone;
            CityName = cityName;
            State = state;
            Country = country;
            ZipCode = zipcode;
        }

        public Address(string address1, string address2, string fax, string phone, string cityName, State state, Country country, string zipcode) : this(phone, cityName, state, country, zipcode)
        {
            Address1 = address1;
            Address2 = address2;
            Fax = fax;
        }

        public string Phone { get; private set; }
        public string Fax { get; private set; }
        public string Address1 { get; private set; }
        public string Address2 { get; private set; }
        public string CityName { get; private set; }
        public virtual Country Country { get; private set; }
        public virtual State State { get; private set; }
        public string ZipCode { get; private set; }

        /// <summary>
        /// searchValue must not be null. The city must equal the lowered search text, while the zip
        /// only has to contain it: "9021" matches zip "90210" but does not match city "Boston".
        /// State and Country decide their own matching through Match.
        /// </summary>
        public bool ContainsValue(string searchValue)
        {
            searchValue = searchValue.ToLower();
            return this.CityName.ToLower() == searchValue ||
                State.Match(searchValue) ||
                Country.Match(searchValue) ||
                ZipCode.ToLower().Contains(searchValue);
        }

        /// <summary>
        /// Yields all eight stored fields in a fixed order, including Phone and Fax, as this
        /// value's components.
        /// </summary>
        protected override IEnumerable<object> GetValues()
        {
            yield return this.Phone;

            yield return this.Fax;

            yield return this.Address1;

            yield return this.Address2;

            yield return this.Country;

            yield return this.State;

            yield return this.CityName;

            yield return this.ZipCode;
        } 
    }
}
