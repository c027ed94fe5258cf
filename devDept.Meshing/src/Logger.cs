/*
 * Carries a meshing run's error and warning state with its messages, a step label and progress
 * trackers, and turns progress into calls to a callback that can interrupt the run. A root logger
 * is built from settings and a clock. ForkWithTime and ForkWithIteration derive child loggers
 * whose Clock is forked from the parent's, while settings, callback and the root Progress tracker
 * are handed down. Error setters keep the first error, and warnings are kept only while no error
 * is set. CheckAbort turns an interruption reported by the callback into a recorded warning.
 */
using devDept.Meshing;
using System;

internal sealed class Logger
{
    public devDept.Meshing.Tetramesh.UpdateProgressDelegate ProgressCallback;
    private readonly devDept.Meshing.Tetramesh.settings_type settings;
    private devDept.Meshing.Tetramesh.data_type.error_type errorType;
    private devDept.Meshing.Tetramesh.data_type.warning_type warningType;
    private string stepLabel;
    /// <summary>
    /// Clock is the tracker this logger advances; Progress is the one read for reporting, which in
    /// a forked logger is the root's, so the callback always sees overall progress.
    /// </summary>
    internal ProgressTracker Clock = new ProgressTracker();
    /// <summary>
    /// Holds the parent's Clock in a forked logger and is null in a root one.
    /// </summary>
    private ProgressTracker parentClock = new ProgressTracker();
    internal ProgressTracker Progress = new ProgressTracker();
    public string ErrorMessage = new string(new char[256]);
    public string WarningMessage = new string(new char[256]);

    /// <summary>
    /// Root logger: the same clock serves as Clock and Progress.
    /// </summary>
    public Logger ( devDept.Meshing.Tetramesh.settings_type settings, ProgressTracker clock, devDept.Meshing.Tetramesh.data_type.error_type errorType, devDept.Meshing.Tetramesh.data_type.warning_type warningType, string errorMessage, string warningMessage, devDept.Meshing.Tetramesh.UpdateProgressDelegate progressCallback)
    {
        this.settings = settings;
        Clock = clock;
        parentClock = null;
        Progress = clock;
        this.errorType = errorType;
        this.warningType = warningType;
        ErrorMessage = errorMessage;
        WarningMessage = warningMessage;
        ProgressCallback = progressCallback;
    }

    /// <summary>
    /// Child logger: shares settings, Progress and the callback with parent, starts from the
    /// parent's error, warning and messages, and advances its own clock.
    /// </summary>
    public Logger ( Logger parent, ProgressTracker clock)
    {
        settings = parent.settings;
        Clock = clock;
        parentClock = parent.Clock;
        Progress = parent.Progress;
        errorType = parent.errorType;
        warningType = parent.warningType;
        ErrorMessage = parent.ErrorMessage;
        WarningMessage = parent.WarningMessage;
        ProgressCallback = parent.ProgressCallback;
    }

    /// <summary>
    /// The child's clock is Clock.Fork(share, steps), and the step label is carried over so the
    /// callback keeps showing the same text.
    /// </summary>
    public Logger ForkWithTime ( double share, uint steps)
    {
        var child = new Logger(this, Clock.Fork(share, steps)) { ProgressCallback = ProgressCallback };
        child.SetStepLabel(GetStepLabel());
        return child;
    }

    /// <summary>
    /// Same as ForkWithTime, but the child clock is forked by a step count only.
    /// </summary>
    public Logger ForkWithIteration ( int steps)
    {
        var child = new Logger(this, Clock.Fork(steps)) { ProgressCallback = ProgressCallback };
        child.SetStepLabel(GetStepLabel());
        return child;
    }

    public void SetClockStep ( uint step)
    {
        Clock.SetStep(step);
    }

    public ProgressTracker GetClock ()
    {
        return Clock;
    }

    /// <summary>
    /// Passing true lets the callback run after the reset; its interruption result is not kept
    /// here, so only CheckAbort records one.
    /// </summary>
    public void ResetClock ( bool checkInterrupt)
    {
        Clock.Reset();
        if (checkInterrupt)
        {
            CheckInterrupt();
        }
    }

    public void ResetClockTo ( int steps, bool checkInterrupt)
    {
        Clock.ResetTo(steps);
        if (checkInterrupt)
        {
            CheckInterrupt();
        }
    }

    public void AdvanceClock ( uint step)
    {
        Clock.Advance(step);
        return;
    }

    public void AdvanceClockBy ( uint steps)
    {
        Clock.AdvanceBy(steps);
        return;
    }

    public double GetProgress ( )
    {
        return Progress.GetValue();
    }

    public void WriteOutput ( uint level, string text)
    {
        // Only levels 0 and 1 are written, and only when an output file with a base stream is set;
        // anything else is dropped.
        if (level < 2u && settings.outputFile != null && settings.outputFile.BaseStream != null)
        {
            settings.outputFile.Write(text);
        }
    }

    public void LogMessage<Arg> (uint level, string format, Arg argument)
    {
        return;
    }

