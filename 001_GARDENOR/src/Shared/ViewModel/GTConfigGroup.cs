/*
 * Describes one configuration group for display. The constructor stores the identifying values and
 * a default sort position, then Modify derives the rest from the config type. Modify picks the
 * access group type, the grouping label and an icon built from the MahApps icon packs. For units
 * it can also pick a picture file from the units image folder. Icon and ImageSource go through
 * SetProperty, so the assignments made during construction already raise PropertyChanged.
 */
using System.IO;
using System.Windows;
using MahApps.Metro.IconPacks;
using Shared.DB.Enums;
using Shared.Enums;
using Shared.Extensions;
using Shared.Util;

namespace Shared.ViewModel
{
    public class GTConfigGroup : GTBindableBaseNoValidation, IGTConfigGroup
    {
        private readonly string _groupingType;
        private object _icon;
        private string _imageSource;

        public GTConfigGroup(long id, string name, string groupingType, long systemEnvId, GTConfigType type, bool locked, string folderName = null)
        {
            Name = name;
            Id = id;
            ConfigType = type;
            SystemEnvId = systemEnvId;
            Locked = locked;
            // Must be set before Modify, which reads it in the Unit case.
            _groupingType = groupingType;
            // Taken from the type; SortPos stays settable, so callers can reorder groups later.
            SortPos = type.GetDefaultSortPos();
            Modify(folderName);
        }

        public GTAccessGroupType AccessGroupType { get; private set; }
        public GTConfigType ConfigType { get; }
        public string GroupingType { get; private set; }

        public object Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        public long Id { get; }

        public string ImageSource
        {
            get => _imageSource;
            set => SetProperty(ref _imageSource, value);
        }

        public bool Locked { get; }
        public string Name { get; }
        public int SortPos { get; set; }
        public long SystemEnvId { get; }

        /// <summary>
        /// Returns the first path that exists on disk, checking its first argument before its
        /// second, or null if neither exists.
        /// </summary>
        private string GetUnitIcon(string png, string jpg)
        {
            if (File.Exists(png))
            {
                return png;
            }

            return File.Exists(jpg) ? jpg : null;
        }

        private void Modify(string folderName)
        {
            // The display name of the type is the default label; only the Unit case may replace
            // it.
            GroupingType = ConfigType.GetDisplayNameAttribute();

            // Every case uses the same margin, 22.5 size and centring and differs only in icon
            // kind. Config types with no case keep a null icon and the default access group type.
            switch (ConfigType)
            {
                case GTConfigType.Computer:
                    AccessGroupType = GTAccessGroupType.Computergroup;
                    Icon = new PackIconVaadinIcons
                    {
                        Kind = PackIconVaadinIconsKind.Desktop,
                        Margin = new Thickness(4, 0, 8, 0),
                        Width = 22.5,
                        Height = 22.5,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    break;
                case GTConfigType.Global:
                    AccessGroupType = GTAccessGroupType.Standard;
                    Icon = new PackIconMaterial
                    {
                        Kind = PackIconMaterialKind.ArrowUpBoldCircleOutline,
                        Margin = new Thickness(4, 0, 8, 0),
                        Width = 22.5,
                        Height = 22.5,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    break;
                case GTConfigType.User:
                    AccessGroupType = GTAccessGroupType.Usergroup;
                    Icon = new PackIconMaterial
                    {
                        Kind = PackIconMaterialKind.Account,
                        Margin = new Thickness(4, 0, 8, 0),
                        Width = 22.5,
                        Height = 22.5,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    break;
                case GTConfigType.Unit:
                    AccessGroupType = GTAccessGroupType.Unit;
                    // A caller's grouping type overrides the display name only when it is not
                    // empty; otherwise units keep the type's label.
                    if (!_groupingType.IsEmpty())
                    {
                        GroupingType = _groupingType;
                    }

                    Icon = new PackIconEntypo
                    {
                        Kind = PackIconEntypoKind.Archive,
                        Margin = new Thickness(4, 0, 8, 0),
                        Width = 22.5,
                        Height = 22.5,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    // Without a folder name ImageSource stays null. For folder "Tomato" the
                    // candidates are `<units folder>\_Images\Tomato.jpg` and then `Tomato.png`,
                    // because the .jpg path is passed as the first argument.
                    if (folderName != null)
                    {
                        ImageSource = GetUnitIcon(Path.Combine(GTAppUtil.GetUnitsFolder(), "_Images", folderName + ".jpg"), Path.Combine(GTAppUtil.GetUnitsFolder(), "_Images", folderName + ".png"));
                    }

                    break;
                // This case sets no AccessGroupType, so it keeps its default value.
                case GTConfigType.Create:
                    Icon = new PackIconEntypo
                    {
                        Kind = PackIconEntypoKind.Plus,
                        Margin = new Thickness(4, 0, 8, 0),
                        Width = 22.5,
                        Height = 22.5,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    break;
            }
        }
    }
}
