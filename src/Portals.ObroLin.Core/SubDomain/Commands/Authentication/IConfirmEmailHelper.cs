/*
 * Sends a user an email carrying a token, either to confirm an email address or for a forgotten
 * password.
 */
using MediatR;
using Portals.ObroLin.Core.Authentication.Entities;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Commands.Authentication
{
    internal interface IConfirmEmailHelper
    {
        Task SendConfirmationEmail(User user, string token);

        Task SendForgotPasswordEmail(User user, string token);
    }
}
