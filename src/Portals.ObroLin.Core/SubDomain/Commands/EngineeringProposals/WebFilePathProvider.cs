/*
 * Answers the root path with the hosting environment's WebRootPath, read on each access rather
 * than stored.
 */
using Microsoft.AspNetCore.Hosting;

namespace Portals.ObroLin.Core.SubDomain.Commands.EngineeringProposals
{
    internal class WebFilePathProvider : IFilePathProvider
    {
        private readonly IWebHostEnvironment _environment;

        public WebFilePathProvider(IWebHostEnvironment environment)
        {
            _environment = environment;
        }

        public string RootAppPath => _environment.WebRootPath;
    }
}
