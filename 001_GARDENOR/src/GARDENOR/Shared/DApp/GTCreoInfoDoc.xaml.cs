/*
 * Shows a Creo project's information as a document in a window that can print it or save it
 * through a PDF printer. The constructor takes the project from the view model's weak reference
 * and closes at once if there is none; otherwise each page class's Create receives the model,
 * project and Document_View in a fixed sequence. Both handlers send the document's paginator to a
 * print dialog in portrait orientation.
 */
using System;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CreoApp.DApp.Creo.UI.Info;
using GARDENOR.Shared.DApp.Creo.UI;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Core.DApp.Creo;
using Shared.Messages;


namespace GARDENOR.Shared.DApp
{
    /// <summary>
    ///     Interaction logic for GTCreoInfoDoc.xaml
    /// </summary>
    public partial class GTCreoInfoDoc : MetroWindow
    {
        /// <summary>
        /// Section keys of the form a_N, numbered 1 to 23.
        /// </summary>
        public const string PrjInfo = "a_1";
        public const string Net = "a_2";
        public const string App = "a_3";
        public const string AddEnv = "a_4";
        public const string Sync = "a_5";
        public const string Lic = "a_6";
        public const string CreoSettings = "a_7";
        public const string Cleanup = "a_8";
        public const string Write = "a_9";
        public const string WtSettings = "a_10";
        public const string UsedFiles = "a_11";
        public const string Batch = "a_12";
        public const string Sup = "a_13";
        public const string Pro = "a_14";
        public const string Ui = "a_15";
        public const string Val = "a_16";
        public const string Rights = "a_17";
        public const string Appendix = "a_18";
        public const string AllEnv = "a_19";
        public const string GeneratedPro = "a_20";
        public const string DynUi = "a_21";
        public const string GeneratedSup = "a_22";
        public const string GeneratedVal = "a_23";

        #region Fields

        /// <summary>
        /// Null when the weak reference had no target; DoSave then names the output "unknown.pdf".
        /// </summary>
        private readonly GTCreoProject _prj;

        #endregion Fields

        #region Constructors

        public GTCreoInfoDoc(GTCreoInfoViewModel model)
        {
            InitializeComponent();
            _prj = null;
            // A null model yields null rather than false, so comparing with true closes the window
            // in both cases.
            if (model?.Prj.TryGetTarget(out _prj) != true)
            {
                Close();
                return;
            }

            GTPrjInfoPageToc.Create(model, _prj, Document_View, true);
            GTPrjInfoPageInfo.Create(model, _prj, Document_View, true);
            GTPrjInfoPageNetwork.Create(model, _prj, Document_View, true);
            GTPrjInfoPageStarterApp.Create(model, _prj, Document_View, true);
            GTPrjInfoPageAddEnvVariables.Create(model, _prj, Document_View, true);
            GTPrjInfoPageSynchronization.Create(model, _prj, Document_View, true);
            GTPrjInfoPageLicense.Create(model, _prj, Document_View, true);
            GTPrjInfoPageCreoSettings.Create(model, _prj, Document_View, true);
            GTPrjInfoPageWindchill.Create(model, _prj, Document_View, true);
            GTPrjInfoPageUsedFiles.Create(model, _prj, Document_View, true);
            GTPrjInfoPageRights.Create(model, _prj, Document_View, true);
            GTPrjInfoPageEnvSettings.Create(model, _prj, Document_View, true);
            GTPrjInfoPageFinalConfigPro.Create(model, _prj, Document_View, true);
        }

        #endregion Constructors

        #region Methods

        private void DoPrint(object sender, RoutedEventArgs e)
        {
            var pd = new PrintDialog {PrintTicket = {PageOrientation = PageOrientation.Portrait}};
            // Only an explicit false cancels, since ShowDialog returns a nullable bool.
            if (pd.ShowDialog() == false) return;

            pd.PrintDocument(((IDocumentPaginatorSource) Document_View).DocumentPaginator, "GENIUS TOOLS Starter Project Information");
        }

        private void DoSave(object sender, RoutedEventArgs e)
        {
            // The local print server is disposed when saving ends, including on the early return.
            using (var server = new LocalPrintServer())
            {
                var pd = new PrintDialog();

                var queues = server.GetPrintQueues();
                // Takes the first queue whose name contains "PDF", matched case-sensitively.
                var pdfQueue = queues.FirstOrDefault(q => q.Name.Contains("PDF"));
                if (pdfQueue == null)
                {
                    // Without such a queue the user is told and nothing is printed.
                    Messenger.Default.Send(new GTAskUserMessage("No Pdf Writer found", "No Pdf Writer found", MessageDialogStyle.Affirmative));
                    return;
                }

                pd.PrintTicket.PageOrientation = PageOrientation.Portrait;
                // For a project named "Bracket" both the queue comment and the job name become
                // "Bracket.pdf".
                pdfQueue.Comment = $"{_prj?.DisplayName ?? "unknown"}.pdf";

                pd.PrintQueue = pdfQueue;
                pd.PrintDocument(((IDocumentPaginatorSource) Document_View).DocumentPaginator, $"{_prj?.DisplayName ?? "unknown"}.pdf");
            }
        }
        #endregion Methods
    }
}
