/*
 * Formats an RTU timestamp for display, optionally shifted by a time-zone offset in minutes and
 * followed by a zone tag. The constructor fixes the base time and offset, and each getter reruns
 * UpdateTDialogText, so all three results are rebuilt from the same stored state on every call.
 */
using System;
using RtuAdmin.App.RtuTimeZone;

public class UpdatimeDateTimeText
{
    private readonly short _timeZone;
    private readonly DateTime _rtuTime;
    private string _timeZoneText;
    private string _txtRtuCurrent;
    private DateTime _time;
    private bool _timeZoneEnabled;


    public UpdatimeDateTimeText(bool timeZoneEnabled, short timeZone, DateTime time)
    {
        _timeZone = timeZone;
        _timeZoneEnabled = timeZoneEnabled;
        // Passed by ref so the helper can clear the enabled flag for this offset before any getter
        // reads it.
        TimeZoneIdioms.DisableTimeZoneWhenMoreThan14HoursFromUtc(_timeZone, ref _timeZoneEnabled);
        _time = time;
        _rtuTime = time;
    }

    private void UpdateTDialogText()
    {
        if (_timeZoneEnabled)
        {
            var rtuTimeSpanOffset = TimeSpan.FromMinutes(_timeZone);
            // Adds to the unchanged _rtuTime rather than _time, so repeated getter calls never
            // stack the offset; 90 minutes turns 10:00:00 into 11:30:00.
            _time = _rtuTime + rtuTimeSpanOffset;
            _timeZoneText = TimeZoneIdioms.TimeZoneTag(rtuTimeSpanOffset);
            _txtRtuCurrent = _time.ToString("yyyy-MM-dd HH:mm:ss         ") + _timeZoneText;
        }
        else
        {
            _txtRtuCurrent = _time.ToString("yyyy-MM-dd HH:mm:ss         ");
            _timeZoneText = "";
        }
    }

    public string GetRtuCurrentTimeTxt()
    {
        UpdateTDialogText();
        return _txtRtuCurrent;
    }

    public string GetRtuTimeZoneTxt()
    {
        UpdateTDialogText();
        return _timeZoneText;
    }

    public DateTime GetRtuCurrentTime()
    {
        UpdateTDialogText();
        return _time;
    }
}
