/*
 * Answers zip code lookups and validation from a fixed in-memory table of US zip codes, with no
 * outside calls. Both methods search the same array by exact string match on ZipCode, so a zip
 * that is missing from the table is both unknown and invalid. Each entry supplies only zip,
 * country, state and city, so County is null for all of them.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Portals.ObroLin.Core.Region.Entities;

namespace Portals.ObroLin.Core.Region.Services
{
    class DummyZipCodeLookupService : IZipCodeLookupService
    {
        /// <summary>
        /// Returns null for an unlisted zip. SingleOrDefault would throw if the table ever held the
        /// same zip twice.
        /// </summary>
        public ZipCodeInfo GetZipCodeInfo(string zipCode)
        {
            return _lookupList.SingleOrDefault(i => i.ZipCode == zipCode);
        }

        /// <summary>
        /// countryCode is not used, so "10002" passes whatever country is given. A miss returns a
        /// failed ValidationResult with a fixed message instead of throwing.
        /// </summary>
        public ValidationResult ValidateZipCode(string zipCode, string countryCode = null)
        {
            // just do the dumb lookup
            var lookup = _lookupList
                .SingleOrDefault(i => i.ZipCode == zipCode);

            if (lookup != null)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult("Zip code is invalid.");
        }

        /// <summary>
        /// Every entry uses the four-argument form, leaving County null. City names are stored as
        /// written, such as "NYC" and "LA", with no normalizing.
        /// </summary>
        private ZipCodeInfo[] _lookupList = {
            new ZipCodeInfo("10002", "US", "NY", "NYC"),
            new ZipCodeInfo("10003", "US", "NY", "NYC"),
            new ZipCodeInfo("10004", "US", "NY", "NYC"),
            new ZipCodeInfo("10005", "US", "NY", "NYC"),
            new ZipCodeInfo("10006", "US", "NY", "NYC"),
            new ZipCodeInfo("10007", "US", "NY", "NYC"),
            new ZipCodeInfo("10008", "US", "NY", "NYC"),
            new ZipCodeInfo("10009", "US", "NY", "NYC"),
            new ZipCodeInfo("10010", "US", "NY", "NYC"),

            new ZipCodeInfo("14201", "US", "NY", "Buffalo"),
            new ZipCodeInfo("14202", "US", "NY", "Buffalo"),
            new ZipCodeInfo("14203", "US", "NY", "Buffalo"),
            new ZipCodeInfo("14204", "US", "NY", "Buffalo"),

            new ZipCodeInfo("10470", "US", "NY", "Yonkers"),

            new ZipCodeInfo("94104", "US", "CA", "San Francisco"),
            new ZipCodeInfo("93650", "US", "CA", "Fresno"),
            new ZipCodeInfo("90001", "US", "CA", "LA"),
            new ZipCodeInfo("90002", "US", "CA", "LA"),
            new ZipCodeInfo("90003", "US", "CA", "LA"),
            new ZipCodeInfo("90004", "US", "CA", "LA"),

            new ZipCodeInfo("60601", "US", "IL", "Chicago"),
            new ZipCodeInfo("60602", "US", "IL", "Chicago"),
            new ZipCodeInfo("60603", "US", "IL", "Chicago"),
            new ZipCodeInfo("60604", "US", "IL", "Chicago"),
            new ZipCodeInfo("60605", "US", "IL", "Chicago"),
            new ZipCodeInfo("60606", "US", "IL", "Chicago"),
        };
    }
}
