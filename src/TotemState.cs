/*
 * Three totem states; Inactive is zero, so it is the default.
 */
using UnityEngine;

public enum TotemState
{
	Inactive,
	Active,
	Purchased
}
