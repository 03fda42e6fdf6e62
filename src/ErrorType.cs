/// <summary>
/// The course-setting errors a SRCourseSettingWarning can stand for; each opens its own message.
/// </summary>
public enum ErrorType
{
    StringLength,
    StringEmpty,
    ThumbnailWarning,
    ThumbnailFileSize,
    StartDateWarning,
    StartTimeWarning,
    MaxParticipant,
    MinParticipant,
    MinOverMax,
    NegativePoint,
    TimeFormat,
    TimeLimitConfig
}
