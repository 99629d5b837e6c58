using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.Model.Results;
using Evvovik.PortalClient.Domain.StateMachine;

namespace Evvovik.PortalClient.NavigationService.ViewModels.Interfaces
{
    /// <summary>
    /// A view model as its states manager sees it: the product it belongs to and the requests it hands on.
    /// </summary>
    public interface IViewModelBase
    {
        string Product { get; }
        Order CurrentOrder { get; }
        Action ShowWaitingIndicatorRequested { get; set; }
        Action HideWaitingIndicatorRequested { get; set; }
        Func<StateMachineActionRequest, object, Task> StateMachineActionRequested { get; set; }
        Action<StepMenuItemFunction, bool, bool, bool, bool, bool, bool> UpdateStepMenuItemActionRequested { get; set; }
        Action<string> OpenFileRequested { get; set; }
        Func<Guid, Task<Order>> GetOrderAsyncRequested { get; set; }
        Func<VisibilityMode> GetCurrentVisibilityRequested { get; set; }
        Func<bool> GetCurrentShowOrderEnabledFlagRequested { get; set; }
        void ShowWaitingIndicator();
        void HideWaitingIndicator();
    }

    public interface ILoginViewModel : IViewModelBase
    {
        string Password { get; set; }
        string PasswordForUi { get; set; }
        Func<UserLoginResult, Task<UserLoginResult>> CheckUserCredentialsAsync { get; set; }
        void Initialize(PortalClientType clientType, bool userChangeRequired);
        void EnableControls(bool enable);
        Task<UserLoginResult> Login();
    }

    public interface ICerecConnectOrderListViewModel : IViewModelBase
    {
        Order CreatedOrder { get; set; }
        bool IsCartOrdersButtonVisible { get; set; }
        void Initialize();
        Task LoadOrdersAsync(List<OrderState> orderStates);
        Task RefreshUIAsync();
        Task ShowSubmittedOrdersAsync(List<Order> submittedOrderList);
        Task UpdateOrderListAsync();
    }

    public interface IOrderDataViewModel : IViewModelBase
    {
        Task SetOrderAsync(Order order);
        Task ValidateOrderDataAsync();
        void CancelFileDownloads();
    }

    public interface ICerecConnectOrderDataViewModel : IViewModelBase
    {
        bool HasPendingChanges { get; }
        Task InitializePropertiesAsync();
        Task SetOrderAsync(Order order);
        Task UpdateOrderAsync();
        Task ValidateOrderDataAsync();
    }

    public interface IOrthoOrderDataViewModel : IOrderDataViewModel
    {
    }

    public interface ICheckOrderViewModel : IViewModelBase
    {
        void SetOrder(Order order);
    }

    public interface ISubmittedOrderListViewModel : IViewModelBase
    {
        Action OrdersLoadingAction { get; set; }
        Action OrdersLoadingCompletedAction { get; set; }
        Task<int> LoadOrderListAsync(List<OrderState> orderStates, string searchString);
        Task UpdateOrderListAsync(List<OrderState> orderStates);
        void HighlightSubmittedOrders(List<Order> submittedOrders);
    }

    public interface ICartOrderListViewModel : IViewModelBase
    {
    }
}

namespace Evvovik.PortalClient.NavigationService.ViewModels.Helper.Interfaces
{
    public interface IOrderListHelper
    {
        string CreateHeaderText(List<OrderState> orderStates, PortalClientType clientType);
        string CreateOrderCountWithListRangeText(int orderCount, List<OrderState> orderStates, int listRange, PortalClientType clientType);
    }

    public interface IFloatingControlHelper
    {
        Point? GetFloatingLocation(Point? floatingLocation);
        Size? GetFloatingSize(Size? floatingSize);
        void SaveFloatingLocation(Point location);
        void SaveFloatingSize(Size size);
    }
}
