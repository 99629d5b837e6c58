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

        /// <summary>
        /// The host's step menu: each item the portal added, enabled or not.
        /// </summary>
        private static System.Collections.Generic.Dictionary<SiEPortalStepMenuItemFunction, bool> stepMenu(PortalManagerHub hub)
        {
            var items = new System.Collections.Generic.Dictionary<SiEPortalStepMenuItemFunction, bool>();
            hub.StepMenuDeleted += items.Clear;
            hub.StepMenuItemAdded += (function, text, enabled) => items[function] = enabled;
            hub.StepMenuItemUpdated += (function, enabled) =>
            {
                if (items.ContainsKey(function)) items[function] = enabled;
            };
            return items;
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
        public void Ortho_SubmitEnabledOnceTheOrderIsComplete_ListsTheOrder_LogoutEndsThePortal()
        {
            runPortal(SiEPortalClientType.ORTHO, async (hub, view) =>
            {
                var items = stepMenu(hub);
                var closed = false;
                hub.ClosePortalRequested += disconnect => closed = true;
                const SiEPortalStepMenuItemFunction submit = SiEPortalStepMenuItemFunction.InvisalignCreateOrderSubmit;
                await logInAsync(view, "dentist", "wrong");
                Assert.That(view(), Is.InstanceOf<LoginView>());

                await logInAsync(view, "dentist", "secret");
                var orderData = shown<CerecConnectOrderDataViewModel>(view);
                Assert.That(orderData.FavouriteLabList.Select(lab => lab.CompanyName), Is.EquivalentTo(new[] { "Lab A", "Lab B" }));
                Assert.That(items, Does.ContainKey(submit).WithValue(false));
                var order = orderData.CurrentOrder;
                await until(() => order.OrderUploadInfo.UploadState == FileState.Uploaded);
                Assert.That(items[submit], Is.False);
                orderData.SelectedGender = 'f';
                await until(() => items[submit]);
                orderData.SelectedGender = '\0';
                await until(() => !items[submit]);
                orderData.SelectedGender = 'f';
                await until(() => items[submit]);
                await hub.DoStepMenuItemFunctionAsync(submit, null);

                Assert.That(server.Orders[order.Uid].State, Is.EqualTo(OrderState.AtServer));
                var list = shown<CerecConnectOrderListViewModel>(view);
                Assert.That(((SubmittedOrderListViewModel)list.SubmittedOrderListViewModel).Orders.Select(item => item.Uid), Does.Contain(order.Uid));
                list.LogoutCommand.Execute(null);
                await until(() => closed);
                Assert.That(view(), Is.Null);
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

        /// <summary>
        /// An order that the lab's side has moved to Submitted (the stand-in's console) is listed, opened, listed again
        /// after Back, edited and saved; Close on the list ends the portal.
        /// </summary>
        [Test, Platform(Exclude = "Mono", Reason = wpfOnly), Apartment(ApartmentState.STA)]
        public void Overview_DentistV2Login_OpensEditsAndSavesASubmittedOrder()
        {
            var lab = server.PartnerLabs["FenteVex"][1];
            var submitted = new Evvovik.DentalPortal.Server.WebService.SoapService.wsOrder
                { Uid = Guid.NewGuid(), OrderNumber = "ORD-OVERVIEW", PatientName = "Patient", PatientGender = 'm', LabUid = lab.Uid, LabCompanyName = lab.CompanyName };
            server.Orders[submitted.Uid] = submitted;
            Assert.That(server.SetOrderState("ORD-OVERVIEW Submitted"), Is.EqualTo("ORD-OVERVIEW Submitted"));
            runPortal(SiEPortalClientType.CerecOverview, async (hub, view) =>
            {
                var closed = false;
                hub.ClosePortalRequested += disconnect => closed = true;
                await logInAsync(view, "overview", "wrong");
                await logInAsync(view, "dentist", "secret");
                Assert.That(view(), Is.InstanceOf<LoginView>());

                await logInAsync(view, "overview", "secret");
                var list = shown<CerecConnectOrderListViewModel>(view);
                var submittedList = (SubmittedOrderListViewModel)list.SubmittedOrderListViewModel;
                var orders = submittedList.Orders;
                submittedList.ViewOrderCommand.Execute(orders.Single(item => item.Uid == submitted.Uid));
                await until(() => view() is CheckOrderView);
                await hub.DoStepMenuItemFunctionAsync(SiEPortalStepMenuItemFunction.Back, null);
                Assert.That(view(), Is.InstanceOf<CerecConnectOrderListView>());
                Assert.That(orders.Select(item => item.Uid), Does.Contain(submitted.Uid));

                submittedList.ViewOrderCommand.Execute(orders.Single(item => item.Uid == submitted.Uid));
                await until(() => view() is CheckOrderView);
                await hub.DoStepMenuItemFunctionAsync(SiEPortalStepMenuItemFunction.EditOrderData, null);
                var orderData = shown<CerecConnectOrderDataViewModel>(view);
                Assert.That(orderData.CurrentOrder.Uid, Is.EqualTo(submitted.Uid));
                Assert.That(orderData.SelectedLab.Uid, Is.EqualTo(lab.Uid));
                orderData.SelectedGender = 'f';
                await hub.DoStepMenuItemFunctionAsync(SiEPortalStepMenuItemFunction.UpdateOrder, null);
                Assert.That(server.Orders[submitted.Uid].PatientGender, Is.EqualTo('f'));
                Assert.That(view(), Is.InstanceOf<CerecConnectOrderListView>());

                list.ExitCommand.Execute(null);
                await until(() => closed);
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

        /// <summary>
        /// With the server's partner check on, VIPBoxOM lets in only an account that holds the credential its states manager names.
        /// </summary>
        [Test, Platform(Exclude = "Mono", Reason = wpfOnly), Apartment(ApartmentState.STA)]
        public void VIPBoxOM_AccountWithoutThePartnerCredential_IsRefused()
        {
            server.Settings["FenteVex.CheckCredentials"] = "true";
            try
            {
                runPortal(SiEPortalClientType.VIPBoxOM, async (hub, view) =>
                {
                    await logInAsync(view, "nopartner", "secret");
                    Assert.That(view(), Is.InstanceOf<LoginView>());

                    await logInAsync(view, "dentist", "secret");
                    Assert.That(view(), Is.InstanceOf<OrthoOrderDataView>());
                });
            }
            finally
            {
                server.Settings.Remove("FenteVex.CheckCredentials");
            }
        }
    }
}
