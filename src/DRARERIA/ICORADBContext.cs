/*
 * Database context contract that exposes one typed data-access object per stored model, each
 * inheriting its save, query and delete operations from BaseModelMethods.
 */
using DRARERIA.DataModels.ModelMethods;

namespace DRARERIA.DataModels
{
    public interface ICORADBContext
    {
        HymnMethods Hymns { get; }
        ScheduleMethods Schedules { get; }
        MapMethods Maps { get; }
        CallButtonSettingMethods CallButtonSettings { get; }
        EmailButtonSettingMethods EmailButtonSettings { get; }
        SurveyButtonSettingMethods SurveyButtonSettings { get; }
        ButtonSettingMethods ButtonSettings { get; }
    }
}
