/*
 * Client side of the named-pipe channel: it connects to the host whose pipe name is derived from
 * the given app name plus "/remote", and forwards one service call per method.
 */
using System.ServiceModel;
using GARDENOR.Shared.Util;
using NLog;
using Shared;

namespace GARDENOR.Comm
{
    public class GTCommSender : ClientBase<IGTService>
    {
        public const string Conf = "conf";
        public const string Starter = "starter";
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public GTCommSender(string appName) : base(new System.ServiceModel.Description.ServiceEndpoint(
            System.ServiceModel.Description.ContractDescription.GetContract(typeof(IGTService)),
            new NetNamedPipeBinding(),
            new EndpointAddress(GTCommUtil.GenerateNamedPipe(appName) + "/" + GTCommUtil.RemoteEndPoint)))
        {
        }

        /// <summary>
        /// Any failure, such as no host listening on the pipe, yields false, so this call doubles
        /// as a presence probe.
        /// </summary>
        public bool InvokeAreYouTHere()
        {
            try
            {
                return Channel.AreYouThere();
            }
            catch
            {
                return false;
            }
        }

        public void InvokeBringToForeGround()
        {
            Logger.Info("Sending show window");
            // Unlike the probe, faults from this call and from StartProject propagate to the
            // caller.
            Channel.BringToForeGround();
        }

        public void InvokeStartProject(string projectName)
        {
            Logger.Info("Sending start project {0}", projectName);
            Channel.StartProject(projectName);
        }

        public static void SendValidateProjectsStarter()
        {
            Logger.Info("Sending validate projects");
            try
            {
                // Always targets the "starter" pipe with a fresh sender; connection errors are
                // ignored.
                new GTCommSender(Starter).Channel.InvokeStartValidateProjects();
            }
            catch
            {
                // Ignore
            }
        }
    }
}
