/*
 * Marker attribute with no members, so applying it carries no data.
 */
using System;

namespace Shared.DApp.Generic.Interfaces {
    internal sealed class GTProjectBuilderAttribute : Attribute {
    }
}
