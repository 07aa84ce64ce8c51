/*
 * WCF service contract with four operations for service clients. Only AreYouThere returns a value
 * (a bool); the other three return nothing.
 */
using System.ServiceModel;

namespace GARDENOR.Comm {
   [ServiceContract]
   public interface IGTService {
      [OperationContract]
      bool AreYouThere();


      [OperationContract]
      void BringToForeGround();

      [OperationContract]
      void InvokeStartValidateProjects();

      [OperationContract]
      void StartProject(string name);
   }
}
