/*
 * Specializes the ortho order data view model to load favourite receivers (labs) from an order
 * repository that it builds itself. Favourite list loading asks the repository for labs matching
 * the segment of the product string after the '@', refills FavouriteReceiverList and selects the
 * first receiver returned. ValidateOrderDataAsync combines receiver, gender, upload and
 * instruction checks. It then asks the state machine to submit or cancel the edit, but only for
 * orders still in the new state.
 */
using Evvovik.PortalClient.DataService.RuntimeData;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Exceptions;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Results;
using static Evvovik.PortalClient.Domain.PortalClientResourceManager;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using Evvovik.PortalClient.Domain.StateMachine;
using Evvovik.PortalClient.NavigationService.ViewModels;
using Evvovik.PortalClient.NavigationService.ViewModels.Interfaces;
using Evvovik.PortalClient.FenteVex.Repository;
using Evvovik.PortalClient.FenteVex.Repository.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace Evvovik.PortalClient.FenteVex.ViewModels
{
    /// <summary>
    /// MEF exports this class under IOrthoOrderDataViewModel, so parts importing that interface can
    /// be given this type.
    /// </summary>
    [Export(typeof(IOrthoOrderDataViewModel))]
    public class OrthoOrderDataViewModel : NavigationService.ViewModels.OrthoOrderDataViewModel
    {
        /// <summary>
        /// Keeps its own reference to the order data that is also passed to the base constructor.
        /// </summary>
        protected IOrderData orderData;

        /// <summary>
        /// Has no setter, so the constructor is its only assignment point unless a subclass
        /// overrides the getter.
        /// </summary>
        protected virtual IOrthoOrderRepository OrderRepository { get; }

        [ImportingConstructor]
        public OrthoOrderDataViewModel(IRuntimeData runtimeData, 
                                       IMessageHandler messageHandler, 
                                       IUserData userData, 
                                       IOrderData orderData, 
                                       IPortalClientData portalClientData, 
                                       IFileTransferData fileTransferData, 
                                       IStreamingFileTransferData streamingFileTransferData, 
                                       ICompanyData companyData,
                                       IMessageCenter messageCenter) :
                                            base(runtimeData, 
                                                 messageHandler, 
                                                 userData, 
                                                 orderData, 
                                                 portalClientData, 
                                                 fileTransferData, 
                                                 streamingFileTransferData, 
                                                 companyData,
                                                 messageCenter)
        {
            this.orderData = orderData;
            // The repository is built here from a client made by ClientFactory rather than being
            // imported, so it shares the runtime data and message handler given to this
            // constructor.
            this.OrderRepository = new OrthoOrderRepository(ClientFactory.GetCerecConnectOrderClient(runtimeData, messageHandler), messageHandler);
        }

        public override bool CanSelectFavoriteReceiver(object parameter)
        {
            // Ignores the parameter and always allows selecting a favourite receiver.
            return true;
        }

        /// <summary>
        /// </summary>
        /// <param name="addedLabIds">list of labs that were just added to the to be updated favourite receiver list</param>
        protected override async Task initFavouriteReceiverListAsync(List<Guid> addedLabIds = null)
        {
            // Starts with a fresh result so the status check below still has an object when
            // retrieval throws and the exception is only handled.
            GetFavoriteReceiversSelectListResult result = new GetFavoriteReceiversSelectListResult();

            try
            {
                // Only the second '@'-separated segment is used: "abc@def" gives "def" and "a@b@c"
                // gives "b". A product string without '@' makes the indexer throw, and the catch
                // below handles that.
                result = await GetOrthoLabsSelectListAsync(runtimeData.ControlData.ComProductInfo.Product.Split('@')[1]);
            }
            catch (Exception ex)
            {
                messageHandler.HandleException(ex, true, Domain.Model.Enum.MessageBoxEnums.PortalMessageBoxType.YesOrNo, SiEStringResource.ErrorHeader, SiEStringResource.ErrorFavoriteRecieverListRetrieval, SiEStringResource.ErrorFavoriteReceiverListRetrievalMessage);
            }

            if (result.Status == GetFavoriteLabsResultCode.Successful)
            {
                // Clears the old entries before new ones are added, so receivers do not appear
                // twice.
                FavouriteReceiverList.Clear();

                // The select list is only shown when an order is loaded, but the first receiver
                // below is selected either way.
                if (currentOrder != null)
                {
                    await showReceiverSelectList(result, addedLabIds);
                }

                if (result.ReceiverList.Count > 0)
                {
                    // Any non-empty result makes its first entry the selected receiver.
                    await SelectReceiverAsync(result.ReceiverList.First());
                }
            }
        }

        public virtual async Task<GetFavoriteReceiversSelectListResult> GetOrthoLabsSelectListAsync(string labIdentifier)
        {
            // An empty session id fails with SessionException before the repository is called.
            if (runtimeData.SessionId.Equals(Guid.Empty))
            {
                throw new SessionException(String.Empty);
            }
            else
            {
                if (OrderRepository != null)
                {
                    return await OrderRepository.GetOrthoLabsSelectListAsync(runtimeData.SessionId,labIdentifier);
                }
                else
                {
                    // Reached only if an override of OrderRepository returns null.
                    throw new RepositoryException("cerecconnect");
                }
            }
        }

        public override async Task ValidateOrderDataAsync()
        {
            bool orderIsValid = false;
            bool receiverIsValid = SelectedReceiver != null;
            // The null character stands for a gender that has not been chosen.
            bool genderIsValid = !SelectedGender.Equals('\0');
            bool additionalInstructionsIsValid = true;

            // Additional instructions count as valid unless the mandatory flag is set, in which
            // case blank or whitespace-only text fails.
            if (additionalInstructionsAreMandatory)
            {
                additionalInstructionsIsValid = !String.IsNullOrWhiteSpace(AdditionalInstructions);
            }

            // Orders in any other state are checked but cause no state machine request.
            if (currentOrder.State == OrderState.new_Order)
            {
                orderIsValid = receiverIsValid && genderIsValid && orderUploaded && additionalInstructionsIsValid;
                // A valid order requests the submit action and an invalid one requests the cancel
                // action.
                await requestStateMachineActionAsync(orderIsValid ? StateMachineActionRequest.PortalOrderEditSubmitted : StateMachineActionRequest.PortalOrderEditCancel);
            }
        }
    }
}
