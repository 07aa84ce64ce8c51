/*
 * Full database contract that joins the read, create, delete and update interfaces. It adds
 * copying from main, a pre-upgrade save, database switching and psf key lookup by project.
 */
using System.Collections.Generic;
using Shared.DB.Enums;
using GARDENOR.Shared.DB.DTO;

namespace GARDENOR.Shared.DB {
   public interface IGTDataBase : IGTDataBaseRead, IGTDataBaseCreate, IGTDataBaseDelete, IGTDataBaseUpdate {
      void CopyDbFromMain();

      void SaveBeforeUpgrade();
      string DatabasePath { get; }

      void ChangeDatabase();
      void ChangeDatabase(string dbFile);

      IEnumerable<GTPsfKeyUsageDto> GetPsfKeyForProject(long id, GTAccessGroupType type);
   }
}
