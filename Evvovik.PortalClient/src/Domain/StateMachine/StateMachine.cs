using System;
using System.Threading.Tasks;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using SiCommonPortalInterface;

namespace Evvovik.PortalClient.Domain.StateMachine
{
    /// <summary>
    /// What a view model asks its states manager to do.
    /// </summary>
    public enum StateMachineActionRequest
    {
        Init, Login, LoginOk, CancelLogin, ShowLoginOnly, Logout, LogoutSelected, LogoutPortalSelected, Exit, CancelAction,
        LoginState, OrderListState, CheckOrderState, EditOrderDataState, ShowWorkticketState, ExitState,
        TransitionToLogin, TransitionToMain, BringPortalToFront, MinimizePortalRequested, ClosePortalRequested, CloseSelected,
        ForceMoveToIdle, ForceMoveToWaitingForConfirm, PortalOrderEditSubmitted, PortalOrderEditCancel,
        SubmitCartRequest, OpenOrderInChat, ViewOrderSelected, ShowWorkticketRequested, ShowOrderlistRequested, PickUpOrder, ReadOnlyPreviewSetSelected,
        StepIntoChildWindowSystemSetting, StepIntoChildWindowSoftmillRequest,
        EnableShowOrderControlsRequested, DisableShowOrderControlsRequested, EnableOrderListControlsRequested, DisableOrderListControlsRequested
    }

    public enum StateEvent
    {
        InitializedEvent, UserLoginAccepted, AddNewOrder, AddToCartAndSubmit, OrderListTransition, ViewOrderSelected, ShowWorkTicket, ExitState
    }

    public enum RequestToDestroyResponse
    {
        Destroy, AllowDestroy, AllowDestroyAfterUploadHasCanceled, UploadsInProgress,
        NoDestroyDueToEditingActive, NoDestroyDueToMissingRequiredFields, NoDestroyDueToSignOutAfterSendingData
    }

    /// <summary>
    /// The event of a transition: a StateEvent or a StateMachineActionRequest, told apart by its name.
    /// </summary>
    public class StateEventArgs : EventArgs
    {
        public StateEventArgs(StateEvent stateEvent)
        {
            Name = stateEvent.ToString();
        }

        public StateEventArgs(StateMachineActionRequest actionRequest)
        {
            Name = actionRequest.ToString();
        }

        internal StateEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public object Parameter { get; set; }
    }

    public class State
    {
        public State(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class Transition
    {
        private readonly Action<object, StateEventArgs> action;

        public Transition(State from, StateEventArgs eventArgs, State to, Action<object, StateEventArgs> action)
        {
            From = from;
            EventArgs = eventArgs;
            To = to;
            this.action = action;
        }

        public State From { get; }
        public StateEventArgs EventArgs { get; }
        public State To { get; }

        public virtual Task ExecuteAsync(object sender, StateEventArgs args)
        {
            action(sender, args);
            return Task.FromResult<object>(null);
        }
    }

    public class AsyncTransition : Transition
    {
        private readonly Func<object, StateEventArgs, Task> action;

        public AsyncTransition(State from, StateEventArgs eventArgs, State to, Func<object, StateEventArgs, Task> action)
            : base(from, eventArgs, to, null)
        {
            this.action = action;
        }

        public override Task ExecuteAsync(object sender, StateEventArgs args)
        {
            return action(sender, args);
        }
    }
}

namespace Evvovik.PortalClient.Domain.StateMachine.Interface
{
    /// <summary>
    /// A plug-in's workflow for one kind of portal client; PortalManagerHub picks it by client type.
    /// </summary>
    public interface IStateManager
    {
        bool Handles(SiEPortalClientType clientType);
        Task<bool> StartAsync(LoginData loginData, Order order, object additionalInformation);
        Task DoStepMenuItemFunctionAsync(SiEPortalStepMenuItemFunction itemFunction);
        Task RefreshEnvironmentDataAsync(SiCPortalEnvironmentData environmentData, RuntimeData.Interface.IRuntimeData runtimeData);
    }
}
