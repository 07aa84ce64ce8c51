/*
 * Lists license server records from the database for editing, tracks the selected one and lets
 * them be reordered by drag and drop. FetchData reloads both lists and renumbers SortPos, while
 * Drop saves a new SortPos for every entry and sends a GTSortChangedMessage. CreateNew and
 * OnDelete change the database first and then call FetchData so the lists match it. The
 * constructor loads and then selects the first entry, so CurrentLicServer starts set.
 */
using System.Windows;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using GongSolutions.Wpf.DragDrop;
using Shared.ViewModel;
using Shared.Messages;
using System.Collections.Generic;

namespace GARDENOR.ViewModel
{
public class GTCreoLicServerViewModel : GTBindableBaseNoValidation, IGTHasFetch, IDropTarget
    {
        private GARDENOR.Shared.DB.DTO.GTCreoLicServerDto _currentLicServer;
        public GARDENOR.Shared.DB.DTO.GTCreoLicServerDto CurrentLicServer
        {
            get => _currentLicServer;
            set => SetProperty(ref _currentLicServer, value);
        }
        public ObservableCollection<GARDENOR.Shared.DB.DTO.GTCreoLicServerDto> LicServer { get => _licServer; set => SetProperty(ref _licServer, value); }
        /// <summary>
        /// Same records as LicServer, preceded by the one default-constructed dto that FetchData
        /// adds first.
        /// </summary>
        public ObservableCollection<GARDENOR.Shared.DB.DTO.GTCreoLicServerDto> LicServerWithEmpty { get => _licServerWithEmpty; set => SetProperty(ref _licServerWithEmpty, value); }

        private ObservableCollection<GARDENOR.Shared.DB.DTO.GTCreoLicServerDto> _licServer = new ObservableCollection<GARDENOR.Shared.DB.DTO.GTCreoLicServerDto>();
        private ObservableCollection<GARDENOR.Shared.DB.DTO.GTCreoLicServerDto> _licServerWithEmpty = new ObservableCollection<GARDENOR.Shared.DB.DTO.GTCreoLicServerDto>();

        public GTCreoLicServerViewModel()
        {
            FetchData();
            SelectFirstMember();
        }

        /// <summary>
        /// Accepts any drag as a move shown with an insert marker; Drop ignores data that is not a
        /// license server dto.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            dropInfo.Effects = DragDropEffects.Move;
        }

        public void Drop(IDropInfo dropInfo)
        {
            var sourceItem = dropInfo.Data as GARDENOR.Shared.DB.DTO.GTCreoLicServerDto;
            if (sourceItem == null) return;
            // Corrects for the dragged item leaving its old slot. For example, after FetchData A,
            // B, C have SortPos 1, 2, 3, and dropping A at InsertIndex 3 gives 2, so A lands after
            // C.
            var targetIndex = dropInfo.InsertIndex > sourceItem.SortPos ? dropInfo.InsertIndex - 1 : dropInfo.InsertIndex;
            var elements = LicServer.OrderBy(x=>x.SortPos).ThenBy(x=>x.DisplayName).ThenBy(x=>x.IntId).Cast<object>().Select(o => o as GARDENOR.Shared.DB.DTO.GTCreoLicServerDto).ToList();
            elements.Remove(sourceItem);

            // -1 goes to the front and an index past the end is appended.
            if (targetIndex == -1)
                elements.Insert(0, sourceItem);
            else if (targetIndex > elements.Count)
                elements.Add(sourceItem);
            else elements.Insert(targetIndex, sourceItem);
            // Every entry gets its 0-based position in the reordered list and is saved, e.g. B=0,
            // C=1, A=2 above; FetchData numbers from 1 again on the next load.
            foreach (var element in LicServer.OrderBy(x=>x.SortPos).ThenBy(x=>x.DisplayName).ThenBy(x=>x.IntId).Cast<object>().Select(o => o as GARDENOR.Shared.DB.DTO.GTCreoLicServerDto))
            {
                element.SortPos = elements.IndexOf(element);
                GARDENOR.Shared.DB.GTDataBase.GetInstance().UpdateCreoLicServer(element);
            }
            Messenger.Default.Send(new GTSortChangedMessage());
        }
        
        
        /// <summary>
        /// Orders by SortPos, then DisplayName, then IntId, and renumbers SortPos 1, 2, 3 and so on
        /// in memory only; nothing is saved here.
        /// </summary>
        public void FetchData()
        {
            LicServer.Clear();
            LicServerWithEmpty.Clear();
            LicServerWithEmpty.Add(new GARDENOR.Shared.DB.DTO.GTCreoLicServerDto());
            var i = 1;
            foreach (var dto in GARDENOR.Shared.DB.GTDataBase.GetInstance().GetAllCreoLicServer().OrderBy(x=>x.SortPos).ThenBy(x=>x.DisplayName).ThenBy(x=>x.IntId))
            {
                dto.SortPos = i;
                LicServer.Add(dto);
                LicServerWithEmpty.Add(dto);
                i++;
            }

            RaisePropertyChanged(nameof(LicServer));
            RaisePropertyChanged(nameof(LicServerWithEmpty));
        }

        public void CreateNew()
        {
            var new_ = GARDENOR.Shared.DB.GTDataBase.GetInstance().CreateCreoLicServer();
            FetchData();
            CurrentLicServer = new_;
        }

        /// <summary>
        /// Keeps the selection if LicServer still contains it after the reload, otherwise falls
        /// back to the first entry.
        /// </summary>
        public void OnDelete(GARDENOR.Shared.DB.DTO.GTCreoLicServerDto key)
        {
            GARDENOR.Shared.DB.GTDataBase.GetInstance().DeleteCreoLicServer(key);
            FetchData();
            if (LicServer.Contains(CurrentLicServer)) return;
            SelectFirstMember();
        }

        /// <summary>
        /// An empty list makes First throw, and a new blank dto is selected instead, so
        /// CurrentLicServer is not left null.
        /// </summary>
        private void SelectFirstMember()
        {
            try
            {
                CurrentLicServer = LicServer.First();
            }
            catch
            {
                CurrentLicServer = new GARDENOR.Shared.DB.DTO.GTCreoLicServerDto();
            }
        }
    }
} 
