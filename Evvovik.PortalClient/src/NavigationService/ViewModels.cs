using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Results;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using Evvovik.PortalClient.Domain.StateMachine;
using Evvovik.PortalClient.NavigationService.Commands;
using Evvovik.PortalClient.NavigationService.ViewModels.Interfaces;

namespace Evvovik.PortalClient.NavigationService.ViewModels
{
    /// <summary>
    /// Base of the portal view models: the runtime data, the message handler, the current order and the requests
    /// that the states manager wires in.
    /// </summary>
    public abstract class ViewModelBase : DependencyObject, IViewModelBase
    {
        public static readonly DependencyProperty TitleTextProperty = DependencyProperty.Register("TitleText", typeof(string), typeof(ViewModelBase), new PropertyMetadata(""));

        protected readonly IRuntimeData runtimeData;
        protected readonly IMessageHandler messageHandler;
        protected Order currentOrder;
        protected bool orderChanged;
        private Func<StateMachineActionRequest, object, Task> stateMachineActionRequested;
        private Action<StepMenuItemFunction, bool, bool, bool, bool, bool, bool> updateStepMenuItemActionRequested;

        protected ViewModelBase(IRuntimeData runtimeData, IMessageHandler messageHandler)
        {
            this.runtimeData = runtimeData;
            this.messageHandler = messageHandler;
        }

        /// <summary>
        /// The product ("name@partner") this view model belongs to; the states manager picks the view model of the host's product.
        /// </summary>
        public virtual string Product => "OriginalPortalClient";

        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        public Order CurrentOrder => currentOrder;

        public bool IsCartOrdersButtonVisible { get; set; } = true;

        public Func<UserLoginResult, Task<UserLoginResult>> CheckUserCredentialsAsync { get; set; }

        public Action ShowWaitingIndicatorRequested { get; set; }
        public Action HideWaitingIndicatorRequested { get; set; }
        public Action<string> OpenFileRequested { get; set; }
        public Func<Guid, Task<Order>> GetOrderAsyncRequested { get; set; }
        public Func<VisibilityMode> GetCurrentVisibilityRequested { get; set; }
        public Func<bool> GetCurrentShowOrderEnabledFlagRequested { get; set; }

        public Func<StateMachineActionRequest, object, Task> StateMachineActionRequested
        {
            get { return stateMachineActionRequested; }
            set { setStateMachineActionRequested(value); }
        }

        public Action<StepMenuItemFunction, bool, bool, bool, bool, bool, bool> UpdateStepMenuItemActionRequested
        {
            get { return updateStepMenuItemActionRequested; }
            set { setUpdateStepMenuItemActionRequested(value); }
        }

        protected virtual void setStateMachineActionRequested(Func<StateMachineActionRequest, object, Task> value)
        {
            stateMachineActionRequested = value;
        }

        protected virtual void setUpdateStepMenuItemActionRequested(Action<StepMenuItemFunction, bool, bool, bool, bool, bool, bool> value)
        {
            updateStepMenuItemActionRequested = value;
        }

        public virtual void ShowWaitingIndicator()
        {
            ShowWaitingIndicatorRequested?.Invoke();
        }

        public virtual void HideWaitingIndicator()
        {
            HideWaitingIndicatorRequested?.Invoke();
        }

        protected async Task requestStateMachineActionAsync(StateMachineActionRequest action, object arg = null)
        {
            if (stateMachineActionRequested != null)
            {
                await stateMachineActionRequested(action, arg);
            }
        }

        /// <summary>
        /// Sets the current order; orderChanged tells whether it is another order than before.
        /// </summary>
        protected void setOrder(Order order)
        {
            orderChanged = !ReferenceEquals(currentOrder, order);
            currentOrder = order;
        }
    }

