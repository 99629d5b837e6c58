namespace SiCommonPortalInterface
{
    public enum SiEPortalClientType
    {
        ORTHO,
        CerecOverview,
        VIPBoxOM,
        FenteVex
    }
}
