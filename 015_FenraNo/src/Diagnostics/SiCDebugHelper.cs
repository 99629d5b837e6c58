/*
 * Central logging and debug-break helper. Every level-specific method funnels into WriteLogMsg,
 * which filters messages against a trace level and forwards them to SiCLogger. Trace levels can be
 * set globally, on individual DependencyObjects through an attached property, or per Type in a
 * static list. GetTraceLevel resolves a source's level from these, in that order of preference.
 * Separately, BreakLevel can trigger Debugger.Break, and an optional class handler traces keyboard
 * focus changes.
 */
namespace FenraNo.Diagnostics {
	using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Windows;
  using System.Windows.Input;
  using System.Runtime.CompilerServices;

  public static class SiCDebugHelper {
    
    /// <summary>
    /// Declaration order matters: IsInDesigner compares "&gt; Other", so only Devenv and Blend
    /// count as designer processes.
    /// </summary>
    enum InProcess { NotTested, Other, Devenv, Blend }
    /// <summary>
    /// Cached after the first GetProcess call, so the process name is read once per AppDomain.
    /// </summary>
    private static InProcess inProcess = InProcess.NotTested;

    /// <summary>
    /// Created lazily by SetTraceLevel(Type). Entries are scanned from last to first, so later
    /// registrations take precedence.
    /// </summary>
    private static List<TraceLevelType> traceLevelTypes = null;
    /// <summary>
    /// None disables breaking entirely, since WriteLogMsg requires breakLevel &gt; None.
    /// </summary>
    private static SiEDebugReason breakLevel = SiEDebugReason.None;
    /// <summary>
    /// Starts from the logger's global threshold; it is used whenever a source has no level of its
    /// own.
    /// </summary>
    private static SiEDebugReason traceLevel = SiCLogger.GetGlobalThresholdSiEDebugReason();
    private static RoutedEventHandler keyboardFocusHandler = null;
    private static bool traceKeyboardFocus = false;

    private struct TraceLevelType {
      public Type type;
      public SiEDebugReason level;
      public bool forThisTypeOnly;
    }
    
    /// <summary>
    /// Compares the lower-cased process name, so "Blend" and "blend" both map to Blend.
    /// </summary>
    private static InProcess GetProcess() {
      if (inProcess == InProcess.NotTested) {
        switch (Process.GetCurrentProcess().ProcessName.ToLower()) {
          case "devenv":
            inProcess = InProcess.Devenv;
            break;
          case "blend":
            inProcess = InProcess.Blend;
            break;
          default:
            inProcess = InProcess.Other;
            break;
        }
      }
      return inProcess;
    }

    /// <summary>
    /// Get's a value if controls are running in design mode.
    /// </summary>
    public static bool IsInDesigner { get { return GetProcess() > InProcess.Other; } }

    /// <summary>
    /// Get's a value if controls are running in Blend.
    /// </summary>
    public static bool IsInBlend { get { return GetProcess() == InProcess.Blend; } }


    /// <summary>
    /// Read on every WriteLogMsg call. Setting it above None makes any message of that reason or
    /// higher break, whether or not the message was logged.
    /// </summary>
    public static SiEDebugReason BreakLevel {
      get { return breakLevel; }
      set { breakLevel = value; }
    }

    public static SiEDebugReason TraceLevel {
      get { return traceLevel; }
      set { traceLevel = value; }
    }

    /// <summary>
    /// All the overloads without a source pass "-" as the source. That string still goes through
    /// GetTraceLevel, so a level registered for typeof(string) applies to them.
    /// </summary>
    public static void Information(SiCCallSiteInfo callSite, string format, params object[] args) {
      WriteLogMsg(callSite, SiEDebugReason.Info, "-", format, args);
    }

    public static void Information(SiCCallSiteInfo callSite, object source, string format, params object[] args) {
      WriteLogMsg(callSite, SiEDebugReason.Info, source, format, args);
    }

    public static void Debug(SiCCallSiteInfo callSite, string format, params object[] args) {
      WriteLogMsg(callSite, SiEDebugReason.Debug, "-", format, args);
    }

    public static void DebugWithSource(SiCCallSiteInfo callSite, object source, string format, params object[] args) {
      WriteLogMsg(callSite, SiEDebugReason.Debug, source, format, args);
    }

    public static void Trace(SiCCallSiteInfo callSite, string format, params object[] args) {
      WriteLogMsg(callSite, SiEDebugReason.Trace, "-", format, args);
    }
    
    public static void TraceWithSource(SiCCallSiteInfo callSite, object source, string format, params object[] args) {
      WriteLogMsg(callSite, SiEDebugReason.Trace, source, format, args);
    }

    public static void Warning(SiCCallSiteInfo callSite, string format, params object[] args) {
      WriteLogMsg(callSite, SiEDebugReason.Warning, "-", format, args);
    }

