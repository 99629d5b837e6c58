namespace FenraNo
{
    /// <summary>
    /// Section of the configuration a value belongs to.
    /// </summary>
    public enum SiEConfigSection
    {
        Root,
        RememberedAnswers,
        MainWindow,
        LiveView,
        ToolAid,
        Usability,
        ConnectPortal,
        SmileDesignView,
        ModelAnalysisView,
        Debug,
        GridSettings,
        SidePanels,
        StepMenu,
        Help,
        Sounds
    }
}