    /// <summary>
    /// Order data of an ortho order: the receiver (lab), gender and instructions; a complete new order is reported
    /// to the states manager as submitted.
    /// </summary>
    public class OrthoOrderDataViewModel : ViewModelBase, IOrthoOrderDataViewModel
    {
        public static readonly DependencyProperty SelectedReceiverProperty = DependencyProperty.Register("SelectedReceiver", typeof(Lab), typeof(OrthoOrderDataViewModel), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedGenderProperty = DependencyProperty.Register("SelectedGender", typeof(char), typeof(OrthoOrderDataViewModel), new PropertyMetadata('\0'));
        public static readonly DependencyProperty AdditionalInstructionsProperty = DependencyProperty.Register("AdditionalInstructions", typeof(string), typeof(OrthoOrderDataViewModel), new PropertyMetadata(""));

        protected readonly IUserData userData;
        protected bool additionalInstructionsAreMandatory;
        protected bool orderUploaded;
        private ICommand selectReceiverCommand;

        public OrthoOrderDataViewModel(IRuntimeData runtimeData, IMessageHandler messageHandler, IUserData userData, IOrderData orderData, IPortalClientData portalClientData,
                                       IFileTransferData fileTransferData, IStreamingFileTransferData streamingFileTransferData, ICompanyData companyData, IMessageCenter messageCenter)
            : base(runtimeData, messageHandler)
        {
            this.userData = userData;
        }

        public ObservableCollection<Lab> FavouriteReceiverList { get; } = new ObservableCollection<Lab>();

        public Lab SelectedReceiver
        {
            get { return (Lab)GetValue(SelectedReceiverProperty); }
            set { SetValue(SelectedReceiverProperty, value); }
        }

        public char SelectedGender
        {
            get { return (char)GetValue(SelectedGenderProperty); }
            set { SetValue(SelectedGenderProperty, value); }
        }

        public string AdditionalInstructions
        {
            get { return (string)GetValue(AdditionalInstructionsProperty); }
            set { SetValue(AdditionalInstructionsProperty, value); }
        }

        public ICommand SelectReceiverCommand => selectReceiverCommand ?? (selectReceiverCommand = new AsyncRelayCommand(SelectReceiverAsync, CanSelectFavoriteReceiver));

        public virtual bool CanSelectFavoriteReceiver(object parameter)
        {
            return FavouriteReceiverList.Count > 1;
        }

        protected virtual Task initFavouriteReceiverListAsync(List<Guid> addedLabIds = null)
        {
            return Task.FromResult<object>(null);
        }

        protected virtual Task showReceiverSelectList(GetFavoriteReceiversSelectListResult result, List<Guid> addedLabIds)
        {
            foreach (var receiver in result.ReceiverList.OrderBy(lab => lab.CompanyName))
            {
                FavouriteReceiverList.Add(receiver);
            }
            return Task.FromResult<object>(null);
        }

        public virtual async Task SelectReceiverAsync(object parameter)
        {
            var receiver = parameter as Lab;
            if (receiver != null)
            {
                SelectedReceiver = receiver;
                currentOrder.Lab = receiver;
                if (receiver.Uid != runtimeData.User.LastSelectedFavoriteLabId &&
                    (await userData.SetLastSelectedFavoriteLabAsync(receiver.Uid)).Status == SetLastSelectedFavoriteLabResultCode.Succeeded)
                {
                    runtimeData.User.LastSelectedFavoriteLabId = receiver.Uid;
                }
                await ValidateOrderDataAsync();
            }
        }

        public virtual Task ValidateOrderDataAsync()
        {
            return Task.FromResult<object>(null);
        }

        public virtual async Task SetOrderAsync(Order order)
        {
            if (currentOrder != null)
            {
                currentOrder.PropertyChanged -= order_PropertyChanged;
            }
            setOrder(order);
            if (currentOrder != null && orderChanged)
            {
                currentOrder.PropertyChanged += order_PropertyChanged;
                orderUploaded = currentOrder.DentalCaseFile?.CurrentFileState == FileState.Uploaded;
                SelectedGender = currentOrder.Patient.Gender;
                AdditionalInstructions = currentOrder.Instruction ?? string.Empty;
                FavouriteReceiverList.Clear();
                await initFavouriteReceiverListAsync();
            }
            await ValidateOrderDataAsync();
        }

        public void CancelFileDownloads()
        {
        }

        protected override async void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (currentOrder != null && (e.Property == SelectedGenderProperty || e.Property == AdditionalInstructionsProperty))
            {
                currentOrder.Patient.Gender = SelectedGender;
                currentOrder.Instruction = AdditionalInstructions;
                await ValidateOrderDataAsync();
            }
        }

