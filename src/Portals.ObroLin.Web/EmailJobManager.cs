/*
 * Sends email by filling the message template and handing delivery to a background task, so
 * Enqueue returns at once and failures are only logged. Delivery settings come from the Email
 * configuration section. When a pickup directory is configured, messages are written there as
 * files instead of going to the SMTP host.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Portals.ObroLin.SharedKernel.Communication.Email;
using Portals.ObroLin.SharedKernel.Jobs;

namespace Portals.ObroLin.Web
{
    public class EmailJobManager : IJobManager
    {
        private readonly IConfiguration _configuration;
        private readonly ILogger<EmailJobManager> _logger;

        public EmailJobManager(IConfiguration configuration, ILogger<EmailJobManager> logger)
        {
            _configuration = configuration;
            _logger = logger;
        }

        public void Enqueue(EmailMessage message)
        {
            // Each {{Key}} in the template is replaced by its value in turn: "Hi {{Name}}" with
            // Name=X gives "Hi X". A null template becomes empty, and placeholders without a value
            // stay as written.
            var body = message.Values.Aggregate(message.Template ?? string.Empty, (text, value) => text.Replace("{{" + value.Key + "}}", value.Value));
            // The task is not awaited; Send catches its own exceptions, so a failure ends in a log
            // entry rather than reaching the caller.
            Task.Run(() => Send(message, body));
        }

        private void Send(EmailMessage message, string body)
        {
            try
            {
                var settings = _configuration.GetSection("Email");
                // The port defaults to 25 when it is not configured.
                using var client = new SmtpClient(settings["Host"], settings.GetValue("Port", 25));
                var pickupDirectory = settings["PickupDirectory"];
                if (!string.IsNullOrEmpty(pickupDirectory))
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    // CreateDirectory creates the folder when it is missing and returns its full
                    // path, which is used as the pickup location.
                    client.PickupDirectoryLocation = Directory.CreateDirectory(pickupDirectory).FullName;
                }

                // The body is sent as HTML in UTF-8 with 8-bit transfer encoding.
                using var mail = new MailMessage { From = new MailAddress(settings["From"]), Subject = message.Subject, Body = body, IsBodyHtml = true, BodyEncoding = Encoding.UTF8, BodyTransferEncoding = TransferEncoding.EightBit };
                foreach (var recipient in message.Recipients)
                {
                    mail.To.Add(new MailAddress(recipient.Email, recipient.Name));
                }
                client.Send(mail);
                // Recipients are logged as the mail's To collection, joined with commas.
                _logger.LogInformation("Sent '{Subject}' to {Recipients}", message.Subject, string.Join(", ", mail.To));
            }
            catch (Exception exception)
            {
                // Any failure, including a missing sender address, a bad recipient or an
                // unreachable host, is logged with the subject and not rethrown.
                _logger.LogError(exception, "Could not send '{Subject}'", message.Subject);
            }
        }
    }
}
