/*
 * Creates a work-in-progress report from pasted HTML embed code. The handler parses the code with
 * HtmlAgilityPack and requires an iframe at the top level. It fills in default dimensions where
 * missing and stores the rewritten iframe markup together with its src. Input with no such iframe
 * returns a failure result and nothing is saved.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using HtmlAgilityPack;
using Portals.ObroLin.Core.Analytics;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.SubDomain.Commands.Analytics
{
    public class CreateWorkInProgressReportCommand : ICommand  {
        public string IframeCode { get; set; }
    }

    internal class CreateWorkInProgressReportCommandHandler : ICommandHandler<CreateWorkInProgressReportCommand>
    {
        private readonly IRepository<WorkInProgressReport> _repository;
        private readonly IUnitOfWork _unitOfWork;

        public CreateWorkInProgressReportCommandHandler(IRepository<WorkInProgressReport> repository,
            IUnitOfWork unitOfWork)
        {
            _repository = repository;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(CreateWorkInProgressReportCommand command, CancellationToken cancellationToken)
        {
            WorkInProgressReport report = GetReportFromCode(command.IframeCode);
            if (report == null)
            {
                return CommandResult.Failure(new[] { "Code doesn't hold an iframe." });
            }

            _repository.Add(report);

            await _unitOfWork.SaveChangesAsync();
            return CommandResult.Success();

        }

        private static WorkInProgressReport GetReportFromCode(string iframeCode)
        {
            var doc = new HtmlDocument();

            // A null input is parsed as an empty document, which then has no iframe and yields
            // failure.
            doc.LoadHtml(iframeCode ?? string.Empty);
            // The relative XPath "iframe" matches only a direct child of the document node, so an
            // iframe nested inside a div is not found.
            HtmlNode iframe = doc.DocumentNode.SelectSingleNode("iframe");
            if (iframe == null)
            {
                return null;
            }
            HtmlAttribute width = iframe.Attributes["width"];
            HtmlAttribute height = iframe.Attributes["height"];
            HtmlAttribute src = iframe.Attributes["src"];
            // A missing width or height gets 1024 or 768. An attribute that is present is kept
            // even if its value is empty.
            if (width == null)
            {
                iframe.SetAttributeValue("width", "1024");
            }

            if (height == null)
            {
                iframe.SetAttributeValue("height", "768");
            }

            // Only the first top-level iframe's outer HTML is kept. For example, "<p>x</p><iframe
            // src=a></iframe>" becomes that iframe with width="1024" and height="768" added.
            iframeCode = doc.DocumentNode.SelectSingleNode("iframe").OuterHtml;
            // src is read before the rewrite and is null when the iframe has no src attribute.
            return new WorkInProgressReport(iframeCode, src?.Value);
        }

        
    }

}
