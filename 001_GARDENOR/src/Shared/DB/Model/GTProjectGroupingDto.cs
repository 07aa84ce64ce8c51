/*
 * Bindable view model of a project grouping whose setters raise change notification and start
 * dependent updates. Setting Color applies a custom background through the base class, and setting
 * Image copies it into DisplayedImage. Setting GroupType makes the grouping read-only for every
 * type except Custom. Setting Description also raises a change for DescriptionVisibility.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Shared.Util;
using Shared.Enums;
using Shared.Extensions;
using Shared.ViewModel;

namespace Shared.DB.Model
{
    public class GTProjectGroupingDto : GTColoredBindableBase
    {
        private string _color;
        private string _description;
        private string _displayedImage;
        private GTProjectGrouping _groupType;
        private string _image;
        private long _intId;
        private bool _locked;
        private string _name;
        private SolidColorBrush _optimalForeGround;
        private long _pos;
        private bool _readOnly;
        private bool _showInApp;

        public string Color
        {
            get => _color;
            set
            {
                // The background is reapplied only when SetProperty reports a change.
                if (SetProperty(ref _color, value))
                    SetCustomBackground(value);
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                SetProperty(ref _description, value);
                // DescriptionVisibility is computed, so it needs this explicit notification to
                // refresh.
                RaisePropertyChanged("DescriptionVisibility");
            }
        }

        /// <summary>
        /// A description of only whitespace also collapses, because "  " trims to empty.
        /// </summary>
        public Visibility DescriptionVisibility => string.IsNullOrEmpty(Description) || Description.Trim().IsEmpty()
            ? Visibility.Collapsed
            : Visibility.Visible;

        public string DisplayedImage
        {
            // With no stored image, the group type's string attribute is used. Otherwise the
            // stored name is joined to the projects image folder, so "a.png" becomes
            // <folder>/a.png.
            get => _displayedImage.IsEmpty() ? GroupType.GetStringAttribute() : System.IO.Path.Combine(GTAppUtil.GetProjectsImageFolder(), _displayedImage);
            set => SetProperty(ref _displayedImage, value);
        }

        public GTProjectGrouping GroupType
        {
            get => _groupType;
            set
            {
                SetProperty(ref _groupType, value);
                // ReadOnly is set on every GroupType assignment, even when SetProperty saw no
                // change.
                ReadOnly = value != GTProjectGrouping.Custom;
            }
        }

        public string Image
        {
            get => _image;
            set
            {
                // DisplayedImage follows only when Image actually changes.
                if (SetProperty(ref _image, value))
                    DisplayedImage = value;
            }
        }

        public long IntId
        {
            get => _intId;
            set => SetProperty(ref _intId, value);
        }

        public bool Locked
        {
            get => _locked;
            set => SetProperty(ref _locked, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public SolidColorBrush OptimalForeGround
        {
            get => _optimalForeGround;
            set => SetProperty(ref _optimalForeGround, value);
        }

        public long Pos
        {
            get => _pos;
            set => SetProperty(ref _pos, value);
        }

        public bool ReadOnly
        {
            get => _readOnly;
            set => SetProperty(ref _readOnly, value);
        }

        public bool ShowInApp
        {
            get => _showInApp;
            set => SetProperty(ref _showInApp, value);
        }
    }
}
