/*
 * Applies the same editing, selection and drag-reorder pattern as the license server view model to
 * PSF key records. FetchData loads and renumbers them, and Drop saves each new SortPos through
 * UpdateCreoPsfFile and sends a GTSortChangedMessage. CreateNew and OnDelete change the database
 * before reloading.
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
public class GTCreoPsfKeysViewModel : GTBindableBaseNoValidation, IGTHasFetch, IDropTarget
    {
        private GARDENOR.Shared.DB.DTO.GTCreoLicFilesDto _currentPsf;
        public GARDENOR.Shared.DB.DTO.GTCreoLicFilesDto CurrentPsf
        {
            get => _currentPsf;
            set => SetProperty(ref _currentPsf, value);
        }
        
        /// <summary>
        /// The only list here; unlike the server model there is no variant with a blank leading
        /// entry.
        /// </summary>
        public ObservableCollection<GARDENOR.Shared.DB.DTO.GTCreoLicFilesDto> PsfKeys { get => _psfKeys; set => SetProperty(ref _psfKeys, value); }

        private ObservableCollection<GARDENOR.Shared.DB.DTO.GTCreoLicFilesDto> _psfKeys = new ObservableCollection<GARDENOR.Shared.DB.DTO.GTCreoLicFilesDto>();

        public GTCreoPsfKeysViewModel()
        {
            FetchData();
            SelectFirstMember();
        }

        /// <summary>
        /// Every drag is accepted as a move; data that is not a PSF dto is filtered out in Drop.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            dropInfo.Effects = DragDropEffects.Move;
        }

        public void Drop(IDropInfo dropInfo)
        {
            var sourceItem = dropInfo.Data as GARDENOR.Shared.DB.DTO.GTCreoLicFilesDto;
            if (sourceItem == null) return;
            // Moves the index down by one when an item moves later, since removing it first closes
            // its old slot. For example, with A to D numbered 1 to 4, B dropped at InsertIndex 4
            // gets 3 and ends up last.
            var targetIndex = dropInfo.InsertIndex > sourceItem.SortPos ? dropInfo.InsertIndex - 1 : dropInfo.InsertIndex;
            var elements = PsfKeys.OrderBy(x=>x.SortPos).ThenBy(x=>x.DisplayName).ThenBy(x=>x.IntId).Cast<object>().Select(o => o as GARDENOR.Shared.DB.DTO.GTCreoLicFilesDto).ToList();
            elements.Remove(sourceItem);

            if (targetIndex == -1)
                elements.Insert(0, sourceItem);
            else if (targetIndex > elements.Count)
                elements.Add(sourceItem);
            else elements.Insert(targetIndex, sourceItem);
            // Writes 0-based positions from the reordered list, e.g. A=0, C=1, D=2, B=3 above,
            // saving every entry and not only the moved one.
            foreach (var element in PsfKeys.OrderBy(x=>x.SortPos).ThenBy(x=>x.DisplayName).ThenBy(x=>x.IntId).Cast<object>().Select(o => o as GARDENOR.Shared.DB.DTO.GTCreoLicFilesDto))
            {
                element.SortPos = elements.IndexOf(element);
                GARDENOR.Shared.DB.GTDataBase.GetInstance().UpdateCreoPsfFile(element);
            }
            Messenger.Default.Send(new GTSortChangedMessage());
        }
        
        public void FetchData()
        {
            PsfKeys.Clear();
            var i = 1;
            // Ties on SortPos are broken by DisplayName and then IntId, and the in-memory SortPos
            // becomes 1-based.
            foreach (var dto in GARDENOR.Shared.DB.GTDataBase.GetInstance().GetAllPsfKeys().OrderBy(x=>x.SortPos).ThenBy(x=>x.DisplayName).ThenBy(x=>x.IntId))
            {
                dto.SortPos = i;
                PsfKeys.Add(dto);
                i++;
            }

            RaisePropertyChanged(nameof(PsfKeys));
        }

        public void CreateNew()
        {
            // The dto returned by CreatePsfKey becomes the selection after the reload.
            var new_ = GARDENOR.Shared.DB.GTDataBase.GetInstance().CreatePsfKey();
            FetchData();
            CurrentPsf = new_;
        }

        public void OnDelete(GARDENOR.Shared.DB.DTO.GTCreoLicFilesDto key)
        {
            GARDENOR.Shared.DB.GTDataBase.GetInstance().DeletePsfKey(key);
            FetchData();
            if (PsfKeys.Contains(CurrentPsf)) return;
            SelectFirstMember();
        }

        /// <summary>
        /// Falls back to a new blank dto when the list is empty, since First throws then.
        /// </summary>
        private void SelectFirstMember()
        {
            try
            {
                CurrentPsf = PsfKeys.First();
            }
            catch
            {
                CurrentPsf = new GARDENOR.Shared.DB.DTO.GTCreoLicFilesDto();
            }
        }
    }
} 