    public static void WarningWithSource(SiCCallSiteInfo callSite, object source, string format, params object[] args) {
      WriteLogMsg(callSite, SiEDebugReason.Warning, source, format, args);
    }

    public static void Error(SiCCallSiteInfo callSite, string format, params object[] args) {
      WriteLogMsg(callSite, SiEDebugReason.Error, "-", format, args);
    }

    public static void ErrorWithSource(SiCCallSiteInfo callSite, object source, string format, params object[] args) {
      WriteLogMsg(callSite, SiEDebugReason.Error, source, format, args);
    }

    public static void Fatal(SiCCallSiteInfo callSite, string format, params object[] args) {
      WriteLogMsg(callSite, SiEDebugReason.Fatal, "-", format, args);
    }

    public static void FatalWithSource(SiCCallSiteInfo callSite, object source, string format, params object[] args) {
      WriteLogMsg(callSite, SiEDebugReason.Fatal, source, format, args);
    }

    /// <summary>
    /// Logging and breaking are independent: a message filtered out by trace level or by disabled
    /// development logging can still hit the break check.
    /// </summary>
    public static void WriteLogMsg(SiCCallSiteInfo callSite, SiEDebugReason reason, object source, string format, params object[] args) {
      if (SiCLogger.IsDevelopmentLoggingEnabled && IsLogable(reason, source)) {
        SiCLogger.Log(SiEDebugReasonToSiELogLevel(reason), GetFormattedText(format, args), callSite.CallerMemberName, callSite.CallerFilePath, callSite.CallerLineNumber);
      }
      if (breakLevel > SiEDebugReason.None && reason >= breakLevel) {
        Debugger.Break();
      }
    }

    /// <summary>
    /// The first attempt formats normally. If that throws, for example "{0} {1}" with only one
    /// argument, the arguments are padded with three empty strings and the format is retried, so
    /// that case yields "a " for args ["a"]. A null args array is treated as empty.
    /// </summary>
    private static string GetFormattedText(string format, params object[] args) {
      try {
        return string.Format(format, args);
      } catch (Exception) {
        List<object> padded = new List<object>(args ?? new object[0]);
        padded.AddRange(new object[] { string.Empty, string.Empty, string.Empty });
        try {
          return string.Format(format, padded.ToArray());
        } catch (Exception) {
          // Reached when even the padded arguments cannot satisfy the format, such as a
          // placeholder index three or more past the supplied arguments, or malformed braces.
          return format;
        }
      }
    }

    private static bool IsLogable(SiEDebugReason reason, object source) {
      SiEDebugReason actLevel;
      // The source's own level wins unless it is Ignore, which means "not set". A null source also
      // falls back to the global level.
      if (source == null || (actLevel = GetTraceLevel(source)) == SiEDebugReason.Ignore) {
        actLevel = traceLevel;
      }
      // A resolved level of None suppresses every message. Otherwise the reason must be at or
      // above the level.
      return (actLevel > SiEDebugReason.None) && (reason >= actLevel);
    }

    private static SiELogLevel SiEDebugReasonToSiELogLevel(SiEDebugReason reason) {
      switch (reason) {
        case SiEDebugReason.Trace: return SiELogLevel.Trace;
        case SiEDebugReason.Debug: return SiELogLevel.Debug;
        case SiEDebugReason.Info: return SiELogLevel.Info;
        case SiEDebugReason.Warning: return SiELogLevel.Warning;
        case SiEDebugReason.Error: return SiELogLevel.Error;
        case SiEDebugReason.Fatal: return SiELogLevel.Fatal;
        // Any reason without a counterpart, such as None or Ignore, is logged as Trace.
        default: return SiELogLevel.Trace;
      }
    }

    /// <summary>
    /// Builds a short human-readable identity for log text, trying the cheapest precise description
    /// first.
    /// </summary>
    public static object IndentifyObject(object obj) {
      if (obj == null) {
        return "-";
      }
      Type type = obj.GetType();
      // Primitive, enum and string values are shown quoted, for example 42 becomes '42'.
      if (type.IsPrimitive || type.IsEnum || obj is string) {
        return string.Format("'{0}'", obj);
      }
      string name = SiCWpfTools.GetName(obj, false);
      if (name != null) {
        return string.Format("{0} '{1}'", type.FullName, name);
      }
      name = obj.ToString();
      // A ToString result that already contains the short type name, such as the default
      // object.ToString output of the full type name, is used as is.
      if (name != null && name.IndexOf(type.Name, StringComparison.InvariantCulture) >= 0) {
        return name;
      }
      if (name != null) {
        return string.Format("{0} '{1}'", type.FullName, name);
      }
      // Only reached when ToString returns null.
      return type.FullName;
    }
    #region TraceLevel