    public void LogMessageTwo<Arg1, Arg2> (uint level, string format, Arg1 first, Arg2 second)
    {
        return;
    }

    public void LogMessageThree<Arg1, Arg2, Arg3> (uint level, string format, Arg1 first, Arg2 second, Arg3 third)
    {
        return;
    }

    public devDept.Meshing.Tetramesh.data_type.error_type GetErrorState ( )
    {
        return errorType;
    }

    public devDept.Meshing.Tetramesh.data_type.warning_type GetWarningState ( )
    {
        return warningType;
    }

    public bool HasError ( )
    {
        return errorType != devDept.Meshing.Tetramesh.data_type.error_type.CM2_NO_ERROR;
    }

    public bool HasWarning ( )
    {
        return warningType != devDept.Meshing.Tetramesh.data_type.warning_type.CM2_NO_WARNING;
    }

    public void SetError ( devDept.Meshing.Tetramesh.data_type.error_type error, string errorMessage, string warningMessage)
    {
        // First error wins: once set, later calls change nothing until ClearError. For example,
        // SetDataError followed by SetBoundaryError leaves CM2_DATA_ERROR and the first messages.
        if (errorType == devDept.Meshing.Tetramesh.data_type.error_type.CM2_NO_ERROR)
        {
            errorType = error;
            ErrorMessage = string.Copy(errorMessage);
            WarningMessage = string.Copy(warningMessage);
        }
    }

    public void SetWarning ( devDept.Meshing.Tetramesh.data_type.warning_type warning, string errorMessage, string warningMessage)
    {
        // A warning is recorded only while no warning and no error are set, and it overwrites both
        // message strings.
        if (warningType == devDept.Meshing.Tetramesh.data_type.warning_type.CM2_NO_WARNING && errorType == devDept.Meshing.Tetramesh.data_type.error_type.CM2_NO_ERROR)
        {
            warningType = warning;
            ErrorMessage = string.Copy(errorMessage);
            WarningMessage = string.Copy(warningMessage);
        }
    }

    /// <summary>
    /// These shortcuts pass a fixed error kind to SetError, so they follow the same
    /// first-error-wins rule.
    /// </summary>
    public void SetSystemMemoryError ( string errorMessage, string warningMessage)
    {
        SetError(devDept.Meshing.Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, errorMessage, warningMessage);
    }

    public void SetDataError ( string errorMessage, string warningMessage)
    {
        SetError(devDept.Meshing.Tetramesh.data_type.error_type.CM2_DATA_ERROR, errorMessage, warningMessage);
    }

    public void SetBoundaryError ( string errorMessage, string warningMessage)
    {
        SetError(devDept.Meshing.Tetramesh.data_type.error_type.CM2_BOUNDARY_ERROR, errorMessage, warningMessage);
    }

    public void ClearError ( )
    {
        errorType = devDept.Meshing.Tetramesh.data_type.error_type.CM2_NO_ERROR;
        ErrorMessage = string.Copy(string.Empty);
        WarningMessage = string.Copy(string.Empty);
    }

    public void ClearWarning ( )
    {
        // Both messages are emptied here too, whatever errorType holds.
        warningType = devDept.Meshing.Tetramesh.data_type.warning_type.CM2_NO_WARNING;
        ErrorMessage = string.Copy(string.Empty);
        WarningMessage = string.Copy(string.Empty);
    }

    public bool CheckInterrupt ()
    {
        var interrupted = false;
        // The callback runs only when settings.interrupt_hdl is set and Progress exists, and
        // ProgressCallback must then be non-null. Progress goes out as a truncated whole percent:
        // 0.756 becomes 75.
        if (settings.interrupt_hdl && Progress != null)
        {
            var progress = GetProgress();
            // A false return from the callback counts as a request to stop.
            if (!ProgressCallback.Invoke(GetStepLabel(), (int) (progress * 100d)))
            {
                interrupted = true;
            }
        }
        return interrupted;
    }

    public bool CheckAbort ( )
    {
        // Short-circuiting means the callback is consulted only while no error and no interruption
        // are recorded; the first interruption replaces any earlier warning and sets ErrorMessage
        // to a resource string.
        if (errorType == devDept.Meshing.Tetramesh.data_type.error_type.CM2_NO_ERROR && warningType != devDept.Meshing.Tetramesh.data_type.warning_type.CM2_INTERRUPTION && CheckInterrupt())
        {
            warningType = devDept.Meshing.Tetramesh.data_type.warning_type.CM2_INTERRUPTION;
            ErrorMessage = string.Copy(ResourceStrings.GetString(1472304314));
            WarningMessage = string.Copy(string.Empty);
        }
        // True on any error or a recorded interruption; other warnings do not abort.
        return HasError() || warningType == devDept.Meshing.Tetramesh.data_type.warning_type.CM2_INTERRUPTION;
    }

    public string GetStepLabel ( )
    {
        return stepLabel;
    }

    public void SetStepLabel ( string label)
    {
        stepLabel = label;
    }
}
