namespace Evvovik.Survey.Data
{
    /// <summary>
    /// Data of one survey; its assembly is the one handed to <see cref="EvvovikSurvey.Initialize"/>.
    /// </summary>
    public class SurveyData
    {
    }
}
