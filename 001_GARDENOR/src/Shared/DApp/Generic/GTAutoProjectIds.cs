/*
 * Process-wide singleton handing out descending ids by atomic decrement; after Reset the first id
 * is int.MaxValue - 1, and before any Reset it is -1.
 */
using System.Threading;

namespace Shared.DApp.Generic {
    internal class GTAutoProjectIds {
        private static readonly GTAutoProjectIds Instance = new GTAutoProjectIds();
        private int _id;

        private GTAutoProjectIds() {
        }

        public int GetId() => Interlocked.Decrement(ref _id);

        public static GTAutoProjectIds GetInstance() => Instance;

        internal void Reset() => _id = int.MaxValue;
    }
}
