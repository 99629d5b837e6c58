using System.Reflection;
using Evvovik.ConnectCenter.AutoUpdate.InterfacesNova;
using Evvovik.ConnectCenter.AutoUpdate.NotificationController;
using Evvovik.DentalPortal.ConnectCenter.GuiPrototype;
using Evvovik.DentalPortal.ConnectCenter.NovaEventManager;
using Newtonsoft.Json;
using NUnit.Framework;

namespace ConnectCenter.Tests
{
    [TestFixture]
    public class NotificationTests
    {
        [Test]
        public void EventManagerForwardsEachStartToTheConnectCenterApp()
        {
            var app = new App();
            IConnectCenterNotificationController manager = new EventManagerNova(app, App.ServiceUri, App.ServiceName);

            manager.NovaApplicationStarted("Nova", "5.2.1", @"C:\Nova", "de-DE", "{\"Data\":true}");
            manager.NovaApplicationStarted("Lab", "1.0", @"D:\Lab");

            Assert.That(app.StartedApplications, Has.Count.EqualTo(2));
            var first = app.StartedApplications[0];
            Assert.That(new[] { first.ProductName, first.Version, first.ApplicationBaseDirectory, first.CultureInfoName, first.JsonPayload },
                Is.EqualTo(new[] { "Nova", "5.2.1", @"C:\Nova", "de-DE", "{\"Data\":true}" }));
            var second = app.StartedApplications[1];
            Assert.That(second.ProductName, Is.EqualTo("Lab"));
            Assert.That(second.CultureInfoName, Is.Empty);
            Assert.That(second.JsonPayload, Is.Empty);
        }

        [Test]
        public void PayloadTellsWhetherStartedAsNovaPlugin()
        {
            var helper = ConnectCenterNotificationHelperFactory.Create();
            var createPayload = helper.GetType().GetMethod("CreateJsonPayload", BindingFlags.Instance | BindingFlags.NonPublic);

            var json = (string)createPayload.Invoke(helper, new object[] { true });

            Assert.That(json, Is.EqualTo("{\"Data\":true}"));
            Assert.That(JsonConvert.DeserializeObject<NotificationData<bool>>(json).Data, Is.True);
        }
    }
}
