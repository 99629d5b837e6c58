using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Evvovik.PortalClient.Domain.Model;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.StateMachine;
using Evvovik.PortalClient.FenteVex.ViewModels;
using Evvovik.PortalClient.FenteVex.Views;
using Evvovik.PortalClient.NavigationService.ViewModels;
using Evvovik.PortalClient.NavigationService.Views;
using NUnit.Framework;
using SiCommonPortalInterface;
using SiCommonPortalInterface.PortalOrder;
using OrthoOrderDataViewModel = Evvovik.PortalClient.NavigationService.ViewModels.OrthoOrderDataViewModel;

namespace Evvovik.PortalClient.FenteVex.Tests
{
    /// <summary>
    /// The portal as the host starts it (PortalManagerHub in a panel, the client type picking the states manager) against the
    /// stand-in. The states managers show WPF views, which Mono does not have: these tests run on Windows only.
    /// </summary>
    public partial class FenteVexPortalTests
    {
        private const string wpfOnly = "the states managers show WPF views, which Mono does not have";

        /// <summary>
        /// Starts the portal of the client type for an order whose case file (this assembly) is larger than one default
        /// reader quota, in a panel on this STA thread's dispatcher; runs the steps, which see the view the panel shows
        /// (null if none), and waits for them. No WPF type stands in a signature here: Mono could not list the tests.
        /// </summary>
        private static void runPortal(SiEPortalClientType clientType, Func<PortalManagerHub, Func<object>, Task> steps)
        {
            if (Application.Current == null)
            {
                new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            }
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            Func<Task> run = async () =>
            {
                var hub = new PortalManagerHub();
                var panel = new Grid();
                var order = new SiCPortalOrder { m_sPatientName = "Patient", m_sDentalCaseFile = typeof(FenteVexPortalTests).Assembly.Location };
                Assert.That(await hub.StartAsync(clientType, new SiCPortalControlData { ComProductInfo = { Product = "CEREC Ortho@FenteVex" } },
                                                 new SiCPortalEnvironmentData { m_sCulture = "en-US" }, order, panel), Is.True);
                await steps(hub, () => panel.Children.Count == 0 ? null : panel.Children[0]);
            };
            var task = run();
            var frame = new DispatcherFrame();
            task.ContinueWith(done => frame.Continue = false, TaskScheduler.FromCurrentSynchronizationContext());
            Dispatcher.PushFrame(frame);
            task.GetAwaiter().GetResult();
        }

        private static T shown<T>(Func<object> view)
        {
            return (T)((FrameworkElement)view()).DataContext;
        }

        /// <summary>
        /// What the login view's Login button does.
        /// </summary>
        private static Task logInAsync(Func<object> view, string username, string password)
        {
            var login = shown<LoginViewModel>(view);
            login.Username = username;
            login.PasswordForUi = password;
            return login.StateMachineActionRequested(StateMachineActionRequest.Login, null);
        }

        private static async Task until(Func<bool> condition)
        {
            for (var wait = 0; wait < 200 && !condition(); wait++)
            {
                await Task.Delay(50);
            }
            Assert.That(condition(), Is.True);
        }

        [Test, Platform(Exclude = "Mono", Reason = wpfOnly), Apartment(ApartmentState.STA)]
        public void Ortho_LoginThenSubmit_ListsTheSubmittedOrder()
        {
            runPortal(SiEPortalClientType.ORTHO, async (hub, view) =>
            {
                await logInAsync(view, "dentist", "wrong");
                Assert.That(view(), Is.InstanceOf<LoginView>());

                await logInAsync(view, "dentist", "secret");
                var orderData = shown<CerecConnectOrderDataViewModel>(view);
                Assert.That(orderData.FavouriteLabList.Select(lab => lab.CompanyName), Is.EquivalentTo(new[] { "Lab A", "Lab B" }));
                var order = orderData.CurrentOrder;
                await until(() => order.OrderUploadInfo.UploadState == FileState.Uploaded);
                await hub.DoStepMenuItemFunctionAsync(SiEPortalStepMenuItemFunction.InvisalignCreateOrderSubmit, null);

                Assert.That(server.Orders[order.Uid].State, Is.EqualTo(OrderState.AtServer));
                var list = (SubmittedOrderListViewModel)shown<CerecConnectOrderListViewModel>(view).SubmittedOrderListViewModel;
                Assert.That(list.Orders.Select(item => item.Uid), Does.Contain(order.Uid));
            });
        }

        [Test, Platform(Exclude = "Mono", Reason = wpfOnly), Apartment(ApartmentState.STA)]
        public void Ortho_CancelOnTheLoginView_EndsThePortal()
        {
            runPortal(SiEPortalClientType.ORTHO, async (hub, view) =>
            {
                var closed = false;
                hub.ClosePortalRequested += disconnect => closed = true;

                await shown<LoginViewModel>(view).StateMachineActionRequested(StateMachineActionRequest.CancelLogin, null);

                Assert.That(closed, Is.True);
                Assert.That(view(), Is.Null);
            });
        }

        [Test, Platform(Exclude = "Mono", Reason = wpfOnly), Apartment(ApartmentState.STA)]
        public void Overview_DentistV2Login_ShowsTheOrderList()
        {
            runPortal(SiEPortalClientType.CerecOverview, async (hub, view) =>
            {
                var closed = false;
                hub.ClosePortalRequested += disconnect => closed = true;
                await logInAsync(view, "overview", "wrong");
                await logInAsync(view, "dentist", "secret");
                Assert.That(view(), Is.InstanceOf<LoginView>());

                await logInAsync(view, "overview", "secret");
                var list = shown<CerecConnectOrderListViewModel>(view);
                await list.StateMachineActionRequested(StateMachineActionRequest.ViewOrderSelected, new Order { PatientName = "Patient" });
                Assert.That(view(), Is.InstanceOf<CheckOrderView>());
                await hub.DoStepMenuItemFunctionAsync(SiEPortalStepMenuItemFunction.Back, null);
                Assert.That(view(), Is.InstanceOf<CerecConnectOrderListView>());
                await list.StateMachineActionRequested(StateMachineActionRequest.CloseSelected, null);

                Assert.That(closed, Is.True);
            });
        }

        [TestCase(SiEPortalClientType.VIPBoxOM), TestCase(SiEPortalClientType.FenteVex)]
        [Platform(Exclude = "Mono", Reason = wpfOnly), Apartment(ApartmentState.STA)]
        public void Partner_LoginThenCompleteOrder_WritesTheOrder(SiEPortalClientType clientType)
        {
            runPortal(clientType, async (hub, view) =>
            {
                var closed = false;
                hub.ClosePortalRequested += disconnect => closed = true;
                await logInAsync(view, "dentist", "wrong");
                Assert.That(view(), Is.InstanceOf<LoginView>());

                await logInAsync(view, "dentist", "secret");
                var orderData = shown<OrthoOrderDataViewModel>(view);
                Assert.That(orderData.FavouriteReceiverList.Select(lab => lab.CompanyName), Is.EquivalentTo(new[] { "Lab A", "Lab B" }));
                var order = orderData.CurrentOrder;
                await until(() => order.OrderUploadInfo.UploadState == FileState.Uploaded);
                orderData.SelectedGender = 'f';
                await until(() => server.Orders[order.Uid].PatientGender == 'f');
                await hub.DoStepMenuItemFunctionAsync(SiEPortalStepMenuItemFunction.Back, null);

                Assert.That(closed, Is.True);
            });
        }
    }
}
