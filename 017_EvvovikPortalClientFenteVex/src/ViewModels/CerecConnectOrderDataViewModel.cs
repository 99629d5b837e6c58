/*
 * A WPF view model for the order-data screen of an ortho lab order: it shows patient, dentist,
 * gender, lab and instruction fields for one order, builds the favourite-lab list with icons, and
 * writes the edits back. SetOrderAsync is the entry point. It subscribes to the order's
 * PropertyChanged event, works out whether extra instructions are mandatory, copies the order into
 * the dependency properties, loads the labs and then validates. From then on, each relevant
 * property change or order change runs ValidateOrderDataAsync again, which moves an idle order's
 * state machine between Idle and WaitingForConfirm. UpdateOrderAsync pushes the edited values back
 * to the order service.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Practices.Unity;
using Evvovik.PortalClient.DataService.RuntimeData;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Helper;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Enum.MessageBoxEnums;
using Evvovik.PortalClient.Domain.Model.Results;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using Evvovik.PortalClient.Domain.StateMachine;
using Evvovik.PortalClient.NavigationService.Commands;
using Evvovik.PortalClient.NavigationService.ViewModels;
using Evvovik.PortalClient.NavigationService.ViewModels.Interfaces;
using Evvovik.PortalClient.FenteVex.Repository;

namespace Evvovik.PortalClient.FenteVex.ViewModels
{
    using Lab = Domain.Model.Lab;
    using File = Domain.Model.File;

    /// <summary>
    /// Exported for composition under the interface type, so consumers resolve it through
    /// ICerecConnectOrderDataViewModel rather than through this class.
    /// </summary>
    [Export(typeof(ICerecConnectOrderDataViewModel))]
    public class CerecConnectOrderDataViewModel : ViewModelBase, ICerecConnectOrderDataViewModel
    {
        #region Fields
        /// <summary>
        /// Every bindable field is a dependency property, so any change to one goes through the
        /// OnPropertyChanged override below. A SelectedGender of '\0' marks "no gender chosen", and
        /// validation, headers and the error indexer all test for it.
        /// </summary>
        public static readonly DependencyProperty IsInitializedProperty = DependencyProperty.Register("IsInitialized", typeof(bool), typeof(CerecConnectOrderDataViewModel), new PropertyMetadata(false));
        public static readonly DependencyProperty PatientNameProperty = DependencyProperty.Register("PatientName", typeof(string), typeof(CerecConnectOrderDataViewModel), new PropertyMetadata(""));
        public static readonly DependencyProperty DentistNameProperty = DependencyProperty.Register("DentistName", typeof(string), typeof(CerecConnectOrderDataViewModel), new PropertyMetadata(""));
        public static readonly DependencyProperty PatientAgeProperty = DependencyProperty.Register("PatientAge", typeof(string), typeof(CerecConnectOrderDataViewModel), new PropertyMetadata(""));
        public static readonly DependencyProperty FavouriteLabListProperty = DependencyProperty.Register("FavouriteLabList", typeof(ObservableCollection<Lab>), typeof(CerecConnectOrderDataViewModel), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedLabProperty = DependencyProperty.Register("SelectedLab", typeof(Lab), typeof(CerecConnectOrderDataViewModel), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedGenderProperty = DependencyProperty.Register("SelectedGender", typeof(char), typeof(CerecConnectOrderDataViewModel), new PropertyMetadata('\0'));
        public static readonly DependencyProperty AdditionalInstructionsProperty = DependencyProperty.Register("AdditionalInstructions", typeof(string), typeof(CerecConnectOrderDataViewModel), new PropertyMetadata(""));
        public static readonly DependencyProperty AdditionalInstructionsHeaderProperty = DependencyProperty.Register("AdditionalInstructionsHeader", typeof(string), typeof(CerecConnectOrderDataViewModel), new PropertyMetadata(""));
        public static readonly DependencyProperty GenderHeaderProperty = DependencyProperty.Register("GenderHeader", typeof(string), typeof(CerecConnectOrderDataViewModel), new PropertyMetadata(""));
        public static readonly DependencyProperty LabHeaderProperty = DependencyProperty.Register("LabHeader", typeof(string), typeof(CerecConnectOrderDataViewModel), new PropertyMetadata(""));

        // the 'class' property of the 'SpecialQuestions' is delivered in lower-case by the LPP, but in uppercase if testing with Postman
        private const string allMaterialsClass = "all materials"; 

        /// <summary>
        /// The user service is used only to save the last selected favourite lab.
        /// </summary>
        private readonly IUserData userData;
        /// <summary>
        /// Used to fetch a lab by id when the order's lab is not in the favourite list.
        /// </summary>
        private readonly ICustomerData customerData;

        private readonly IStreamingFileTransferData streamingFileTransferData;

        private ICommand addLabToFavouritsCommand;
        private ICommand selectLabCommand;

        /// <summary>
        /// Set by OnPropertyChanged once IsInitialized is true. It is cleared by clearProperties
        /// and by a successful UpdateOrderAsync.
        /// </summary>
        private bool hasPendingChanges;

        /// <summary>
        /// Always the concrete CerecConnectOrderData built in the constructor; initOrthoLabAsync
        /// casts to that type to reach GetOrthoLabsSelectListAsync.
        /// </summary>
        protected ICerecConnectOrderData cerecConnectOrderData;

        /// <summary>
        /// True when the order's dental case file is in state Uploaded. It is refreshed in
        /// InitializePropertiesAsync and order_PropertyChanged, and an order can't become valid
        /// without it.
        /// </summary>
        private bool orderUploaded;
        /// <summary>
        /// Set by checkIfAdditionalInstructionsAreMandatory. When true, blank
        /// AdditionalInstructions fail both ValidateOrderDataAsync and the error indexer.
        /// </summary>
        private bool additionalInstructionsAreMandatory;

        #endregion

        #region IAdditionalOrderViewModel Properties

        /// <summary>
        /// Stays false while SetOrderAsync resets and loads the fields, so those assignments
        /// neither mark pending changes nor trigger validation.
        /// </summary>
        public bool IsInitialized
        {
            get { return (bool) GetValue(IsInitializedProperty); }
            set { SetValue(IsInitializedProperty, value); }
        }

        public string PatientName
        {
            get { return (string) GetValue(PatientNameProperty); }
            set { SetValue(PatientNameProperty, value); }
        }

        public string DentistName
        {
            get { return (string) GetValue(DentistNameProperty); }
            set { SetValue(DentistNameProperty, value); }
        }

        public string PatientAge
        {
            get { return (string)GetValue(PatientAgeProperty); }
            set { SetValue(PatientAgeProperty, value); }
        }

        public ObservableCollection<Lab> FavouriteLabList
        {
            get { return (ObservableCollection<Lab>) GetValue(FavouriteLabListProperty); }
            set { SetValue(FavouriteLabListProperty, value); }
        }

        public Lab SelectedLab
        {
            get { return (Lab) GetValue(SelectedLabProperty); }
            set { SetValue(SelectedLabProperty, value); }
        }

        public char SelectedGender
        {
            get { return (char) GetValue(SelectedGenderProperty); }
            set { SetValue(SelectedGenderProperty, value); }
        }

        public string AdditionalInstructions
        {
            get { return (string) GetValue(AdditionalInstructionsProperty); }
            set { SetValue(AdditionalInstructionsProperty, value); }
        }

        public string AdditionalInstructionsHeader
        {
            get { return (string)GetValue(AdditionalInstructionsHeaderProperty); }
            set { SetValue(AdditionalInstructionsHeaderProperty, value); }
        }

        public string GenderHeader
        {
            get { return (string)GetValue(GenderHeaderProperty); }
            set { SetValue(GenderHeaderProperty, value); }
        }

        public string LabHeader
        {
            get { return (string)GetValue(LabHeaderProperty); }
            set { SetValue(LabHeaderProperty, value); }
        }

        /// <summary>
        /// Read-only outside; only this class sets or clears the backing flag.
        /// </summary>
        public bool HasPendingChanges
        {
            get { return hasPendingChanges; }
        }

        public bool CanEditAdditionalFiles
        {
            get { return true; }
        }

        #endregion

        #region Command Properties

        public ICommand AddLabToFavouritsCommand
        {
            // Created on first access and cached, so bindings always get the same command
            // instance.
            get { return addLabToFavouritsCommand ?? (addLabToFavouritsCommand = new RelayCommand(AddLabToFavourits)); }
        }

        public ICommand SelectLabCommand
        {
            // The bound parameter is expected to be a Lab; SelectLabAsync ignores anything else.
            get { return selectLabCommand ?? (selectLabCommand = new AsyncRelayCommand(SelectLabAsync)); }
        }

        #endregion

        public override string Product
        {
            get { return "CEREC Ortho@FenteVex"; }
        }

        /// <summary>
        /// The cerecConnectOrderData field is built here from a CerecConnectOrderRepository that
        /// wraps a client from ClientFactory, using the runtime data and message handler.
        /// </summary>
        [ImportingConstructor]
        public CerecConnectOrderDataViewModel(IRuntimeData runtimeData, IMessageHandler messageHandler, IUserData userData, ICerecConnectOrderData cerecConnectOrderData,
                                              IPortalClientData portalClientData, IFileTransferData fileTransferData, IStreamingFileTransferData streamingFileTransferData,
                                              ICustomerData customerData,
                                              IMessageCenter messageCenter, IUnityContainer container)
            : base(runtimeData, messageHandler)
        {
            // The list is created once here and later only cleared and refilled, so views bound to
            // it keep the same collection instance.
            FavouriteLabList = new ObservableCollection<Lab>();
            this.userData = userData;
            this.cerecConnectOrderData = new CerecConnectOrderData(new CerecConnectOrderRepository(ClientFactory.GetCerecConnectOrderClient(runtimeData, messageHandler), messageHandler), runtimeData);
            this.streamingFileTransferData = streamingFileTransferData;
            this.customerData = customerData;
        }

        /// <summary>
        /// Subscribed in SetOrderAsync for the current order only. When either the upload info or
        /// the dental case file reports Uploaded, it sets the upload state string to the uploaded
        /// text. It then queues validation through the dispatcher because the handler is
        /// synchronous and validation reads dependency properties, which must be touched on the UI
        /// thread.
        /// </summary>
        private void order_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            orderUploaded = currentOrder.DentalCaseFile?.CurrentFileState == FileState.Uploaded;
            if (currentOrder.OrderUploadInfo.UploadState == FileState.Uploaded && !orderUploaded)
            {
                currentOrder.OrderUploadInfo.UploadProgressStateString = PortalClientResourceManager.GetResourceString(PortalClientResourceManager.SiEStringResource.ViewModel_OrderUpload_UploadState_Uploaded);
            }
            else if (orderUploaded)
            {
                currentOrder.OrderUploadInfo.UploadProgressStateString = PortalClientResourceManager.GetResourceString(PortalClientResourceManager.SiEStringResource.ViewModel_OrderUpload_UploadState_Uploaded);
            }

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Func<Task>(ValidateOrderDataAsync));
        }

        #region Lab Brick Icons

        /// <summary>
        /// Assigns the image to every lab in the list whose Uid matches. When saveImage is true, it
        /// also writes the image as an interlaced PNG to saveFileName, which then must not be null.
        /// That file is the disk cache that getSpecialLabIconAsync checks first.
        /// </summary>
        private void setLabIcon(Guid labId, BitmapImage labImage, bool saveImage, string saveFileName = null)
        {
            foreach (Lab lab in FavouriteLabList)
            {
                if (lab.Uid == labId)
                {
                    lab.CompanyImage = labImage;

                    if (saveImage)
                    {
                        // FileMode.Create overwrites any existing cached icon for the lab.
                        using (FileStream fileStream = new FileStream(saveFileName, FileMode.Create))
                        {
                            PngBitmapEncoder encoder = new PngBitmapEncoder
                            {
                                Interlace = PngInterlaceOption.On,
                                Frames = {BitmapFrame.Create(labImage)}
                            };
                            encoder.Save(fileStream);
                        }
                    }
                }
            }
        }

        #endregion

        #region Order Stuff


        /// <summary>
        /// Resets the flag and header first, so a new order never inherits the previous order's
        /// state. The loop stops at the first restoration whose material class Name or BaseName,
        /// lower-cased, equals the constant. For example, BaseName "ALL MATERIALS" matches. It
        /// reads restoration.MaterialClass without a null check.
        /// </summary>
        private void checkIfAdditionalInstructionsAreMandatory()
        {
            additionalInstructionsAreMandatory = false;
            AdditionalInstructionsHeader = PortalClientResourceManager.GetResourceString(PortalClientResourceManager.SiEStringResource.ViewModel_OrderDataAdditionalInformation);

            bool allMaterialsSubstituted = false;
            foreach (Restoration restoration in currentOrder.Restorations)
            {
                if (!String.IsNullOrWhiteSpace(restoration.MaterialClass.Name) && restoration.MaterialClass.Name.ToLower().Equals(allMaterialsClass))
                {
                    allMaterialsSubstituted = true;
                    break;
                }

                if (!String.IsNullOrWhiteSpace(restoration.MaterialClass.BaseName) && restoration.MaterialClass.BaseName.ToLower().Equals(allMaterialsClass))
                {
                    allMaterialsSubstituted = true;
                    break;
                }
            }

            // A match switches the header to the "majority edited" text and makes instructions
            // required.
            if (allMaterialsSubstituted)
            {
                additionalInstructionsAreMandatory = true;
                AdditionalInstructionsHeader = PortalClientResourceManager.GetResourceString(PortalClientResourceManager.SiEStringResource.ViewModel_OrderDataAdditionalInformation_MajorityEdited);
            }
        }

		/// <summary>
		/// Resets all fields to their empty sentinels. SetOrderAsync calls it while IsInitialized
		/// is false, so these assignments do not mark changes; the flag is cleared at the end to be
		/// sure.
		/// </summary>
		private void clearProperties()
		{
			FavouriteLabList.Clear();

			PatientName = "";
			DentistName = "";
			PatientAge = "";
			SelectedLab = null;
			SelectedGender = '\0';
			AdditionalInstructions = "";

			hasPendingChanges = false;
        }

        /// <summary>
        /// The gender header shows its mandatory variant while SelectedGender is '\0'. It is rerun
        /// after every dependency property change and at the end of SetOrderAsync.
        /// </summary>
        protected void updateHeaders()
        {
            if (SelectedGender.Equals('\0'))
            {
                GenderHeader = PortalClientResourceManager.GetResourceString(PortalClientResourceManager.SiEStringResource.ViewModel_OrderCommonData_GenderMand);
            }
            else
            {
                GenderHeader = PortalClientResourceManager.GetResourceString(PortalClientResourceManager.SiEStringResource.ViewModel_OrderCommonData_Gender);
            }

            LabHeader = PortalClientResourceManager.GetResourceString(PortalClientResourceManager.SiEStringResource.ViewModel_OrderCommonData_Lab);
        }

        #endregion

        /// <summary>
        /// Returns right away. A cached PNG in the temp directory, named after the lab Guid, is
        /// loaded at once. Otherwise the icon is fetched on a pool thread, and the continuation
        /// sets it on the synchronization context captured at the call, the UI one when called from
        /// the UI thread.
        /// </summary>
        protected virtual void getSpecialLabIconAsync(Guid labId)
        {
            BitmapImage defaultLabImage = PortalClientResourceManager.GetResourceImage(PortalClientResourceManager.ImageResource.FavouriteLabIcon_Cerec);

            DirectoryHelper.CheckPortalClientTempDirectory(runtimeData);
            string portalClientTempDirectory = DirectoryHelper.GetPortalClientTempDirectory(runtimeData);
            // For example, a lab Guid g gives the file "<temp>/g.png", which setLabIcon later
            // writes when the download succeeds.
            string fileName = Path.Combine(portalClientTempDirectory, string.Format("{0}.png", labId));
            if (System.IO.File.Exists(fileName))
            {
                BitmapImage labImage = new BitmapImage(new Uri(fileName));
                setLabIcon(labId, labImage, false);
            }
            else
            {
                GetLabIconResult getLabIconResult = new GetLabIconResult();
                // Task.Run with an async lambda returns a task that completes only after the
                // awaited fetch does, so the continuation sees the result assigned inside it.
                Task.Run(async () =>
                {
                    try
                    {
                        getLabIconResult = await cerecConnectOrderData.GetLabIconAsync(labId);
                    }
                    catch (Exception ex)
                    {
                        // If the fetch throws, getLabIconResult stays the freshly constructed
                        // object. Its status is then not Success, and the default icon is used.
                        messageHandler.HandleException(ex, false, PortalMessageBoxType.Error, PortalClientResourceManager.SiEStringResource.MessageBox_Exportstatus_ExportStatusHeader, PortalClientResourceManager.SiEStringResource.MessageBox_ClientException_GetLabsProducts, PortalClientResourceManager.SiEStringResource.MessageBox_ClientException_Header, true, true, LogType.Error, "", false);
                    }
                }
                ).ContinueWith((assignThumbnailPreview) =>
                {
                    if (getLabIconResult.Status == GetLabIconResultCode.Success)
                    {
                        // With CacheOption OnLoad, the bytes are read fully during EndInit, so
                        // disposing the stream afterwards is fine. Freeze makes the bitmap
                        // immutable so it can be shared across threads.
                        using (MemoryStream ms = new MemoryStream(getLabIconResult.Icon))
                        {
                            var labImage = new BitmapImage();
                            labImage.BeginInit();
                            labImage.CacheOption = BitmapCacheOption.OnLoad;
                            labImage.StreamSource = ms;
                            labImage.EndInit();
                            labImage.Freeze();

                            setLabIcon(labId, labImage, true, fileName);
                        }
                    }
                    else
                    {
                        // Covers every non-success status. The default Cerec icon is set but not
                        // written to disk, so the next call tries the download again.
                        setLabIcon(labId, defaultLabImage, false);
                    }

                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Passes the part of the runtime product string after the '@': "X@Y" sends "Y". A string
        /// without '@' throws inside the try and is reported like a service failure. On any failure
        /// the lab list is left as it was.
        /// </summary>
        protected virtual async Task initOrthoLabAsync()
        {
            GetFavoriteLabsSelectListResult result = new GetFavoriteLabsSelectListResult();

            try
            {
                result = await ((CerecConnectOrderData)cerecConnectOrderData).GetOrthoLabsSelectListAsync(runtimeData.ControlData.ComProductInfo.Product.Split('@')[1]);
            }
            catch (Exception ex)
            {
                messageHandler.HandleException(ex, true, PortalMessageBoxType.Error, PortalClientResourceManager.SiEStringResource.MessageBox_Exportstatus_ExportStatusHeader, PortalClientResourceManager.SiEStringResource.MessageBox_ClientException_ExceptionLabs, PortalClientResourceManager.SiEStringResource.MessageBox_ClientException_Header);
            }

            if (result.Status == GetFavoriteLabsResultCode.Successful)
            {
                // Cleared before the rebuild, so repeated loads do not duplicate entries.
                FavouriteLabList.Clear();

                if (currentOrder != null)
                {
                    await showLabSelectList(result);
                }

                // Fallback, falls letztes Labor nicht mehr in Favouritenliste
                if (SelectedLab == null && result.LabList.Count > 0)
                {
                    // Picks the first lab in service order, not the alphabetical order used in the
                    // list box.
                    await SelectLabAsync(result.LabList.First());
                }
            }
        }

        /// <summary>
        /// Puts the order's lab first and selects it. It comes from the favourites if present, or
        /// is fetched by id if not. Then all other favourites are added sorted by CompanyName,
        /// skipping the selected id so it isn't listed twice. Finally an icon is requested for
        /// every entry.
        /// </summary>
        protected virtual async Task showLabSelectList(GetFavoriteLabsSelectListResult result)
        {
            // Guid.Empty means no lab is pinned first, so the sort loop below skips nothing.
            Guid labIdToSelected = Guid.Empty;

            // Lab muss in den Bestellungen vorhanden sein
            if (currentOrder.Lab != null)
            {
                labIdToSelected = currentOrder.Lab.Uid;
                Lab foundLab = result.LabList.Find((Lab l) => l.Uid.Equals(currentOrder.Lab.Uid));
                if (foundLab != null)
                {
                    FavouriteLabList.Add(foundLab);
                    await SelectLabAsync(foundLab);
                }
                else
                {
                    GetLabResult getLabResult = new GetLabResult();
                    try
                    {
                        getLabResult = await customerData.GetLabByIdAsync(labIdToSelected);
                    }
                    catch (Exception ex)
                    {
                        messageHandler.HandleException(ex, true, PortalMessageBoxType.Error, PortalClientResourceManager.SiEStringResource.MessageBox_Exportstatus_ExportStatusHeader, PortalClientResourceManager.SiEStringResource.MessageBox_ClientException_Company, PortalClientResourceManager.SiEStringResource.MessageBox_ClientException_Header);
                    }

                    // If the lookup fails, nothing is added. SelectedLab still holds
                    // currentOrder.Lab from InitializePropertiesAsync, so the fallback in
                    // initOrthoLabAsync does not replace it.
                    if (getLabResult.Status == GetLabResultCode.Success)
                    {
                        FavouriteLabList.Add(getLabResult.Lab);
                        await SelectLabAsync(getLabResult.Lab);
                    }
                }
            }
            else if (labIdToSelected != Guid.Empty)
            {
                Lab foundLab = result.LabList.Find((Lab l) => l.Uid.Equals(labIdToSelected));
                if (foundLab != null)
                {
                    FavouriteLabList.Add(foundLab);
                    await SelectLabAsync(foundLab);
                }
            }

            // Add Labs to Favourites ListBox
            foreach (Lab lab in result.LabList.OrderBy(l => l.CompanyName))
            {
                if (!lab.Uid.Equals(labIdToSelected))
                {
                    FavouriteLabList.Add(lab);
                }
            }

            // Runs after the list is complete, so setLabIcon can find each lab by Uid when its
            // icon arrives.
            foreach (Lab lab in FavouriteLabList)
            {
                getSpecialLabIconAsync(lab.Uid);
            }
        }

        /// <summary>
        /// Runs for every dependency property change. Once initialized, any change except the
        /// listbox selection and IsInitialized itself marks pending changes. Only gender, lab and
        /// instruction changes revalidate, since those are the user inputs that decide validity.
        /// Headers are refreshed in all cases.
        /// </summary>
        protected override async void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (IsInitialized && !e.Property.Name.Equals("AdditionalFilesListboxSelectedItem") && !e.Property.Name.Equals("IsInitialized"))
            {
                this.hasPendingChanges = true;

                if (e.Property.Name.Equals(SelectedGenderProperty.Name) || e.Property.Name.Equals(SelectedLabProperty.Name) || e.Property.Name.Equals(AdditionalInstructionsProperty.Name))
                {
                    await ValidateOrderDataAsync();
                }
            }
            updateHeaders();
        }

        /// <summary>
        /// Only a File currently in state Downloading can be cancelled; null or other objects give
        /// false.
        /// </summary>
        public bool CanCancelFileDownload(object parameter)
        {
            bool result = false;

            File file = parameter as File;
            if (file != null)
            {
                result = file.CurrentFileState == FileState.Downloading;
            }
            return result;
        }


        /// <summary>
        /// Requires both a viewable state (Available, Uploaded or Uploading) and the
        /// LoaderModuleAccess workflow in the user's workflows.
        /// </summary>
        public bool CanShowAdditionalFile(object parameter)
        {
            bool result = false;

            File file = parameter as File;
            if (file != null)
            {
                result = (file.CurrentFileState == FileState.Available || file.CurrentFileState == FileState.Uploaded || file.CurrentFileState == FileState.Uploading);
                result &= runtimeData.UserWorkflows.Contains(Workflows.LoaderModuleAccess);
            }
            return result;
        }

        /// <summary>
        /// Valid means a lab is selected, a gender is chosen, the case file is uploaded, and
        /// non-blank instructions are given where they are mandatory. For example, with a lab,
        /// gender 'F', an uploaded file and mandatory but blank instructions, the order is invalid
        /// and ForceMoveToIdle is requested.
        /// </summary>
        public virtual async Task ValidateOrderDataAsync()
        {
            bool isValidOrder = false;
            bool labSelected = (SelectedLab != null);
            bool genderSelected = (!SelectedGender.Equals('\0'));
            bool additionalInstructionsValid = true;

            if (additionalInstructionsAreMandatory)
            {
                additionalInstructionsValid = !string.IsNullOrWhiteSpace(AdditionalInstructions);
            }

            // Only an order in state Idle is touched; in any other state this method changes
            // nothing.
            if(currentOrder.State == OrderState.Idle)
            {
                isValidOrder = labSelected && genderSelected && orderUploaded && additionalInstructionsValid;
                await requestStateMachineActionAsync(isValidOrder ? StateMachineActionRequest.ForceMoveToWaitingForConfirm : StateMachineActionRequest.ForceMoveToIdle, null);
            }
        }

        /// <summary>
        /// Copies the order into the bindable fields, puts the patient name into the title at the
        /// "{PATIENTNAME}" placeholder, and then loads the lab list. SetOrderAsync calls it with
        /// IsInitialized false, so these assignments do not count as user edits.
        /// </summary>
        public virtual async Task InitializePropertiesAsync()
        {
            if (currentOrder != null)
            {
                orderUploaded = currentOrder.DentalCaseFile?.CurrentFileState == FileState.Uploaded;

                PatientName = currentOrder.PatientName;

                String titleText = PortalClientResourceManager.GetResourceString(PortalClientResourceManager.SiEStringResource.ViewModel_OrderDataDetails);
                TitleText = titleText.Replace("{PATIENTNAME}", PatientName);
                SelectedLab = currentOrder.Lab;
                SelectedGender = currentOrder.Patient.Gender;
                DentistName = currentOrder.Dentist.CompanyName;
                AdditionalInstructions = currentOrder.Instruction;
                PatientAge = currentOrder.Patient.GetPatientAge();

                await initOrthoLabAsync();
            }
        }

        public void CancelFileDownloads()
        {
        }

        /// <summary>
        /// Fills the server's edit-favourites URL template with the culture as {0} and the session
        /// id as {1}, and opens it with Process.Start. Any failure is only logged; the user sees no
        /// message box.
        /// </summary>
        public void AddLabToFavourits(object parameter)
        {
            string culture = runtimeData.EnvironmentData.Culture;
            string url = string.Format(runtimeData.ServerUrlEditFavoriteLabs, culture, runtimeData.SessionId);
            try
            {
                Process.Start(url);
            }
            catch
            {
                messageHandler.LogError(String.Format("Cannot open browser because of the parameter value of {0}: {1}", "linkForEditingFavouriteLabList", url));
            }
        }

        /// <summary>
        /// Ignores a parameter that is not a Lab. SelectedLab is set before the server call, so the
        /// view updates even if saving fails. The stored last-selected id changes only when the
        /// server reports Succeeded, so a failed save is tried again on the next selection of that
        /// lab.
        /// </summary>
        public virtual async Task SelectLabAsync(object parameter)
        {
            Lab lab = parameter as Lab;
            if (lab != null)
            {
                SelectedLab = lab;

                if (!lab.Uid.Equals(runtimeData.User.LastSelectedFavoriteLabId))
                {
                    SetLastSelectedFavoriteLabResult setLabResult = new SetLastSelectedFavoriteLabResult();

                    try
                    {
                        setLabResult = await userData.SetLastSelectedFavoriteLabAsync(lab.Uid);
                    }
                    catch (Exception ex)
                    {
                        messageHandler.HandleException(ex, true, PortalMessageBoxType.Error, PortalClientResourceManager.SiEStringResource.MessageBox_Exportstatus_ExportStatusHeader, PortalClientResourceManager.SiEStringResource.MessageBox_ClientException_UpdateLastSelectedFavoriteLab, PortalClientResourceManager.SiEStringResource.MessageBox_ClientException_Header);
                    }

                    if (setLabResult.Status == SetLastSelectedFavoriteLabResultCode.Succeeded)
                    {
                        runtimeData.User.LastSelectedFavoriteLabId = lab.Uid;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the edited fields back into the order, sets ReturnDate to now, clears the
        /// insurance and then sends the order. hasPendingChanges is cleared only if the update did
        /// not throw.
        /// </summary>
        public async Task UpdateOrderAsync()
        {
            currentOrder.ReturnDate = DateTime.Now;
            currentOrder.Lab = SelectedLab;
            currentOrder.Patient.Gender = SelectedGender;
            currentOrder.Patient.Insurance = "";
            currentOrder.ReturnTimeIsMandatory = false; // --> Central Order Editor: WITHDRAWN!
            currentOrder.Instruction = AdditionalInstructions;
            try
            {
                await cerecConnectOrderData.UpdateOrderAsync(currentOrder);
                hasPendingChanges = false;
            }
            catch (Exception ex)
            {
               messageHandler.HandleException(ex, true, PortalMessageBoxType.Error, PortalClientResourceManager.SiEStringResource.MessageBox_Exportstatus_ExportStatusHeader, PortalClientResourceManager.SiEStringResource.MessageBox_Update_UpdateOrderException, PortalClientResourceManager.SiEStringResource.MessageBox_ClientException_Header);
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches the handler from the old order before replacing it, so events from the old
        /// order stop driving validation. Reloading happens only when the new order is non-null and
        /// orderChanged is set. The mandatory check runs before initialization and validation
        /// because both read its flag. IsInitialized is false throughout, so these loads are not
        /// treated as edits.
        /// </summary>
        public async Task SetOrderAsync(Domain.Model.Order order)
        {
            if (currentOrder != null)
            {
                currentOrder.PropertyChanged -= order_PropertyChanged;
            }

            setOrder(order);

            if (currentOrder != null && orderChanged)
            {
                IsInitialized = false;
                clearProperties();

                currentOrder.PropertyChanged += order_PropertyChanged;

                checkIfAdditionalInstructionsAreMandatory();

                await InitializePropertiesAsync();
                await ValidateOrderDataAsync();
                IsInitialized = true;
            }

            updateHeaders();
        }

        #region IDataErrorInfo
        /// <summary>
        /// There is no object-level error, only per-property errors from the indexer.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns a single space for an invalid field and null for valid or unknown names. The
        /// space marks the field as failing validation without showing any message text.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case "SelectedGender":
                        {
                            if (SelectedGender.Equals('\0'))
                            {
                                result = " ";
                            }
                            break;
                        }
                    case "AdditionalInstructions":
                        {
                            if (additionalInstructionsAreMandatory && string.IsNullOrWhiteSpace(AdditionalInstructions))
                            {
                                result = " ";
                            }
                            break;
                        }
                    case "SelectedLab":
                        {
                            if (SelectedLab == null)
                            {
                                result = " ";
                            }
                            break;
                        }
                }
                return result;
            }
        }
        #endregion
    }
}
