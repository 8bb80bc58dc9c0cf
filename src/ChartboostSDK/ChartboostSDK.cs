/*
 * Declares the Chartboost enums for status-bar behavior, level type and click error.
 */
using UnityEngine;

namespace ChartboostSDK {
public enum CBStatusBarBehavior {
    Ignore,
    RespectButtons,
    Respect
}

public enum CBLevelType {
    /// <summary>
    /// Level types start at one, so zero names none.
    /// </summary>
    HIGHEST_LEVEL_REACHED = 1,
    CURRENT_AREA = 2,
    CHARACTER_LEVEL = 3,
    OTHER_SEQUENTIAL = 4,
    OTHER_NONSEQUENTIAL = 5
}

public enum CBClickError {
    UriInvalid,
    UriUnrecognized,
    AgeGateFailure,
    Internal
}

}
