using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI.Extensions;
using System;
using UnityEngine.Events;
/// <summary>
/// UI slot that takes a dragged item and raises events when an item is placed in it or leaves it.
/// </summary>
public class Dropable : MonoBehaviour,IDropHandler{
    [System.Serializable]
    public class DragableItemRemovedEvent: UnityEvent<GameObject,Dropable>{
    }
    [System.Serializable]
    public class DragableItemDroppedEvent: UnityEvent<GameObject,Dropable>{
    }
    public DragableItemDroppedEvent onDragableItemDropped;
    public DragableItemRemovedEvent onDragableItemRemoved;
    public GameObject item;
    public bool allowReplacement;
    public int areaID;

    /// <summary>
    /// Reparents the dragged item under this slot. If the slot already held an item, the drop is
    /// refused unless allowReplacement is set; then its removed event fires before the new item's
    /// dropped event.
    /// </summary>
    public void OnDrop(PointerEventData eventData){
        if (Dragable.itemBeingDragged == null) return;
        if (item != null && !allowReplacement) return;
        var rt = Dragable.itemBeingDragged.transform as RectTransform;
        rt.SetParent(transform);
        if(item!=null){
            onDragableItemRemoved.Invoke(item,this);
        }
        item = Dragable.itemBeingDragged;
        onDragableItemDropped.Invoke(item,this);
     }
     /// <summary>
     /// Checks once per frame: if an item is tracked but the slot has no children left, it reports
     /// the item removed and clears the slot.
     /// </summary>
     IEnumerator MonitorChildCount(){
         while (true) {
            if(item!=null && transform.childCount==0){
                onDragableItemRemoved.Invoke(item,this);
                item = null;
            }
            yield return 0;
         }
     }
     void OnEnable(){
         StartCoroutine("MonitorChildCount");
     }
}
