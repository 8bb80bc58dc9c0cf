/*
 * Describes one tutorial trigger and writes it as a CSV row named "tutorial" with event, stop and
 * optional direction arguments. csv_args turns the type into its lowercase token, always writes
 * the stop distance, and adds the swipe direction only when it is not None. position is held but
 * not written into the arguments.
 */
using UnityEngine;
using System;

public struct TutorialEvent : ICSVConvertable {
    public TutorialEventType type;
    public MovementDirection swipeDirection;
    public MapPoint position;
    public int stopDistance;

    /// <summary>
    /// Types without a case throw NotImplementedException, which surfaces when csv_args is read.
    /// </summary>
    private string TutorialEventTypeToString() {
        switch (type) {
        case TutorialEventType.Turn:
            return "turn";
        case TutorialEventType.Puddle:
            return "puddle";
        case TutorialEventType.Breakthrough:
            return "breakthrough";
        case TutorialEventType.Shoot:
            return "shoot";
        case TutorialEventType.Jump:
            return "jump";
        case TutorialEventType.ChangeLane:
            return "change_lane";
        case TutorialEventType.Spikes:
            return "spikes";
        case TutorialEventType.Arch:
            return "arch";
        default:
            throw new NotImplementedException();
        }
    }

    public string csv_name {
        get {
            return "tutorial";
        }
    }

    public string[] csv_args {
        get {
            System.Collections.Generic.List<string> args = new System.Collections.Generic.List<string>();
            args.Add("event=" + TutorialEventTypeToString());
            // Example: a Jump event with stopDistance 3 and no swipe gives ["event=jump",
            // "stop=3"].
            args.Add("stop=" + stopDistance);
            if (swipeDirection != MovementDirection.None) {
                args.Add("direction=" + swipeDirection.asString());
            }
            return args.ToArray();
        }
    }
}
