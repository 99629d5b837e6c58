/*
 * Drives a WPF order-list screen by exposing filter checkboxes, a search string, header and count
 * texts, a waiting indicator and a user avatar as dependency properties. It delegates the actual
 * list to an injected submitted-order child view model. Loads flow through LoadOrdersAsync, which
 * syncs the checkboxes to the requested order states, asks the helper for texts and has the child
 * fetch the rows. Initialize must run first: it wires the child's loading callbacks back into this
 * indicator and starts the avatar download. The state-machine delegates set on this view model are
 * also forwarded to the child.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media.Imaging;

using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using Evvovik.PortalClient.Domain.StateMachine;
using Evvovik.PortalClient.NavigationService.Commands;
using Evvovik.PortalClient.NavigationService.ViewModels;
using Evvovik.PortalClient.NavigationService.ViewModels.Helper.Interfaces;
using Evvovik.PortalClient.NavigationService.ViewModels.Interfaces;

using static Evvovik.PortalClient.Domain.PortalClientResourceManager;

namespace Evvovik.PortalClient.FenteVex.ViewModels
{
    [Export(typeof(ICerecConnectOrderListViewModel))]
    public class CerecConnectOrderListViewModel : ViewModelBase, ICerecConnectOrderListViewModel
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to an empty string and is passed unchanged to the child's LoadOrderListAsync as
        /// the search text.
        /// </summary>
        public static readonly DependencyProperty SearchStringProperty = DependencyProperty.Register("SearchString", typeof(string), typeof(CerecConnectOrderListViewModel), new UIPropertyMetadata(""));

        public string SearchString
        {
            get => (string) GetValue(SearchStringProperty);
            set => SetValue(SearchStringProperty, value);
        }

        /// <summary>
        /// The four filter checkboxes feed GetCurrentFilterSettings, and LoadOrdersAsync rewrites
        /// them to match whatever states it was asked to load.
        /// </summary>
        public static readonly DependencyProperty OrderedOrdersIsCheckedProperty = DependencyProperty.Register("OrderedOrdersIsChecked", typeof(bool), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(false));

        public bool OrderedOrdersIsChecked
        {
            get => (bool) GetValue(OrderedOrdersIsCheckedProperty);
            set => SetValue(OrderedOrdersIsCheckedProperty, value);
        }

        public static readonly DependencyProperty DeclinedOrdersIsCheckedProperty = DependencyProperty.Register("DeclinedOrdersIsChecked", typeof(bool), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(false));

        public bool DeclinedOrdersIsChecked
        {
            get => (bool) GetValue(DeclinedOrdersIsCheckedProperty);
            set => SetValue(DeclinedOrdersIsCheckedProperty, value);
        }

        public static readonly DependencyProperty AcceptedOrdersIsCheckedProperty = DependencyProperty.Register("AcceptedOrdersIsChecked", typeof(bool), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(false));

        public bool AcceptedOrdersIsChecked
        {
            get => (bool) GetValue(AcceptedOrdersIsCheckedProperty);
            set => SetValue(AcceptedOrdersIsCheckedProperty, value);
        }

        public static readonly DependencyProperty AllOrdersIsCheckedProperty = DependencyProperty.Register("AllOrdersIsChecked", typeof(bool), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(false));

        public bool AllOrdersIsChecked
        {
            get => (bool) GetValue(AllOrdersIsCheckedProperty);
            set => SetValue(AllOrdersIsCheckedProperty, value);
        }

        /// <summary>
        /// Set to false while the waiting indicator is shown and back to true when it is hidden, so
        /// bound controls stay disabled during a load.
        /// </summary>
        public static readonly DependencyProperty ControlsEnabledProperty = DependencyProperty.Register("ControlsEnabled", typeof(bool), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(false));

        public bool ControlsEnabled
        {
            get => (bool) GetValue(ControlsEnabledProperty);
            set => SetValue(ControlsEnabledProperty, value);
        }

        /// <summary>
        /// Typed as object so the view can host any child view model. LoadOrdersAsync assigns the
        /// submitted-order list here.
        /// </summary>
        public static readonly DependencyProperty CurrentOrderListViewModelProperty = DependencyProperty.Register("CurrentOrderListViewModel", typeof(object), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(null));

        public object CurrentOrderListViewModel
        {
            get => GetValue(CurrentOrderListViewModelProperty);
            set => SetValue(CurrentOrderListViewModelProperty, value);
        }

        public static readonly DependencyProperty SubmittedOrderListViewModelProperty = DependencyProperty.Register("SubmittedOrderListViewModelProperty", typeof(ISubmittedOrderListViewModel), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(null));

        public ISubmittedOrderListViewModel SubmittedOrderListViewModel
        {
            get => (ISubmittedOrderListViewModel) GetValue(SubmittedOrderListViewModelProperty);
            set => SetValue(SubmittedOrderListViewModelProperty, value);
        }

        public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register("HeaderText", typeof(string), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(null));

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        /// <summary>
        /// Cleared at the start of every LoadOrdersAsync and refilled only after the child reports
        /// its row count.
        /// </summary>
        public static readonly DependencyProperty OrderCountWithListRangeTexteProperty = DependencyProperty.Register("OrderCountWithListRangeText", typeof(string), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(null));

        public string OrderCountWithListRangeText
        {
            get => (string)GetValue(OrderCountWithListRangeTexteProperty);
            set => SetValue(OrderCountWithListRangeTexteProperty, value);
        }

        public static readonly DependencyProperty IsSubmitButtonVisibleProperty = DependencyProperty.Register("IsSubmitButtonVisible", typeof(bool), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(false));

        public bool IsSubmitButtonVisible
        {
            get => (bool)GetValue(IsSubmitButtonVisibleProperty);
            set => SetValue(IsSubmitButtonVisibleProperty, value);
        }

        /// <summary>
        /// Used as both the requested width and height of the avatar thumbnail download.
        /// </summary>
        private readonly int avatarSize = 44;

        public static readonly DependencyProperty WaitingIndicatorVisibleProperty = DependencyProperty.Register("WaitingIndicatorVisible", typeof(bool), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(false));

        public bool WaitingIndicatorVisible
        {
            get => (bool)GetValue(WaitingIndicatorVisibleProperty);
            set => SetValue(WaitingIndicatorVisibleProperty, value);
        }

        public static readonly DependencyProperty AvatarImageProperty = DependencyProperty.Register("AvatarImage", typeof(BitmapImage), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(null));

        public BitmapImage AvatarImage
        {
            get => (BitmapImage)GetValue(AvatarImageProperty);
            set => SetValue(AvatarImageProperty, value);
        }

        public static readonly DependencyProperty LogoutTextProperty = DependencyProperty.Register("LogoutText", typeof(string), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(""));

        public string LogoutText
        {
            get => (string)GetValue(LogoutTextProperty);
            set => SetValue(LogoutTextProperty, value);
        }

        /// <summary>
        /// Registered defaults are the CreatedDate column sorted descending.
        /// </summary>
        public static readonly DependencyProperty CurrentSortColumnProperty = DependencyProperty.Register("CurrentSortColumn", typeof(OrderListColumn), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(OrderListColumn.CreatedDate));

        public OrderListColumn CurrentSortColumn
        {
            get => (OrderListColumn)GetValue(CurrentSortColumnProperty);
            set => SetValue(CurrentSortColumnProperty, value);
        }

        public static readonly DependencyProperty CurrentListSortDirectionProperty = DependencyProperty.Register("CurrentListSortDirection", typeof(ListSortDirection), typeof(CerecConnectOrderListViewModel), new PropertyMetadata(ListSortDirection.Descending));

        public ListSortDirection CurrentListSortDirection
        {
            get => (ListSortDirection)GetValue(CurrentListSortDirectionProperty);
            set => SetValue(CurrentListSortDirectionProperty, value);
        }

        #endregion Dependency Properties

        #region Properties

        private readonly IOrderListHelper orderListHelper;

        private readonly IFileTransferData fileTransferData;

        private ICommand logoutCommand;
        private ICommand loadOrdersAccordingToFilterSettingsCommand;
        private ICommand loadOrdersInCartCommand;
        private ICommand exitCommand;
        private ICommand submitOrdersCommand;
        private ICommand searchCommand;
        /// <summary>
        /// Held by reference through setCreatedOrder. Setting it raises no change notification.
        /// </summary>
        private Order createdOrder;
        private User currentUser;
        private bool searchActive;

        public Order CreatedOrder
        {
            get => createdOrder;
            set => setCreatedOrder(value);
        }

        /// <summary>
        /// Each command is created on first access and cached in its backing field, so later reads
        /// return the same instance.
        /// </summary>
        public ICommand LoadOrdersInCartCommand => loadOrdersInCartCommand ??
                                                   (loadOrdersInCartCommand = new AsyncRelayCommand(loadOrdersInCartAsync));

        public ICommand ExitCommand => exitCommand ??
                                       (exitCommand = new AsyncRelayCommand(CloseViewAsync));

        public ICommand SubmitOrdersCommand => submitOrdersCommand ??
                                               (submitOrdersCommand = new AsyncRelayCommand(SubmitCartAsync, CanSubmitCartExecute));

        public ICommand LoadOrdersAccordingToFilterSettingsCommand => loadOrdersAccordingToFilterSettingsCommand ?? (loadOrdersAccordingToFilterSettingsCommand = new AsyncRelayCommand(loadOrdersAccordingToFilterSettingsAsync));

        /// <summary>
        /// canStartSearch reports the same searchActive flag that searchOrdersAsync sets, so the
        /// command's guard and the method's own check agree.
        /// </summary>
        public ICommand SearchCommand => searchCommand ?? (searchCommand = new AsyncRelayCommand(searchOrdersAsync, canStartSearch));

        /// <summary>
        /// Set from runtimeData.User in the constructor. If runtimeData.User is later reassigned,
        /// this keeps the earlier reference.
        /// </summary>
        public User CurrentUser
        {
            get => currentUser;
            set => currentUser = value;
        }

        public ICommand LogoutCommand => logoutCommand ?? (logoutCommand = new AsyncRelayCommand(logout));

        public override string Product => "CEREC Ortho@FenteVex";

        /// <summary>
        /// Requires currentUser to be non-null. If the resource template has no {NICKNAME}
        /// placeholder, it is used unchanged.
        /// </summary>
        private void setLogoutText()
        {
            var template = GetResourceString(SiEStringResource.LogoutDescription);
            LogoutText = template.Replace("{NICKNAME}", currentUser.Nickname);
        }

        /// <summary>
        /// Asks the state machine to move to the login state with no payload. The parameter from
        /// the command is ignored.
        /// </summary>
        private async Task logout(object parameter)
        {
            await requestStateMachineActionAsync(StateMachineActionRequest.TransitionToLogin, null);
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Composed by MEF. The injected cart list view model is accepted but not stored.
        /// </summary>
        [ImportingConstructor]
        public CerecConnectOrderListViewModel(IMessageHandler messageHandler,
            IRuntimeData runtimeData, ISubmittedOrderListViewModel submittedOrderListViewModel,
            ICartOrderListViewModel cartOrderListViewModel, IOrderListHelper orderListHelper, IFileTransferData fileTransferData) : base(runtimeData, messageHandler)
        {
            CurrentUser = runtimeData.User;
            this.orderListHelper = orderListHelper;
            this.fileTransferData = fileTransferData;
            SubmittedOrderListViewModel = submittedOrderListViewModel;
        }

        /// <summary>
        /// Fire-and-forget: the download runs on a thread-pool task, and the continuation runs on
        /// the synchronization context captured at call time. That way AvatarImage, a dependency
        /// property, is set on the thread that called this method, normally the UI thread.
        /// </summary>
        private void downloadUserAvatar()
        {
            BitmapImage avatarImage = null;

            Task.Run(async () =>
            {
                try
                {
                    // Any exception from the download is swallowed, which leaves avatarImage null
                    // so the continuation falls back to a default image.
                    avatarImage = await fileTransferData.DownloadAvatarThumbnailAsync(CurrentUser.Uid, avatarSize, avatarSize);
                }
                catch
                {
                }
            }).ContinueWith(assignThumbnailPreview =>
            {
                if (avatarImage != null)
                {
                    // If a user avatar could be found, than it should be shown
                    AvatarImage = avatarImage;
                }
                else
                {
                    // Get the default avatar
                    if (CurrentUser.Gender.ToString(System.Globalization.CultureInfo.InvariantCulture).ToLower() == "m")
                    {
                        AvatarImage = GetResourceImage(ImageResource.Avatar76Male);
                    }
                    else
                    {
                        AvatarImage = GetResourceImage(ImageResource.Avatar76Female);
                    }
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        #endregion Constructors

        #region Event Handling

        private void setCreatedOrder(Order order)
        {
            createdOrder = order;
        }

        /// <summary>
        /// Builds the filter from the checkbox state at call time, so an empty result (no box
        /// checked) makes LoadOrdersAsync load nothing.
        /// </summary>
        private async Task loadOrdersAccordingToFilterSettingsAsync(object parameter)
        {
            var filteringSettings = GetCurrentFilterSettings();
            await LoadOrdersAsync(filteringSettings);
        }

        private async Task loadOrdersInCartAsync(object parameter)
        {
            await LoadOrdersAsync(new List<OrderState> { OrderState.AtCart });
        }

        /// <summary>
        /// The flag prevents overlapping searches if the command is executed again while one is
        /// running. The finally block clears it even when loading throws.
        /// </summary>
        private async Task searchOrdersAsync(object parameter)
        {
            if (searchActive == false)
            {
                searchActive = true;
                try
                {
                    await loadOrdersAccordingToFilterSettingsAsync(parameter);
                }
                finally
                {
                    searchActive = false;
                }
            }
        }

        private bool canStartSearch(object parameter)
        {
            return searchActive == false;
        }
      
        /// <summary>
        /// These two are handed to the child in Initialize, so loads that the child starts itself
        /// also toggle this screen's indicator.
        /// </summary>
        private void ordersLoading()
        {
            ShowWaitingIndicator();
        }

        private void ordersLoadingCompleted()
        {
            HideWaitingIndicator();
        }

        /// <summary>
        /// Forwards the same delegate to the child, so state-machine requests from either view
        /// model reach one handler.
        /// </summary>
        protected override void setStateMachineActionRequested(Func<StateMachineActionRequest, object, Task> value)
        {
            base.setStateMachineActionRequested(value);

            SubmittedOrderListViewModel.StateMachineActionRequested = value;
        }

        /// <summary>
        /// Mirrors the state-machine forwarding for step-menu updates, keeping the child's delegate
        /// in step with this one.
        /// </summary>
        protected override void setUpdateStepMenuItemActionRequested(Action<StepMenuItemFunction, bool, bool, bool, bool, bool, bool> value)
        {
            base.setUpdateStepMenuItemActionRequested(value);
            SubmittedOrderListViewModel.UpdateStepMenuItemActionRequested = value;
        }

        #endregion Event Handling

        #region Methods and Methods for Interface Implementations 

        /// <summary>
        /// Requests a transition to the main state; the argument is not used.
        /// </summary>
        public async Task CloseViewAsync(object obj = null)
        {
            await requestStateMachineActionAsync(StateMachineActionRequest.TransitionToMain, null);
        }

        public async Task SubmitCartAsync(object obj = null)
        {
        }

        public bool CanSubmitCartExecute(object obj = null)
        {
            return false;
        }

        /// <summary>
        /// Must run before the child loads anything, because only after this do the child's
        /// get-order request and loading callbacks point here. It also needs CurrentUser to be set,
        /// because both setLogoutText and downloadUserAvatar read it.
        /// </summary>
        public void Initialize()
        {
            SubmittedOrderListViewModel.GetOrderAsyncRequested = GetOrderAsyncRequested;
            SubmittedOrderListViewModel.OrdersLoadingAction = ordersLoading;
            SubmittedOrderListViewModel.OrdersLoadingCompletedAction = ordersLoadingCompleted;
            setLogoutText();
            downloadUserAvatar();
        }

        /// <summary>
        /// Re-applies the logout text and then reloads using whatever checkboxes are currently set.
        /// </summary>
        public async Task RefreshUIAsync()
        {
            setLogoutText();

            var filteringSettings = GetCurrentFilterSettings();
            await LoadOrdersAsync(filteringSettings);
        }

        /// <summary>
        /// The highlight call runs only after the AtServer list has finished loading. The
        /// single-state load also leaves only the ordered checkbox checked.
        /// </summary>
        public async Task ShowSubmittedOrdersAsync(List<Order> submittedOrderList)
        {
            await LoadOrdersAsync(new List<OrderState> { OrderState.AtServer });
            SubmittedOrderListViewModel.HighlightSubmittedOrders(submittedOrderList);
        }

        /// <summary>
        /// orderStates must be non-null. With an empty list, the method only clears the count text
        /// and toggles the indicator; header, checkboxes and rows stay as they were.
        /// </summary>
        public async Task LoadOrdersAsync(List<OrderState> orderStates)
        {
            // The finally block guarantees the indicator is hidden and controls are re-enabled
            // even if the helper or the child throws.
            ShowWaitingIndicator();
            try
            {
                OrderCountWithListRangeText = string.Empty;

                if (orderStates.Count > 0)
                {
                    HeaderText = orderListHelper.CreateHeaderText(orderStates, runtimeData.ClientType);

                    IsSubmitButtonVisible = false;

                    // With one state, each checkbox reflects whether that state is present. For
                    // example, [Accepted] leaves only AcceptedOrdersIsChecked true, and [AtCart]
                    // clears all four, so a later GetCurrentFilterSettings returns an empty list.
                    if (orderStates.Count == 1)
                    {
                        AcceptedOrdersIsChecked = orderStates.Contains(OrderState.Accepted);
                        DeclinedOrdersIsChecked = orderStates.Contains(OrderState.DeclinedOrPaused);
                        OrderedOrdersIsChecked = orderStates.Contains(OrderState.AtServer);
                        AllOrdersIsChecked = false;
                    }
                    else
                    {
                        // Any list of two or more states is shown as the all-orders filter,
                        // whichever states it holds.
                        AcceptedOrdersIsChecked = false;
                        DeclinedOrdersIsChecked = false;
                        OrderedOrdersIsChecked = false;
                        AllOrdersIsChecked = true;
                    }

                    // Reassigns the current content only when it does not already pass the type
                    // test, so repeated loads keep the same hosted view model.
                    if (CurrentOrderListViewModel is SubmittedOrderListViewModel == false)
                    {
                        CurrentOrderListViewModel = SubmittedOrderListViewModel;
                    }

                    // The count returned by the child, the requested states, the user's list range
                    // and the client type together build the count text. runtimeData.User is read
                    // here directly, not through CurrentUser.
                    var orderListCount = await SubmittedOrderListViewModel.LoadOrderListAsync(orderStates, SearchString);
                    OrderCountWithListRangeText = orderListHelper.CreateOrderCountWithListRangeText(orderListCount,
                    orderStates, runtimeData.User.GetListrange(), runtimeData.ClientType);
                }
            }
            finally
            {
                HideWaitingIndicator();
            }
        }

        /// <summary>
        /// The checkboxes are read in a fixed priority: ordered, accepted, declined, then all. The
        /// first checked box wins, so if ordered and accepted are both set, the result is
        /// [AtServer]. All yields the three states in that order, and no checked box yields an
        /// empty list.
        /// </summary>
        public List<OrderState> GetCurrentFilterSettings()
        {
            var filteringSettings = new List<OrderState>();

            if (OrderedOrdersIsChecked)
            {
                filteringSettings.Add(OrderState.AtServer);
            }
            else if (AcceptedOrdersIsChecked)
            {
                filteringSettings.Add(OrderState.Accepted);
            }
            else if (DeclinedOrdersIsChecked)
            {
                filteringSettings.Add(OrderState.DeclinedOrPaused);
            }
            else if (AllOrdersIsChecked)
            {
                filteringSettings.Add(OrderState.AtServer);
                filteringSettings.Add(OrderState.Accepted);
                filteringSettings.Add(OrderState.DeclinedOrPaused);
            }

            return filteringSettings;
        }

        /// <summary>
        /// Unlike LoadOrdersAsync, this leaves the header, checkboxes, count text and hosted view
        /// model untouched and lets the child update its rows for the current filter.
        /// </summary>
        public async Task UpdateOrderListAsync()
        {
            ShowWaitingIndicator();
            try
            {
                var filteringSettings = GetCurrentFilterSettings();
                await SubmittedOrderListViewModel.UpdateOrderListAsync(filteringSettings);
            }
            finally
            {
                HideWaitingIndicator();
            }
        }

        /// <summary>
        /// Show and hide calls are not counted: any HideWaitingIndicator re-enables controls,
        /// however many Show calls came before it.
        /// </summary>
        public override void ShowWaitingIndicator()
        {
            ControlsEnabled = false;
            WaitingIndicatorVisible = true;
        }

        public override void HideWaitingIndicator()
        {
            ControlsEnabled = true;
            WaitingIndicatorVisible = false;
        }

        #endregion Methods and Methods for Interface Implementations
    }
}
