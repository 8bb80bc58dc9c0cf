// Stand-in of the Unity engine for headless runs: UnityEngine.EventSystems (event data and the
// drag/drop handler interfaces).
namespace UnityEngine.EventSystems
{
	public partial class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public partial class EventSystem : UIBehaviour
	{
	}

	public partial class PointerEventData
	{
		/// <summary>
		/// The event system argument is dropped in this stub, unlike Unity, which keeps it in the
		/// event data.
		/// </summary>
		public PointerEventData(EventSystem eventSystem) { }

		public Vector2 position { get; set; }
		public GameObject pointerDrag { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
}
