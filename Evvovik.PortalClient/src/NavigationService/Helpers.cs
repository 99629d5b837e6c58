using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using Evvovik.PortalClient.NavigationService.ViewModels.Helper.Interfaces;
using static Evvovik.PortalClient.Domain.PortalClientResourceManager;

namespace Evvovik.PortalClient.NavigationService.ViewModels.Helper
{
    [Export(typeof(IOrderListHelper))]
    public class OrderListHelper : IOrderListHelper
    {
        public string CreateHeaderText(List<OrderState> orderStates, PortalClientType clientType)
        {
            return GetResourceString(SiEStringResource.MenuOrders) + ": " + string.Join(", ", orderStates);
        }

        public string CreateOrderCountWithListRangeText(int orderCount, List<OrderState> orderStates, int listRange, PortalClientType clientType)
        {
            return string.Format("{0} / {1}", System.Math.Min(orderCount, listRange), orderCount);
        }
    }

    /// <summary>
    /// Keeps the place and size of the floating portal window in the user's portal settings ("x;y", "width;height").
    /// </summary>
    [Export(typeof(IFloatingControlHelper))]
    public class FloatingControlHelper : IFloatingControlHelper
    {
        private const string locationKey = "FloatingLocation";
        private const string sizeKey = "FloatingSize";
        private readonly IRuntimeData runtimeData;

        [ImportingConstructor]
        public FloatingControlHelper(IRuntimeData runtimeData)
        {
            this.runtimeData = runtimeData;
        }

        public Point? GetFloatingLocation(Point? floatingLocation)
        {
            var values = read(locationKey);
            return values == null ? floatingLocation : new Point(values[0], values[1]);
        }

        public Size? GetFloatingSize(Size? floatingSize)
        {
            var values = read(sizeKey);
            return values == null ? floatingSize : new Size(values[0], values[1]);
        }

        public void SaveFloatingLocation(Point location)
        {
            write(locationKey, location.X, location.Y);
        }

        public void SaveFloatingSize(Size size)
        {
            write(sizeKey, size.Width, size.Height);
        }

        private double[] read(string key)
        {
            var parts = runtimeData.NovaConfigurationManager.CallGetPortalConfigString(ConfigScope.User, key, string.Empty).Split(';');
            double first, second;
            return parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out first)
                   && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out second)
                ? new[] { first, second }
                : null;
        }

        private void write(string key, double first, double second)
        {
            runtimeData.NovaConfigurationManager.CallSetPortalConfigString(ConfigScope.User, key,
                string.Join(";", new[] { first, second }.Select(value => value.ToString(CultureInfo.InvariantCulture))));
        }
    }
}
