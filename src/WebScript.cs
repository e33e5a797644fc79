/*
 * Plain public string fields with no behavior. MedicaidMaMain.LoadSettings sets each one whose
 * exact, case-sensitive name appears in the script file, and any other keeps its start value.
 * Fields with Testing and Production suffixes come in pairs; this class holds both and doesn't
 * choose between them.
 */
namespace WebEcs {
    /// <summary>
    /// The portal's script: its URLs, element ids, link texts, page titles, messages and the
    /// upload and download folders. MedicaidMaMain.LoadSettings fills it from the script file.
    /// </summary>
    public class WebScript {
        public string sLoginUrlTesting = "";
        public string sLoginUrlProduction = "";
        public string sHomeUrl = "";
        /// <summary>
        /// With the stub WebDriver, ExecuteJavaScript loads this text as a URL rather than running
        /// it.
        /// </summary>
        public string sLogoutJavaScript = "";
        public string sHomePageTitle = "";
        public string sLoginNameEditBox = "";
        public string sPasswordEditBox = "";
        public string sSubmitButton = "";
        public string sLoginFailedMessage = "";
        public string sUsernameRequiredMessage = "";
        public string sPasswordRequiredMessage = "";
        public string sPasswordExpiredMessage = "";
        public string sCurrentPasswordEditBox = "";
        public string sNewPasswordEditBox = "";
        public string sConfirmNewPasswordEditBox = "";
        public string sSubmitNewPasswordButton = "";
        public string sPasswordChangeSuccessMessage = "";
        public string sManageClaimsPaymentsLink = "";
        public string sBatchProcessClaimsLink = "";
        public string sUploadBatchFilesLink = "";
        public string sDownloadResponsesLink = "";
        public string sUploadPageUrlTesting = "";
        public string sUploadPageUrlProduction = "";
        public string sUploadPageTitle = "";
        public string sUploadProviderIdSelectBox = "";
        public string sUploadTransactionTypeSelectBox = "";
        public string sUploadSelectionTesting = "";
        public string sUploadSelectionProduction = "";
        public string sUploadFileEditBox = "";
        public string sUploadFileButtonTesting = "";
        public string sUploadFileButtonProduction = "";
        public string sUploadSuccessMessage = "";
        public string sTrackingNumberFieldId = "";
        public string sUploadDirectory = "";
        public string sDownloadPageUrlTesting = "";
        public string sDownloadPageUrlProduction = "";
        public string sDownloadPageTitle = "";
        public string sDownloadProviderIdSelectBoxTesting = "";
        public string sDownloadProviderIdSelectBoxProduction = "";
        public string sDownloadTransactionTypeSelectBoxTesting = "";
        public string sDownloadTransactionTypeSelectBoxProduction = "";
        public string sDownloadFromDateEditBoxTesting = "";
        public string sDownloadFromDateEditBoxProduction = "";
        public string sDownloadToDateEditBoxTesting = "";
        public string sDownloadToDateEditBoxProduction = "";
        public string sDownloadSearchButtonTesting = "";
        public string sDownloadSearchButtonProduction = "";
        public string sDownloadClearButtonTesting = "";
        public string sDownloadClearButtonProduction = "";
        /// <summary>
        /// These three are copied into MedicaidMaMain.alFileTypes once, in its constructor, so a
        /// value assigned here afterwards doesn't reach that list.
        /// </summary>
        public string sDownloadSelection999 = "";
        public string sDownloadSelectionTA1 = "";
        public string sDownloadSelection835 = "";
        public string sDownloadDirectory = "";
    }
}
