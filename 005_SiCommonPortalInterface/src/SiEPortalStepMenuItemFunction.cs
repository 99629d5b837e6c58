namespace SiCommonPortalInterface
{
    public enum SiEPortalStepMenuItemFunction
    {
        Back,
        Cancel,
        CartOrders,
        CerecConnectOrderDataNext,
        CerecConnectOrderListNext,
        CheckClickCount,
        Close,
        CreateOrderData,
        EditOrderData,
        InvisalignCreateOrderSubmit,
        OrderdataCancel,
        OrderdataEdit,
        SendChatMessage,
        ShowOrderListBack,
        ShowOrderListchat,
        ShowOrderListcheckorder,
        UpdateOrder,
        UserManagement
    }
}
