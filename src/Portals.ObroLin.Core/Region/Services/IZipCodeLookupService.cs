/*
 * Returns details for a zip code and validates one, with an optional country code that defaults to
 * null.
 */
using Portals.ObroLin.Core.Region.Entities;
using System.ComponentModel.DataAnnotations;

namespace Portals.ObroLin.Core.Region.Services
{
    public interface IZipCodeLookupService
    {
        ZipCodeInfo GetZipCodeInfo(string zipCode);

        ValidationResult ValidateZipCode(string zipCode, string countryCode = null);
    }
}