        private void order_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            orderUploaded = currentOrder.DentalCaseFile?.CurrentFileState == FileState.Uploaded;
            Dispatcher.BeginInvoke(new Func<Task>(ValidateOrderDataAsync));
        }
    }

    /// <summary>
    /// The orders of the user in the given states; ViewOrderCommand opens one (ViewOrderSelected).
    /// </summary>
    [Export(typeof(ISubmittedOrderListViewModel))]
    public class SubmittedOrderListViewModel : ViewModelBase, ISubmittedOrderListViewModel
    {
        private readonly IOrderData orderData;
        private string lastSearch;
        private List<OrderState> lastStates = new List<OrderState>();
        private ICommand viewOrderCommand;

        [ImportingConstructor]
        public SubmittedOrderListViewModel(IRuntimeData runtimeData, IMessageHandler messageHandler, IOrderData orderData) : base(runtimeData, messageHandler)
        {
            this.orderData = orderData;
        }

        public ObservableCollection<Order> Orders { get; } = new ObservableCollection<Order>();
        public ObservableCollection<Order> HighlightedOrders { get; } = new ObservableCollection<Order>();
        public Action OrdersLoadingAction { get; set; }
        public Action OrdersLoadingCompletedAction { get; set; }

        public ICommand ViewOrderCommand => viewOrderCommand ?? (viewOrderCommand = new AsyncRelayCommand(
                                                order => requestStateMachineActionAsync(StateMachineActionRequest.ViewOrderSelected, order), order => order is Order));

        public async Task<int> LoadOrderListAsync(List<OrderState> orderStates, string searchString)
        {
            OrdersLoadingAction?.Invoke();
            lastSearch = searchString;
            lastStates = orderStates;
            Orders.Clear();
            try
            {
                foreach (var order in await orderData.GetOrdersAsync(orderStates, searchString))
                {
                    Orders.Add(order);
                }
            }
            finally
            {
                OrdersLoadingCompletedAction?.Invoke();
            }
            return Orders.Count;
        }

        /// <summary>
        /// Loads the list again; given no states, in the states it loaded last.
        /// </summary>
        public Task UpdateOrderListAsync(List<OrderState> orderStates)
        {
            return LoadOrderListAsync(orderStates.Count > 0 ? orderStates : lastStates, lastSearch);
        }

        public void HighlightSubmittedOrders(List<Order> submittedOrders)
        {
            HighlightedOrders.Clear();
            foreach (var order in Orders.Where(order => submittedOrders.Any(submitted => submitted.Uid == order.Uid)))
            {
                HighlightedOrders.Add(order);
            }
        }
    }

    [Export(typeof(ICartOrderListViewModel))]
    public class CartOrderListViewModel : ViewModelBase, ICartOrderListViewModel
    {
        [ImportingConstructor]
        public CartOrderListViewModel(IRuntimeData runtimeData, IMessageHandler messageHandler) : base(runtimeData, messageHandler)
        {
        }
    }

    /// <summary>
    /// The read-only view of one order.
    /// </summary>
    [Export(typeof(ICheckOrderViewModel))]
    public class CheckOrderViewModel : ViewModelBase, ICheckOrderViewModel
    {
        public static readonly DependencyProperty OrderProperty = DependencyProperty.Register("Order", typeof(Order), typeof(CheckOrderViewModel), new PropertyMetadata(null));

        [ImportingConstructor]
        public CheckOrderViewModel(IRuntimeData runtimeData, IMessageHandler messageHandler) : base(runtimeData, messageHandler)
        {
        }

        public Order Order
        {
            get { return (Order)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }

        public void SetOrder(Order order)
        {
            setOrder(order);
            Order = order;
        }
    }
}
