/*
 * Holds one license server row. SetToDefault resets every field except Id, uses system environment
 * 1, and returns the same instance so it can be chained.
 */
using Shared.Enums.SUT;

// ReSharper disable once CheckNamespace
namespace GARDENOR.Shared.DB.DTO
{
    public class GARDENORLicServerDto
    {
        public bool Active { get; set; }
        public string Comment { get; set; }
        public long Id { get; set; }
        public string MainServers { get; set; }
        public long SystemEnvId { get; set; }

        public GARDENORLicServerDto SetToDefault()
        {
            Active = false;
            Comment = string.Empty;
            MainServers = string.Empty;
            SystemEnvId = 1;
            return this;
        }
    }
}
