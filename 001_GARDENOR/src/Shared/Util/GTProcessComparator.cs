/*
 * Treats processes as equal when their Ids match; two nulls compare unequal, and hashing a null
 * throws ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Shared.Util {
    internal sealed class GTProcessComparator : IEqualityComparer<Process> {
        public bool Equals(Process x, Process y) {
            if (y is null) return false;
            return x != null && x.Id == y.Id;
        }

        public int GetHashCode(Process obj) {
            if (obj is null) throw new ArgumentNullException(nameof(obj));
            return obj.Id.GetHashCode();
        }
    }
}
