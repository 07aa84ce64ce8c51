/*
 * Shared ascending sort-key sets for project lists. ProjectSortDescriptions orders by starter
 * group position, group position, sort position, project name and display name.
 * LiveSortDescriptions names the same properties as plain strings, and PrjSortDescriptions keeps
 * only the last three keys.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.ViewModel.Controls;
using GARDENOR.ViewModel;
using NLog;
using Shared.DApp.Generic;
using Shared.DB.Model;
using Shared.Extensions;
using GARDENOR.Shared.UI.Generics;
using Shared.ViewModel;

namespace GARDENOR.Configurator.UI
{
    public static class GTProjectSortingHelper
    {
        /// <summary>
        /// Earlier keys win. Two projects with equal StarterGroupPos and GroupPos are ordered by
        /// SortPos, then PrjName, then DisplayName.
        /// </summary>
        public static readonly SortDescription[] ProjectSortDescriptions =
        {
            new("StarterGroupPos", ListSortDirection.Ascending),
            new("GroupPos", ListSortDirection.Ascending),
            new("SortPos", ListSortDirection.Ascending),
            new("PrjName", ListSortDirection.Ascending),
            new("DisplayName", ListSortDirection.Ascending)
        };

        /// <summary>
        /// Copies the property names and order of ProjectSortDescriptions. A key added to one array
        /// does not appear in the other.
        /// </summary>
        public static readonly string[] LiveSortDescriptions =
        {
            "StarterGroupPos",
            "GroupPos",
            "SortPos",
            "PrjName",
            "DisplayName"
        };

        /// <summary>
        /// Leaves out both group-position keys, so ordering is by SortPos and then the two names.
        /// </summary>
        public static readonly SortDescription[] PrjSortDescriptions =
        {
            new("SortPos", ListSortDirection.Ascending),
            new("PrjName", ListSortDirection.Ascending),
            new("DisplayName", ListSortDirection.Ascending)
        };
    }
}
