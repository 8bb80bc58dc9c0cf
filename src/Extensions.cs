/*
 * Destroys every child of a transform: children are gathered first, and Unity removes them only
 * after the current frame's update.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Extensions {
	public static void DestroyAllChildren(this Transform t)
    {
        var children = new List<GameObject>();
        foreach(Transform child in t)
        {
            children.Add(child.gameObject);
        }

        children.ForEach(child=>
        {
            Object.Destroy(child); 
        });
    }
}
