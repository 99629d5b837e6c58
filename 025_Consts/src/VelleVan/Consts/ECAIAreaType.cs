namespace VelleVan.Consts
{
    /// <summary>
    /// Art eines Akquisitionsbereichs
    /// </summary>
    public enum ECAIAreaType
    {
        ECAIAreaTypeNone,
        ROCAreaTypeB,
        ROCAreaTypeC,
        ROCAreaTypeG,
        ROCAreaTypeH,
        ROCAreaTypeX,
        ECAIAreaTypeM,
        CAICSICompoundArea,
        ECAIAreaTypeLast
    }
}
