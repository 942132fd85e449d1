// Stand-in for ClickOnce (System.Deployment.Application), which Mono lacks. A program started here
// is never network-deployed: IsNetworkDeployed is false, and CurrentDeployment throws
// InvalidDeploymentException, as ClickOnce does then.
using System;

namespace System.Deployment.Application
{
    public class ApplicationDeployment
    {
        private ApplicationDeployment()
        {
        }

        public static bool IsNetworkDeployed
        {
            get { return false; }
        }

        public static ApplicationDeployment CurrentDeployment
        {
            get { throw new InvalidDeploymentException("The application is not network-deployed."); }
        }

        public UpdateCheckInfo CheckForDetailedUpdate()
        {
            throw new InvalidDeploymentException("The application is not network-deployed.");
        }

        public bool Update()
        {
            throw new InvalidDeploymentException("The application is not network-deployed.");
        }
    }

    public class UpdateCheckInfo
    {
        private UpdateCheckInfo()
        {
        }

        public bool UpdateAvailable { get; private set; }
        public bool IsUpdateRequired { get; private set; }
    }

    /// <summary>
    /// Derives straight from SystemException in this stub; in the library, this and
    /// DeploymentDownloadException derive from DeploymentException.
    /// </summary>
    public class InvalidDeploymentException : SystemException
    {
        public InvalidDeploymentException(string message)
            : base(message)
        {
        }
    }

    public class DeploymentDownloadException : SystemException
    {
    }
}
