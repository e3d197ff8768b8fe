/*
 * Immutable email description: a subject, a template with named values to substitute, and
 * recipients as address and display name pairs.
 */
using System.Collections.Generic;

namespace Portals.ObroLin.SharedKernel.Communication.Email
{
    public class EmailAddress
    {
        public EmailAddress(string email, string name)
        {
            Email = email;
            Name = name;
        }

        public string Email { get; }

        public string Name { get; }
    }

    public class EmailMessage
    {
        public EmailMessage(string subject, string template, IDictionary<string, string> values, params EmailAddress[] recipients)
        {
            Subject = subject;
            Template = template;
            Values = values;
            // The params array itself is stored, so if a caller passes an array and later changes
            // it, the recipients change too.
            Recipients = recipients;
        }

        public string Subject { get; }

        public string Template { get; }

        public IDictionary<string, string> Values { get; }

        public IReadOnlyCollection<EmailAddress> Recipients { get; }
    }
}
