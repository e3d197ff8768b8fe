/*
 * Selects which library field applies: all fields, Name or Number, numbered 1 to 3.
 */
using MediatR;
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.Core.SubDomain.Queries.Requests;
using Microsoft.Extensions.Logging;

namespace Portals.ObroLin.Core.SubDomain.Queries.Library
{
    public enum FieldName { AllFields = 1, Name = 2, Number = 3 }
}