    /// <summary>
    /// Defaults to Ignore, meaning "no element-specific level". The metadata has no Inherits
    /// option, so a value affects only the element it is set on, not its children.
    /// </summary>
    public static readonly DependencyProperty TraceLevelProperty = DependencyProperty.RegisterAttached("TraceLevel", typeof(SiEDebugReason), typeof(SiCDebugHelper), new FrameworkPropertyMetadata(SiEDebugReason.Ignore, TraceLevelPropertyChanged));

    public static SiEDebugReason GetTraceLevel(DependencyObject obj) {
      return (SiEDebugReason)obj.GetValue(TraceLevelProperty);
    }

    public static void SetTraceLevel(DependencyObject obj, SiEDebugReason value) {
      obj.SetValue(TraceLevelProperty, value);
    }

    private static void TraceLevelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
      if (sender == null) {
        return;
      }
      SiEDebugReason val = (SiEDebugReason)args.NewValue;
    }

    /// <summary>
    /// A DependencyObject's attached value is tried first. Then the type list is searched, with the
    /// source itself used as the type when it is a Type. Ignore is returned when nothing matches.
    /// </summary>
    public static SiEDebugReason GetTraceLevel(object source) {
      if (source != null) {
        DependencyObject dObj = source as DependencyObject;
        if (dObj != null) {
          SiEDebugReason traceLevel = GetTraceLevel(dObj);
          if (traceLevel != SiEDebugReason.Ignore) {
            return traceLevel;
          }
        }
        if (traceLevelTypes != null && traceLevelTypes.Count > 0) {
          Type type = source as Type;
          if (type == null) {
            type = source.GetType();
          }
          if (type != null) {
            // Reverse scan: if Control is registered as non-exact after Button, a Button instance
            // matches the Control entry first, but if Button was registered later, the Button
            // entry wins.
            for (int i = traceLevelTypes.Count - 1; i >= 0; i--) {
              TraceLevelType t = traceLevelTypes[i];
              if (t.forThisTypeOnly) {
                if (t.type == type) {
                  return t.level;
                }
              } else {
                // Non-exact entries match derived types and implemented interfaces through
                // IsAssignableFrom.
                if (t.type.IsAssignableFrom(type)) {
                  return t.level;
                }
              }
            }
          }
        }
      }
      return SiEDebugReason.Ignore;
    }

    /// <param name="forThisTypeOnly">only used when source is a System.Type</param>
    public static void SetTraceLevel(object source, SiEDebugReason traceLevel, bool forThisTypeOnly = true) {
      // DependencyObjects get the attached property and Types get a list entry; any other source
      // is silently ignored.
      DependencyObject o = source as DependencyObject;
      if (o != null) {
        SetTraceLevel(o, traceLevel);
        return;
      }
      Type t = source as Type;
      if (t != null) {
        if (traceLevelTypes == null) {
          traceLevelTypes = new List<TraceLevelType>();
        }
        for (int i = traceLevelTypes.Count - 1; i >= 0; i--) {
          if (traceLevelTypes[i].type == t) {
            // Replacing in place keeps the entry's original position, so updating a type does not
            // change its precedence in the reverse scan.
            traceLevelTypes[i] = new TraceLevelType() { type = t, forThisTypeOnly = forThisTypeOnly, level = traceLevel };
            return;
          }
        }
        traceLevelTypes.Add(new TraceLevelType() { type = t, forThisTypeOnly = forThisTypeOnly, level = traceLevel });
      }
    }
    #endregion

    #region TraceKeyboardFocus

    public static bool TraceKeyboardFocus {
      get { return traceKeyboardFocus; }
      set {
        if (traceKeyboardFocus == value) {
          return;
        }
        // EventManager has no way to unregister a class handler, so it is registered once on the
        // first enable and kept for the process lifetime. Disabling only clears the flag checked
        // in UIElement_GotFocus.
        if (value && keyboardFocusHandler == null) {
          keyboardFocusHandler = UIElement_GotFocus;
          EventManager.RegisterClassHandler(typeof(UIElement), Keyboard.GotKeyboardFocusEvent, keyboardFocusHandler);
        }
        traceKeyboardFocus = value;
      }
    }

    private static void UIElement_GotFocus(object sender, RoutedEventArgs e) {
      // The handler stays registered after tracing is turned off, so this flag is what stops
      // output. GotKeyboardFocus bubbles, so one focus change can be logged for several elements
      // on its route, each filtered by its own trace level.
      if (traceKeyboardFocus) {
        TraceWithSource(SiC.Here, sender, "KeyboardFocus = {0}\n\t->FocusScope = {1}", SiCVisualTreeTools.VisualToString(e.OriginalSource as DependencyObject), SiCVisualTreeTools.VisualToString(FocusManager.GetFocusScope(e.OriginalSource as DependencyObject)));
      }
    }
    #endregion
  }
}
