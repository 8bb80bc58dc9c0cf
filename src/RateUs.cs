using UnityEngine;
using System;

/// <summary>
/// Flag values can be combined with bitwise OR so one mask checks several gestures. Gesture below
/// holds a single gesture, numbered from 0.
/// </summary>
[Flags]
public enum Gestures
{
	// (0x0000) No gestures
	GesturesNone		= 0,			// 0000 0000
	// (0x0001) Check for left swipe
	GestureSwipeLeft		= 1,			// 0000 0001
	// (0x0002) Check for right swipe
	GestureSwipeRight	= 1 << 1,		// 0000 0010
	// (0x0004) Check for down swipe
	GestureSwipeBack	= 1 << 2,		// 0000 0100
	// (0x0008) Check for up swipe
	GestureSwipeForward	= 1 << 3,		// 0000 1000
	// (0x0010) Check for tap
	GestureTap = 1 << 4				// 0001 0000
}

public enum Gesture	{
	// Check for left swipe
	SwipeLeft			= 0,
	// Check for right swipe
	SwipeRight			= 1,
	// Check for up swipe
	SwipeUp	= 2,
	// Check for down swipe
	SwipeDown			= 3,
	// Check for tap
	Tap = 4,
	// Touch hold
	HoldDownStart = 5,
	// release
	HoldDownEnd = 6,
	// touch moving
	Drag = 7
}

public enum RateUsStatus {
	NOT_RATED = 0,
	SCHEDULED = 1,
	RATED = 2
}


public interface IUICameraAttachable {
	void AttachUICamera(Camera uicamera);
}
