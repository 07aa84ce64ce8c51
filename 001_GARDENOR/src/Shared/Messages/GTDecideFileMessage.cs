using System;
using System.Collections.Generic;
using System.IO;
using Shared.ConstructionMode;

namespace Shared.Messages
{
    /// <summary>
    /// Let the user decide about conflicted files
    /// </summary>
    internal class GTDecideFileMessage
    {
        /// <summary>
        /// CTOR w/o parameters, does not display the dialog at all
        /// </summary>
        /// <param name="callBack"></param>
        public GTDecideFileMessage(Action<bool> callBack)
        {
            // With this constructor, CFiles and FileAction stay null. Receivers must check Show
            // before using them.
            Show = false;
            CallBack = callBack;
        }

        /// <summary>
        /// CTOR with dialog information
        /// </summary>
        /// <param name="cFs"></param>
        /// <param name="fileAction"></param>
        /// <param name="callback"></param>
        public GTDecideFileMessage(List<GTConflictedFiles> cFs, Action<FileInfo, FileInfo> fileAction,
            Action<bool> callback)
        {
            // This constructor always sets Show to true, with the files, the per-file action and
            // the callback.
            Show = true;
            CFiles = cFs;
            CallBack = callback;
            FileAction = fileAction;
        }

        /// <summary>
        /// Callback if a file was finished
        /// </summary>
        public Action<bool> CallBack { get; }

        /// <summary>
        /// Conflicted files update
        /// </summary>
        public List<GTConflictedFiles> CFiles { get; }

        /// <inheritdoc />
        /// <summary>
        /// Handling of a source/destination FileInfo object when a button is clicked in the ui
        /// </summary>
        public Action<FileInfo, FileInfo> FileAction { get; internal set; }

        /// <inheritdoc />
        /// <summary>
        /// Should the file update ui be shown
        /// </summary>
        public bool Show { get; internal set; }
    }
}
